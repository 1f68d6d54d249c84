/*
 * Fetches the point-of-sale header of a store check and keeps it as the only row in the local PDV
 * info table. PostInfo posts the query and accepts the reply only if it passes
 * DNUtils.ValidarJson. It then reads the result.pdv object field by field with JObject rather than
 * a typed model, builds a TB_StoreCheck_PDVInfo, clears the table and inserts it. Failures of any
 * kind return the exception message, and rejected replies set App.MensajeGlobal.
 */
using System;
using StoreExecution.Models;
using StoreExecution.Models.Request_STORECHECK_PDVINFO;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace StoreExecution.Servicios
{
    public class Consulta_StoreCheck_PdvInfoAPI : BaseAPI
    {
        string _tokenId;
        string _Result;
        string UrlServicio;

        public Consulta_StoreCheck_PdvInfoAPI()
        {
            _tokenId = App.CurrentUser.idToken;
            UrlServicio = App.DNSettings.P_UrlDetalle_PdvInfo;
        }

        public async Task<string> PostInfo(QueryRequest _objRequest)
        {
            try
            {
                _Result = await Post(UrlServicio, _tokenId, _objRequest);

                // ValidarJson checks only that the text contains a brace, so a reply that is not
                // JSON can still reach JObject.Parse, which then throws into the catch.
                if (!string.IsNullOrEmpty(_Result) && _Result != "Error de servidor" && DNUtils.ValidarJson(_Result))
                {
                    JObject _objCOnsulta = JObject.Parse(_Result);
                    var InterviewId = _objCOnsulta["result"]["pdv"]["InterviewId"].ToString();

                    // Alertas is converted first; a missing or non-numeric value throws here
                    // before any row is built.
                    int alertas = Convert.ToInt32(_objCOnsulta["result"]["pdv"]["alertas"].ToString());

                    // Fields read without ?. must be present: a missing PDVId, Nombre,
                    // InterviewId, PDVRefId, latitude or longitude throws and the call returns the
                    // exception message. Fields read with ?. are stored as null when the key is
                    // absent. PdvId and InterviewId must parse as 64-bit integers.
                    TB_StoreCheck_PDVInfo _ObjPdvInfo = new TB_StoreCheck_PDVInfo
                    {
                        PdvId = Convert.ToInt64(_objCOnsulta["result"]["pdv"]["PDVId"].ToString()),
                        Nombre = _objCOnsulta["result"]["pdv"]["Nombre"].ToString(),
                        InterviewId = Convert.ToInt64(_objCOnsulta["result"]["pdv"]["InterviewId"].ToString()),
                        PdvRefId = _objCOnsulta["result"]["pdv"]["PDVRefId"].ToString(),
                        Latitude = _objCOnsulta["result"]["pdv"]["latitude"].ToString(),
                        Longitude = _objCOnsulta["result"]["pdv"]["longitude"].ToString(),
                        Cluster = _objCOnsulta["result"]["pdv"]?["Cluster"]?.ToString(),
                        Enrejado = _objCOnsulta["result"]["pdv"]?["Enrejado"]?.ToString(),
                        Vendedor = _objCOnsulta["result"]["pdv"]?["Vendedor"]?.ToString(),
                        Pais = _objCOnsulta["result"]["pdv"]?["Pais"]?.ToString(),
                        Ciudad = _objCOnsulta["result"]["pdv"]?["Ciudad"]?.ToString(),
                        Region = _objCOnsulta["result"]["pdv"]?["Region"]?.ToString(),
                        Canal = _objCOnsulta["result"]["pdv"]?["Canal"]?.ToString(),
                        Thumbnail = _objCOnsulta["result"]["pdv"]?["thumbnail"]?.ToString(),
                        Gec = _objCOnsulta["result"]["pdv"]?["Gec"]?.ToString(),
                        Alertas = alertas
                    };

                    if (_ObjPdvInfo != null)
                    {
                        // The table is cleared first, so after a successful call the stored PDV is
                        // the one from this response.
                        App.DbUtiles.LimpiarTB_StoreCheck_PDVInfo();
                        App.DbUtiles.Mt_Insert_TB_StoreCheck_PDVInfo(_ObjPdvInfo);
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
    }
}
