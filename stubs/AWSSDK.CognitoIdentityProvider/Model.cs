// Stand-in for AWSSDK.CognitoIdentityProvider: the request and answer models of the calls the sign-in uses.
using System.Collections.Generic;

namespace Amazon.CognitoIdentityProvider.Model
{
    public class InitiateAuthRequest
    {
        public AuthFlowType AuthFlow { get; set; }
        public string ClientId { get; set; }
        public Dictionary<string, string> AuthParameters { get; set; }
    }

    /// <summary>
    /// Only AuthenticationResult is kept, whereas the library's response also carries
    /// ChallengeName, ChallengeParameters and Session.
    /// </summary>
    public class InitiateAuthResponse
    {
        public AuthenticationResultType AuthenticationResult { get; set; }
    }

    public class AuthenticationResultType
    {
        public string IdToken { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
    }

    public class ForgotPasswordRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
    }

    public class ConfirmForgotPasswordRequest
    {
        public string ClientId { get; set; }
        public string Username { get; set; }
        public string ConfirmationCode { get; set; }
        public string Password { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string AccessToken { get; set; }
        public string PreviousPassword { get; set; }
        public string ProposedPassword { get; set; }
    }

    /// <summary>A pool user; the app only holds it as a property type.</summary>
    public class UserType { }
}
