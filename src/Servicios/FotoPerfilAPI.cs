/*
 * Uploads a profile photo stream as multipart form data with the user's bearer token, and logs an
 * avatar-change entry when the server answers 200 OK.
 */
using StoreExecution.Models;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace StoreExecution.Servicios
{
    public class FotoPerfilAPI
    {

        #region Constructor
        public FotoPerfilAPI()
        {
            #region Carga

            UrlFotoPerfil = App.DNSettings.P_UrlCambiarFotoPerfil;
            #endregion
        }
        #endregion
        #region Variables

        private string UrlFotoPerfil;
        #endregion
        #region Methods

        /// <summary>
        /// Returns false without sending when no upload URL is configured; otherwise returns
        /// whether the status code is a success. The file name includes the current tick count so
        /// repeated uploads get distinct names. Network errors and timeouts surface as exceptions
        /// to the caller.
        /// </summary>
        public async Task<bool> UploadImageAsync(System.IO.Stream image)
        {
            if (!string.IsNullOrEmpty(UrlFotoPerfil))
            {
                string _tokenId = App.CurrentUser.idToken;

                HttpContent fileStreamContent = new StreamContent(image);
                fileStreamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = string.Format("FotoPerfil{0}.jpg", DateTime.Now.Ticks),
                };

                fileStreamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                using (var client = new HttpClient())
                {
                    var cacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                    };
                    client.DefaultRequestHeaders.CacheControl = cacheControl;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _tokenId);
                    // Requests taking longer than one minute are cancelled.
                    client.Timeout = TimeSpan.FromMinutes(1);
                    using (var formData = new MultipartFormDataContent())
                    {
                        formData.Add(fileStreamContent);
                        var response = await client.PostAsync(UrlFotoPerfil, formData);
                        // Only exactly 200 writes the log entry, while any 2xx code makes the
                        // method return true.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            await ActualizaLogAPI.Mt_Post("Cambio Avatar:", "", true);
                        }
                       
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        #endregion

    }
}
