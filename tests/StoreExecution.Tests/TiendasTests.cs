/*
 * Drives the store list screen through test helpers that open a menu entry, apply filters, tap,
 * type and read the screen, and checks view models, pages and maps against fixed expected data.
 * The first three tests open "Tiendas" and filter with no criteria, so their assertions rest on a
 * loaded list of 12 audits; the map test filters by Bogotá instead. The tests cover category tiles
 * and paging, the sort popup, behaviour with connectivity forced off, and the maps for the list
 * and for a single store. The offline test restores real connectivity in a finally block, and the
 * first and last tests end with an unfiltered reload.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StoreExecution.Host;
using StoreExecution.Models;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    public class TiendasTests
    {
        [Fact]
        public async Task ListaDeTiendasConFiltrosPaginadoYRefresco()
        {
            await Pasos.Abrir("Tiendas");
            await Pasos.Filtrar();
            Assert.IsType<MyStoresPage>(Telefono.PaginaActual());
            Assert.Equal("Tiendas Evaluadas", Telefono.PaginaActual().Title);
            var vm = Pasos.Modelo<MyStoresViewModel>();
            // Pasos.Tiles renders each category as "Name=value"; the expected order puts Total
            // first, then the store types.
            Assert.Equal(new[] { "Total=77.8", "Drogueria=76.5", "Supermercado=73.1", "Tienda=80.9" }, Pasos.Tiles(vm.Categories));
            // The counter text ends with the number of rows loaded, 12 for the unfiltered list.
            Assert.Equal("# items cargados 12", vm.CantidadAuditoriasGrid);

            await Pasos.Filtrar(("Ciudad", "Medellín"));
            // The model is fetched again after filtering rather than reusing the earlier
            // reference.
            vm = Pasos.Modelo<MyStoresViewModel>();
            var medellin = new[] { "1012007", "1012006", "1012005" };
            Assert.Equal(new[] { "Total=65.3", "Drogueria=62.8", "Supermercado=67.2", "Tienda=66" }, Pasos.Tiles(vm.Categories));
            // The three Medellín interviews are expected newest id first.
            Assert.Equal(medellin, vm.AuditoriasInfo.Select(a => a.interviewId));
            Assert.Contains("Ola 2 - Mayo 2025/Medellín/", Telefono.Pantalla());

            // Pull to refresh asks for the next page (empty): the rows stay; the counter's tap reloads page 1.
            Assert.Null(Telefono.Refrescar());
            // The wait must report true before the page number of the request is checked.
            Assert.True(await Telefono.EsperarAsync());
            // UltimoFiltros holds exactly one "paginado" filter; the refresh moves its Pagina from
            // 1 to 2.
            Assert.Equal(2, vm.UltimoFiltros.Single(f => f.Type == "paginado").Pagina);
            Assert.Equal(medellin, vm.AuditoriasInfo.Select(a => a.interviewId));
            await Entorno.Tocar("# items cargados");
            // Tapping the counter sends page 1 again, and the counter then shows the 3 rows
            // actually loaded.
            Assert.Equal(1, vm.UltimoFiltros.Single(f => f.Type == "paginado").Pagina);
            Assert.Equal(medellin, vm.AuditoriasInfo.Select(a => a.interviewId));
            Assert.Equal("# items cargados 3", vm.CantidadAuditoriasGrid);

            // Filters that leave no store: the server answers nothing and the app says so.
            await Pasos.Filtrar(("Ciudad", "Cali"), ("Canal", "SUPERMERCADO"));
            Assert.Empty(Pasos.Modelo<MyStoresViewModel>().AuditoriasInfo);
            Assert.Contains("[Alert] Store Execution: No hay datos para consultar.", Telefono.Pantalla());

            // Filtering with no criteria brings back all 12 rows.
            await Pasos.Filtrar();
            Assert.Equal(12, Pasos.Modelo<MyStoresViewModel>().AuditoriasInfo.Count);
        }

        [Fact]
        public async Task OrdenamientoPorCadaOpcionEnAmbosSentidos()
        {
            await Pasos.Abrir("Tiendas");
            await Pasos.Filtrar();
            var vm = Pasos.Modelo<MyStoresViewModel>();
            // Pairs each sort option with the property it must order by; the array order is also
            // the option order the popup must list.
            var claves = new (string Opcion, Func<TB_MyDashboard_Auditorias, IComparable> Clave)[]
            {
                ("Fecha Auditoria", a => a.FechaAuditoria), ("Cercania", a => a.Distancia), ("Canal", a => a.Canal),
                ("Tipo Negocio", a => a.TipoTienda), ("Valor", a => a.Nota), ("Vendedor", a => a.Vendedor),
                ("Cantidad Alertas", a => a.Alertas)
            };
            // 7 options times 2 directions gives 14 rounds, each reopening the popup.
            foreach (var (opcion, clave) in claves)
                foreach (bool descendente in new[] { false, true })
                {
                    await Entorno.Tocar("ImagenOrden");
                    // The popup's view model is read from the page shown after tapping the sort
                    // icon.
                    var popup = (PopupOrdenViewModel)Telefono.PaginaActual().BindingContext;
                    Assert.Equal(claves.Select(c => c.Opcion), popup.ListaOpcionesOrden);
                    Assert.Equal("El ordenamiento se realizará sobre 12 registros cargados", popup.TextoCantidad);
                    // Choosing in the popup runs at once: no wait until Ordenar.
                    Assert.Null(Telefono.Tocar(opcion));
                    // Only the descending round taps the toggle, so the default is Ascendente with
                    // icono_SwitchPrendido.png.
                    if (descendente)
                        Assert.Null(Telefono.Tocar("BtnToggleSEntido"));
                    Assert.Equal(descendente ? "Descendente" : "Ascendente", popup.SentidoSeleccionado);
                    Assert.Equal(descendente ? "icono_SwitchApagado.png" : "icono_SwitchPrendido.png", popup.ImagenBtnSentido);
                    await Entorno.Tocar("Ordenar");

                    var valores = vm.AuditoriasInfo.Select(clave).ToList();
                    // LINQ sorting is stable, so rows with equal keys pass in any order; the
                    // failure message lists the keys as found.
                    var ordenados = descendente ? valores.OrderByDescending(v => v).ToList() : valores.OrderBy(v => v).ToList();
                    Assert.True(ordenados.SequenceEqual(valores), $"{opcion} {(descendente ? "desc" : "asc")}: {string.Join(", ", valores)}");
                    // Sorting must neither drop nor add rows.
                    Assert.Equal(12, vm.AuditoriasInfo.Count);
                }
            // After the last round, Cantidad Alertas descending, 1012005 must come first.
            Assert.Equal("1012005", vm.AuditoriasInfo.First().interviewId);

            // Ordenar with no option chosen, and Cancelar, leave the rows as they are.
            var antes = vm.AuditoriasInfo.Select(a => a.interviewId).ToList();
            await Entorno.Tocar("ImagenOrden");
            await Entorno.Tocar("Ordenar");
            // Ordenar with no option chosen leaves the id order from the snapshot unchanged.
            Assert.Equal(antes, vm.AuditoriasInfo.Select(a => a.interviewId));
            await Entorno.Tocar("ImagenOrden");
            await Entorno.Tocar("Valor");
            await Entorno.Tocar("Cancelar");
            Assert.Equal(antes, vm.AuditoriasInfo.Select(a => a.interviewId));
            // After Cancelar the popup is closed and the list page is showing again.
            Assert.IsType<MyStoresPage>(Telefono.PaginaActual());
        }

        [Fact]
        public async Task SinConexionLaListaYElDetalleAvisanYConservanLoCargado()
        {
            const string alerta = "[Alert] Store Execution: No hay conexión a internet. Verifique su red de datos.";
            await Pasos.Abrir("Tiendas");
            await Pasos.Filtrar();
            var vm = Pasos.Modelo<MyStoresViewModel>();
            try
            {
                // ForcedState false makes the plugin report no connection; null hands the state
                // back to the device.
                CrossConnectivity.Current.ForcedState = false;
                // Pull to refresh, the counter tap and opening a store are each wrapped as a
                // Func<string> so Entorno.Tocar can run them the same way.
                foreach (var accion in new Func<string>[] { () => Telefono.Refrescar(), () => Telefono.Tocar("# items cargados"), () => Telefono.Tocar("Tienda la esquina") })
                {
                    Telefono.Pantalla();
                    await Entorno.Tocar(accion);
                    Assert.Contains(alerta, Telefono.Pantalla());
                    Assert.IsType<MyStoresPage>(Telefono.PaginaActual());
                    // None of the three offline actions clears or changes the 12 loaded rows.
                    Assert.Equal(12, vm.AuditoriasInfo.Count);
                }

                CrossConnectivity.Current.ForcedState = null;
                // Opening the store while online stores its data locally before going offline
                // again.
                await Entorno.Tocar("Tienda la esquina");
                CrossConnectivity.Current.ForcedState = false;
                Telefono.Pantalla();
                await Entorno.Tocar("IcoFiltro");
                Assert.Null(Telefono.Escribir("txtBuscar", "1012006"));
                await Entorno.Tocar("Buscar");
                // The expected toast text ends with two periods.
                Assert.Contains("[Toast] No hay conexión a internet. Verifique su red de datos..", Telefono.Pantalla());
                // The offline search leaves the local table holding only the store opened online.
                Assert.Equal("Tienda La Esquina", App.DbUtiles.GetTB_StoreCheck_PDVInfoAll().Single().Nombre);
            }
            finally
            {
                CrossConnectivity.Current.ForcedState = null;
            }
        }

        [Fact]
        public async Task MapasDeLaListaYDeUnaTiendaYSinUbicacion()
        {
            await Pasos.Abrir("Tiendas");
            await Pasos.Filtrar(("Ciudad", "Bogotá"));
            await Entorno.Tocar("ImagenMapa");
            Assert.IsType<MapsPage>(Telefono.PaginaActual());
            var mapa = Pasos.Buscar<CustomMap>(((ContentPage)Telefono.PaginaActual()).Content).Single();
            // Pins are sorted by label so the expected arrays below line up by position.
            var pines = mapa.Pins.Cast<CustomPin>().OrderBy(p => p.Label).ToList();
            Assert.Equal(new[] { "Droguería san jorge", "Supermercado la colina", "Tienda doña rosa", "Tienda el progreso" }, pines.Select(p => p.Label));
            // Only the pin with a score of 64 is red; the others, from 79.5 upward, are green.
            Assert.Equal(new[] { "#66BB6A", "#EF5350", "#66BB6A", "#66BB6A" }, pines.Select(p => p.Color));
            // Replacing the comma keeps the check independent of the culture's decimal separator.
            Assert.Equal(new[] { "85.2", "64", "92", "79.5" }, pines.Select(p => p.Nota.Replace(',', '.')));
            // Centred on the box of the four Bogotá stores.
            Assert.Equal((4.579 + 4.7365) / 2, mapa.VisibleRegion.Center.Latitude, 6);
            Assert.Equal((-74.121 + -74.064) / 2, mapa.VisibleRegion.Center.Longitude, 6);
            await Entorno.Tocar(Telefono.Atras);

            await Entorno.Tocar("Tienda doña rosa");
            Assert.IsType<StoreCheckPage>(Telefono.PaginaActual());
            await Entorno.Tocar("ImagenMapa");
            mapa = Pasos.Buscar<CustomMap>(((ContentPage)Telefono.PaginaActual()).Content).Single();
            var pin = Assert.IsType<CustomPin>(Assert.Single(mapa.Pins));
            Assert.Equal("Tienda Doña Rosa", pin.Label);
            Assert.Equal("#66BB6A", pin.Color);
            // A single store's map centres on its own coordinates with a 100 metre radius.
            Assert.Equal(4.579, mapa.VisibleRegion.Center.Latitude, 6);
            Assert.Equal(-74.121, mapa.VisibleRegion.Center.Longitude, 6);
            Assert.Equal(100, mapa.VisibleRegion.Radius.Meters, 0);
            await Entorno.Tocar(Telefono.Atras);

            // An interview the search did not load has no location: the map says so.
            await Entorno.Tocar("IcoFiltro");
            // The search uses an interview id that is not among the loaded Bogotá stores.
            Assert.Null(Telefono.Escribir("txtBuscar", "12345678901"));
            await Entorno.Tocar("Buscar");
            await Entorno.Tocar("ImagenMapa");
            Assert.Empty(Pasos.Buscar<CustomMap>(((ContentPage)Telefono.PaginaActual()).Content).Single().Pins);
            Assert.Contains("[Toast] No se tiene ubicación para el punto", Telefono.Pantalla());
            await Entorno.Tocar(Telefono.Atras);
            // The first Back leaves the map and the second leaves the search result.
            await Entorno.Tocar(Telefono.Atras);
            // An unfiltered reload ends the test with the full list loaded.
            await Pasos.Filtrar();
        }
    }
}
