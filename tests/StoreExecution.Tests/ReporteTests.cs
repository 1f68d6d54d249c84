/*
 * Drives the signed-in app through its menu and the general report page, and checks what the
 * screen and view models show against the test server's data. Each test signs in through
 * Entorno.Ingresar, taps through Entorno.Tocar, and reads state back from the page's
 * BindingContext or from named elements that Telefono finds. Envejecer edits the local breadcrumb
 * table directly, so a later refresh or restart sees the data as stale. Tests that force the
 * connectivity state set it back to null in a finally block, so the forced value does not reach
 * later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StoreExecution.Host;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    /// <summary>The menu, the Reporte General with its tiles, history and semaphores, the breadcrumb and the connection icon.</summary>
    public class ReporteTests
    {
        /// <summary>
        /// The credentials every test here signs in with; NotasAna holds the tile values expected
        /// for this account.
        /// </summary>
        const string Ana = "ana.rojas@storeexec.example";
        const string Clave = "Sabana2025";

        /// <summary>Ana's study, latest wave, no other filter: the averages of datos.json.</summary>
        static readonly string[] NotasAna =
        {
            "Total=77.8", "Surtido=79.1", "Precio=76.2", "Exhibición=75.8", "Material pop=80.4",
            "Drogueria=76.5", "Supermercado=73.1", "Tienda=80.9"
        };

        #region Pasos
        /// <summary>
        /// Casts the current page's binding context, so it throws InvalidCastException when any
        /// page other than the general report is on top. Notas and the tests call it only while the
        /// report is showing.
        /// </summary>
        static PanoramicViewModel Reporte() => (PanoramicViewModel)Telefono.PaginaActual().BindingContext;

        /// <summary>
        /// Flattens every category's items, in display order, into "Name=Value". The invariant
        /// culture keeps 77.8 written with a point, so the result compares directly with NotasAna
        /// whatever the thread culture is.
        /// </summary>
        static string[] Notas() => Reporte().Categories.SelectMany(c => c.CategoryItem)
            .Select(i => i.ItemName + "=" + i.ItemValue.ToString(CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// The breadcrumb bar's view model is reached through the refresh image, whose
        /// BindingContext it is, rather than through the page.
        /// </summary>
        static BreadCrumbUserControlViewModel Barra() => (BreadCrumbUserControlViewModel)Telefono.Elemento<View>("ImagenActualizar").BindingContext;

        /// <summary>
        /// Returns the file name of the toolbar connection icon, which the tests compare with the
        /// connected and disconnected image names.
        /// </summary>
        static string Icono() => Telefono.Elemento<ToolbarItem>("IcoConexion").Icon.File;

        /// <summary>The breadcrumbs as if the last query was that many days ago, with no store count.</summary>
        static void Envejecer(int dias)
        {
            // The connection is disposed when the method returns; every row read by ToList is
            // updated, so all breadcrumb rows end with the same backdated time.
            using var conexion = new SQLitePlatform().GetConnection();
            foreach (var fila in conexion.Table<TB_Breadcrumbs>().ToList())
            {
                // With dias = 2 the stored time becomes two days before now. Zeroing CantPDVs
                // means that a refresh bringing it back to 12 shows the count came from the
                // server.
                fila.Fecha_Actualizacion = DateTime.Now.AddDays(-dias);
                fila.CantPDVs = 0;
                conexion.Update(fila);
            }
        }
        #endregion

        /// <summary>
        /// Checks the menu titles and their order, then visits each entry. The detail's current
        /// page must have the expected type, carry the menu title as its title, and close the menu.
        /// The general report is visited last, so the loop ends where sign-in began. Signing out
        /// must return to the login page and clear the current user.
        /// </summary>
        [Fact]
        public async Task ElMenuAbreCadaPaginaConElNombreDePantallaDelServidor()
        {
            await Entorno.Ingresar(Ana, Clave);
            var menu = Assert.IsAssignableFrom<MasterDetailPage>(Plataforma.Aplicacion.MainPage);
            var items = ((MasterPageViewModel)menu.Master).ListView.ItemsSource.Cast<MasterPageItem>().Select(i => i.Title);
            Assert.Equal(new[] { "Reporte General", "Tablero de Ejecución", "Tiendas Evaluadas", "Perfil", "Cerrar Sesión" }, items);

            foreach (var (item, tipo) in new[] { ("Tablero de Ejecución", typeof(MyDashboardPage)), ("Tiendas Evaluadas", typeof(MyStoresPage)),
                                                 ("Perfil", typeof(ProfilePage)), ("Reporte General", typeof(PanoramicViewPage)) })
            {
                await Entorno.Tocar(() => Telefono.Menu(item));
                var pagina = ((NavigationPage)menu.Detail).CurrentPage;
                Assert.IsType(tipo, pagina);
                Assert.Equal(item, pagina.Title);
                Assert.False(menu.IsPresented);
            }

            await Entorno.Tocar(() => Telefono.Menu("Cerrar Sesión"));
            Assert.IsType<LoginPage>(Telefono.PaginaActual());
            Assert.Null(App.CurrentUser);
        }

        [Fact]
        public async Task ReporteGeneralMuestraLasNotasDeLaUltimaOlaYSinConexionLasGuardadas()
        {
            await Entorno.Ingresar(Ana, Clave);
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            Assert.Equal("Reporte General", Telefono.PaginaActual().Title);
            Assert.Equal(new[] { "", "Indicadores", "Canales" }, Reporte().Categories.Select(c => c.Name));
            Assert.Equal(NotasAna, Notas());
            // Each tile list (vertical, and the horizontal ones in it) lays its tiles out in a single stack.
            Assert.All(Pasos.Buscar<HorizontalListViewModel>(((ContentPage)Telefono.PaginaActual()).Content), l => Assert.Single(l.Children));

            // A launch with no connection and data of two days ago: the saved tiles, the toast, the date in red, and no
            // endless retry of the default query.
            Envejecer(2);
            // Forced offline before the restart, so the app starts from the local database. The
            // finally below puts it back to null even when an assertion fails.
            CrossConnectivity.Current.ForcedState = false;
            try
            {
                Plataforma.Arrancar();
                // Asserting the wait's result makes the test fail, rather than carry on, if the
                // restarted app does not settle.
                Assert.True(await Telefono.EsperarAsync());
                Assert.Contains("[Toast] No hay conexión a internet. Verifique su red de datos.", Telefono.Pantalla());
                Assert.Equal(NotasAna, Notas());
                // Two-day-old data with no connection must turn the last-update colour to "Red".
                Assert.Equal("Red", Barra().ColorLastUpTime);

                // A manual refresh while offline must repeat the toast, keep the saved tiles and
                // leave no failure recorded on the main thread.
                await Entorno.Tocar(() => Telefono.Tocar("ImagenActualizar"));
                Assert.Contains("[Toast] No hay conexión a internet. Verifique su red de datos.", Telefono.Pantalla());
                Assert.Equal(NotasAna, Notas());
                Assert.Empty(HiloPrincipal.Fallos());
            }
            finally
            {
                CrossConnectivity.Current.ForcedState = null;
            }
        }

        /// <summary>
        /// A tile's text is its name and value joined by " | ". A tap opens the history page, whose
        /// view model holds the KPI's full name and one chart entry per wave, oldest first, ending
        /// with the current value 79.1.
        /// </summary>
        [Fact]
        public async Task UnToqueEnUnaNotaAbreSuHistoriaPorOla()
        {
            await Entorno.Ingresar(Ana, Clave);
            await Entorno.Tocar(() => Telefono.Tocar("Surtido | 79.1"));

            var pagina = Assert.IsType<HistoryPage>(Telefono.PaginaActual());
            Assert.Equal("Nota Histórica", pagina.Title);
            var vm = (HistoryViewModel)pagina.BindingContext;
            Assert.Equal("Surtido obligatorio", vm.ItemCategoriaEstudio.Ite_FullName);
            Assert.Equal(79.1m, vm.ItemCategoriaEstudio.Ite_Valor);
            Assert.Equal(new[] { "Ola 1 - Febrero 2025=73", "Ola 2 - Mayo 2025=79.1" },
                vm.ChartHistory.Entries.Select(e => e.Label + "=" + e.Value.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// A double tap opens the semaphore popup, where each button pairs a range label with its
        /// lower bound: 0, 55 and 75 for the channel tile. A channel tile gives one line for its
        /// own category. A KPI tile with no channel chosen gives GENERAL followed by each channel.
        /// Atras must bring back the report.
        /// </summary>
        [Fact]
        public async Task DobleToqueMuestraLosRangosDelSemaforoDeLaNota()
        {
            await Entorno.Ingresar(Ana, Clave);

            // A channel tile: its own category.
            await Entorno.Tocar(() => Telefono.TocarDosVeces("Tienda | 80.9"));
            var popup = Assert.IsType<PopupSemaforoPage>(Telefono.PaginaActual());
            var linea = Assert.Single(((PopupSemaforosViewModel)popup.BindingContext).ListaLineasSemaforo);
            Assert.Equal("TIENDA", linea.TituloCategoria);
            Assert.Equal(new[] { "Menor a 55=0", "Entre 55 y 74=55", "75 o más=75" }, linea.Botones.Select(b => b.Texfro + "=" + b.Valor));
            await Entorno.Tocar(Telefono.Atras);
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());

            // A KPI tile with no channel chosen on the screen: every category.
            await Entorno.Tocar(() => Telefono.TocarDosVeces("Surtido | 79.1"));
            popup = Assert.IsType<PopupSemaforoPage>(Telefono.PaginaActual());
            Assert.Equal(new[] { "GENERAL", "TIENDA", "SUPERMERCADO", "DROGUERIA" },
                ((PopupSemaforosViewModel)popup.BindingContext).ListaLineasSemaforo.Select(l => l.TituloCategoria));
            await Entorno.Tocar(Telefono.Atras);
        }

        [Fact]
        public async Task LaBarraMuestraOlaTiendasYFechaYRefrescarVuelveAConsultar()
        {
            await Entorno.Ingresar(Ana, Clave);
            var barra = Barra();
            // Today's date in the es-CO form "dd MMM", upper-cased, which is the text the bar must
            // show in LastUpdate.
            var hoy = DateTime.Now.ToString("dd MMM", CultureInfo.GetCultureInfo("es-CO")).ToUpper();
            Assert.Equal("Ola 2 - Mayo 2025/", barra.BreadCrumbs);
            Assert.Equal("12", barra.PDVCant);
            Assert.Equal(hoy, barra.LastUpdate);
            // LastUpTime must parse as a date and time within two minutes of now, showing that the
            // sign-in query just stamped it.
            Assert.True(Math.Abs((DateTime.Parse(barra.LastUpTime) - DateTime.Now).TotalMinutes) < 2);

            // Backdates three days and zeroes the store count, then refreshes while connected. The
            // loading dialog must appear, and the bar must return to 12 stores, today's date and
            // "Black".
            Envejecer(3);
            await Entorno.Tocar(() => Telefono.Tocar("ImagenActualizar"));
            Assert.Contains("[Loading] Consultando Reporte General.", Telefono.Pantalla());
            Assert.Equal("12", barra.PDVCant);
            Assert.Equal(hoy, barra.LastUpdate);
            Assert.Equal("Black", barra.ColorLastUpTime);
        }

        /// <summary>
        /// The icon is read from whichever page is on top. With the state forced offline, each page
        /// reached through the menu must show the disconnected image. After the forced state is
        /// cleared, a new navigation must show the connected image again, so the icon follows the
        /// state at the time a page is opened.
        /// </summary>
        [Fact]
        public async Task CadaPaginaMuestraElIconoDeConexion()
        {
            await Entorno.Ingresar(Ana, Clave);
            Assert.Equal("IconConectado.png", Icono());

            CrossConnectivity.Current.ForcedState = false;
            try
            {
                foreach (var item in new[] { "Tablero de Ejecución", "Tiendas Evaluadas", "Reporte General" })
                {
                    await Entorno.Tocar(() => Telefono.Menu(item));
                    Assert.Equal("IconDesconectado.png", Icono());
                }
            }
            finally
            {
                CrossConnectivity.Current.ForcedState = null;
            }
            await Entorno.Tocar(() => Telefono.Menu("Tablero de Ejecución"));
            Assert.Equal("IconConectado.png", Icono());
        }
    }
}
