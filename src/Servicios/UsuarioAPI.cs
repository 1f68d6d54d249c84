/*
 * Fetches the signed-in user's login data from a shared URL using a token.
 */
using StoreExecution.Code;
using StoreExecution.Models.RequestModels.RequestLOGIN;
using System;
using System.Threading.Tasks;

namespace StoreExecution.Servicios
{
    public class UsuarioAPI : BaseAPI
    {
        #region Constructor
        public UsuarioAPI()
        {
            #region Carga
            #endregion
        }
        #endregion

        #region Variables

        /// <summary>
        /// Static, so setting UrlUser changes the address for every instance.
        /// </summary>
        private static string urlUser = RutasEstaticas.RutaLogin;
        public static String UrlUser { get => urlUser; set => urlUser = value; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the request or parsing throws, after writing the message to the
        /// console.
        /// </summary>
        public async Task<RequestLogin> GetUserInfo(String tokenId)
        {
            RequestLogin _Result = null;
            try
            {
                _Result = RequestLogin.FromJson(await Get(UrlUser, tokenId));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
            return _Result;
        }

        #endregion
    }
}
