using StoreExecution.Code;
using StoreExecution.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Registro de actividad del usuario (pantalla visitada y segundos en ella, o evento) en RutasEstaticas.RutaLog.
    /// </summary>
    public class ActualizaLogAPI : BaseAPI
    {
        #region Methods

        /// <summary>
        /// Envía el registro. Nunca lanza excepción: si no hay usuario o falla el envío, el registro se pierde.
        /// </summary>
        /// <param name="pantalla">Pantalla o evento</param>
        /// <param name="tiempo">Segundos en la pantalla ("" para eventos)</param>
        /// <param name="accion">true cuando el registro confirma una acción realizada</param>
        public static async Task Mt_Post(string pantalla, string tiempo, bool accion)
        {
            try
            {
                string _tokenId = App.CurrentUser?.idToken;
                // With no signed-in user nothing is sent, and no error is raised.
                if (string.IsNullOrEmpty(_tokenId))
                    return;

                // Every value is sent as a string filter, with null text as empty. Fecha is local
                // device time with no zone offset, and EstudioId falls back to 0 when settings are
                // missing.
                QueryRequest _objRequest = new QueryRequest
                {
                    Filters = new List<EntityDto>
                    {
                        DNUtils.Mt_CreaMeta("Pantalla", pantalla ?? ""),
                        DNUtils.Mt_CreaMeta("Tiempo", tiempo ?? ""),
                        DNUtils.Mt_CreaMeta("Accion", accion.ToString()),
                        DNUtils.Mt_CreaMeta("Usuario", App.CurrentUser.Usu_Correo ?? ""),
                        DNUtils.Mt_CreaMeta("Fecha", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"))
                    },
                    EstudioId = App.DNSettings?.P_EstudioId ?? 0
                };

                // The response is ignored, including the error text returned by BaseAPI.
                await new ActualizaLogAPI().Post(RutasEstaticas.RutaLog, _tokenId, _objRequest);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion
    }
}
