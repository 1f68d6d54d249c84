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
        public string PoolID { get; }
        public string ClientID { get; }
        internal IAmazonCognitoIdentityProvider Provider { get; }

        public CognitoUserPool(string poolID, string clientID, IAmazonCognitoIdentityProvider provider, string clientSecret = null)
        {
            PoolID = poolID;
            ClientID = clientID;
            Provider = provider;
        }
    }

    public class CognitoUserSession
    {
        public string IdToken { get; }
        public string AccessToken { get; }
        public string RefreshToken { get; }
        public DateTime IssuedTime { get; }
        public DateTime ExpirationTime { get; }

        public CognitoUserSession(string idToken, string accessToken, string refreshToken, DateTime issuedTime, DateTime expirationTime)
        {
            IdToken = idToken;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            IssuedTime = issuedTime;
            ExpirationTime = expirationTime;
        }

        public bool IsValid() => DateTime.UtcNow < ExpirationTime;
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

    public class AuthFlowResponse
    {
        public AuthenticationResultType AuthenticationResult { get; }

        public AuthFlowResponse(AuthenticationResultType authenticationResult)
        {
            AuthenticationResult = authenticationResult;
        }
    }

    public class CognitoUser
    {
        readonly IAmazonCognitoIdentityProvider _provider;

        public string UserID { get; }
        public string ClientID { get; }
        public CognitoUserPool UserPool { get; }
        public CognitoUserSession SessionTokens { get; set; }

        public CognitoUser(string userID, string clientID, CognitoUserPool pool, IAmazonCognitoIdentityProvider provider,
            string clientSecret = null, string status = null, string username = null, Dictionary<string, string> attributes = null)
        {
            UserID = userID;
            ClientID = clientID;
            UserPool = pool;
            _provider = provider;
        }

        public async Task<AuthFlowResponse> StartWithSrpAuthAsync(InitiateSrpAuthRequest srpRequest)
        {
            var r = await _provider.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = AuthFlowType.USER_PASSWORD_AUTH,
                ClientId = ClientID,
                AuthParameters = new Dictionary<string, string> { ["USERNAME"] = UserID, ["PASSWORD"] = srpRequest.Password }
            }).ConfigureAwait(false);
            Sesion(r.AuthenticationResult, null);
            return new AuthFlowResponse(r.AuthenticationResult);
        }

        /// <summary>New Id and Access tokens from SessionTokens.RefreshToken, which is kept.</summary>
        public async Task<AuthFlowResponse> StartWithRefreshTokenAuthAsync(InitiateRefreshTokenAuthRequest refreshTokenRequest)
        {
            string refresh = SessionTokens?.RefreshToken;
            if (string.IsNullOrEmpty(refresh))
                throw new NotAuthorizedException("User has not been authenticated. Refresh token is missing.");
            var r = await _provider.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = refreshTokenRequest.AuthFlowType ?? AuthFlowType.REFRESH_TOKEN_AUTH,
                ClientId = ClientID,
                AuthParameters = new Dictionary<string, string> { ["REFRESH_TOKEN"] = refresh }
            }).ConfigureAwait(false);
            Sesion(r.AuthenticationResult, refresh);
            return new AuthFlowResponse(r.AuthenticationResult);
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

        /// <summary>Needs a valid session (after a sign-in).</summary>
        public Task ChangePasswordAsync(string oldPass, string newPass)
        {
            if (SessionTokens == null || !SessionTokens.IsValid())
                throw new NotAuthorizedException("User is not authenticated.");
            return _provider.ChangePasswordAsync(new ChangePasswordRequest
            {
                AccessToken = SessionTokens.AccessToken,
                PreviousPassword = oldPass,
                ProposedPassword = newPass
            });
        }

        void Sesion(AuthenticationResultType r, string refresh)
        {
            if (r == null) return;
            var ahora = DateTime.UtcNow;
            SessionTokens = new CognitoUserSession(r.IdToken, r.AccessToken, r.RefreshToken ?? refresh, ahora, ahora.AddSeconds(r.ExpiresIn ?? 3600));
        }
    }
}
