/*
 * Downloads the dashboard note lists for one screen type and replaces that screen's stored notes
 * with them. Every call to PostMy_Dashboard_NotasInfo first clears the screen's rows through
 * Mt_EliminarRegistros, whatever page is requested, and then posts the query. Each note list that
 * is present is handed to Mt_PersisteMy_Dashboard_Notas, which inserts one row per note. Rows from
 * the second list are flagged so they can be told apart from the first. Errors in the response set
 * App.MensajeGlobal, and exceptions come back as the returned string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS;

namespace StoreExecution.Servicios
{
    public class Consulta_MyDashboard_NotasAPI : BaseAPI
    {
        private string _tokenId;
        private string _Result;
        private string UrlServicio = "";


        /// <summary>
        /// Screen type written into every stored row and used to choose which rows the clear
        /// removes.
        /// </summary>
        TipoPantallaEnum TipoPantalla;

        public Consulta_MyDashboard_NotasAPI(TipoPantallaEnum tipoPantalla)
        {
            this.TipoPantalla = tipoPantalla;
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlMy_DashBoard_Notas;
        }

        public async Task<string> PostMy_Dashboard_NotasInfo(QueryRequest _objRequest, bool isDetalle = false)
        {
            try
            {
                // The clear runs before the post, so a failed or empty response still leaves this
                // screen with no notes.
                Mt_EliminarRegistros();

                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (_Result != null && _Result != "Error de servidor" && _Result != "")
                {
                    RequestMyDashboardNotasInfo _objCOnsulta = RequestMyDashboardNotasInfo.FromJson(_Result.ToString());
                    // The two lists are persisted independently. A response with only NoteList2
                    // stores only flagged rows, and one with neither list leaves the table empty
                    // after the clear.
                    if (_objCOnsulta.Result?.NoteList1?.List != null)
                    {
                        Mt_PersisteMy_Dashboard_Notas(_objCOnsulta.Result.NoteList1.List, false);
                    }
                    if (_objCOnsulta.Result?.NoteList2?.List != null)
                    {
                        Mt_PersisteMy_Dashboard_Notas(_objCOnsulta.Result.NoteList2.List, true);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_Result))
                    {
                        App.MensajeGlobal = "No hay datos para consultar.";
                    }
                    else
                    {
                        if (_Result.Contains("Error"))
                        {
                            App.MensajeGlobal = "No hay conexión a internet. Verifique su red de datos";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }
            return "OK";
        }

        /// <summary>
        /// Maps each note to a TB_MyDashboard_Notas row stamped with _EsICE and the screen type.
        /// Color is trimmed and upper-cased, so " ab12cd " is stored as "AB12CD". A null Color
        /// throws, and the rethrow sends the exception to the caller's catch, where it becomes the
        /// returned message and leaves any notes already inserted in place.
        /// </summary>
        string Mt_PersisteMy_Dashboard_Notas(List[] _ObjConsulta, bool _EsICE)
        {
            try
            {
                if (_ObjConsulta != null)
                {

                    foreach (List Nota in _ObjConsulta)
                    {
                        App.DbUtiles.Mt_Insert_TB_MyDashboard_Notas(new TB_MyDashboard_Notas
                        {
                            Id = Nota.Id.ToString(),
                            Name = Nota.Name,
                            FullName = Nota.FullName,
                            Color = Nota.Color.Trim().ToUpper(),
                            Order = Nota.Order,
                            Value = Nota.Value.ToString(),
                            EsICE = _EsICE,
                            TipoPantalla = this.TipoPantalla

                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return "OK";
        }

        /// <summary>
        /// Clear failures are only written to the console, so the post still runs even when the old
        /// rows could not be removed.
        /// </summary>
        void Mt_EliminarRegistros()
        {
            try
            {
                App.DbUtiles.LimpiarTB_MyDashboard_Notas(this.TipoPantalla);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
