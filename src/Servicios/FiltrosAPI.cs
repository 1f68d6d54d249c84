/*
 * Downloads a study's filter catalog and traffic-light ("semaforo") ranges from web services and
 * rewrites the local SQLite tables with them. CargarFiltros is the entry point. When there is a
 * connection, it refreshes if no filters are stored locally or if the status service reports a
 * change. The refresh first reloads the per-screen configuration through Filtros_x_PantallaAPI,
 * then runs PostFiltrosInfo, which chains into PostSemaforsInfo, and finally acknowledges on the
 * change-status URL. Each instance captures the token, the URLs and a study request when it is
 * constructed, so it should be built after the user and settings are loaded.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.FILTROS;
using StoreExecution.Models.RequestModels.SEMAFOROS;
using StoreExecution.Views;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    public class FiltrosAPI : BaseAPI
    {
        #region Constructor
        public FiltrosAPI()
        {
            #region Carga
            // Null-conditional reads let construction succeed before login or settings load; the
            // values then stay null, and ValidarFiltros returns false when its two URLs are
            // missing.
            _objRequest = Mt_CreaQR_Filtros();
            _tokenId = App.CurrentUser?.idToken;
            UrlServicio = App.DNSettings?.P_Urlfilters;
            UrlServicioEstadoFiltros = App.DNSettings?.P_UrlEstadoFiltros;
            UrlServicioCambiarEstadoFiltros = App.DNSettings?.P_UrlCambiarEstadoFiltros;
            #endregion
        }
        #endregion

        #region Variables
        private readonly string _tokenId;
        private readonly QueryRequest _objRequest;
        private string _Result;
        private string UrlServicio;
        private readonly string UrlServicioEstadoFiltros;
        private readonly string UrlServicioCambiarEstadoFiltros;
        #endregion
        #region Propiedades

        /// <summary>
        /// Created on first read and shared by every FiltrosAPI instance; CargarFiltros reads
        /// through it, while the download methods write through App.DbUtiles.
        /// </summary>
        private static AccesoDatosSqLite _DbUtiles;
        public static AccesoDatosSqLite DbUtiles
        {
            get
            {
                if (_DbUtiles == null)
                {
                    _DbUtiles = new AccesoDatosSqLite();
                }
                return _DbUtiles ;
            }
        }

        #endregion
        #region Methods

        public async Task CargarFiltros()
        {
            // Without connectivity nothing is checked or changed.
            if (DNUtils.ValidarConexion())
            {
                // Buscar starts true when no filters are stored locally, and only in that case is
                // the server status check skipped.
                bool Buscar = !DbUtiles.FiltrosConsultados();
                if (!Buscar)
                {
                    Buscar = await ValidarFiltros();
                }
                if (Buscar)
                {
                    // The per-screen configuration is fetched on a thread-pool task and awaited,
                    // so it finishes before filters are reloaded; the currently stored per-screen
                    // rows are passed so their selected values carry over, and the returned string
                    // is not inspected.
                    await Task.Run(async () => { var ResultPantallas = new Filtros_x_PantallaAPI(); var resultadoPantallas = await ResultPantallas.PostFiltrosInfo(DbUtiles.ObtenerTB_Filtros_X_PantallaSeleccion()); });
                    using (UserDialogs.Instance.Loading("Configurando Nuevos Filtros"))
                    {
                        // A fresh instance performs the download; the acknowledgement below uses
                        // this instance's change-status URL, token and request, and is sent only
                        // when the whole filter and semaphore chain returns "OK".
                        FiltrosAPI ResultFiltros = new FiltrosAPI();
                        if (await ResultFiltros.PostFiltrosInfo() == "OK")
                            await Post(UrlServicioCambiarEstadoFiltros, _tokenId, _objRequest);
                    }
                    // Checked again after the download so the user is warned if the local filter
                    // table is still empty.
                    if (!App.DbUtiles.FiltrosConsultados())
                    {
                        DNUtils.Mensaje("No fue posible consultar los filtros del estudio, revise su conexión a internet");
                    }
                }
            }
        }
        /// <summary>
        /// Asks the status service whether filters changed. Returns false when either status URL is
        /// missing or the response is empty; otherwise returns the response text read as a boolean,
        /// e.g. "true" gives true. Text that is not a boolean makes Convert.ToBoolean throw to the
        /// caller.
        /// </summary>
        public async Task<bool> ValidarFiltros()
        {
           
            if (!string.IsNullOrEmpty(UrlServicioEstadoFiltros) && !string.IsNullOrEmpty(UrlServicioCambiarEstadoFiltros))
            {
                using (UserDialogs.Instance.Loading("Validando Filtros"))
                {
                    _Result = await Post(UrlServicioEstadoFiltros, _tokenId, _objRequest);
                    if (!string.IsNullOrEmpty(_Result))
                    {

                        if (Convert.ToBoolean(_Result))
                        {
                            return true;
                        }
                        else
                        {

                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Downloads the filter list, replaces TB_Filtro and then returns the result of
        /// PostSemaforsInfo. A null response leaves the tables untouched and returns "OK"; a parse
        /// or insert error returns the exception message, which CargarFiltros treats as failure.
        /// </summary>
        public async Task<string> PostFiltrosInfo()
        {
            _Result = await Post(UrlServicio, _tokenId, _objRequest);
            if (_Result != null)
            {
                try
                {
                    var ResultadoFilter = RequestFiltros.FromJson(_Result.ToString());
                    // The table is cleared before the result is checked, so a null or empty result
                    // leaves it empty.
                    App.DbUtiles.LimpiarTB_Filtro();
                    if (ResultadoFilter != null)
                    {
                        if (ResultadoFilter.Result?.Length > 0)
                        {
                            App.DbUtiles.ValidarTablaFiltro();
                            foreach (var item in ResultadoFilter.Result)
                            {

                                // A row with Id 0, Level 0 and Orden "0" is not a filter: its Name
                                // holds a JSON array whose first element sets the semaphore object
                                // type, generic flag and name in the saved settings.
                                if (item.Id == 0 && item.Level == 0 && item.Orden == "0" && !string.IsNullOrEmpty(item.Name))
                                {
                                    var ObjOrigen = JSONResponse.FromJson(item.Name);
                                    var Settings = App.DNSettings;
                                    Settings.SemaforObjectType = Convert.ToInt16(ObjOrigen[0].SemaforObjectType);
                                    Settings.SemaforoGenerico = Convert.ToBoolean(ObjOrigen[0].SemaforoGenerico);
                                    Settings.SemaforoName = ObjOrigen[0].SemaforoName.ToString();
                                    App.DbUtiles.Mt_Update_Settings(Settings);
                                }
                                else
                                {
                                    // Orden falls back to 0 when DNUtils.IsNumeric rejects it,
                                    // e.g. "3" is stored as 3.
                                    var ObjFiltrosFilter = new TB_Filtro
                                    {
                                        Id_Torlelin = item.Id.ToString(),
                                        Id = Convert.ToInt32(item.Id),
                                        Name = item.Name,
                                        Type = item.TypeId.ToString(),
                                        Nivel = Convert.ToInt32(item.Level),
                                        ParentId = Convert.ToInt32(item.ParentId),
                                        Orden = DNUtils.IsNumeric(item.Orden) ? Convert.ToInt32(item.Orden) : 0,
                                    };
                                    App.DbUtiles.Mt_Insert_Filtro(ObjFiltrosFilter);
                                }
                            }
                        }
                    }
                    // Reached even when the filter result is empty, so every parsed filter
                    // download also refreshes semaphores.
                    return await PostSemaforsInfo();
                }
                catch (Exception ex)
                {

                    return ex.Message.ToString();

                }
            }

            return "OK";
           
        }

        /// <summary>
        /// Downloads semaphore ranges and rewrites TB_Semaforos. Returns "OK" after processing or
        /// on a null response, and null when the semaphore URL is missing or processing throws; a
        /// null return makes CargarFiltros skip the acknowledgement.
        /// </summary>
        public async Task<string> PostSemaforsInfo()
        {
            // Overwrites the filter URL field, so afterwards this instance's UrlServicio points at
            // the semaphore service.
            UrlServicio =  App.DNSettings.P_UrlGetSemaforos;
            // With no semaphore URL in settings, the saved application properties, current user
            // and stored user row are cleared and the login page is shown, with a notice asking
            // the user to sign in again to update the semaphore origin.
            if (string.IsNullOrEmpty(UrlServicio))
            {
                if (Application.Current?.Properties?.Count > 0)
                {
                    Application.Current.Properties.Clear();
                    await Application.Current.SavePropertiesAsync();
                }
                App.CurrentUser = null;
                App.DbUtiles.LimpiarTB_Usuario();
                Application.Current.MainPage = new NavigationPage(new LoginPage())
                {
                    BarBackgroundColor = Color.FromHex("#0D5CAB"),
                };
                DNUtils.Notificar("Es necesario iniciar session de nuevo, para actualizar el origen de los semaforos", 5);
                return null;
            }

            _Result = await Post(UrlServicio, _tokenId, _objRequest);

            if (_Result != null)
            {
                try
                {
                    var ResultadoSemaforos = RequestSemaforos.FromJson(_Result.ToString());
                    // Cleared before the result is checked, so a response with no notes leaves the
                    // table empty.
                    App.DbUtiles.LimpiarTB_Semaforos();
                    if (ResultadoSemaforos != null)
                    {
                        if (ResultadoSemaforos.Result?.NoteList.Length > 0)
                        {
                            var ListaSemaforo = new List<TB_Semaforos>();

                            // A single note's Rangos holds bare objects and is wrapped in brackets
                            // to form an array, while with several notes each Rangos is parsed as
                            // an array as it is. In both cases '.' becomes ',' and single quotes
                            // become double quotes before deserialising, e.g. {'Valor':'0.5'}
                            // becomes {"Valor":"0,5"}.
                            if (ResultadoSemaforos != null && ResultadoSemaforos.Result?.NoteList.Length == 1)
                            {
                                var datosSemaforo = ResultadoSemaforos?.Result.NoteList[0];
                                var categoria = datosSemaforo.Name;
                                Mt_InsertarSemaforos(JsonConvert.DeserializeObject<List<TB_Semaforos>>("[" + datosSemaforo.Rangos.Replace('.', ',').Replace('\'', '"') + "]"), categoria);
                            }
                            else
                            {
                                foreach (var item in ResultadoSemaforos.Result.NoteList)
                                {
                                    var categoria = item.Name;
                                    Mt_InsertarSemaforos(JsonConvert.DeserializeObject<List<TB_Semaforos>>(item.Rangos.Replace('.', ',').Replace('\'', '"')), categoria);
                                }
                            }        
                        }
                    }

                }
                catch(Exception)
                {
                    // Any error returns null, so the filters are not acknowledged and
                    // CargarFiltros will try again on a later call.
                    return null;
                }
              
            }
                return "OK";
        }

        /// <summary>
        /// Inserts each range under the given category, mapping red, yellow and green to fixed hex
        /// colors and any other name to a blue default; e.g. "yellow" is stored as "#FBC02D". Text
        /// and value are copied unchanged, and a null or empty list inserts nothing.
        /// </summary>
        private static void Mt_InsertarSemaforos(List<TB_Semaforos> ListaSemaforos, string Categoria)
        {

            if (ListaSemaforos?.Count > 0)
            {
                foreach (var item in ListaSemaforos)
                {
                    string colorHasta = "";
                    switch (item.Color)
                    {
                        case "red":
                            colorHasta = "#EF5350";
                            break;
                        case "yellow":
                            colorHasta = "#FBC02D";
                            break;
                        case "green":
                            colorHasta = "#66BB6A";
                            break;
                        default:
                            colorHasta = "#00b0f0";
                            break;
                    }
                    var _Semaforo = new TB_Semaforos
                    {
                        Categoria = Categoria,
                        Color = colorHasta,
                        Texfro = item.Texfro,
                        Valor = item.Valor
                    };
                    App.DbUtiles.Mt_Insert_Semaforo(_Semaforo);
                }
            }
        }

        /// <summary>
        /// Crear modelo
        /// </summary>
        /// <returns></returns>
        private static QueryRequest Mt_CreaQR_Filtros()
        {
            // Empty filter list plus the study id from settings; without settings EstudioId keeps
            // its default value.
            var obj = new QueryRequest
            {
                Filters = new List<EntityDto> { }
            };

            if (App.DNSettings != null)
            {
                obj.EstudioId = App.DNSettings.P_EstudioId;
            }
            return obj;
        }
        #endregion

    }

   

    /// <summary>
    /// Shape of the array carried in the Name of the special filter row. The numbers arrive as long
    /// values: SemaforObjectType is narrowed to short, and SemaforoGenerico is converted to bool,
    /// where any nonzero value such as 1 gives true.
    /// </summary>
    public class JSONResponse
    {
        [JsonProperty("SemaforoGenerico")]
        public long SemaforoGenerico { get; set; }

        [JsonProperty("SemaforObjectType")]
        public long SemaforObjectType { get; set; }

        [JsonProperty("SemaforoName")]
        public string SemaforoName { get; set; }

        public static JSONResponse[] FromJson(string json) => JsonConvert.DeserializeObject<JSONResponse[]>(json, Convertidor.Settings);

    }
    /// <summary>
    /// Parsing settings for JSONResponse: $-prefixed metadata properties get no special handling,
    /// date-like strings stay strings, and ISO dates that are converted are taken as UTC.
    /// </summary>
    internal static class Convertidor
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
                {
                    new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
                },
        };
    }
}
