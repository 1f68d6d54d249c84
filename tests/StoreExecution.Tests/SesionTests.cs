/*
 * Covers sign-in, study selection, password recovery and sign-out against the test server. Cuenta
 * holds the shared steps: Paso performs one user action through Entorno.Tocar and returns the
 * screen text, dialogs included, which tests search for expected messages. AbrirLogin makes sure a
 * run starts on the login page. The recovery tests read the verification code from the server's
 * list of sent mails. The test that changes a password restores it in a finally block through
 * RestablecerClave, because other tests sign in with the original password.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using StoreExecution.Host;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace StoreExecution.Tests
{
    /// <summary>The steps the sign-in and profile tests share.</summary>
    static class Cuenta
    {
        /// <summary>
        /// Cuenta.Ana has a single study and enters directly; Cuenta.Diego has two and goes through
        /// the study selector, as the tests below check.
        /// </summary>
        public const string Ana = "ana.rojas@storeexec.example";
        public const string Diego = "diego.martinez@storeexec.example";

        /// <summary>A touch or entry of the user, then the screen once the app settled, with the dialogs it showed.</summary>
        public static async Task<string> Paso(Func<string> accion)
        {
            // Awaiting the tap lets the app settle before the screen is read, so the returned text
            // includes any dialog or toast the action raised.
            await Entorno.Tocar(accion);
            return Telefono.Pantalla();
        }

        /// <summary>A start of the app left on the login page (which drops the stored user and data).</summary>
        public static async Task AbrirLogin()
        {
            await Entorno.Arrancar();
            // After Arrancar the app may already be past login, since a stored user leads to the
            // menu. In that case the main page is replaced on the main thread, where Xamarin.Forms
            // page changes have to run.
            if (Telefono.PaginaActual() is not LoginPage)
                HiloPrincipal.Ejecutar(() => Plataforma.Aplicacion.MainPage = new NavigationPage(new LoginPage()));
            await Telefono.EsperarAsync();
            Telefono.Pantalla();
        }

        /// <summary>Diego signs in and enters the study picked in the selector.</summary>
        public static async Task<string> IngresarAlEstudio(string estudio)
        {
            // Asserting the selector prompt first fails early if the account entered directly
            // instead of offering a choice. The study argument may be part of a name, as
            // "Frescura" is in the selector test.
            Assert.Contains("Seleccione un estudio", await Entorno.Ingresar(Diego, "Lacteos2025"));
            await Paso(() => Telefono.Elegir("Seleccione un estudio", estudio));
            return await Paso(() => Telefono.Tocar("Aceptar"));
        }

        /// <summary>Puts a user's password back through the pool's reset, with the code it mails.</summary>
        public static async Task RestablecerClave(string correo, string clave)
        {
            // Entorno.Servidor gives the test server, whose Correos list records each mail sent.
            // The last mail to the account carries the code UpdatePassword needs, so ResetPassword
            // must run first.
            var servidor = await Entorno.Servidor;
            var cognito = new AuthAWSCredentials();
            await cognito.ResetPassword(correo);
            await cognito.UpdatePassword(correo, servidor.Correos.Last(c => c.Destinatario == correo).Codigo, clave);
        }
    }

    public class SesionTests
    {
        /// <summary>
        /// Shared by the wrong-password and unknown-account cases below, which must show the same
        /// text.
        /// </summary>
        const string IngresoInvalido = "Usuario o contraseña incorrectos, por favor intente de nuevo.";

        /// <summary>
        /// The first Arrancar after AbrirLogin must stay on login, because no user is stored. After
        /// a sign-in, the stored user makes the next start go straight to the menu, with the report
        /// on top and the same user loaded.
        /// </summary>
        [Fact]
        public async Task SinUsuarioAbreLoginYConUsuarioGuardadoAbreElMenu()
        {
            await Cuenta.AbrirLogin();
            await Entorno.Arrancar();
            Assert.IsType<LoginPage>(Telefono.PaginaActual());

            var pantalla = await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
            Assert.Contains("Reporte General", pantalla);

            await Entorno.Arrancar();
            Assert.IsAssignableFrom<MasterDetailPage>(Plataforma.Aplicacion.MainPage);
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            Assert.Equal(Cuenta.Ana, App.CurrentUser.Usu_Correo);
            Assert.Contains("Reporte General", Telefono.Pantalla());
        }

        /// <summary>
        /// A one-study account enters directly with study 101, and an account with no full name in
        /// its profile must enter too. Cuenta.Diego stops at the selector, which shows the photo,
        /// the name, the address and both studies in order. Aceptar with nothing chosen gives a
        /// warning, and Cancelar returns to an editable login form.
        /// </summary>
        [Fact]
        public async Task IngresoConUnEstudioEntraDirectoYConDosEligeEnElSelector()
        {
            var servidor = await Entorno.Servidor;
            await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            Assert.Equal(101, App.DNSettings.P_EstudioId);
            // A user whose profile has no full name enters all the same.
            await Entorno.Ingresar("carlos.perez@storeexec.example", "Precios2025");
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());

            var pantalla = await Entorno.Ingresar(Cuenta.Diego, "Lacteos2025");
            var vm = Assert.IsType<LoginViewModel>(Telefono.PaginaActual().BindingContext);
            Assert.Contains("imagen (foto)", pantalla);
            Assert.Contains("Diego Martínez", pantalla);
            Assert.Contains(Cuenta.Diego, pantalla);
            Assert.Equal(new[] { "Ejecución en Punto de Venta 2025", "Frescura Lácteos 2025" }, vm.ListaEstudios.Select(e => e.Est_Name));
            Assert.Contains("Por favor seleccione el estudio a consultar.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));

            await Cuenta.Paso(() => Telefono.Tocar("Cancelar"));
            Assert.True(vm.LVerGridLogin);
            Assert.False(vm.LVerSelectorEstudio);
            Assert.True(Telefono.Elemento<Entry>("Email").IsEnabled);

            // Signing in again reopens the selector. After the pick the study id becomes 201. The
            // screen must show that study's latest wave and every KPI name from the server data,
            // compared case-insensitively.
            await Cuenta.Paso(() => Telefono.Tocar("Ingresar"));
            await Cuenta.Paso(() => Telefono.Elegir("Seleccione un estudio", "Frescura"));
            pantalla = await Cuenta.Paso(() => Telefono.Tocar("Aceptar"));
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            Assert.Equal(201, App.DNSettings.P_EstudioId);
            var estudio = servidor.Datos.Estudios.First(e => e.Id == 201);
            Assert.Contains(estudio.Olas.Last().Nombre, pantalla);
            foreach (var kpi in estudio.Kpis)
                Assert.Contains(kpi.Nombre, pantalla, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public async Task IngresoRechazadoMuestraSuMensaje()
        {
            // A wrong password and an unknown address give the same message and leave the Email
            // box enabled. An account with no study gets its own message and leaves the Password
            // box enabled.
            Assert.Contains(IngresoInvalido, await Entorno.Ingresar(Cuenta.Diego, "Lacteos2024"));
            Assert.Contains(IngresoInvalido, await Entorno.Ingresar("nadie@storeexec.example", "Lacteos2025"));
            Assert.True(Telefono.Elemento<Entry>("Email").IsEnabled);
            Assert.Contains("No existe Estudio  para seleccionar", await Entorno.Ingresar("laura.gomez@storeexec.example", "Rutas2025"));
            Assert.True(Telefono.Elemento<Entry>("Password").IsEnabled);

            // Starts from a fresh login page and forces the state offline: pressing Ingresar must
            // show the connection message and stay on login. The finally clears the forced state
            // even if the assertion fails.
            await Cuenta.AbrirLogin();
            Plugin.Connectivity.CrossConnectivity.Current.ForcedState = false;
            try
            {
                await Cuenta.Paso(() => Telefono.Escribir("Email", Cuenta.Diego));
                await Cuenta.Paso(() => Telefono.Escribir("Password", "Lacteos2025"));
                Assert.Contains("No es posible validar login, por favor verifique su conexión a Internet.", await Cuenta.Paso(() => Telefono.Tocar("Ingresar")));
            }
            finally
            {
                Plugin.Connectivity.CrossConnectivity.Current.ForcedState = null;
            }
            Assert.IsType<LoginPage>(Telefono.PaginaActual());
        }

        [Fact]
        public async Task RecuperaLaClaveConElCodigoQueEnviaElServidorEIngresaConLaNueva()
        {
            var servidor = await Entorno.Servidor;
            await Cuenta.AbrirLogin();
            await Cuenta.Paso(() => Telefono.Escribir("Email", Cuenta.Ana));
            await Cuenta.Paso(() => Telefono.Tocar("¿Olvidó su contraseña?"));
            Assert.IsType<PopupRecuperarClavePage>(Telefono.PaginaActual());
            Assert.Equal(Cuenta.Ana, Telefono.Elemento<Entry>("Email").Text);

            // Counting the mails before the tap lets the test check that exactly one mail was
            // sent, and that it went to the typed address.
            int enviados = servidor.Correos.Count;
            Assert.Contains("Enviando codigo de verificación al correo " + Cuenta.Ana, await Cuenta.Paso(() => Telefono.Tocar("ImagenCorreoRecuperacion")));
            Assert.Equal(enviados + 1, servidor.Correos.Count);
            var correo = servidor.Correos.Last();
            Assert.Equal(Cuenta.Ana, correo.Destinatario);
            // From here on the password has changed, so the finally restores the original through
            // a second reset and later sign-ins with it keep working.
            try
            {
                await Cuenta.Paso(() => Telefono.Escribir("CodigoRecuperacion", correo.Codigo));
                await Cuenta.Paso(() => Telefono.Escribir("Password", "Nueva2026"));
                Assert.Contains("Su contraseña de ingreso ha sido actualizado satisfactoriamente.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));
                Assert.IsType<LoginPage>(Telefono.PaginaActual());

                // After the change, the old password must be rejected and the new one accepted.
                Assert.Contains(IngresoInvalido, await Entorno.Ingresar(Cuenta.Ana, "Sabana2025"));
                await Entorno.Ingresar(Cuenta.Ana, "Nueva2026");
                Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            }
            finally
            {
                await Cuenta.RestablecerClave(Cuenta.Ana, "Sabana2025");
            }
        }

        /// <summary>
        /// Walks the popup's checks in the order they fire: empty address, malformed address,
        /// missing or wrong code, missing password, a code that does not match the mailed one, and
        /// a weak password. Each step fixes only the problem just reported, so the next message
        /// shows which check comes next.
        /// </summary>
        [Fact]
        public async Task RecuperarClaveRevisaCorreoCodigoYContrasena()
        {
            var servidor = await Entorno.Servidor;
            await Cuenta.AbrirLogin();
            await Cuenta.Paso(() => Telefono.Tocar("¿Olvidó su contraseña?"));
            Assert.Contains("Debe ingresar el correo del usuario.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));
            await Cuenta.Paso(() => Telefono.Escribir("Email", "ana.rojas@"));
            Assert.Contains("Debe ingresar una dirección de correo válida.", await Cuenta.Paso(() => Telefono.Tocar("ImagenCorreoRecuperacion")));
            await Cuenta.Paso(() => Telefono.Escribir("Email", Cuenta.Ana));
            Assert.Contains("Código de verificación Incorrecto. Favor digitarlo nuevamente.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));

            await Cuenta.Paso(() => Telefono.Tocar("ImagenCorreoRecuperacion"));
            var codigo = servidor.Correos.Last().Codigo;
            // Builds a wrong code of the same shape: one more than the mailed code, wrapped to six
            // digits, so "123456" becomes "123457" and "999999" becomes "000000". With no password
            // typed yet, the password message comes first. Once a password is typed, the code
            // mismatch is reported.
            await Cuenta.Paso(() => Telefono.Escribir("CodigoRecuperacion", ((int.Parse(codigo) + 1) % 1000000).ToString("D6")));
            Assert.Contains("Contraseña incorrecta. Favor digitarlo nuevamente.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));
            await Cuenta.Paso(() => Telefono.Escribir("Password", "Nueva2026"));
            Assert.Contains("El código de verificación no corresponde, por favor ingrese el código enviado a su correo.", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));
            // The popup stays with what was typed, for the right code.
            Assert.IsType<PopupRecuperarClavePage>(Telefono.PaginaActual());
            Assert.Equal(Cuenta.Ana, Telefono.Elemento<Entry>("Email").Text);

            await Cuenta.Paso(() => Telefono.Escribir("CodigoRecuperacion", codigo));
            await Cuenta.Paso(() => Telefono.Escribir("Password", "abc"));
            // The weak password is refused. The final sign-in with the original password shows
            // that none of these attempts changed it.
            Assert.Contains("No se cumplen con las reglas de seguridad", await Cuenta.Paso(() => Telefono.Tocar("Aceptar")));
            Assert.Contains("Reporte General", await Entorno.Ingresar(Cuenta.Ana, "Sabana2025"));
        }

        /// <summary>
        /// Signing out clears both the current user and the first stored user, so the next start
        /// opens the login page.
        /// </summary>
        [Fact]
        public async Task CerrarSesionVuelveAlLoginYBorraElUsuario()
        {
            await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
            await Cuenta.Paso(() => Telefono.Menu("Cerrar Sesión"));
            Assert.IsType<LoginPage>(Telefono.PaginaActual());
            Assert.Null(App.CurrentUser);
            Assert.Null(App.DbUtiles.Mt_GetFirstUser());

            await Entorno.Arrancar();
            Assert.IsType<LoginPage>(Telefono.PaginaActual());
        }
    }
}
