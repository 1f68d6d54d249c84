/*
 * Sends authenticated HTTP calls for the service classes that derive from it. Post and Get both
 * build a request that carries the token as a Bearer header, and Post also adds the QueryRequest
 * serialized to JSON. Both pass the request to Mt_Enviar over one shared HttpClient. Any exception
 * and any non-success status collapse into the ErrorServidor string, so callers compare the result
 * to that text instead of catching.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StoreExecution.Models;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Base de los servicios REST: envía el QueryRequest en JSON con el IdToken del usuario (Bearer)
    /// y devuelve el cuerpo de la respuesta, o "Error de servidor" si la llamada falla.
    /// </summary>
    public class BaseAPI
    {
        #region Variables
        /// <summary>
        /// Derived services compare replies to this literal, and ConsultaNotasGlobalesAPI and
        /// ConsultaPDVCantAPI repeat the text inline, so changing it here breaks their check.
        /// </summary>
        public const string ErrorServidor = "Error de servidor";

        /// <summary>
        /// One static client is reused by every instance and call. A call that runs past one minute
        /// throws inside SendAsync, and the catch in Post or Get turns that into ErrorServidor.
        /// </summary>
        private static readonly HttpClient ClienteHttp = new HttpClient { Timeout = TimeSpan.FromMinutes(1) };
        #endregion

        #region Methods
        public async Task<string> Post(string url, string token, QueryRequest objRequest)
        {
            try
            {
                // Mt_Enviar is awaited inside the using, so the request and its content are
                // disposed only after the reply has been read.
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    request.Content = new StringContent(JsonConvert.SerializeObject(objRequest), Encoding.UTF8, "application/json");
                    return await Mt_Enviar(request).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ErrorServidor;
            }
        }

        public async Task<string> Get(string url, string token)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    return await Mt_Enviar(request).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ErrorServidor;
            }
        }

        /// <summary>
        /// A 4xx or 5xx status returns ErrorServidor without reading the body, so server error
        /// details never reach callers. An empty body on a success status comes back as an empty
        /// string.
        /// </summary>
        private static async Task<string> Mt_Enviar(HttpRequestMessage request)
        {
            using (var response = await ClienteHttp.SendAsync(request).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    return ErrorServidor;

                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
        #endregion
    }
}
