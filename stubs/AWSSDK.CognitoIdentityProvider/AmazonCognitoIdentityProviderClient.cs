// Stand-in for AWSSDK.CognitoIdentityProvider: the client, a plain HTTP JSON client of the sign-in routes of stubs/Server (Cognito's X-Amz-Target protocol).
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public interface IAmazonCognitoIdentityProvider
    {
        Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request);
        Task ForgotPasswordAsync(ForgotPasswordRequest request);
        Task ConfirmForgotPasswordAsync(ConfirmForgotPasswordRequest request);
        Task ChangePasswordAsync(ChangePasswordRequest request);
    }

    public class AuthFlowType : ConstantClass
    {
        public static readonly AuthFlowType USER_PASSWORD_AUTH = new AuthFlowType("USER_PASSWORD_AUTH");
        public static readonly AuthFlowType REFRESH_TOKEN_AUTH = new AuthFlowType("REFRESH_TOKEN_AUTH");
        public AuthFlowType(string value) : base(value) { }
    }

    /// <summary>
    /// Sends each call as Cognito does (POST, X-Amz-Target: AWSCognitoIdentityProviderService.Action, JSON body) to the endpoint
    /// named by AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER; error answers become AmazonServiceExceptions with Cognito's code.
    /// </summary>
    public class AmazonCognitoIdentityProviderClient : IAmazonCognitoIdentityProvider
    {
        static readonly HttpClient Http = new HttpClient();
        readonly string _endpoint;

        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region)
        {
            // The credentials and region are ignored, and the address comes only from this
            // variable. When the variable is unset, requests have no address and sending fails,
            // whereas the real client builds its endpoint from the region.
            _endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER");
        }

        public async Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request)
        {
            var parametros = new JsonObject();
            foreach (var kv in request.AuthParameters) parametros[kv.Key] = kv.Value;
            var r = await Enviar("InitiateAuth", new JsonObject
            {
                ["AuthFlow"] = request.AuthFlow.Value,
                ["ClientId"] = request.ClientId,
                ["AuthParameters"] = parametros
            }).ConfigureAwait(false);
            // An answer without AuthenticationResult, as Cognito gives for a challenge, ends in a
            // NullReferenceException here, whereas the real client returns a response naming the
            // challenge.
            var a = r["AuthenticationResult"];
            return new InitiateAuthResponse
            {
                AuthenticationResult = new AuthenticationResultType
                {
                    IdToken = (string)a["IdToken"],
                    AccessToken = (string)a["AccessToken"],
                    RefreshToken = (string)a["RefreshToken"],
                    ExpiresIn = (int)a["ExpiresIn"]
                }
            };
        }

        public Task ForgotPasswordAsync(ForgotPasswordRequest request)
        {
            return Enviar("ForgotPassword", new JsonObject { ["ClientId"] = request.ClientId, ["Username"] = request.Username });
        }

        public Task ConfirmForgotPasswordAsync(ConfirmForgotPasswordRequest request)
        {
            return Enviar("ConfirmForgotPassword", new JsonObject
            {
                ["ClientId"] = request.ClientId,
                ["Username"] = request.Username,
                ["ConfirmationCode"] = request.ConfirmationCode,
                ["Password"] = request.Password
            });
        }

        public Task ChangePasswordAsync(ChangePasswordRequest request)
        {
            return Enviar("ChangePassword", new JsonObject
            {
                ["AccessToken"] = request.AccessToken,
                ["PreviousPassword"] = request.PreviousPassword,
                ["ProposedPassword"] = request.ProposedPassword
            });
        }

        async Task<JsonNode> Enviar(string accion, JsonObject cuerpo)
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, _endpoint);
            req.Headers.Add("X-Amz-Target", "AWSCognitoIdentityProviderService." + accion);
            req.Content = new StringContent(cuerpo.ToJsonString(), Encoding.UTF8, "application/x-amz-json-1.1");
            using var resp = await Http.SendAsync(req).ConfigureAwait(false);
            string texto = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            JsonNode json = null;
            try { json = string.IsNullOrWhiteSpace(texto) ? null : JsonNode.Parse(texto); } catch (JsonException) { }
            if (resp.IsSuccessStatusCode)
                return json;

            string tipo = (string)json?["__type"] ?? resp.StatusCode.ToString();
            string mensaje = (string)json?["message"] ?? texto;
            throw AmazonCognitoIdentityProviderException.Crear(tipo, mensaje, resp.StatusCode);
        }
    }
}
