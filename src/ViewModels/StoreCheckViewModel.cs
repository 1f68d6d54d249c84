/*
 * Loads and presents one store-check interview by its interview id. It sends one query request to
 * the notes, items and point-of-sale services when a connection exists. It then rebuilds the
 * bindable items, the tile categories, the alert count and the page title from local data, so
 * cached data still shows when offline. The alerts and gallery are fetched on demand later, each
 * at most once per refresh. Those on-demand fetches reuse the request built by the most recent
 * refresh, so a refresh must run first.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using StoreExecution.Servicios;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using StoreExecution.Models;
using StoreExecution.Views;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace StoreExecution.ViewModels
{
    public class StoreCheckViewModel : BaseViewModel
    {
        bool cargado;
        public bool Cargado
        {
            get { return cargado; }
            set { cargado = value; OnPropertyChanged("Cargado"); }
        }

        int rowHeight;
        public int RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; OnPropertyChanged("RowHeight"); }
        }

        public string _NombrePantalla { get; set; }
        public string Interviewid { get; set; }

        ObservableCollection<TB_StoreCheck_Items> tb_StoreCheck_Items;
        public ObservableCollection<TB_StoreCheck_Items> TBStoreCheck_Items
        {
            get { return tb_StoreCheck_Items; }
            set { tb_StoreCheck_Items = value; OnPropertyChanged("TBStoreCheck_Items"); }
        }

        string interviewidbuscar;
        public string InterviewIdBuscar
        {
            get { return interviewidbuscar; }
            set { interviewidbuscar = value; OnPropertyChanged("InterviewIdBuscar"); }
        }

        bool popupbuscarvisible;
        public bool PopupBuscarVisible
        {
            get { return popupbuscarvisible; }
            set { popupbuscarvisible = value; OnPropertyChanged("PopupBuscarVisible"); }
        }

        /// <summary>
        /// Any value above zero also turns MostrarAlertas on; zero or a negative count turns it
        /// off, so the alert badge follows the count.
        /// </summary>
        int cantalertas;
        public int CantAlertas
        {
            get { return cantalertas; }
            set
            {
                cantalertas = value;
                if (value>0)
                {
                    MostrarAlertas = true;
                }
                else
                {
                    MostrarAlertas = false;
                }
                OnPropertyChanged("CantAlertas");
            }
        }

        bool mostrarAlertas;
        public bool MostrarAlertas
        {
            get { return mostrarAlertas; }
            set { mostrarAlertas = value; OnPropertyChanged("MostrarAlertas"); }
        }

        public bool IsAndroid => Device.RuntimePlatform == "Android";

        /// <summary>
        /// Page that receives the title-bar text; the two-argument constructor sets it, and tile
        /// binding calls into it.
        /// </summary>
        public StoreCheckPage ObjPage;
        #region Comandos
        public ICommand CancelPopupCommand { get; private set; }
        public ICommand BuscarPopupCommand { get; private set; }
        public ICommand HistoricoAlertasCommand { get; private set; }
        private ObservableCollection<Categories> _categories = new ObservableCollection<Categories>();
        public ObservableCollection<Categories> Categories
        {
            get { return _categories; }
            set { _categories = value; OnPropertyChanged("Categories"); }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// Only prepares commands and the screen name and records the current page; no data is
        /// loaded until an interview id is supplied.
        /// </summary>
        public StoreCheckViewModel() //El constructor actúa como constructor principal al inicio de la pagina antes de conocer el Interviewid
        {
            RowHeight = 80;
            BuscarPopupCommand = new Command(MT_BuscarPopupCommand);
            CancelPopupCommand = new Command(MT_CancelarPopupCommand);
            HistoricoAlertasCommand = new Command(MT_AlertasPopupCommand);
            _NombrePantalla = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle);

            App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle); //CALCULA LA PAGINA ACTUAL, ESTA SE PARA ENVIAR EL QUERYREQUEST
        }

        /// <summary>
        /// Starts the first refresh without awaiting it, so construction returns before the
        /// services answer.
        /// </summary>
        public StoreCheckViewModel(StoreCheckPage PaginaSC, string interviewId)
        {
            RowHeight = 80;
            ObjPage = PaginaSC;
            PopupBuscarVisible = false;
            Interviewid = interviewId;
            BuscarPopupCommand = new Command(MT_BuscarPopupCommand);
            CancelPopupCommand = new Command(MT_CancelarPopupCommand);
            HistoricoAlertasCommand = new Command(MT_AlertasPopupCommand);

            Mt_RefrescarDatos();
        }
        #endregion Constructors
        /// <summary>
        /// Does nothing when there are no alerts. Alerts are fetched only once per refresh, and the
        /// popup is pushed only when no modal page is open, so repeated taps do not stack popups.
        /// </summary>
        async void MT_AlertasPopupCommand(object obj)
        {
            try
            {
                if (CantAlertas>0)
                {
                    if (!AlertasConsultada)
                    {
                        await ConsultarAlertas();
                    }

                    if (Navegacion.ModalStack.Count == 0)
                    {
                        var popupAlertas = new Views.Popups.PopupAlertasPage(Navegacion, Interviewid);
                        await Navegacion.PushModalAsync(popupAlertas);
                    } 
                }
               
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Reuses the request built by the last refresh. The flag is set only after the service
        /// call finishes and only when a connection check passes, so an offline attempt can be
        /// retried.
        /// </summary>
        public async Task ConsultarAlertas()
        {
            if (DNUtils.ValidarConexion())
            {
                using (UserDialogs.Instance.Loading($"Consultando Alertas de la Interview No. {Interviewid}", null, null, true, MaskType.Black))
                {
                    Consulta_StoreCheck_AlertaAPI CallRest = new Consulta_StoreCheck_AlertaAPI();
                    await CallRest.PostInfo(_objRequest);
                    AlertasConsultada = true;
                }
            }
        }
        /// <summary>
        /// Built by each refresh with the interview filter added, then shared by the alert and
        /// gallery fetches.
        /// </summary>
        QueryRequest _objRequest;
        /// <summary>
        /// Returns "OK" on success or after a rejected id, or the exception message on failure.
        /// When EsNotificacion is true and the load succeeds, the interview is reported back as
        /// notified.
        /// </summary>
        public async Task<string> Mt_RefrescarDatos(bool EsNotificacion = false)
        {
            //EsNotificacion SE USA PARA SABER SI EL EVENTO LO DISPARÓ UNA NOTIFICACION PUSH, SI SI, AL FINAL SE ENVIA UN CALLBACK, PARA EVITAR LOOP INFINITO

            if (Interviewid.Length > 10)
            {
                // Interview ids longer than ten characters stop the refresh here, with no request
                // built and no services called.
                DNUtils.Mensaje("Número de interview no válido para consulta");
                return "OK";
            }
            _objRequest = await DNUtils.MT_CreaQueryRequest(new List<TB_Filtro>(), _NombrePantalla);
            var MetaInterviewid = new Dictionary<string, object> { { "interviewid", Interviewid } };
            EntityDto Interview = new EntityDto { Meta = MetaInterviewid };
            _objRequest.Filters.Add(Interview);

            try
            {
                // Reset before the service calls; any other value found afterwards is shown to the
                // user in place of binding the data.
                App.MensajeGlobal = "OK";

                if (DNUtils.IsConnected())
                {
                    // A new interview invalidates the earlier gallery and alert fetches, so both
                    // are fetched again on next use.
                    GaleriaConsultada = false;
                    AlertasConsultada = false;
                   
                    using (UserDialogs.Instance.Loading($"Consultando Detalle {Interviewid}", null, null, true, MaskType.Black))
                    {
                        Consulta_StoreCheck_NotasAPI CallRest = new Consulta_StoreCheck_NotasAPI();
                        Consulta_StoreCheck_ItemsAPI ObjConsultaItems = new Consulta_StoreCheck_ItemsAPI();
                        Consulta_StoreCheck_PdvInfoAPI ObjConsultaPdvInfoAPI = new Consulta_StoreCheck_PdvInfoAPI();
                        // The notes, items and point-of-sale services are called in sequence, then
                        // the breadcrumb is updated with the same request.
                        await CallRest.PostInfo(_objRequest);
                        await ObjConsultaItems.PostInfo(_objRequest);
                        await ObjConsultaPdvInfoAPI.PostInfo(_objRequest);
                        await App.DbUtiles.MT_ActualizaBreadCrumb_Filtrado(_objRequest, false);
                    }
                        
                }
                else
                {
                    DNUtils.Notificar("No hay conexión a internet. Verifique su red de datos..", 5);

                }

                // Read from local storage whether or not the services ran, so offline the alert
                // count comes from previously saved data.
                var pdvInfo = App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().FirstOrDefault();
                if (pdvInfo != null)
                {
                    CantAlertas = pdvInfo.Alertas;
                }
                else
                {
                    CantAlertas = 0;
                }
                if (App.MensajeGlobal == "OK")
                {
                    Mt_BindDataTiles();

                    if (EsNotificacion)
                    {
                        var objNotificacion = new NotificacionesAPI();                        
                        // The interview id must be numeric here; a non-numeric id throws and is
                        // returned as the error message.
                        objNotificacion.InterviewNotificada(Convert.ToInt64(Interviewid));
                    }
                }
                else
                {
                    DNUtils.Mensaje(App.MensajeGlobal);
                }
            }
            catch(Exception ex)
            {
                Console.Write(ex.Message);
                return ex.Message.ToString();
            }
            return "OK";
        }

        bool GaleriaConsultada;
        bool AlertasConsultada;
        public async Task ConsultarGalleria()
        {
            if (DNUtils.ValidarConexion() && !GaleriaConsultada)
            {
                using (UserDialogs.Instance.Loading($"Consultando Galería {Interviewid}", null, null, true, MaskType.Black))
                {
                    // The flag is set before the await, so a second call made while the request is
                    // pending does not start another fetch.
                    GaleriaConsultada = true;
                    Consulta_StoreCheck_GaleriaAPI CallRest = new Consulta_StoreCheck_GaleriaAPI();
                    await CallRest.PostInfo(_objRequest);
                }
            }
        }

        /// <summary>
        /// Rebuilds the item list, the iOS row height, the saved channel filter, the title bar and
        /// the single tile category from local tables.
        /// </summary>
        void Mt_BindDataTiles()
        {
            try
            {
                List<TB_StoreCheck_Items> oListaItems = App.DbUtiles.GetTB_StoreCheck_ItemsAlertas(false);

                if (oListaItems?.Count > 0)
                {
                    TBStoreCheck_Items = new ObservableCollection<TB_StoreCheck_Items>(oListaItems);

                    //Calcular el alto del Grid para que abarque el texto completo varias líneas
                    if (Device.RuntimePlatform == "iOS")
                    {
                        // Picks the longest Item text with an empty-string seed; on equal lengths
                        // the later item wins.
                        var maxItem = tb_StoreCheck_Items.Aggregate("", (max, cur) => max.Length > cur.Item.Length ? max : cur.Item); //busca el texto mas largo
                        if (maxItem.Length > 0)
                        {
                            // Integer division gives 18 units per full 30 characters: 95
                            // characters give 3 × 18 = 54, which stays under the default 80; 150
                            // characters give 90, which replaces it.
                            int altoCalculado = maxItem.Length / 30 * 18;
                            // The row height only grows within this instance; a shorter text later
                            // never lowers it.
                            if (rowHeight < altoCalculado)
                            {
                                RowHeight = altoCalculado;
                            }
                        }
                    }
                }
                else
                {
                    TBStoreCheck_Items = new ObservableCollection<TB_StoreCheck_Items>();
                }
               

                Cargado = true;
                // Uses the row with id 1, or a placeholder named "No hay datos" so the title bar
                // still has text.
                var pdvInfo = App.DbUtiles.GetTB_StoreCheck_PDVInfoById(1) ?? new TB_StoreCheck_PDVInfo() { Nombre = "No hay datos" };
                var FiltroCanal = App.DbUtiles.GetFiltrosAll().Where(p => p.Name == pdvInfo.Canal).FirstOrDefault();
                if (FiltroCanal != null)
                { 
                    // The channel filter whose Name matches the point-of-sale channel is stored
                    // for later use, or cleared when none matches.
                    Application.Current.Properties["CanalStoreCheckTitulo"] = FiltroCanal;                
                }
                else
                {                         
                    Application.Current.Properties["CanalStoreCheckTitulo"] = null;
                }
                
                // The save is not awaited, so binding continues while properties are written.
                Application.Current.SavePropertiesAsync();
                // The subtitle reads "enrejado | canal | ciudad" with each part trimmed; a null
                // part leaves an empty segment.
                ObjPage.MT_ActBarra(pdvInfo.Nombre, Interviewid, $"{pdvInfo.Enrejado?.Trim()} | {pdvInfo.Canal?.Trim()} | {pdvInfo.Ciudad?.Trim()}");
                _categories.Clear();

                var _catId = 1;
                List<TB_StoreCheck_Notas> ListaNotasAll = App.DbUtiles.GetTB_StoreCheck_NotasAll();

                if (ListaNotasAll!=null)
                {                    
                    // The field is replaced directly with one category whose title is hidden, so
                    // the change notification is raised by hand below. When the notes list is
                    // null, the collection cleared above stays empty.
                    _categories = new ObservableCollection<Categories>
                    {
                        new Categories
                        {
                            Name = "",
                            TituloVisible=false,
                            Id = _catId,
                            CategoryItem = GetCatItem(ListaNotasAll)
                        }
                    };
                    OnPropertyChanged("Categories");
                }
            }
            catch (Exception e) { 
                Console.Write(e.Message);
            }
        }
        /// <summary>
        /// Maps each note to a tile: a non-numeric id or value becomes 0, and all tiles share
        /// category 1. An exception stops the loop, and the tiles mapped so far are returned.
        /// </summary>
        List<CategoryItems> GetCatItem(List<TB_StoreCheck_Notas> _ListaTiles)
        {
            List<CategoryItems> ItemCatList = new List<CategoryItems>();
            var catId = 1;
            try
            {
               
                foreach (var Elemento in _ListaTiles)
                {
                    ItemCatList.Add(new CategoryItems()
                    {
                        Id = DNUtils.IsNumeric(Elemento.Id) ? Convert.ToInt32(Elemento.Id) : 0,
                        ItemName = DNUtils.FirstCharToUpper(Elemento.Name),
                        ItemValue = DNUtils.IsNumeric(Elemento.Value) ? Convert.ToDecimal(Elemento.Value) : 0,
                        CatId = catId,
                        ImageUrl = "",
                        ImageColor = Elemento.Color,
                        TextColor = "White",
                        ImageWidthRequest = 80,
                        ImageHeightRequest = 70,
                        FontSizeName = 13,
                        FontSizeValue = 24
                    });
                }
               
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }

            return ItemCatList;
        }

        /// <summary>
        /// Clears the search text so the popup opens empty the next time.
        /// </summary>
        void MT_CancelarPopupCommand(object obj)
        {
            InterviewIdBuscar = "";
            PopupBuscarVisible = false;
        }

        /// <summary>
        /// The search text is copied into Interviewid even when empty, but a refresh runs only for
        /// a non-empty id.
        /// </summary>
        async void MT_BuscarPopupCommand(object obj)
        {
            try
            {
                PopupBuscarVisible = false;
                Interviewid = InterviewIdBuscar;
                if (!string.IsNullOrEmpty(Interviewid))
                {
                    await Mt_RefrescarDatos();
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
