// Stand-in for Amazon Cognito's user pool: sign-in, refresh, change and reset of passwords, with Cognito's JSON protocol and error codes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace StoreExecution.Server
{
    /// <summary>A mail the pool would have sent (the reset code).</summary>
    public record CorreoEnviado(string Destinatario, string Codigo, string Texto);

    /// <summary>An error answered as Cognito does: HTTP 400 with {"__type","message"}.</summary>
    public class ErrorCognito : Exception
    {
        public string Tipo { get; }
        public ErrorCognito(string tipo, string mensaje) : base(mensaje) { Tipo = tipo; }
    }

    public class ServicioCognito
    {
        readonly Datos _datos;
        readonly ConfigCognito _cfg;
        /// <summary>
        /// Every token is signed with a random HMAC-SHA256 key made for each instance, so tokens
        /// from one instance fail on the next. Cognito signs with RS256 keys that clients can fetch
        /// from the pool's public key set.
        /// </summary>
        readonly SymmetricSecurityKey _clave = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        readonly JsonWebTokenHandler _jwt = new JsonWebTokenHandler();
        /// <summary>
        /// Passwords, refresh tokens, reset codes and failure counts live only in these in-memory
        /// maps, seeded from the passwords in Datos. A new instance starts again from Datos, unlike
        /// a Cognito pool, which keeps its changes.
        /// </summary>
        readonly ConcurrentDictionary<string, string> _claves = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentDictionary<string, (long UsuarioId, DateTime Expira)> _refresh = new ConcurrentDictionary<string, (long, DateTime)>();
        readonly ConcurrentDictionary<string, (string Codigo, DateTime Expira)> _codigos = new ConcurrentDictionary<string, (string, DateTime)>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, (int Fallos, DateTime Hasta)> _intentos = new Dictionary<string, (int, DateTime)>(StringComparer.OrdinalIgnoreCase);
        readonly List<CorreoEnviado> _correos = new List<CorreoEnviado>();

        public ServicioCognito(Datos datos)
        {
            _datos = datos;
            _cfg = datos.Cognito;
            foreach (var u in datos.Usuarios) _claves[u.Correo] = u.Clave;
        }

        public IReadOnlyList<CorreoEnviado> Correos { get { lock (_correos) return _correos.ToList(); } }

        #region Protocol
        /// <summary>Runs one X-Amz-Target action; returns the JSON answer or throws ErrorCognito.</summary>
        public async Task<JsonObject> Ejecutar(string accion, JsonElement cuerpo, string emisor)
        {
            // Only four actions are served and any other target gets UnknownOperationException,
            // while Cognito's user pool API has many more actions.
            switch (accion)
            {
                case "InitiateAuth": return IniciarSesion(cuerpo, emisor);
                case "ForgotPassword": return OlvidoClave(cuerpo);
                case "ConfirmForgotPassword": return ConfirmarClave(cuerpo);
                case "ChangePassword": return await CambiarClave(cuerpo);
                default: throw new ErrorCognito("UnknownOperationException", $"Unknown operation {accion}");
            }
        }

        JsonObject IniciarSesion(JsonElement c, string emisor)
        {
            ValidarCliente(c);
            string flujo = Texto(c, "AuthFlow");
            var p = c.TryGetProperty("AuthParameters", out var ap) ? ap : default;
            if (flujo == "USER_PASSWORD_AUTH")
            {
                string correo = Texto(p, "USERNAME") ?? throw new ErrorCognito("InvalidParameterException", "Missing required parameter USERNAME");
                string clave = Texto(p, "PASSWORD") ?? throw new ErrorCognito("InvalidParameterException", "Missing required parameter PASSWORD");
                var u = Buscar(correo) ?? throw new ErrorCognito("UserNotFoundException", "User does not exist.");
                ComprobarClave(u, clave, "NotAuthorizedException", "Password attempts exceeded");
                // The refresh token is 48 random bytes in Base64 and only a key into _refresh,
                // whereas Cognito issues an encrypted JWT.
                string refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48));
                _refresh[refresh] = (u.Id, DateTime.UtcNow.AddDays(_cfg.DiasRefresh));
                return Resultado(u, emisor, refresh);
            }
            if (flujo == "REFRESH_TOKEN_AUTH" || flujo == "REFRESH_TOKEN")
            {
                string refresh = Texto(p, "REFRESH_TOKEN") ?? throw new ErrorCognito("InvalidParameterException", "Missing required parameter REFRESH_TOKEN");
                if (!_refresh.TryGetValue(refresh, out var r))
                    throw new ErrorCognito("NotAuthorizedException", "Invalid Refresh Token");
                if (r.Expira < DateTime.UtcNow)
                    throw new ErrorCognito("NotAuthorizedException", "Refresh Token has expired");
                return Resultado(_datos.Usuarios.First(u => u.Id == r.UsuarioId), emisor, null);
            }
            throw new ErrorCognito("InvalidParameterException",
                $"1 validation error detected: Value '{flujo}' at 'authFlow' failed to satisfy constraint: Member must satisfy enum value set: [USER_PASSWORD_AUTH, REFRESH_TOKEN_AUTH]");
        }

        JsonObject OlvidoClave(JsonElement c)
        {
            ValidarCliente(c);
            var u = Buscar(Texto(c, "Username")) ?? throw new ErrorCognito("UserNotFoundException", "Username/client id combination not found.");
            string codigo = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            _codigos[u.Correo] = (codigo, DateTime.UtcNow.AddMinutes(_cfg.MinutosCodigo));
            string texto = $"Correo a {u.Correo}: su código de verificación es {codigo}";
            // The reset code is recorded in Correos and printed to the console instead of being
            // mailed to the user as Cognito does.
            lock (_correos) _correos.Add(new CorreoEnviado(u.Correo, codigo, texto));
            Console.WriteLine(texto);
            return new JsonObject
            {
                ["CodeDeliveryDetails"] = new JsonObject
                {
                    ["AttributeName"] = "email",
                    ["DeliveryMedium"] = "EMAIL",
                    ["Destination"] = u.Correo[0] + "***@" + u.Correo.Split('@')[1][0] + "***"
                }
            };
        }

        JsonObject ConfirmarClave(JsonElement c)
        {
            ValidarCliente(c);
            string nueva = Texto(c, "Password");
            ValidarParametroClave("password", nueva);
            string codigo = Texto(c, "ConfirmationCode");
            if (string.IsNullOrEmpty(codigo) || Regex.IsMatch(codigo, @"\s"))
                throw new ErrorCognito("InvalidParameterException", "1 validation error detected: Value at 'confirmationCode' failed to satisfy constraint: Member must satisfy regular expression pattern: [\\S]+");
            var u = Buscar(Texto(c, "Username")) ?? throw new ErrorCognito("UserNotFoundException", "Username/client id combination not found.");
            if (!_codigos.TryGetValue(u.Correo, out var pendiente) || pendiente.Expira < DateTime.UtcNow)
                throw new ErrorCognito("ExpiredCodeException", "Invalid code provided, please request a code again.");
            if (pendiente.Codigo != codigo)
                throw new ErrorCognito("CodeMismatchException", "Invalid verification code provided, please try again.");
            ValidarPolitica(nueva);
            _claves[u.Correo] = nueva;
            _codigos.TryRemove(u.Correo, out _);
            lock (_intentos) _intentos.Remove(u.Correo);
            return new JsonObject();
        }

        async Task<JsonObject> CambiarClave(JsonElement c)
        {
            string nueva = Texto(c, "ProposedPassword");
            ValidarParametroClave("proposedPassword", nueva);
            var token = await ValidarToken(Texto(c, "AccessToken"), "access");
            if (token.Usuario == null)
                throw new ErrorCognito("NotAuthorizedException", token.Expirado ? "Access Token has expired" : "Invalid Access Token");
            ComprobarClave(token.Usuario, Texto(c, "PreviousPassword") ?? "", "LimitExceededException", "Attempt limit exceeded, please try after some time.");
            ValidarPolitica(nueva);
            _claves[token.Usuario.Correo] = nueva;
            return new JsonObject();
        }
        #endregion

        #region Tokens
        JsonObject Resultado(Usuario u, string emisor, string refresh)
        {
            var ahora = DateTime.UtcNow;
            var expira = ahora.AddMinutes(_cfg.MinutosToken);
            string iss = emisor + "/" + _cfg.PoolId;
            var id = Firmar(new Dictionary<string, object>
            {
                ["sub"] = u.Sub, ["email"] = u.Correo, ["email_verified"] = true, ["custom:full_name"] = u.Nombre,
                ["cognito:username"] = u.Sub, ["aud"] = _cfg.ClientId, ["token_use"] = "id",
                ["auth_time"] = new DateTimeOffset(ahora).ToUnixTimeSeconds(), ["jti"] = Guid.NewGuid().ToString()
            }, iss, ahora, expira);
            var acceso = Firmar(new Dictionary<string, object>
            {
                ["sub"] = u.Sub, ["client_id"] = _cfg.ClientId, ["token_use"] = "access", ["username"] = u.Sub,
                ["scope"] = "aws.cognito.signin.user.admin", ["jti"] = Guid.NewGuid().ToString()
            }, iss, ahora, expira);
            var r = new JsonObject
            {
                ["AccessToken"] = acceso,
                ["ExpiresIn"] = _cfg.MinutosToken * 60,
                ["IdToken"] = id,
                ["TokenType"] = "Bearer"
            };
            if (refresh != null) r["RefreshToken"] = refresh;
            return new JsonObject { ["AuthenticationResult"] = r, ["ChallengeParameters"] = new JsonObject() };
        }

        string Firmar(Dictionary<string, object> claims, string iss, DateTime desde, DateTime hasta) =>
            _jwt.CreateToken(new SecurityTokenDescriptor
            {
                Claims = claims,
                Issuer = iss,
                IssuedAt = desde,
                NotBefore = desde,
                Expires = hasta,
                SigningCredentials = new SigningCredentials(_clave, SecurityAlgorithms.HmacSha256)
            });

        /// <summary>Checks signature, expiry and token_use; gives the user behind a valid token.</summary>
        public async Task<(Usuario Usuario, bool Expirado)> ValidarToken(string token, string uso)
        {
            if (string.IsNullOrEmpty(token)) return (null, false);
            var r = await _jwt.ValidateTokenAsync(token, new TokenValidationParameters
            {
                IssuerSigningKey = _clave,
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero
            });
            if (!r.IsValid)
                return (null, r.Exception is SecurityTokenExpiredException);
            if (!r.Claims.TryGetValue("token_use", out var tu) || (string)tu != uso) return (null, false);
            if (uso == "id" && (!r.Claims.TryGetValue("aud", out var aud) || aud.ToString() != _cfg.ClientId)) return (null, false);
            string sub = r.Claims.TryGetValue("sub", out var s) ? s.ToString() : null;
            return (_datos.Usuarios.FirstOrDefault(u => u.Sub == sub), false);
        }
        #endregion

        #region Rules
        Usuario Buscar(string correo) =>
            string.IsNullOrEmpty(correo) ? null : _datos.Usuarios.FirstOrDefault(u => string.Equals(u.Correo, correo.Trim(), StringComparison.OrdinalIgnoreCase));

        void ValidarCliente(JsonElement c)
        {
            string id = Texto(c, "ClientId");
            if (id != _cfg.ClientId)
                throw new ErrorCognito("ResourceNotFoundException", $"User pool client {id} does not exist.");
        }

        /// <summary>Password check with the pool's lock-out after too many failures.</summary>
        void ComprobarClave(Usuario u, string clave, string tipoBloqueo, string mensajeBloqueo)
        {
            lock (_intentos)
            {
                _intentos.TryGetValue(u.Correo, out var i);
                if (i.Hasta > DateTime.UtcNow)
                    throw new ErrorCognito(tipoBloqueo, mensajeBloqueo);
                if (_claves[u.Correo] == clave)
                {
                    _intentos.Remove(u.Correo);
                    return;
                }
                int fallos = i.Fallos + 1;
                // A fixed lock of SegundosBloqueo starts once IntentosMaximos failures pile up,
                // and the count then starts again from zero. Cognito instead lengthens its
                // lock-out with each further failure.
                _intentos[u.Correo] = fallos >= _cfg.IntentosMaximos
                    ? (0, DateTime.UtcNow.AddSeconds(_cfg.SegundosBloqueo))
                    : (fallos, DateTime.MinValue);
                throw new ErrorCognito("NotAuthorizedException", "Incorrect username or password.");
            }
        }

        /// <summary>The API's own constraint on a password parameter (checked before the pool's policy).</summary>
        static void ValidarParametroClave(string campo, string clave)
        {
            if (clave == null || clave.Length < 6)
                throw new ErrorCognito("InvalidParameterException",
                    $"1 validation error detected: Value at '{campo}' failed to satisfy constraint: Member must have length greater than or equal to 6");
            if (!Regex.IsMatch(clave, @"^[\S]+.*[\S]+$"))
                throw new ErrorCognito("InvalidParameterException",
                    $"1 validation error detected: Value at '{campo}' failed to satisfy constraint: Member must satisfy regular expression pattern: ^[\\S]+.*[\\S]+$");
        }

        /// <summary>The pool's policy: a lower-case letter, an upper-case letter, a digit, at least 6 characters.</summary>
        static void ValidarPolitica(string clave)
        {
            // This policy is fixed in code, while a Cognito pool's policy is set per pool,
            // including its minimum length and whether each character class, symbols included, is
            // required.
            string falta = clave.Length < 6 ? "Password not long enough"
                : !clave.Any(char.IsLower) ? "Password must have lowercase characters"
                : !clave.Any(char.IsUpper) ? "Password must have uppercase characters"
                : !clave.Any(char.IsDigit) ? "Password must have numeric characters"
                : null;
            if (falta != null)
                throw new ErrorCognito("InvalidPasswordException", "Password does not conform to policy: " + falta);
        }

        static string Texto(JsonElement e, string nombre) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(nombre, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        #endregion
    }
}
