// Stand-in for Amazon.Extensions.CognitoAuthentication: the user pool, the user and its session, over the Cognito client stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.Extensions.CognitoAuthentication
{
    public class CognitoUserPool
    {
        public CognitoUserPool(string poolID, string clientID, IAmazonCognitoIdentityProvider provider)
        {
        }
    }

    public class CognitoUserSession
    {
        public string IdToken { get; }
        public string AccessToken { get; }
        public string RefreshToken { get; }
        public DateTime ExpirationTime { get; }

        /// <summary>
        /// issuedTime is not kept, whereas the library's session exposes it as IssuedTime.
        /// </summary>
        public CognitoUserSession(string idToken, string accessToken, string refreshToken, DateTime issuedTime, DateTime expirationTime)
        {
            IdToken = idToken;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            ExpirationTime = expirationTime;
        }
    }

    /// <summary>The password sign-in request. The stand-in sends the password over TLS (USER_PASSWORD_AUTH) instead of the SRP exchange.</summary>
    public class InitiateSrpAuthRequest
    {
        public string Password { get; set; }
    }

    public class InitiateRefreshTokenAuthRequest
    {
        public AuthFlowType AuthFlowType { get; set; }
    }

    public class CognitoUser
    {
        readonly IAmazonCognitoIdentityProvider _provider;

        public string UserID { get; }
        public string ClientID { get; }
        public CognitoUserSession SessionTokens { get; set; }

        public CognitoUser(string userID, string clientID, CognitoUserPool pool, IAmazonCognitoIdentityProvider provider)
        {
            UserID = userID;
            ClientID = clientID;
            _provider = provider;
        }

        /// <summary>
        /// The library returns an AuthFlowResponse naming any challenge, such as a required new
        /// password. This returns nothing, and an answer with a challenge makes the call throw.
        /// </summary>
        public async Task StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            var r = await _provider.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = AuthFlowType.USER_PASSWORD_AUTH,
                ClientId = ClientID,
                AuthParameters = new Dictionary<string, string> { ["USERNAME"] = UserID, ["PASSWORD"] = srpRequest.Password }
            }).ConfigureAwait(false);
            Sesion(r.AuthenticationResult, null);
        }

        /// <summary>New Id and Access tokens from SessionTokens.RefreshToken, which is kept.</summary>
        public async Task StartWithRefreshTokenAuthAsync(InitiateRefreshTokenAuthRequest refreshTokenRequest)
        {
            string refresh = SessionTokens.RefreshToken;
            var r = await _provider.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = refreshTokenRequest.AuthFlowType,
                ClientId = ClientID,
                AuthParameters = new Dictionary<string, string> { ["REFRESH_TOKEN"] = refresh }
            }).ConfigureAwait(false);
            Sesion(r.AuthenticationResult, refresh);
        }

        public Task ForgotPasswordAsync() =>
            _provider.ForgotPasswordAsync(new ForgotPasswordRequest { ClientId = ClientID, Username = UserID });

        public Task ConfirmForgotPasswordAsync(string confirmationCode, string newPassword) =>
            _provider.ConfirmForgotPasswordAsync(new ConfirmForgotPasswordRequest
            {
                ClientId = ClientID,
                Username = UserID,
                ConfirmationCode = confirmationCode,
                Password = newPassword
            });

        public Task ChangePasswordAsync(string oldPass, string newPass)
        {
            return _provider.ChangePasswordAsync(new ChangePasswordRequest
            {
                AccessToken = SessionTokens.AccessToken,
                PreviousPassword = oldPass,
                ProposedPassword = newPass
            });
        }

        void Sesion(AuthenticationResultType r, string refresh)
        {
            var ahora = DateTime.UtcNow;
            SessionTokens = new CognitoUserSession(r.IdToken, r.AccessToken, r.RefreshToken ?? refresh, ahora, ahora.AddSeconds(r.ExpiresIn));
        }
    }
}
