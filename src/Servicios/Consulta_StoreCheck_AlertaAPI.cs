/*
 * Fetches the alert detail for a store check and stores it under the interview identifier carried
 * in the request filters. PostInfo posts the query and parses the reply. It then looks for the
 * first filter whose Meta has an "interviewid" key, and only when one exists are the alerts passed
 * to Mt_PersisteTB_StoreCheck_Alertas, which hands the array and the identifier to App.DbUtiles in
 * a single call. Messages for empty or failed responses go to App.MensajeGlobal.
 */
using System;
using System.Collections.Generic;
using StoreExecution.Models;
using StoreExecution.Models.Request_STORECHECK_ALERTAS;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace StoreExecution.Servicios
{
    public class Consulta_StoreCheck_AlertaAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;


        public Consulta_StoreCheck_AlertaAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlDetalle_Alertas;
        }

        public async Task<string> PostInfo(QueryRequest _objRequest)
        {
            // The endpoint is read again from settings on every call, so a change after
            // construction is picked up.
            UrlServicio = App.DNSettings.P_UrlDetalle_Alertas;

            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor")
                {
                    Request_StoreCkeck_Alertas _objCOnsulta = Request_StoreCkeck_Alertas.FromJson(_Result.ToString());

                    // Find returns the first matching filter. Without one, the parsed alerts are
                    // dropped and no message is set.
                    var filtroInterview = _objRequest.Filters.Find(p => p.Meta.ContainsKey("interviewid"));
                    if (filtroInterview != null)
                    {
                        // The Meta value is turned into text so the database layer receives the
                        // identifier as a string.
                        var InterviewID = filtroInterview.Meta["interviewid"].ToString();

                        if (_objCOnsulta?.Result?.Alertas?.List != null)
                        {
                            Mt_PersisteTB_StoreCheck_Alertas(_objCOnsulta.Result.Alertas.List, InterviewID);
                        }
                        else
                        {
                            // Set only when the interview filter exists but the response has no
                            // alert list.
                            App.MensajeGlobal = $"No hay datos de alertas";
                        }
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
        /// Passes the whole array and the interview id to the database layer without clearing
        /// earlier rows first. A database exception is rethrown and becomes PostInfo's returned
        /// message.
        /// </summary>
        void Mt_PersisteTB_StoreCheck_Alertas(List[] list, string interviewid)
        {
            try
            {

                if (list != null)
                {
                    App.DbUtiles.Mt_Insert_TB_StoreCheck_Alertas(list, interviewid);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
