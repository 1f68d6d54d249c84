// Stand-in for the app's REST server: the study endpoints, each answer computed from the data and the request (filters, wave, paging, interview, position).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StoreExecution.Server
{
    /// <summary>The QueryRequest the app posts: filters (Type, Id, Nivel), metas, page.</summary>
    public class Consulta
    {
        public List<(int Tipo, long Id, int Nivel)> Filtros = new List<(int, long, int)>();
        public Dictionary<string, string> Meta = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public int Pagina = 1;
        public int TamanoPagina = 200;

        public static Consulta Leer(string json)
        {
            var c = new Consulta();
            if (string.IsNullOrWhiteSpace(json)) return c;
            using var doc = JsonDocument.Parse(json);
            var raiz = doc.RootElement;
            if (raiz.ValueKind != JsonValueKind.Object) return c;
            if (Propiedad(raiz, "Page") is JsonElement p && p.ValueKind == JsonValueKind.Number && p.GetInt32() > 0) c.Pagina = p.GetInt32();
            if (Propiedad(raiz, "PageSize") is JsonElement t && t.ValueKind == JsonValueKind.Number && t.GetInt32() > 0) c.TamanoPagina = t.GetInt32();
            if (Propiedad(raiz, "Filters") is JsonElement f && f.ValueKind == JsonValueKind.Array)
                foreach (var e in f.EnumerateArray())
                {
                    if (e.ValueKind != JsonValueKind.Object) continue;
                    int tipo = Numero(e, "Type");
                    long id = Numero(e, "Id");
                    if (tipo != 0 && id != 0) c.Filtros.Add((tipo, id, Numero(e, "Nivel")));
                    if (Propiedad(e, "Meta") is JsonElement m && m.ValueKind == JsonValueKind.Object)
                        foreach (var kv in m.EnumerateObject())
                            c.Meta[kv.Name] = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString() : kv.Value.GetRawText();
                }
            return c;
        }

        static JsonElement? Propiedad(JsonElement e, string nombre)
        {
            foreach (var p in e.EnumerateObject())
                if (string.Equals(p.Name, nombre, StringComparison.OrdinalIgnoreCase)) return p.Value;
            return null;
        }

        static int Numero(JsonElement e, string nombre) =>
            Propiedad(e, nombre) is JsonElement v && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int n) ? n : 0;

        /// <summary>A coordinate from a meta, written with ',' or '.' as decimal separator.</summary>
        public double? Coordenada(string clave) =>
            Meta.TryGetValue(clave, out var s) && double.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
    }

    public class Consultas
    {
        readonly Datos _d;
        /// <summary>(user, study) pairs whose filter catalogue is up to date on the phone.</summary>
        readonly ConcurrentDictionary<(long, long), bool> _catalogoEntregado = new ConcurrentDictionary<(long, long), bool>();
        /// <summary>(user, interview) notifications already seen.</summary>
        readonly ConcurrentDictionary<(long, long), bool> _vistas = new ConcurrentDictionary<(long, long), bool>();

        public Consultas(Datos datos) { _d = datos; }

        public static readonly string[] Endpoints =
        {
            "Filters", "PdvCant", "NotasGlobales", "TableroGestionNotas", "TableroGestionGrid", "TableroGestionAuditos",
            "Pantallas", "DetallePdvInfo", "DetalleNotas", "DetalleItems", "DetallePhotos", "DetalleAlertas",
            "Notificaciones", "NotificacionRevisada", "FotoPerfil", "EstadoFiltros", "CambiarEstadoFiltro", "GetSemaforos"
        };

        /// <summary>Answers one study endpoint; null when the endpoint does not exist.</summary>
        public string Responder(string endpoint, Estudio e, Usuario u, Consulta c, string baseUrl)
        {
            // Like the interview routes, a query whose filters leave no interview answers an empty body.
            if (endpoint.StartsWith("TableroGestion"))
                if (Filtrar(e, c).Count == 0)
                    return "";
            switch (endpoint)
            {
                case "Pantallas": return Json(Pantallas(e));
                case "Filters": _catalogoEntregado[(u.Id, e.Id)] = true; return Catalogo(e);
                case "GetSemaforos": return Sobre(Semaforos(e));
                case "EstadoFiltros": return _catalogoEntregado.ContainsKey((u.Id, e.Id)) ? "false" : "true";
                case "CambiarEstadoFiltro": _catalogoEntregado[(u.Id, e.Id)] = true; return Sobre(true);
                case "PdvCant": return PdvCant(e, c);
                case "NotasGlobales": return Sobre(NotasGlobales(e, c));
                case "TableroGestionNotas": return Sobre(NotasTablero(e, c));
                case "TableroGestionAuditos": return Sobre(new JsonObject { ["auditorias"] = Lista(Pagina(Auditorias(e, c, baseUrl), c)) });
                case "TableroGestionGrid": return Sobre(new JsonObject { ["rutas"] = Lista(Pagina(Grilla(e, c), c)) });
                case "Notificaciones": return Notificaciones(e, u);
                case "DetalleNotas": case "DetalleItems": case "DetallePdvInfo": case "DetallePhotos": case "DetalleAlertas":
                    var ent = Entrevista(e, c);
                    return ent == null ? "" : Sobre(Detalle(endpoint, ent, baseUrl));
                default: return null;
            }
        }

        public void MarcarVista(Usuario u, long entrevistaId) => _vistas[(u.Id, entrevistaId)] = true;

        /// <summary>Makes a seen notification pending again.</summary>
        public void OlvidarVista(Usuario u, long entrevistaId) => _vistas.TryRemove((u.Id, entrevistaId), out _);

        #region Screens, catalogue, semaphores
        JsonArray Pantallas(Estudio e) => new JsonArray(_d.Pantallas.Select(p => (JsonNode)new JsonObject
        {
            ["id"] = e.Id * 10 + p.Orden, ["studyId"] = e.Id, ["name"] = p.Nombre, ["text"] = null, ["description"] = null,
            ["typeId"] = null, ["accessTypeId"] = null, ["createdByUserId"] = 1, ["createOnDate"] = null, ["modifiedByUserId"] = null,
            ["modifiedByOnDate"] = null, ["layoutId"] = null,
            ["setting"] = new JsonObject
            {
                ["agrupador"] = new JsonObject { ["name"] = _d.Agrupador.Name, ["objectTypeId"] = _d.Agrupador.ObjectTypeId },
                ["filters"] = p.Filtros.DeepClone()
            }.ToJsonString(),
            ["link"] = null, ["status"] = null, ["orden"] = p.Orden, ["study"] = null
        }).ToArray());

        /// <summary>The filter catalogue of a study: its waves and the places, people, channels and routes of its stores.</summary>
        string Catalogo(Estudio e)
        {
            var tiendas = _d.Entrevistas.Where(x => x.EstudioId == e.Id).Select(x => x.Tienda).Distinct().ToList();
            var filas = new List<JsonNode>();
            void Fila(long id, long padre, int nivel, int tipo, string nombre, int orden) => filas.Add(new JsonObject
            { ["id"] = id, ["parentId"] = padre, ["level"] = nivel, ["typeId"] = tipo, ["name"] = nombre, ["orden"] = orden.ToString() });

            Fila(0, 0, 0, 0, new JsonArray(new JsonObject
            {
                ["SemaforoGenerico"] = e.Semaforo.Generico, ["SemaforObjectType"] = e.Semaforo.Tipo, ["SemaforoName"] = e.Semaforo.Nombre
            }).ToJsonString(), 0);
            int n = 0;
            foreach (var o in e.Olas) Fila(o.Id, 0, 0, 13, o.Nombre, ++n);
            n = 0;
            foreach (var p in tiendas.Select(t => t.Pais).Distinct().OrderBy(x => x.Nombre)) Fila(p.Id, 0, 0, 25, p.Nombre, ++n);
            foreach (var r in tiendas.Select(t => t.Region).Distinct().OrderBy(x => x.Nombre)) Fila(r.Id, r.PaisId, 1, 25, r.Nombre, ++n);
            foreach (var c in tiendas.Select(t => t.Ciudad).Distinct().OrderBy(x => x.Nombre)) Fila(c.Id, c.RegionId, 2, 25, c.Nombre, ++n);
            n = 0;
            foreach (var j in tiendas.Select(t => t.Jefe).Distinct().OrderBy(x => x.Nombre)) Fila(j.Id, 0, 0, 24, j.Nombre, ++n);
            foreach (var v in tiendas.Select(t => t.Vendedor).Distinct().OrderBy(x => x.Nombre)) Fila(v.Id, v.JefeId, 1, 24, v.Nombre, ++n);
            n = 0;
            foreach (var c in tiendas.Select(t => t.Canal).Distinct().OrderBy(x => x.Nombre)) Fila(c.Id, 0, 0, 32, c.Nombre, ++n);
            n = 0;
            foreach (var r in tiendas.Select(t => t.Ruta).Distinct().OrderBy(x => x.Nombre)) Fila(r.Id, r.VendedorId, 0, 22, r.Nombre, ++n);

            return Sobre(new JsonArray(filas.ToArray()),
                new JsonObject { ["RowCount"] = filas.Count, ["GeoCount"] = tiendas.Count(t => t.Lat.HasValue && t.Lon.HasValue) });
        }

        /// <summary>The ranges per category, in the quirky text the app expects (single quotes; bare object list when there is one category).</summary>
        JsonObject Semaforos(Estudio e)
        {
            var listas = e.Semaforos.Select(s =>
            {
                string rangos = string.Join(",", s.Rangos.Select(r => $"{{'Color':'{r.Color}','Texfro':'{r.Texto}','Valor':'{r.Desde}'}}"));
                return (JsonNode)new JsonObject { ["name"] = s.Categoria, ["rangos"] = e.Semaforos.Count == 1 ? rangos : "[" + rangos + "]" };
            }).ToArray();
            return new JsonObject { ["noteList"] = new JsonArray(listas) };
        }
        #endregion

        #region Filters and scores
        /// <summary>The study's interviews that pass the request's filters (AND across types and levels, OR within one level); the latest wave when none is chosen.</summary>
        List<Entrevista> Filtrar(Estudio e, Consulta c, bool soloOla = true)
        {
            var lista = _d.Entrevistas.Where(x => x.EstudioId == e.Id);
            foreach (var grupo in c.Filtros.GroupBy(f => (f.Tipo, f.Nivel)))
            {
                if (grupo.Key.Tipo == 13 && !soloOla) continue;
                if (!Conocido(grupo.Key.Tipo)) continue;
                var ids = grupo.Select(f => f.Id).ToHashSet();
                lista = lista.Where(x => Claves(x, grupo.Key.Tipo).Any(ids.Contains));
            }
            if (soloOla && !c.Filtros.Any(f => f.Tipo == 13) && e.Olas.Count > 0)
            {
                long ultima = e.Olas.Max(o => o.Id);
                lista = lista.Where(x => x.OlaId == ultima);
            }
            return lista.ToList();
        }

        static bool Conocido(int tipo) => tipo is 13 or 14 or 21 or 22 or 24 or 25 or 32 or 39 or 40;

        /// <summary>The catalogue ids an interview belongs to, for one filter type.</summary>
        static IEnumerable<long> Claves(Entrevista x, int tipo)
        {
            var t = x.Tienda;
            switch (tipo)
            {
                case 13: return new[] { x.OlaId };
                case 14: return new[] { t.Id };
                case 21: return new[] { t.Vendedor.Id };
                case 22: return new[] { t.Ruta.Id };
                case 24: return new[] { t.Vendedor.Id, t.Jefe.Id };
                case 25: return new[] { t.Ciudad.Id, t.Region.Id, t.Pais.Id };
                case 32: return new[] { t.Canal.Id };
                case 39: return new[] { t.Region.Id };
                case 40: return new[] { t.Ciudad.Id };
                default: return Array.Empty<long>();
            }
        }

        /// <summary>The group an interview falls in for a grouping type (agrupador or semaphore type).</summary>
        static Entidad Grupo(Entrevista x, int tipo)
        {
            var t = x.Tienda;
            switch (tipo)
            {
                case 14: return t;
                case 21: return t.Vendedor;
                case 24: return t.Jefe;
                case 25: case 40: return t.Ciudad;
                case 32: return t.Canal;
                case 39: return t.Region;
                default: return t.Ruta;
            }
        }

        static double Promedio(IEnumerable<double> v) { var l = v.ToList(); return l.Count == 0 ? 0 : Math.Round(l.Average(), 1); }

        /// <summary>The semaphore category for a value: the store's channel when the study has one for it, else GENERAL.</summary>
        static Semaforo Categoria(Estudio e, string canal) =>
            e.Semaforos.FirstOrDefault(s => string.Equals(s.Categoria, canal, StringComparison.OrdinalIgnoreCase))
            ?? e.Semaforos.FirstOrDefault(s => s.Categoria == "GENERAL") ?? e.Semaforos.FirstOrDefault();

        static Rango Banda(Semaforo s, double v) => s?.Rangos.Where(r => r.Desde <= v).OrderBy(r => r.Desde).LastOrDefault() ?? s?.Rangos.FirstOrDefault();

        static string Color(Semaforo s, double v) => Banda(s, v)?.Color switch
        {
            "red" => "#EF5350",
            "yellow" => "#FBC02D",
            "green" => "#66BB6A",
            _ => "#00B0F0"
        };
        #endregion

        #region Dashboards
        string PdvCant(Estudio e, Consulta c)
        {
            var tiendas = Filtrar(e, c).Select(x => x.Tienda).Distinct().ToList();
            return Sobre(null, new JsonObject { ["RowCount"] = tiendas.Count, ["GeoCount"] = tiendas.Count(t => t.Lat.HasValue && t.Lon.HasValue) });
        }

        /// <summary>Screen 1: the total, each KPI and each group of the semaphore type, with their trend over all waves.</summary>
        JsonObject NotasGlobales(Estudio e, Consulta c)
        {
            var actual = Filtrar(e, c);
            var todas = Filtrar(e, c, soloOla: false);
            var general = Categoria(e, "GENERAL");

            JsonObject Item(long id, string nombre, string completo, Func<Entrevista, double?> valor, Semaforo s)
            {
                double v = Promedio(actual.Select(valor).Where(x => x.HasValue).Select(x => x.Value));
                var banda = Banda(s, v);
                var siguiente = s?.Rangos.Where(r => r.Desde > (banda?.Desde ?? 0)).OrderBy(r => r.Desde).FirstOrDefault();
                var tendencia = e.Olas.Select(o =>
                {
                    var deOla = todas.Where(x => x.OlaId == o.Id).Select(valor).Where(x => x.HasValue).Select(x => x.Value).ToList();
                    double vo = Promedio(deOla);
                    return deOla.Count == 0 ? null : (JsonNode)new JsonObject { ["olaName"] = o.Nombre, ["value"] = vo, ["color"] = Color(s, vo) };
                }).Where(x => x != null).ToArray();
                return new JsonObject
                {
                    ["id"] = id, ["name"] = nombre, ["fullName"] = completo, ["value"] = v, ["color"] = Color(s, v),
                    ["Rango_ini"] = (banda?.Desde ?? 0).ToString(), ["Rango_fin"] = ((siguiente?.Desde ?? 101) - 1).ToString(),
                    ["Ancho"] = "", ["Alto"] = "", ["SizeValue"] = "", ["SizeName"] = "", ["trend"] = new JsonArray(tendencia)
                };
            }

            var r = new JsonObject();
            if (actual.Count == 0) return r;
            r["noteList1"] = Lista("Global", new[] { Item(0, "Total", "Nota total de " + e.Nombre, x => x.Nota, general) });
            r["noteList2"] = Lista("Indicadores", e.Kpis.Select(k =>
                Item(k.Id, k.Nombre, k.NombreCompleto, x => x.Notas.TryGetValue(k.Id.ToString(), out var v) ? v : null, general)));
            r["noteList3"] = Lista(NombreTipo(e.Semaforo.Tipo), actual.Select(x => Grupo(x, e.Semaforo.Tipo)).Distinct().OrderBy(g => g.Nombre).Select(g =>
                Item(g.Id, g.Nombre, g.Nombre, x => Grupo(x, e.Semaforo.Tipo) == g ? x.Nota : null, Categoria(e, g.Nombre))));
            return r;
        }

        /// <summary>Screens 2 and 3: one tile per group of the semaphore type plus the total (id 0), and the ICE headline.</summary>
        JsonObject NotasTablero(Estudio e, Consulta c)
        {
            var actual = Filtrar(e, c);
            var general = Categoria(e, "GENERAL");
            double total = Promedio(actual.Select(x => x.Nota));
            var tiles = new List<JsonObject>();
            if (actual.Count > 0)
                tiles.Add(Nota(0, "Total", "Nota total", total, general, "0"));
            int orden = 0;
            foreach (var g in actual.GroupBy(x => Grupo(x, e.Semaforo.Tipo)).OrderBy(g => g.Key.Nombre))
            {
                double v = Promedio(g.Select(x => x.Nota));
                tiles.Add(Nota(g.Key.Id, g.Key.Nombre, g.Key.Nombre, v, Categoria(e, g.Key.Nombre), (++orden).ToString()));
            }
            var ice = actual.Count == 0 ? new List<JsonObject>()
                : new List<JsonObject> { Nota(0, "ICE", $"ICE {total.ToString("0.0", CultureInfo.InvariantCulture)} - Índice de Cumplimiento de Ejecución", total, general, "0") };
            return new JsonObject { ["noteList1"] = Lista(NombreTipo(e.Semaforo.Tipo), tiles), ["noteList2"] = Lista("ICE", ice) };
        }

        static JsonObject Nota(long id, string nombre, string completo, double valor, Semaforo s, string orden) => new JsonObject
        {
            ["id"] = id, ["name"] = nombre, ["fullName"] = completo, ["value"] = valor, ["color"] = Color(s, valor), ["order"] = orden, ["trend"] = new JsonArray()
        };

        /// <summary>One row per interview, newest first, with the distance to the device when it sent its position.</summary>
        List<JsonObject> Auditorias(Estudio e, Consulta c, string baseUrl)
        {
            double? lat = c.Coordenada("Latitud"), lon = c.Coordenada("Longitud");
            return Filtrar(e, c).OrderByDescending(x => x.Fecha).ThenBy(x => x.Id).Select(x =>
            {
                var t = x.Tienda;
                string distancia = lat.HasValue && lon.HasValue && t.Lat.HasValue && t.Lon.HasValue
                    ? Math.Round(Distancia(lat.Value, lon.Value, t.Lat.Value, t.Lon.Value)).ToString(CultureInfo.InvariantCulture) : null;
                return new JsonObject
                {
                    ["olaId"] = x.OlaId, ["id"] = t.Id, ["thumbnail"] = $"{baseUrl}/imagenes/tiendas/{t.Id}.png", ["interviewId"] = x.Id,
                    ["latitude"] = Coord(t.Lat), ["longitude"] = Coord(t.Lon), ["distance"] = distancia,
                    ["vendedor"] = t.Vendedor.Nombre, ["nombre"] = t.Nombre, ["tipoTienda"] = t.Tipo,
                    ["color"] = Color(Categoria(e, t.Canal.Nombre), x.Nota), ["nota"] = x.Nota, ["fecha"] = x.Fecha,
                    ["alertas"] = x.Alertas.Count, ["canal"] = t.Canal.Nombre
                };
            }).ToList();
        }

        /// <summary>Screen 2 grid: the filtered interviews grouped by the agrupador type.</summary>
        List<JsonObject> Grilla(Estudio e, Consulta c)
        {
            int tipo = _d.Agrupador.ObjectTypeId;
            var actual = Filtrar(e, c);
            var general = Categoria(e, "GENERAL");
            return actual.GroupBy(x => Grupo(x, tipo)).OrderBy(g => g.Key.Nombre).Select(g =>
            {
                double nota = Promedio(g.Select(x => x.Nota));
                return new JsonObject
                {
                    ["olaid"] = g.First().OlaId, ["objectTyeID"] = tipo, ["ruta"] = g.Key.Id, ["Agrupador"] = _d.Agrupador.Name,
                    ["nombre"] = g.Key.Nombre, ["nota"] = nota, ["alertas"] = g.Sum(x => x.Alertas.Count),
                    ["pdv"] = g.Select(x => x.TiendaId).Distinct().Count(), ["color"] = Color(general, nota)
                };
            }).ToList();
        }

        static List<JsonObject> Pagina(List<JsonObject> filas, Consulta c) =>
            filas.Skip((c.Pagina - 1) * c.TamanoPagina).Take(c.TamanoPagina).ToList();

        string Notificaciones(Estudio e, Usuario u)
        {
            var pendientes = _d.Notificaciones.Where(n => n.UsuarioId == u.Id && !_vistas.ContainsKey((u.Id, n.EntrevistaId)))
                .Select(n => _d.Entrevistas.FirstOrDefault(x => x.Id == n.EntrevistaId && x.EstudioId == e.Id))
                .Where(x => x != null).ToList();
            var filas = pendientes.Select(x => (JsonNode)new JsonObject { ["interViewId"] = x.Id, ["nombre"] = x.Tienda.Nombre, ["total"] = pendientes.Count }).ToArray();
            return Sobre(new JsonArray(filas), new JsonObject { ["RowCount"] = filas.Length, ["GeoCount"] = 0 });
        }
        #endregion

        #region Audit detail
        Entrevista Entrevista(Estudio e, Consulta c) =>
            c.Meta.TryGetValue("interviewid", out var s) && long.TryParse(s, out long id)
                ? _d.Entrevistas.FirstOrDefault(x => x.Id == id && x.EstudioId == e.Id) : null;

        JsonObject Detalle(string endpoint, Entrevista x, string baseUrl)
        {
            var t = x.Tienda;
            var s = Categoria(x.Estudio, t.Canal.Nombre);
            switch (endpoint)
            {
                case "DetalleNotas":
                    var notas = new List<JsonObject> { Nota(0, "Total", "Nota de la auditoría", x.Nota, s, "0") };
                    int n = 0;
                    foreach (var k in x.Estudio.Kpis.Where(k => x.Notas.ContainsKey(k.Id.ToString())))
                        notas.Add(Nota(k.Id, k.Nombre, k.NombreCompleto, x.Notas[k.Id.ToString()], s, (++n).ToString()));
                    return new JsonObject { ["noteList1"] = Lista("Indicadores", notas) };
                case "DetalleItems":
                    int i = 0;
                    return new JsonObject
                    {
                        ["detalle"] = Lista(x.Items.Select(it => new JsonObject
                        {
                            ["ID"] = ++i, ["variable"] = x.Estudio.Kpis.First(k => k.Id == it.VariableId).Nombre,
                            ["variableid"] = it.VariableId, ["item"] = it.Item, ["medicion"] = it.Medicion
                        }))
                    };
                case "DetallePdvInfo":
                    return new JsonObject
                    {
                        ["pdv"] = new JsonObject
                        {
                            ["InterviewId"] = x.Id, ["PDVId"] = t.Id, ["PDVRefId"] = t.Ref, ["Nombre"] = t.Nombre,
                            ["latitude"] = Coord(t.Lat), ["longitude"] = Coord(t.Lon), ["alertas"] = x.Alertas.Count,
                            ["Cluster"] = t.Cluster, ["Enrejado"] = t.Enrejado, ["Vendedor"] = t.Vendedor.Nombre, ["Pais"] = t.Pais.Nombre,
                            ["Ciudad"] = t.Ciudad.Nombre, ["Region"] = t.Region.Nombre, ["Canal"] = t.Canal.Nombre,
                            ["thumbnail"] = $"{baseUrl}/imagenes/tiendas/{t.Id}.png", ["Gec"] = t.Gec
                        }
                    };
                case "DetallePhotos":
                    return new JsonObject
                    {
                        ["galeria"] = Lista(x.Fotos.Select(f => new JsonObject
                        {
                            ["InterviewID"] = x.Id, ["attributeId"] = f.AtributoId, ["description"] = f.Descripcion,
                            ["thumbnail"] = $"{baseUrl}/imagenes/miniaturas/{x.Id}/{f.AtributoId}.png",
                            ["photo"] = $"{baseUrl}/imagenes/fotos/{x.Id}/{f.AtributoId}.png"
                        }))
                    };
                default:
                    int o = 0;
                    return new JsonObject { ["alertas"] = Lista(x.Alertas.Select(a => new JsonObject { ["OrdenId"] = ++o, ["Item"] = a })) };
            }
        }
        #endregion

        #region Helpers
        /// <summary>The answer envelope of the server (QueryResponse).</summary>
        static string Sobre(JsonNode resultado, JsonObject contadores = null) => new JsonObject
        {
            ["counters"] = contadores ?? new JsonObject(),
            ["result"] = resultado,
            ["dataTableSchema"] = null,
            ["schema"] = new JsonArray(),
            ["resultMessage"] = null
        }.ToJsonString(Opciones);

        static string Json(JsonNode n) => n.ToJsonString(Opciones);

        static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static JsonObject Lista(IEnumerable<JsonObject> filas) => new JsonObject { ["list"] = new JsonArray(filas.Select(f => (JsonNode)f).ToArray()) };
        static JsonObject Lista(string nombre, IEnumerable<JsonObject> filas) { var l = Lista(filas); l["name"] = nombre; return l; }

        static string Coord(double? v) => v?.ToString(CultureInfo.InvariantCulture) ?? "0";

        static string NombreTipo(int tipo) => tipo switch { 32 => "Canales", 21 => "Vendedores", 22 => "Rutas", 40 => "Ciudades", 39 => "Regiones", _ => "Grupos" };

        /// <summary>Great-circle distance in metres.</summary>
        static double Distancia(double lat1, double lon1, double lat2, double lon2)
        {
            double R = 6371000, f1 = lat1 * Math.PI / 180, f2 = lat2 * Math.PI / 180;
            double df = (lat2 - lat1) * Math.PI / 180, dl = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Sin(df / 2) * Math.Sin(df / 2) + Math.Cos(f1) * Math.Cos(f2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
            return 2 * R * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
        #endregion
    }
}
