// Stand-in for the app's REST server: the data it serves, read from datos.json (or the file given with --data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StoreExecution.Server
{
    public class Datos
    {
        public ConfigCognito Cognito { get; set; }
        public Agrupador Agrupador { get; set; }
        public List<Cliente> Clientes { get; set; }
        public List<Estudio> Estudios { get; set; }
        public List<Usuario> Usuarios { get; set; }
        public Ubicaciones Ubicaciones { get; set; }
        public List<Entidad> Jefes { get; set; }
        public List<Vendedor> Vendedores { get; set; }
        public List<Entidad> Canales { get; set; }
        public List<Ruta> Rutas { get; set; }
        public List<Tienda> Tiendas { get; set; }
        public List<Pantalla> Pantallas { get; set; }
        public List<Entrevista> Entrevistas { get; set; }
        public List<Notificacion> Notificaciones { get; set; }

        static readonly JsonSerializerOptions Opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>Reads the given file, else datos.json beside the assembly, else the copy embedded in it.</summary>
        public static Datos Cargar(string archivo)
        {
            string json;
            if (!string.IsNullOrEmpty(archivo))
                json = File.ReadAllText(archivo);
            else if (File.Exists(Path.Combine(AppContext.BaseDirectory, "datos.json")))
                json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "datos.json"));
            else
            {
                using var s = typeof(Datos).Assembly.GetManifestResourceStream("datos.json");
                using var r = new StreamReader(s);
                json = r.ReadToEnd();
            }
            var d = JsonSerializer.Deserialize<Datos>(json, Opciones);
            d.Enlazar();
            return d;
        }

        void Enlazar()
        {
            foreach (var t in Tiendas)
            {
                t.Ciudad = Ubicaciones.Ciudades.First(c => c.Id == t.CiudadId);
                t.Region = Ubicaciones.Regiones.First(r => r.Id == t.Ciudad.RegionId);
                t.Pais = Ubicaciones.Paises.First(p => p.Id == t.Region.PaisId);
                t.Canal = Canales.First(c => c.Id == t.CanalId);
                t.Ruta = Rutas.First(r => r.Id == t.RutaId);
                t.Vendedor = Vendedores.First(v => v.Id == t.Ruta.VendedorId);
                t.Jefe = Jefes.First(j => j.Id == t.Vendedor.JefeId);
            }
            foreach (var e in Entrevistas)
            {
                e.Tienda = Tiendas.First(t => t.Id == e.TiendaId);
                e.Estudio = Estudios.First(s => s.Id == e.EstudioId);
                e.Ola = e.Estudio.Olas.First(o => o.Id == e.OlaId);
            }
        }
    }

    public class ConfigCognito
    {
        public string PoolId { get; set; }
        public string ClientId { get; set; }
        public int MinutosToken { get; set; }
        public int DiasRefresh { get; set; }
        public int IntentosMaximos { get; set; }
        public int SegundosBloqueo { get; set; }
        public int MinutosCodigo { get; set; }
    }

    public class Entidad
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
    }

    public class Cliente : Entidad
    {
        public string Descripcion { get; set; }
    }

    public class Agrupador
    {
        public string Name { get; set; }
        public int ObjectTypeId { get; set; }
    }

    public class Estudio : Entidad
    {
        public long ClienteId { get; set; }
        public long Tipo { get; set; }
        public bool Activo { get; set; }
        public ConfigSemaforo Semaforo { get; set; }
        public List<Kpi> Kpis { get; set; }
        public List<Entidad> Olas { get; set; }
        public List<Semaforo> Semaforos { get; set; }
    }

    public class ConfigSemaforo
    {
        public int Generico { get; set; }
        public int Tipo { get; set; }
        public string Nombre { get; set; }
    }

    public class Kpi : Entidad
    {
        public string NombreCompleto { get; set; }
    }

    public class Semaforo
    {
        public string Categoria { get; set; }
        public List<Rango> Rangos { get; set; }
    }

    public class Rango
    {
        public string Color { get; set; }
        public string Texto { get; set; }
        public int Desde { get; set; }
    }

    public class Usuario : Entidad
    {
        public string Sub { get; set; }
        public string Correo { get; set; }
        public string Clave { get; set; }
        public string Creado { get; set; }
        public bool Foto { get; set; }
        public List<long> Estudios { get; set; }
    }

    public class Ubicaciones
    {
        public List<Entidad> Paises { get; set; }
        public List<Region> Regiones { get; set; }
        public List<Ciudad> Ciudades { get; set; }
    }

    public class Region : Entidad { public long PaisId { get; set; } }
    public class Ciudad : Entidad { public long RegionId { get; set; } }
    public class Vendedor : Entidad { public long JefeId { get; set; } }
    public class Ruta : Entidad { public long VendedorId { get; set; } }

    public class Tienda : Entidad
    {
        public string Ref { get; set; }
        public long CiudadId { get; set; }
        public long CanalId { get; set; }
        public long RutaId { get; set; }
        public string Tipo { get; set; }
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public string Cluster { get; set; }
        public string Enrejado { get; set; }
        public string Gec { get; set; }

        public Ciudad Ciudad;
        public Region Region;
        public Entidad Pais;
        public Entidad Canal;
        public Ruta Ruta;
        public Vendedor Vendedor;
        public Entidad Jefe;
    }

    public class Pantalla
    {
        public int Orden { get; set; }
        public string Nombre { get; set; }
        public JsonArray Filtros { get; set; }
    }

    public class Entrevista
    {
        public long Id { get; set; }
        public long EstudioId { get; set; }
        public long OlaId { get; set; }
        public long TiendaId { get; set; }
        public string Fecha { get; set; }
        public Dictionary<string, double> Notas { get; set; }
        public List<ItemMedido> Items { get; set; }
        public List<Foto> Fotos { get; set; }
        public List<string> Alertas { get; set; }

        public Tienda Tienda;
        public Estudio Estudio;
        public Entidad Ola;

        public double Nota => Notas.Count == 0 ? 0 : Math.Round(Notas.Values.Average(), 1);
    }

    public class ItemMedido
    {
        public long VariableId { get; set; }
        public string Item { get; set; }
        public string Medicion { get; set; }
    }

    public class Foto
    {
        public long AtributoId { get; set; }
        public string Descripcion { get; set; }
    }

    public class Notificacion
    {
        public long UsuarioId { get; set; }
        public long EntrevistaId { get; set; }
    }
}
