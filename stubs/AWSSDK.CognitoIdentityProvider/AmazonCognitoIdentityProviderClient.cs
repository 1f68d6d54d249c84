// Stand-in for AWSSDK.CognitoIdentityProvider: the client, a plain HTTP JSON client of the sign-in routes of stubs/Server (Cognito's X-Amz-Target protocol).
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentityProvider
{
    public interface IAmazonCognitoIdentityProvider : IDisposable
    {
        Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request, CancellationToken cancellationToken = default);
        Task<ForgotPasswordResponse> ForgotPasswordAsync(ForgotPasswordRequest request, CancellationToken cancellationToken = default);
        Task<ConfirmForgotPasswordResponse> ConfirmForgotPasswordAsync(ConfirmForgotPasswordRequest request, CancellationToken cancellationToken = default);
        Task<ChangePasswordResponse> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken cancellationToken = default);
    }

    public class AuthFlowType : ConstantClass
    {
        public static readonly AuthFlowType USER_PASSWORD_AUTH = new AuthFlowType("USER_PASSWORD_AUTH");
        public static readonly AuthFlowType REFRESH_TOKEN_AUTH = new AuthFlowType("REFRESH_TOKEN_AUTH");
        public AuthFlowType(string value) : base(value) { }
    }

    /// <summary>
    /// Sends each call as Cognito does (POST, X-Amz-Target: AWSCognitoIdentityProviderService.Action, JSON body) to the endpoint
    /// named by AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER (or AWS_ENDPOINT_URL); error answers become the matching exceptions.
    /// </summary>
    public class AmazonCognitoIdentityProviderClient : IAmazonCognitoIdentityProvider
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        readonly string _endpoint;

        public AmazonCognitoIdentityProviderClient(AWSCredentials credentials, RegionEndpoint region)
        {
            _endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER")
                ?? Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
        }

        public async Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request, CancellationToken cancellationToken = default)
        {
            var parametros = new JsonObject();
            foreach (var kv in request.AuthParameters) parametros[kv.Key] = kv.Value;
            var r = await Enviar("InitiateAuth", new JsonObject
            {
                ["AuthFlow"] = request.AuthFlow?.Value,
                ["ClientId"] = request.ClientId,
                ["AuthParameters"] = parametros
            }, cancellationToken).ConfigureAwait(false);
            var a = r["AuthenticationResult"];
            return new InitiateAuthResponse
            {
                AuthenticationResult = a == null ? null : new AuthenticationResultType
                {
                    IdToken = (string)a["IdToken"],
                    AccessToken = (string)a["AccessToken"],
                    RefreshToken = (string)a["RefreshToken"],
                    ExpiresIn = (int?)a["ExpiresIn"],
                    TokenType = (string)a["TokenType"]
                }
            };
        }

        public async Task<ForgotPasswordResponse> ForgotPasswordAsync(ForgotPasswordRequest request, CancellationToken cancellationToken = default)
        {
            await Enviar("ForgotPassword", new JsonObject { ["ClientId"] = request.ClientId, ["Username"] = request.Username }, cancellationToken).ConfigureAwait(false);
            return new ForgotPasswordResponse();
        }

        public async Task<ConfirmForgotPasswordResponse> ConfirmForgotPasswordAsync(ConfirmForgotPasswordRequest request, CancellationToken cancellationToken = default)
        {
            await Enviar("ConfirmForgotPassword", new JsonObject
            {
                ["ClientId"] = request.ClientId,
                ["Username"] = request.Username,
                ["ConfirmationCode"] = request.ConfirmationCode,
                ["Password"] = request.Password
            }, cancellationToken).ConfigureAwait(false);
            return new ConfirmForgotPasswordResponse();
        }

        public async Task<ChangePasswordResponse> ChangePasswordAsync(ChangePasswordRequest request, CancellationToken cancellationToken = default)
        {
            await Enviar("ChangePassword", new JsonObject
            {
                ["AccessToken"] = request.AccessToken,
                ["PreviousPassword"] = request.PreviousPassword,
                ["ProposedPassword"] = request.ProposedPassword
            }, cancellationToken).ConfigureAwait(false);
            return new ChangePasswordResponse();
        }

        async Task<JsonNode> Enviar(string accion, JsonObject cuerpo, CancellationToken ct)
        {
            if (string.IsNullOrEmpty(_endpoint))
                throw new AmazonClientException("No Cognito endpoint: set AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER.");
            using var req = new HttpRequestMessage(HttpMethod.Post, _endpoint);
            req.Headers.Add("X-Amz-Target", "AWSCognitoIdentityProviderService." + accion);
            req.Content = new StringContent(cuerpo.ToJsonString(), Encoding.UTF8, "application/x-amz-json-1.1");
            using var resp = await Http.SendAsync(req, ct).ConfigureAwait(false);
            string texto = await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            JsonNode json = null;
            try { json = string.IsNullOrWhiteSpace(texto) ? null : JsonNode.Parse(texto); } catch (JsonException) { }
            if (resp.IsSuccessStatusCode)
                return json ?? new JsonObject();

            string tipo = (string)json?["__type"] ?? resp.StatusCode.ToString();
            tipo = tipo.Substring(tipo.LastIndexOf('#') + 1);
            string mensaje = (string)(json?["message"] ?? json?["Message"]) ?? texto;
            string requestId = resp.Headers.TryGetValues("x-amzn-RequestId", out var ids) ? string.Join("", ids) : null;
            throw AmazonCognitoIdentityProviderException.Crear(tipo, mensaje, requestId, resp.StatusCode);
        }

        public void Dispose() { }
    }
}
