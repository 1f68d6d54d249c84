/*
 * Tests for the notification bell in the breadcrumb bar, its popup, and the visit-log posts the
 * app sends to the shared test server. Barra reads the bell's view model from the named view on
 * the current page. Registros takes the posts the server recorded after a given count, keeps
 * Ana's, and reads each body's Meta through Consulta.Leer. The first test marks the viewed
 * interviews pending again in a finally block, because the server's state lasts for the whole run.
 * The second switches menus and sleeps the app so that screens and their seconds are posted.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using StoreExecution.Host;
using StoreExecution.Models;
using StoreExecution.Server;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    /// <summary>The notification bell and popup, and the visit log.</summary>
    public class NotificacionesTests
    {
        const string Ana = "ana.rojas@storeexec.example";
        const string Clave = "Sabana2025";

        #region Pasos
        /// <summary>
        /// The view is looked up again on each call, so the value always comes from the bar of the
        /// page now shown.
        /// </summary>
        static BreadCrumbUserControlViewModel Barra() => (BreadCrumbUserControlViewModel)Telefono.Elemento<View>("notificacionGrid").BindingContext;

        /// <summary>
        /// Each notification row is rendered as "InterviewId Nombre" for order checks.
        /// </summary>
        static string[] Filas(PopupNotificacionesPage popup) =>
            popup.Vm.ListaNotificaciones.Select(n => n.InterviewId + " " + n.Nombre).ToArray();

        /// <summary>The visit-log posts of Ana since that count, as "Pantalla=Tiempo".</summary>
        static string[] Registros(Servidor servidor, int desde) => servidor.RegistrosVisita.Skip(desde).Where(r => r.Usuario == Ana)
            .Select(r => Consulta.Leer(r.Cuerpo).Meta).Select(m => m["Pantalla"] + "=" + m["Tiempo"]).ToArray();

        /// <summary>Opens the bell's popup and the store check of that row, then goes back to the report.</summary>
        static async Task VerDesdeLaCampana(string fila)
        {
            // The row text has the form "1012008 | Tienda El Prado", and its first token before a
            // space is the interview id checked on the detail.
            await Entorno.Tocar("notificacionGrid");
            await Entorno.Tocar(fila);
            var detalle = Assert.IsType<StoreCheckPage>(Telefono.PaginaActual());
            Assert.Contains("InterviewId:" + fila.Split(' ')[0], Telefono.Pantalla());
            await Entorno.Tocar(Telefono.Atras);
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
        }
        #endregion

        [Fact]
        public async Task LaCampanaCuentaLasPendientesYUnaFilaAbreLaAuditoriaQueQuedaVista()
        {
            var servidor = await Entorno.Servidor;
            var pantalla = await Entorno.Ingresar(Ana, Clave);
            // Signing in with two pending audits shows a toast and the active bell with a count of
            // 2.
            Assert.Contains("[Toast] Tiene auditorias pendientes por ver.", pantalla);
            Assert.True(Barra().VerNotificaciones);
            Assert.Equal(2, Barra().TotalNotificaciones);
            Assert.Contains("notificacionGrid: (NotificacionActiva.png) | 2", pantalla);

            // Posts recorded before this count are skipped, so only the bell's own post is
            // checked.
            int registros = servidor.RegistrosVisita.Count;
            await Entorno.Tocar("notificacionGrid");
            var popup = Assert.IsType<PopupNotificacionesPage>(Telefono.PaginaActual());
            // Contains needs an exact element, so this post's Pantalla and Tiempo must join to
            // exactly this text.
            Assert.Contains("Consulta Notificaciones usuario=", Registros(servidor, registros));
            Assert.Equal(new[] { "1012003 Droguería San Jorge", "1012008 Tienda El Prado" }, Filas(popup));

            // Each header toggles its order, descending first for Nombre and ascending first for InterViewId.
            await Entorno.Tocar("Nombre");
            Assert.Equal(new[] { "1012008 Tienda El Prado", "1012003 Droguería San Jorge" }, Filas(popup));
            await Entorno.Tocar("Nombre");
            Assert.Equal(new[] { "1012003 Droguería San Jorge", "1012008 Tienda El Prado" }, Filas(popup));
            await Entorno.Tocar("InterViewId");
            Assert.Equal(new[] { "1012003 Droguería San Jorge", "1012008 Tienda El Prado" }, Filas(popup));
            await Entorno.Tocar("InterViewId");
            Assert.Equal(new[] { "1012008 Tienda El Prado", "1012003 Droguería San Jorge" }, Filas(popup));

            // A row needs the connection.
            CrossConnectivity.Current.ForcedState = false;
            // With the connection forced off, the tap only alerts. The finally block puts the real
            // state back, or later tests would run offline.
            try
            {
                await Entorno.Tocar("1012008 | Tienda El Prado");
                Assert.Contains("[Alert] Store Execution: No hay conexión a internet. Verifique su red de datos.", Telefono.Pantalla());
                Assert.Same(popup, Telefono.PaginaActual());
            }
            finally
            {
                CrossConnectivity.Current.ForcedState = null;
            }
            await Entorno.Tocar("Cerrar");

            try
            {
                // Each store check opened from the bell is seen: the count drops on the next check, then none is left.
                await VerDesdeLaCampana("1012008 | Tienda El Prado");
                // Viewing one audit from the bell drops the count from 2 to 1.
                Assert.Equal(1, Barra().TotalNotificaciones);
                await VerDesdeLaCampana("1012003 | Droguería San Jorge");
                Assert.False(Barra().VerNotificaciones);
                Assert.Equal(0, Barra().TotalNotificaciones);

                Telefono.Pantalla();
                await Entorno.Tocar("notificacionGrid");
                // With nothing pending, the bell opens no popup and only shows a toast.
                Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
                Assert.Contains("[Toast] No tiene auditorias pendientes por ver", Telefono.Pantalla());
            }
            finally
            {
                // Both audits are marked pending again, so later sign-ins see the count of 2
                // again.
                servidor.NotificacionPendiente(Ana, 1012003);
                servidor.NotificacionPendiente(Ana, 1012008);
            }
        }

        [Fact]
        public async Task CambiarDeMenuYDormirRegistranLaPantallaYSusSegundos()
        {
            var servidor = await Entorno.Servidor;
            await Entorno.Ingresar(Ana, Clave);
            // The count taken after sign-in leaves out posts from sign-in and from earlier tests.
            int desde = servidor.RegistrosVisita.Count;

            await Entorno.Tocar(() => Telefono.Menu("Tablero de Ejecución"));
            // The pause of 1.5 s keeps the app on Tablero long enough for its logged time to reach
            // at least 1 second.
            await Task.Delay(1500);
            await Entorno.Tocar(() => Telefono.Menu("Perfil"));
            // Sleeping the app posts the screen that is open. The wait in between lets that post
            // finish before the app wakes.
            Plataforma.Dormir();
            Assert.True(await Telefono.EsperarAsync());
            Plataforma.Despertar();

            var registros = Registros(servidor, desde);
            // The posts arrive in the order the screens were left: the report on the first menu
            // change, then Tablero, then Perfil on sleep.
            Assert.Equal(new[] { "Reporte General", "Tablero de Ejecución", "Perfil" }, registros.Select(r => r.Split('=')[0]));
            Assert.All(registros, r => Assert.True(long.Parse(r.Split('=')[1]) >= 0));
            Assert.True(long.Parse(registros[1].Split('=')[1]) >= 1);
        }
    }
}
