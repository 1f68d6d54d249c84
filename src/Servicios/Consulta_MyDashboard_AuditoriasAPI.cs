/*
 * Fetches audit dashboard data for one screen type and stores it in the local database through
 * App.DbUtiles. The constructor copies the user token and the endpoint setting once, so the values
 * in place at construction are the ones each post uses. PostMy_dashboard_AuditoriasInfo clears the
 * screen's table for the first page, posts the query and passes a non-empty result to
 * Mt_PersisteMy_Dashboard_Auditorias for insertion, so later pages add to what earlier pages
 * stored. Problems with the response are shown to the user through App.MensajeGlobal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using StoreExecution.Models;
using StoreExecution.Models.RequestModels.TABLEROGESTIONAUDITORIAS;

namespace StoreExecution.Servicios
{
    public class Consulta_MyDashboard_AuditoriasAPI : BaseAPI
    {
        private string _tokenId;
        private string _Result;
        private string UrlServicio;
        private TipoPantallaEnum tipoPantalla;

        public Consulta_MyDashboard_AuditoriasAPI(TipoPantallaEnum objtipopantalla)
        {
            this.tipoPantalla = objtipopantalla;
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlMy_DashBoard_Notas_Auditorias;
        }

        public async Task<string> PostMy_dashboard_AuditoriasInfo(QueryRequest _objRequest)
        {
            try
            {
                // Page 1 starts a fresh query and clears this screen's rows before the post. A
                // request for page 2 keeps page 1's rows and adds its own.
                bool refrescar = _objRequest.Page == 1;

                if (refrescar)
                {
                    App.DbUtiles.LimpiarTB_MyDashboard_Auditorias(this.tipoPantalla);
                }

                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                // A null, empty or literal "Error de servidor" result skips parsing and goes to
                // the message branch below.
                if (_Result != null &&  !string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    Request_My_Dashborad_Auditorias _objCOnsulta = Request_My_Dashborad_Auditorias.FromJson(_Result.ToString());
                    if (_objCOnsulta?.Result != null)
                    {
                        // A Result that turns into an empty string clears the table even on later
                        // pages. A null Result clears it only on page 1, where it was already
                        // cleared before the post.
                        if (_objCOnsulta?.Result.ToString() != "")
                        {
                            Mt_PersisteMy_Dashboard_Auditorias(_objCOnsulta, refrescar);

                        }else{
                          
                                App.DbUtiles.LimpiarTB_MyDashboard_Auditorias(this.tipoPantalla);
                          
                        }
                    }
                    else
                    {
                        if (refrescar)
                        {
                            App.DbUtiles.LimpiarTB_MyDashboard_Auditorias(this.tipoPantalla);
                        }  
                    }
                    return "OK";
                }
                else
                {
                    // An empty result and a result containing "Error" each set their own user
                    // message, and any other result leaves the message unchanged. Every one of
                    // these paths still returns "OK", so callers see the problem only through
                    // App.MensajeGlobal.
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
                // An exception from the post, the parse or the database is returned as its message
                // text instead of "OK".
                return ex.Message.ToString();
            }
            return "OK";
        }

        /// <summary>
        /// Inserts the whole Auditorias section in one call when it has a list, clearing again
        /// first on page 1. Exceptions are only written to the console, so this returns "OK" even
        /// when the insert fails.
        /// </summary>
        string Mt_PersisteMy_Dashboard_Auditorias(Request_My_Dashborad_Auditorias _ObjConsulta, bool refrescar)
        {
            try
            {
                if (_ObjConsulta.Result.Auditorias.List != null)
                {
                    if (refrescar)
                    { 
                        App.DbUtiles.LimpiarTB_MyDashboard_Auditorias(this.tipoPantalla);
                    }
                    App.DbUtiles.Mt_Insert_TB_MyDashboard_Auditorias_List(_ObjConsulta.Result.Auditorias, this.tipoPantalla);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return "OK";
        }
    }
}
