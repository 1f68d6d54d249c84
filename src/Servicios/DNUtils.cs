/*
 * Static helpers shared by the service classes. They check whether a reply looks like JSON, check
 * connectivity, show alerts and toasts, parse numbers, and change a string's letter case.
 * MT_CreaQueryRequest is the main path. It turns the stored screen filters into a QueryRequest,
 * adds a ReportName entry and, for the three dashboard screens, the device coordinates from
 * ObtenerPosicionActual. ObtenerPosicionActual keeps the last position and its time in
 * Application.Current.Properties, so fixes are reused across calls and app restarts. Page 1 with
 * 200 rows is the default when no pagination filter is given.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Acr.UserDialogs;
using StoreExecution.Models;
using Plugin.Geolocator.Abstractions;



namespace StoreExecution.Servicios
{
    public static class DNUtils
    {

        /// <summary>
        /// Only a rough check: the text must be non-blank and contain "{". "Error de servidor"
        /// returns false, "[1,2]" returns false, and any text with a brace returns true.
        /// </summary>
        public static bool ValidarJson(string json)
        {
            if (!string.IsNullOrEmpty(json?.Trim()) && json.Trim().Contains("{")) { return true; }
                    
            return false;
        }

        /// <summary>
        /// Counts reported connection types; zero means no network of any kind.
        /// </summary>
        public static bool IsConnected()
        {
            if (CrossConnectivity.Current.ConnectionTypes.Count() == 0)
            { return false; }
            else return true;
        }


        /// <summary>
        /// Uses the plugin's IsConnected flag and shows a blocking alert when it is false, so
        /// callers only need to stop on a false return.
        /// </summary>
        public static bool ValidarConexion()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                Mensaje("No hay conexión a internet. Verifique su red de datos");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Shows a toast for the given number of seconds, 5 by default, on a fixed RGB background.
        /// </summary>
        public static void Notificar(string mensaje, int segundos = 5)
        {
            var toastConfig = new ToastConfig($"{mensaje}");
            toastConfig.SetDuration(TimeSpan.FromSeconds(segundos));
            toastConfig.SetBackgroundColor(System.Drawing.Color.FromArgb(12, 131, 193));
            UserDialogs.Instance.Toast(toastConfig);
        }

        public static void Mensaje(string mensaje)
        {
            // Adds a closing period when missing: "Sin datos" becomes "Sin datos.". A null message
            // throws at EndsWith.
            if (!mensaje.EndsWith(".")) mensaje = $"{mensaje}.";
            var Info = new AlertConfig()
            {
                Message = mensaje,
                Title = "Store Execution"
            };
            UserDialogs.Instance.Alert(Info);
        }

        public static string GetServerPath()
        {

            // The comparison is exact and case-sensitive, so any value other than "DEBUG" selects
            // the second address.
            if (App.DNSettings.P_Environment == "DEBUG")
            {
                return "https://qa.server.example/";
            }
            else
            {
                return "https://pr.server.example/";
            }

        }

        /// <summary>
        /// Returns the cached position when it is at most 15 minutes old, and otherwise asks the
        /// device for a new fix. It returns null when geolocation is unavailable or disabled.
        /// </summary>
        private static async Task<Position> ObtenerPosicionActual()
        {
            if (CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled)
            {
                DateTime HoraActual = DateTime.Now;
                DateTime? HoraUbicacion = null;
                Position posicionActual = null;
                if (Application.Current.Properties.ContainsKey("HoraUbicacion"))
                {
                    HoraUbicacion = (Application.Current.Properties["HoraUbicacion"] as DateTime?);
                }
                else
                {
                    // On first use the stored time is now, but the local time is set 20 minutes
                    // back. The difference then exceeds 15 minutes and a fresh fix is forced.
                    Application.Current.Properties["HoraUbicacion"] = DateTime.Now;
                    HoraUbicacion = DateTime.Now.AddMinutes(-20);
                }

                if (Application.Current.Properties.ContainsKey("PosicionActual"))
                {
                    posicionActual = (Application.Current.Properties["PosicionActual"] as Position);
                }

                // Example: a cached fix from 10:00 is reused at 10:10 (10 minutes) but refreshed
                // at 10:16 (16 minutes). A missing cached position always triggers a refresh.
                if (((HoraActual.Subtract((DateTime)HoraUbicacion)).TotalMinutes) > 15 || posicionActual == null)
                {
                    var locator = CrossGeolocator.Current;
                    // 50 metres of accuracy and a 15-second timeout; a timeout error escapes to
                    // the caller.
                    locator.DesiredAccuracy = 50;
                    posicionActual = await locator.GetPositionAsync(TimeSpan.FromSeconds(15));
                    Application.Current.Properties["PosicionActual"] = posicionActual;
                    Application.Current.Properties["HoraUbicacion"] = DateTime.Now;
                }

                // Saves the position and time to persistent storage, so the cache lasts beyond
                // this app session.
                await Application.Current.SavePropertiesAsync();

                return posicionActual;
            }
            else
            {
                return null;
            }

        }

    

        #region "Validar Repsuesta"

		/// <summary>
		/// Extension method. Empty or null returns false, and anything Convert.ToDecimal rejects
		/// under the current culture returns false. Whether "1,5" counts as a number therefore
		/// depends on the device locale.
		/// </summary>
		public static bool IsNumeric(this string nota)
		{
			try
			{
				if (!string.IsNullOrEmpty(nota))
				{
					decimal s = Convert.ToDecimal(nota);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

        /// <summary>
        /// Like IsNumeric, but for 32-bit integers. "3000000000" overflows and returns false, and
        /// "1.5" returns false.
        /// </summary>
        public static bool IsInt(string nota)
        {
            try
            {
                if (!string.IsNullOrEmpty(nota))
                {
                    int s = Convert.ToInt32(nota);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Builds the request from the stored filters. It changes the caller's filter objects: a
        /// null or empty Type becomes "0".
        /// </summary>
        public static async Task<QueryRequest> MT_CreaQueryRequest(this List<TB_Filtro> _ListaFiltros, string _NombrePantalla)
        {
            QueryRequest ObjRequest = new QueryRequest();

            if (_ListaFiltros != null)
            {
                foreach (TB_Filtro OFiltro in _ListaFiltros)
                {
                    if (string.IsNullOrEmpty(OFiltro.Type)) { OFiltro.Type = "0"; }

                    // The "paginado" entry supplies paging only and adds no filter. If several
                    // appear, the last one wins.
                    if (OFiltro.Type == "paginado")
                    {
                        ObjRequest.Page = OFiltro.Pagina;
                        ObjRequest.PageSize = OFiltro.CantidadRegistros;
                    }
                    else if (IsNumeric(OFiltro.Type))
                    {
                        ObjRequest.Filters.Add(new EntityDto() { Id = OFiltro.Id, Type = Convert.ToInt32(OFiltro.Type), Name = "", Nivel = OFiltro.Nivel });
                    }

                }
            }

            // Updates an existing ReportName entry, or adds one, so the request carries exactly
            // one report name set to the screen name.
            if (ObjRequest.Filters.FirstOrDefault(f => f.Meta.ContainsKey("ReportName")) != null)
            {
                ObjRequest.Filters.FirstOrDefault(f => f.Meta.ContainsKey("ReportName")).Meta["ReportName"] = _NombrePantalla;
            }
            else
            {
                ObjRequest.Filters.Add(Mt_CreaMeta("ReportName", _NombrePantalla));
            }

            var idPantNotas = App.DbUtiles.MT_GetOrdenPantalla((int)TipoPantallaEnum.Tablero_Notas);
            var idPantRutas = App.DbUtiles.MT_GetOrdenPantalla((int)TipoPantallaEnum.Tablero_Rutas);
            var idPantAudit = App.DbUtiles.MT_GetOrdenPantalla((int)TipoPantallaEnum.Tablero_Auditorias);

            // Location is added only when the screen name equals the order id stored for the
            // notes, routes or audits dashboard.
            if(_NombrePantalla == idPantNotas || _NombrePantalla == idPantRutas || _NombrePantalla == idPantAudit){
                    
                Position posicionActual = await ObtenerPosicionActual();
                if (posicionActual != null)
                {
                    // Invariant culture gives a dot decimal separator, for example "-74.08",
                    // whatever the device locale.
                    ObjRequest.Filters.Add(Mt_CreaMeta("Longitud", posicionActual.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    ObjRequest.Filters.Add(Mt_CreaMeta("Latitud", posicionActual.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }

            }

            // No paging filter leaves Page at 0, so the request falls back to page 1 with 200
            // rows.
            if (ObjRequest.Page == 0)
            {
                ObjRequest.Page = 1;
                ObjRequest.PageSize = 200;
            }

            ObjRequest.EstudioId = App.DNSettings.P_EstudioId;

            return ObjRequest;
        }


        /// <summary>
        /// Wraps one key and value in an EntityDto whose only data is Meta, which is how ReportName
        /// and the coordinates travel as filters.
        /// </summary>
        public static EntityDto Mt_CreaMeta(string _nombre, string _valor)
        {
            try
            {
                Dictionary<string, object> ObjMeta = new Dictionary<string, object>
                        {
                            { _nombre, _valor}
                        };
                return new EntityDto() { Meta = ObjMeta };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Trims, then upper-cases the first character and lower-cases the rest: "  hOLA mundo "
        /// becomes "Hola mundo". Null, empty or whitespace-only input is returned unchanged and
        /// untrimmed.
        /// </summary>
        public static String FirstCharToUpper(this String input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                input = input.Trim();
                switch (input)
                {
                    case null: throw new ArgumentNullException(nameof(input));
                    case "": throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                    default: return input.First().ToString().ToUpper() + input.ToLower().Substring(1);
                }
            }
            return input;
        }

    }
}
