/*
 * Tests the execution dashboard: its tiles and ICE banner under filters, its routes and audits
 * tabs with their grids, and the pages these open. Pasos holds the shared steps. Abrir places the
 * device at a fixed position through an environment variable before signing in, and drops any
 * cached position. Filtrar drives the filter popup, and Buscar walks the view tree so tests can
 * reach grids and labels. Every test here calls Filtrar with no pairs right after Abrir, so each
 * one starts from cleared filters, which means the latest wave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using StoreExecution.Host;
using StoreExecution.Models;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using Xamarin.Forms;
using Xunit;
using DataGridView = Xamarin.Forms.DataGrid.DataGrid;

namespace StoreExecution.Tests
{
    /// <summary>The steps the dashboard, store-list and store-check tests share: Ana signed in, the device in Bogotá.</summary>
    static class Pasos
    {
        /// <summary>
        /// Latitude, then longitude, in invariant form. The audits test expects its distances to be
        /// measured from this point.
        /// </summary>
        public const string Posicion = "4.65,-74.05";

        /// <summary>Signs Ana in with the device at Posicion and opens a menu item.</summary>
        public static async Task Abrir(string menu)
        {
            // Set before signing in, ahead of any query the sign-in sends.
            Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", Posicion);
            await Entorno.Ingresar("ana.rojas@storeexec.example", "Sabana2025");
            // The position the app keeps for 15 minutes may come from another run: the device is here now.
            HiloPrincipal.Ejecutar(() => Application.Current.Properties.Remove("PosicionActual"));
            await Entorno.Tocar(() => Telefono.Menu(menu));
        }

        /// <summary>The filter popup of the page: clears it (latest wave, nothing else), picks each (filter, value) and queries.</summary>
        public static async Task Filtrar(params (string Filtro, string Valor)[] valores)
        {
            // Limpiar resets to the latest wave with no other filter, so with no pairs the method
            // only clears and queries. Each pair taps a filter by the text it shows, as "Ola 2"
            // for the wave filter, and then taps the value.
            await Entorno.Tocar("IcoFiltro");
            await Entorno.Tocar("Limpiar");
            foreach (var (filtro, valor) in valores)
            {
                await Entorno.Tocar(filtro);
                await Entorno.Tocar(valor);
            }
            await Entorno.Tocar("Consultar");
        }

        /// <summary>
        /// Returns null rather than throwing when the page's binding context is of another type.
        /// </summary>
        public static T Modelo<T>() where T : class => Telefono.PaginaActual().BindingContext as T;

        /// <summary>The first grid of the page on top.</summary>
        public static DataGridView Tabla() => Buscar<DataGridView>((Telefono.PaginaActual() as ContentPage).Content).First();

        /// <summary>The views of a type under a view, in tree order.</summary>
        public static IEnumerable<T> Buscar<T>(View raiz) where T : View
        {
            // Walks the tree depth first, yielding each view before its descendants and a
            // Layout<View>'s children in their order. ContentView and ScrollView each have one
            // child, and any other view is treated as a leaf. For a StackLayout holding a Label
            // and a ContentView with a Label, Buscar<Label> yields the first Label, then the
            // nested one.
            if (raiz is T t)
                yield return t;
            IEnumerable<View> hijos = raiz switch
            {
                ContentView c => new[] { c.Content },
                ScrollView s => new[] { s.Content },
                Layout<View> l => l.Children,
                _ => new View[0]
            };
            // Null content, as in an empty ContentView, is skipped.
            foreach (var hijo in hijos.Where(h => h != null))
                foreach (var v in Buscar<T>(hijo))
                    yield return v;
        }

        /// <summary>The tiles shown as "Name=Value".</summary>
        public static string[] Tiles(IEnumerable<Categories> categorias) =>
            categorias.SelectMany(c => c.CategoryItem).Select(i => i.ItemName + "=" + i.ItemValue.ToString(CultureInfo.InvariantCulture)).ToArray();
    }

    public class TableroTests
    {
        /// <summary>
        /// With no filters, the banner shows the total 77.8 in colour #FBC02D. With wave 1 and
        /// channel TIENDA, the total becomes 84.1 in #66BB6A and the breadcrumb shows the chosen
        /// wave and channel. The filters are cleared again before the test ends.
        /// </summary>
        [Fact]
        public async Task NotasDelTableroYBannerIceSegunFiltrosYOla()
        {
            await Pasos.Abrir("Tablero");
            await Pasos.Filtrar();
            var vm = Pasos.Modelo<MyDashboardViewModel>();
            Assert.Equal(new[] { "Total=77.8", "Drogueria=76.5", "Supermercado=73.1", "Tienda=80.9" }, Pasos.Tiles(vm.Categories));
            Assert.True(vm.LVerNotaICE);
            Assert.Equal("ICE 77.8 - Índice de Cumplimiento de Ejecución", vm.ObjICE.FullName);
            Assert.Equal("#FBC02D", vm.ObjICE.Color.ToUpperInvariant());
            Assert.Contains("ICE 77.8 - Índice de Cumplimiento de Ejecución", Telefono.Pantalla());

            // Wave 1, channel TIENDA: the server's averages for those six audits.
            await Pasos.Filtrar(("Ola 2", "Ola 1"), ("Canal", "TIENDA"));
            vm = Pasos.Modelo<MyDashboardViewModel>();
            Assert.Equal(new[] { "Total=84.1", "Tienda=84.1" }, Pasos.Tiles(vm.Categories));
            Assert.Equal("ICE 84.1 - Índice de Cumplimiento de Ejecución", vm.ObjICE.FullName);
            Assert.Equal("#66BB6A", vm.ObjICE.Color.ToUpperInvariant());
            Assert.Contains("Ola 1 - Febrero 2025/TIENDA/", Telefono.Pantalla());

            await Pasos.Filtrar();
        }

        [Fact]
        public async Task PestanaRutasPaginaRefrescaYAbreLasTiendasDeLaRuta()
        {
            await Pasos.Abrir("Tablero");
            await Pasos.Filtrar();
            Assert.Equal("Rutas", Telefono.PaginaActual().Title);
            var vm = Pasos.Modelo<MyDashboardViewModel>();
            var grid = Pasos.Tabla();
            // Renders a row as name, note, alert count and store count, so the grid can be
            // compared with the server's five routes in order.
            string Fila(TB_MyDashboard_Rutas r) => $"{r.Nombre}|{r.Nota}|{r.AlertasEntero}|{r.PdvEntero}";
            var esperado = new[]
            {
                "Ruta Barranquilla|84.8|2|3", "Ruta Bogotá Norte|71.8|1|2", "Ruta Bogotá Sur|88.6|1|2",
                "Ruta Cali|81.5|1|2", "Ruta Medellín Centro|65.3|7|3"
            };
            Assert.Equal(esperado, grid.Rows.Cast<TB_MyDashboard_Rutas>().Select(Fila));
            Assert.Equal("# items cargados 5", vm.CantidadRutasGrid);
            // The alerts column is 45 wide when alerts are shown and 0 when they are hidden.
            Assert.Equal(vm.XMostrarAlertas ? 45 : 0, vm.ColumnaAlertas.Value);

            // The note is drawn in the colour the server gave the route.
            var notas = grid.Rows.Cast<TB_MyDashboard_Rutas>().ToDictionary(r => r.Nombre,
                r => Pasos.Buscar<Label>(grid.CreateCell(r, grid.Columns[1])).Single().TextColor);
            Assert.Equal(Color.FromHex("#FBC02D"), notas["Ruta Medellín Centro"]);
            Assert.Equal(Color.FromHex("#66BB6A"), notas["Ruta Bogotá Sur"]);

            // Pull to refresh asks for page 2 (empty): the loaded rows stay; the counter's tap reloads page 1.
            Assert.Null(Telefono.Refrescar("gridRutas"));
            Assert.True(await Telefono.EsperarAsync());
            Assert.Equal(2, vm.UltimoFiltros.Single(f => f.Type == "paginado").Pagina);
            Assert.Equal(esperado, vm.TBMyDashboardRutas.Select(Fila));
            await Entorno.Tocar("# items cargados");
            Assert.Equal(1, vm.UltimoFiltros.Single(f => f.Type == "paginado").Pagina);
            Assert.Equal(esperado, vm.TBMyDashboardRutas.Select(Fila));

            // Tapping a route opens the store list filtered to it, showing its two audits, its
            // tiles and its name in the breadcrumb. Atras returns to RutasPage.
            await Entorno.Tocar("Ruta Bogotá Sur");
            Assert.IsType<MyStoresPage>(Telefono.PaginaActual());
            var tiendas = Pasos.Modelo<MyStoresViewModel>();
            Assert.Equal(new[] { "1012004", "1012003" }, tiendas.AuditoriasInfo.Select(a => a.interviewId));
            Assert.Equal(new[] { "Total=88.6", "Drogueria=85.2", "Tienda=92" }, Pasos.Tiles(tiendas.Categories));
            Assert.Contains("Ola 2 - Mayo 2025/Ruta Bogotá Sur/", Telefono.Pantalla());
            await Entorno.Tocar(Telefono.Atras);
            Assert.IsType<RutasPage>(Telefono.PaginaActual());
        }

        [Fact]
        public async Task PestanaAuditoriasMuestraDistanciaAlDispositivoYAbreElDetalle()
        {
            await Pasos.Abrir("Tablero");
            await Pasos.Filtrar();
            await Entorno.Tocar(() => Telefono.Pestana("Auditorias"));
            var vm = Pasos.Modelo<MyDashboardViewModel>();
            Assert.Equal("# items cargados 12", vm.CantidadAuditoriasGrid);
            // Range(1, 12) gives the ids 1012012 down to 1012001, so the expected order is by
            // descending id.
            Assert.Equal(Enumerable.Range(1, 12).Select(i => (1012013 - i).ToString()), vm.AuditoriasInfo.Select(a => a.interviewId));

            var progreso = vm.AuditoriasInfo.Single(a => a.interviewId == "1012001");
            Assert.EndsWith("/imagenes/tiendas/1001.png", progreso.Thumbnail);
            Assert.Equal(79.5, progreso.Nota);
            Assert.Equal("Tienda el progreso", progreso.Nombre);
            Assert.Equal("ORO", progreso.TipoTiendaItem);
            Assert.Equal("TIENDA", progreso.Canal);
            Assert.Equal("0", progreso.Alertas);
            // 7212 m from the device in Bogotá; 245 km to the Medellín store.
            Assert.Equal(7.212m, progreso.Distancia);
            Assert.Equal("Km.", progreso.TipoDistancia);
            Assert.Equal(245.254m, vm.AuditoriasInfo.Single(a => a.interviewId == "1012005").Distancia);
            Assert.Contains("Tienda la esquina Andrea gil 13 MAY", Telefono.Pantalla());

            // The position goes with a decimal point whatever the phone's language.
            var cultura = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("es-CO");
            try
            {
                var consulta = await StoreExecution.Servicios.DNUtils.MT_CreaQueryRequest(new List<TB_Filtro>(), vm.NombrePantalla);
                Assert.Equal(new object[] { "-74.05", "4.65" }, consulta.Filters.SelectMany(f => f.Meta).Where(m => m.Key is "Longitud" or "Latitud").Select(m => m.Value));
            }
            finally
            {
                CultureInfo.CurrentCulture = cultura;
            }

            // Tapping a store by its name opens the store check page for that audit.
            await Entorno.Tocar("Tienda la esquina");
            Assert.IsType<StoreCheckPage>(Telefono.PaginaActual());
            Assert.Contains("PDV:Tienda La Esquina, InterviewId:1012005", Telefono.Pantalla());
        }
    }
}
