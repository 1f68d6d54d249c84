using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using System;
using System.Threading.Tasks;

namespace StoreExecution.Servicios
{
    /// <summary>
    /// Autenticación de usuarios contra el grupo de usuarios de Cognito: ingreso, refresco de tokens,
    /// recuperación y cambio de contraseña.
    /// </summary>
    public class AuthAWSCredentials
    {
        #region Constantes
        /// <summary>
        /// Pool, app client and region must belong to the same Cognito user pool; the client id is
        /// used for the pool and again for each user.
        /// </summary>
        private const string PoolId = "us-east-1_Pt7cX2mQa";
        private const string ClientId = "5q1r8k2v9d3m7n4b6c0x1z2a3s";
        private static readonly RegionEndpoint Region = RegionEndpoint.USEast1;
        #endregion

        #region Constructor
        public AuthAWSCredentials()
        {
            #region Carga
            // Anonymous credentials are enough because these calls authenticate through the SRP
            // and refresh-token flows, not through AWS request signing.
            _Provider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), Region);
            _UserPool = new CognitoUserPool(PoolId, ClientId, _Provider);
            #endregion
        }
        #endregion

        #region Variables
        private readonly AmazonCognitoIdentityProviderClient _Provider;
        private readonly CognitoUserPool _UserPool;
        /// <summary>
        /// Set only by ValidateUser, which ChangePassword also goes through; RefreshIdentityToken
        /// depends on it.
        /// </summary>
        private CognitoUser _User;
        #endregion

        #region Methods

        /// <summary>
        /// Valida usuario y contraseña; el usuario devuelto trae los tokens de la sesión (SessionTokens).
        /// </summary>
        public async Task<CognitoUser> ValidateUser(string email, string password)
        {
            // Each call replaces the stored user, so a later refresh acts on the last email
            // validated.
            _User = Mt_CreaUsuario(email);
            await _User.StartWithSrpAuthAsync(new InitiateSrpAuthRequest { Password = password });
            return _User;
        }

        /// <summary>
        /// Obtiene nuevos IdToken y AccessToken con el RefreshToken; actualiza la sesión del usuario validado.
        /// </summary>
        public async Task RefreshIdentityToken(string refreshToken)
        {
            // Refreshing needs an earlier ValidateUser on this same instance.
            if (_User == null)
                throw new Amazon.CognitoIdentityProvider.Model.NotAuthorizedException("User is not authenticated.");

            // The refresh flow reads the refresh token from SessionTokens, so it must be set
            // before the call; the current tokens are carried over.
            _User.SessionTokens = new CognitoUserSession(_User.SessionTokens?.IdToken, _User.SessionTokens?.AccessToken, refreshToken, DateTime.UtcNow, DateTime.UtcNow.AddHours(1));
            await _User.StartWithRefreshTokenAuthAsync(new InitiateRefreshTokenAuthRequest { AuthFlowType = AuthFlowType.REFRESH_TOKEN_AUTH });
        }

        /// <summary>
        /// Envía al correo del usuario el código de verificación para restablecer la contraseña.
        /// </summary>
        public async Task ResetPassword(string email)
        {
            await Mt_CreaUsuario(email).ForgotPasswordAsync();
        }

        /// <summary>
        /// Restablece la contraseña con el código de verificación recibido por correo.
        /// </summary>
        public async Task UpdatePassword(string email, string code, string newPassword)
        {
            // The code is trimmed; the new password is sent exactly as typed.
            await Mt_CreaUsuario(email).ConfirmForgotPasswordAsync(code?.Trim(), newPassword);
        }

        /// <summary>
        /// Cambia la contraseña: valida la contraseña anterior y luego registra la nueva.
        /// </summary>
        public async Task ChangePassword(string userEmail, string oldPwd, string newPwd)
        {
            // Signs in with the old password first because ChangePasswordAsync needs an
            // authenticated session; a wrong old password fails at this step.
            CognitoUser usuario = await ValidateUser(userEmail, oldPwd);
            await usuario.ChangePasswordAsync(oldPwd, newPwd);
        }

        private CognitoUser Mt_CreaUsuario(string email)
        {
            // The email is trimmed; a null email stays null.
            return new CognitoUser(email?.Trim(), ClientId, _UserPool, _Provider);
        }

        #endregion
    }
}
