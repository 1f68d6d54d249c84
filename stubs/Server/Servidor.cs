// Stand-in for the app's REST server and Cognito: Kestrel on https://localhost:PORT, started from Program or in-process by tests (Servidor.Iniciar).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace StoreExecution.Server
{
    /// <summary>A visit-log post as received.</summary>
    public record RegistroVisita(DateTime Fecha, string Usuario, string Cuerpo);

    public sealed class Servidor : IAsyncDisposable
    {
        readonly WebApplication _app;
        readonly Datos _datos;
        readonly ServicioCognito _cognito;
        readonly Consultas _consultas;
        readonly List<RegistroVisita> _visitas = new List<RegistroVisita>();
        readonly ConcurrentDictionary<long, (byte[] Bytes, string Tipo, int Version)> _fotosUsuario = new ConcurrentDictionary<long, (byte[], string, int)>();

        /// <summary>"localhost:PORT": the value for RutasEstaticas.Ambiente.</summary>
        public string Direccion { get; private set; }
        public int Puerto { get; private set; }
        public string UrlBase => "https://" + Direccion;
        /// <summary>The value for AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER.</summary>
        public string UrlCognito => UrlBase + "/cognito";
        public Datos Datos => _datos;
        public IReadOnlyList<RegistroVisita> RegistrosVisita { get { lock (_visitas) return _visitas.ToList(); } }
        public IReadOnlyList<CorreoEnviado> Correos => _cognito.Correos;

        Servidor(Datos datos, int puerto)
        {
            _datos = datos;
            _cognito = new ServicioCognito(datos);
            _consultas = new Consultas(datos);
            foreach (var u in datos.Usuarios.Where(u => u.Foto))
                _fotosUsuario[u.Id] = (Imagenes.Png("usuario" + u.Id, 96), "image/png", 1);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k =>
            {
                if (puerto == 0)
                    k.Listen(IPAddress.Loopback, 0, o => o.UseHttps());
                else
                    k.ListenLocalhost(puerto, o => o.UseHttps());
            });
            _app = builder.Build();
            Rutas(_app);
        }

        /// <summary>Starts the server on https://localhost:puerto (0: a free loopback port) with the development certificate.</summary>
        public static async Task<Servidor> Iniciar(int puerto = 0, string archivoDatos = null)
        {
            var s = new Servidor(Datos.Cargar(archivoDatos), puerto);
            await s._app.StartAsync();
            var direccion = s._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            s.Puerto = new Uri(direccion).Port;
            s.Direccion = "localhost:" + s.Puerto;
            return s;
        }

        public async Task Detener() => await _app.StopAsync();

        /// <summary>The notification of that interview is pending again for the user with that email (as in the data file).</summary>
        public void NotificacionPendiente(string correo, long interviewId) =>
            _consultas.OlvidarVista(_datos.Usuarios.First(u => u.Correo == correo), interviewId);

        /// <summary>Completes when the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public Task Esperar() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        #region Routes
        void Rutas(WebApplication app)
        {
            app.MapPost("/cognito", (Func<HttpContext, Task<IResult>>)Cognito);
            app.MapGet("/PeltaTecApi/api/v1/mobile/user/info", (Func<HttpContext, Task<IResult>>)InfoUsuario);
            app.MapPost("/Kraken/api/audit/logvisit", (Func<HttpContext, Task<IResult>>)LogVisita);
            app.MapPost("/Kraken/api/v1/estudios/{estudioId:long}/NotificacionRevisada/{interviewId:long}", NotificacionRevisada);
            app.MapPost("/Kraken/api/v1/estudios/{estudioId:long}/FotoPerfil", FotoPerfil);
            app.MapPost("/Kraken/api/v1/estudios/{estudioId:long}/{endpoint}", Estudio);
            app.MapGet("/imagenes/usuarios/{id:long}", (long id) =>
                _fotosUsuario.TryGetValue(id, out var f) ? Results.Bytes(f.Bytes, f.Tipo) : Results.NotFound());
            app.MapGet("/imagenes/tiendas/{id:long}.png", (long id) =>
                _datos.Tiendas.Any(t => t.Id == id) ? Results.Bytes(Imagenes.Png("tienda" + id, 48), "image/png") : Results.NotFound());
            app.MapGet("/imagenes/{tipo}/{interview:long}/{atributo:long}.png", (string tipo, long interview, long atributo) =>
                (tipo == "fotos" || tipo == "miniaturas") && _datos.Entrevistas.Any(x => x.Id == interview && x.Fotos.Any(f => f.AtributoId == atributo))
                    ? Results.Bytes(Imagenes.Png($"foto{interview}-{atributo}", tipo == "fotos" ? 160 : 40), "image/png")
                    : Results.NotFound());
        }

        async Task<IResult> Cognito(HttpContext ctx)
        {
            string objetivo = ctx.Request.Headers["X-Amz-Target"].ToString();
            string accion = objetivo.Substring(objetivo.LastIndexOf('.') + 1);
            try
            {
                using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
                var r = await _cognito.Ejecutar(accion, doc.RootElement, UrlDe(ctx) + "/cognito");
                return Results.Text(r.ToJsonString(Relajado), "application/x-amz-json-1.1");
            }
            catch (ErrorCognito e)
            {
                return Results.Text(new JsonObject { ["__type"] = e.Tipo, ["message"] = e.Message }.ToJsonString(Relajado),
                    "application/x-amz-json-1.1", statusCode: 400);
            }
            catch (JsonException)
            {
                return Results.Text(new JsonObject { ["__type"] = "SerializationException", ["message"] = "Malformed request body" }.ToJsonString(),
                    "application/x-amz-json-1.1", statusCode: 400);
            }
        }

        /// <summary>The user behind the request's IdToken (Authorization, with or without "Bearer "), or null.</summary>
        async Task<Usuario> Autenticar(HttpContext ctx)
        {
            string token = ctx.Request.Headers.Authorization.ToString();
            if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = token.Substring(7);
            return (await _cognito.ValidarToken(token.Trim(), "id")).Usuario;
        }

        async Task<IResult> InfoUsuario(HttpContext ctx)
        {
            var u = await Autenticar(ctx);
            if (u == null) return Results.Unauthorized();
            string url = UrlDe(ctx);
            var estudios = _datos.Estudios.Where(e => u.Estudios.Contains(e.Id)).ToList();
            var ajustes = new JsonObject
            {
                ["Username"] = u.Sub, ["Enabled"] = true, ["UserStatus"] = new JsonObject { ["Value"] = "CONFIRMED" },
                ["MFAOptions"] = new JsonArray(), ["UserCreateDate"] = u.Creado, ["UserLastModifiedDate"] = u.Creado,
                // Only the attributes the user has, as Cognito lists them.
                ["Attributes"] = new JsonArray(new[] { ("sub", u.Sub), ("email_verified", "true"), ("custom:full_name", u.Nombre), ("email", u.Correo) }
                    .Where(a => a.Item2 != null).Select(a => (JsonNode)new JsonObject { ["Name"] = a.Item1, ["Value"] = a.Item2 }).ToArray())
            };
            var clientes = _datos.Clientes.Where(c => estudios.Any(e => e.ClienteId == c.Id)).Select(c => (JsonNode)new JsonObject
            {
                ["id"] = c.Id, ["name"] = c.Nombre, ["description"] = c.Descripcion, ["settings"] = null,
                ["study"] = new JsonArray(estudios.Where(e => e.ClienteId == c.Id).Select(e => (JsonNode)new JsonObject
                {
                    ["studyId"] = e.Id, ["name"] = e.Nombre, ["studyTypeId"] = e.Tipo, ["setting"] = "{}", ["active"] = e.Activo,
                    ["clientId"] = c.Id, ["studyType"] = null, ["role"] = new JsonArray(), ["studyMeta"] = new JsonArray(),
                    ["endpoints"] = new JsonArray(Consultas.Endpoints.Select(n => (JsonNode)new JsonObject
                    {
                        ["name"] = n, ["url"] = $"{url}/Kraken/api/v1/estudios/{e.Id}/{n}"
                    }).ToArray())
                }).ToArray())
            }).ToArray();
            var respuesta = new JsonObject
            {
                ["user"] = new JsonObject
                {
                    ["userId"] = u.Id, ["cognitoId"] = u.Sub, ["isAdmin"] = false, ["isActive"] = true,
                    ["photoUrl"] = _fotosUsuario.TryGetValue(u.Id, out var f) ? $"{url}/imagenes/usuarios/{u.Id}?v={f.Version}" : null,
                    ["setting"] = ajustes.ToJsonString()
                },
                ["roles"] = new JsonArray(),
                ["clients"] = new JsonArray(clientes)
            };
            return Results.Text(respuesta.ToJsonString(Relajado), "application/json");
        }

        async Task<IResult> LogVisita(HttpContext ctx)
        {
            var u = await Autenticar(ctx);
            if (u == null) return Results.Unauthorized();
            string cuerpo = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            lock (_visitas) _visitas.Add(new RegistroVisita(DateTime.Now, u.Correo, cuerpo));
            var c = SafeLeer(cuerpo);
            string detalle = c == null ? cuerpo : string.Join(", ", c.Meta.Select(kv => $"{kv.Key}={kv.Value}"));
            Console.WriteLine($"Registro de visita ({u.Correo}): {detalle}");
            return Results.Text("{\"result\":true}", "application/json");
        }

        async Task<IResult> Estudio(HttpContext ctx, long estudioId, string endpoint)
        {
            var u = await Autenticar(ctx);
            if (u == null) return Results.Unauthorized();
            var e = _datos.Estudios.FirstOrDefault(x => x.Id == estudioId);
            if (e == null || !u.Estudios.Contains(e.Id)) return Results.StatusCode(403);
            var c = SafeLeer(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
            if (c == null) return Results.BadRequest();
            string r = _consultas.Responder(endpoint, e, u, c, UrlDe(ctx));
            return r == null ? Results.NotFound() : Results.Text(r, "application/json");
        }

        async Task<IResult> NotificacionRevisada(HttpContext ctx, long estudioId, long interviewId)
        {
            var u = await Autenticar(ctx);
            if (u == null) return Results.Unauthorized();
            if (!u.Estudios.Contains(estudioId)) return Results.StatusCode(403);
            _consultas.MarcarVista(u, interviewId);
            return Results.Text("{\"result\":true}", "application/json");
        }

        async Task<IResult> FotoPerfil(HttpContext ctx, long estudioId)
        {
            var u = await Autenticar(ctx);
            if (u == null) return Results.Unauthorized();
            if (!ctx.Request.HasFormContentType) return Results.BadRequest();
            var form = await ctx.Request.ReadFormAsync();
            var archivo = form.Files.GetFile("file");
            if (archivo == null || archivo.Length == 0) return Results.BadRequest();
            using var ms = new MemoryStream();
            await archivo.CopyToAsync(ms);
            byte[] bytes = ms.ToArray();
            var nueva = _fotosUsuario.AddOrUpdate(u.Id, _ => (bytes, Imagenes.Tipo(bytes), 1), (_, f) => (bytes, Imagenes.Tipo(bytes), f.Version + 1));
            return Results.Text(new JsonObject { ["result"] = $"{UrlDe(ctx)}/imagenes/usuarios/{u.Id}?v={nueva.Version}" }.ToJsonString(), "application/json");
        }
        #endregion

        static readonly JsonSerializerOptions Relajado = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static Consulta SafeLeer(string cuerpo)
        {
            try { return Consulta.Leer(cuerpo); }
            catch (JsonException) { return null; }
        }

        /// <summary>The server's own address as the client reached it.</summary>
        static string UrlDe(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";
    }
}
