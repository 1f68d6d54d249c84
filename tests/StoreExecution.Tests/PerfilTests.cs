/*
 * Tests for the profile screen and the changes started from it, run against the shared test
 * server. The profile photo is compared as raw bytes: FotoDelServidor fetches what the server
 * serves for a user, and Bytes reads the view model's stream. The photo change points the
 * MEDIA_PHOTO environment variable at a temporary PNG, which is what the app's pick gives back.
 * The password change walks its checks in order and then signs in with the new password. The study
 * change checks that the new study's waves and KPIs load. Tests that change data on the server put
 * it back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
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
    public class PerfilTests
    {
        /// <summary>The profile photo the server serves now for a user.</summary>
        static async Task<byte[]> FotoDelServidor(string correo)
        {
            // First throws if the data has no user with that email.
            var servidor = await Entorno.Servidor;
            var id = servidor.Datos.Usuarios.First(u => u.Correo == correo).Id;
            using var cliente = new HttpClient();
            return await cliente.GetByteArrayAsync(servidor.UrlBase + "/imagenes/usuarios/" + id);
        }

        static async Task<byte[]> Bytes(ImageSource imagen)
        {
            // The photo must be a StreamImageSource. It is copied into memory so that Assert.Equal
            // can compare the two byte arrays element by element.
            using var flujo = await Assert.IsType<StreamImageSource>(imagen).Stream(CancellationToken.None);
            using var copia = new MemoryStream();
            await flujo.CopyToAsync(copia);
            return copia.ToArray();
        }

        [Fact]
        public async Task PerfilMuestraEstudioNombreCorreoYFotoDelUsuario()
        {
            var servidor = await Entorno.Servidor;
            await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
            var pantalla = await Cuenta.Paso(() => Telefono.Menu("Perfil"));

            Assert.IsType<ProfilePage>(Telefono.PaginaActual());
            // The study name is shown upper-cased, so the check upper-cases the server's name too.
            Assert.Contains(servidor.Datos.Estudios.First(e => e.Id == 101).Nombre.ToUpper(), pantalla);
            Assert.Contains(servidor.Datos.Usuarios.First(u => u.Correo == Cuenta.Ana).Nombre, pantalla);
            Assert.Contains(Cuenta.Ana, pantalla);
            var vm = Assert.IsType<ProfileViewModel>(Telefono.PaginaActual().BindingContext);
            Assert.Equal(await FotoDelServidor(Cuenta.Ana), await Bytes(vm.FotoUsuario));
            // The view loads its source again (a new page, a redraw): the same photo.
            Assert.Equal(await FotoDelServidor(Cuenta.Ana), await Bytes(vm.FotoUsuario));
        }

        [Fact]
        public async Task CambiaLaFotoDePerfilYElServidorLaEntregaEnElSiguienteIngreso()
        {
            var original = await FotoDelServidor(Cuenta.Ana);
            var nueva = StoreExecution.Server.Imagenes.Png("perfil-nuevo", 16);
            var archivo = Path.Combine(Path.GetTempPath(), "perfil-" + Guid.NewGuid().ToString("N") + ".png");
            // A unique file name keeps runs from overwriting each other. The file is deleted in
            // the finally block.
            File.WriteAllBytes(archivo, nueva);
            // This points the app's photo pick at that file: after Cargar foto, the preview is a
            // FileImageSource with exactly this path.
            Environment.SetEnvironmentVariable("MEDIA_PHOTO", archivo);
            try
            {
                await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
                await Cuenta.Paso(() => Telefono.Menu("Perfil"));
                var vm = Assert.IsType<ProfileViewModel>(Telefono.PaginaActual().BindingContext);
                await Cuenta.Paso(() => Telefono.Tocar("fotoPefil"));
                Assert.IsType<FotoPerfilPage>(Telefono.PaginaActual());
                // Saving before any photo has been chosen is refused with a message.
                Assert.Contains("Debe seleccionar una foto de perfil", await Cuenta.Paso(() => Telefono.Tocar("Guardar foto")));

                await Cuenta.Paso(() => Telefono.Tocar("Cargar foto"));
                Assert.Equal(archivo, Assert.IsType<FileImageSource>(vm.FotoUsuarioPreview).File);
                await Cuenta.Paso(() => Telefono.Tocar("Tomar foto"));
                Assert.Contains("Foto de perfil actualizada", await Cuenta.Paso(() => Telefono.Tocar("Guardar foto")));
                Assert.IsType<ProfilePage>(Telefono.PaginaActual());
                // The view model and the server both now hold the new bytes, not a copy that was
                // re-encoded.
                Assert.Equal(nueva, await Bytes(vm.FotoUsuario));
                Assert.Equal(nueva, await FotoDelServidor(Cuenta.Ana));

                await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
                // The new sign-in loads the stored user's photo bytes from the server.
                Assert.Equal(nueva, App.CurrentUser.Usu_Foto);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MEDIA_PHOTO", null);
                File.Delete(archivo);
                // The original bytes are uploaded again, so other tests still find the first photo
                // on the server.
                await new FotoPerfilAPI().UploadImageAsync(new MemoryStream(original));
            }
        }

        [Fact]
        public async Task CambioDeContrasenaRevisaLosCamposYPideIngresarConLaNueva()
        {
            await Entorno.Ingresar(Cuenta.Ana, "Sabana2025");
            await Cuenta.Paso(() => Telefono.Menu("Perfil"));
            await Cuenta.Paso(() => Telefono.Tocar("Cambiar contraseña"));
            Assert.IsType<PasswordChangePage>(Telefono.PaginaActual());
            // The same button text opens the change page from the profile and submits the form on
            // that page.
            Func<Task<string>> cambiar = () => Cuenta.Paso(() => Telefono.Tocar("Cambiar contraseña"));

            // The fields are filled one at a time, and each submit reports the first check that
            // still fails: old password, new password, confirmation, mismatch, then a new password
            // equal to the old one.
            Assert.Contains("Contraseña anterior requerida", await cambiar());
            await Cuenta.Paso(() => Telefono.Escribir("PasswordOld", "Sabana2025"));
            Assert.Contains("Nueva contraseña requerida", await cambiar());
            await Cuenta.Paso(() => Telefono.Escribir("PasswordNew", "Sabana2025"));
            Assert.Contains("Confirmación contraseña requerida", await cambiar());
            await Cuenta.Paso(() => Telefono.Escribir("PasswordConfirmation", "Sabana2026"));
            Assert.Contains("Nueva contraseña y Confirmación contraseña no coinciden", await cambiar());
            await Cuenta.Paso(() => Telefono.Escribir("PasswordConfirmation", "Sabana2025"));
            Assert.Contains("Favor colocar una nueva contraseña, diferente a la anterior", await cambiar());

            await Cuenta.Paso(() => Telefono.Escribir("PasswordOld", "Sabana2024"));
            await Cuenta.Paso(() => Telefono.Escribir("PasswordNew", "Nueva2026"));
            await Cuenta.Paso(() => Telefono.Escribir("PasswordConfirmation", "Nueva2026"));
            // Only once every field passes does the wrong old password come back as incorrect.
            Assert.Contains("Password anterior incorrecto", await cambiar());

            await Cuenta.Paso(() => Telefono.Escribir("PasswordOld", "Sabana2025"));
            try
            {
                Assert.Contains("Cambio de contraseña realizado, favor inicie sesión de nuevo", await cambiar());
                Assert.IsType<LoginPage>(Telefono.PaginaActual());
                // A successful change signs the user out and removes the stored user from the
                // local database.
                Assert.Null(App.DbUtiles.Mt_GetFirstUser());
                await Entorno.Ingresar(Cuenta.Ana, "Nueva2026");
                Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            }
            finally
            {
                // Putting the password back keeps Ana's password valid for every other test.
                await Cuenta.RestablecerClave(Cuenta.Ana, "Sabana2025");
            }
        }

        [Fact]
        public async Task CambioDeEstudioRecargaFiltrosYAbreElReporteDelNuevo()
        {
            var servidor = await Entorno.Servidor;
            await Cuenta.IngresarAlEstudio("Frescura");
            await Cuenta.Paso(() => Telefono.Menu("Perfil"));
            await Cuenta.Paso(() => Telefono.Tocar("Cambiar Estudio"));
            Assert.IsType<PopupCambioEstudioPage>(Telefono.PaginaActual());
            Assert.Equal(new[] { "Ejecución en Punto de Venta 2025" }, Telefono.ElementosSelector(Telefono.Elemento<Picker>("listaEstudios")));
            // Submitting without choosing a study only shows a message.
            Assert.Contains("Para cambiar de estudio, debe seleccionar una opción", await Cuenta.Paso(() => Telefono.Tocar("Cambiar de estudio")));

            await Cuenta.Paso(() => Telefono.Elegir("listaEstudios", "Ejecución"));
            var pantalla = await Cuenta.Paso(() => Telefono.Tocar("Cambiar de estudio"));
            Assert.IsType<PanoramicViewPage>(Telefono.PaginaActual());
            // After the change, the new study's id is stored and the user is still the account
            // that signed in.
            Assert.Equal(101, App.DNSettings.P_EstudioId);
            Assert.Equal(Cuenta.Diego, App.CurrentUser.Usu_Correo);
            var estudio = servidor.Datos.Estudios.First(e => e.Id == 101);
            // The local database's latest wave must match the last wave of study 101 on the
            // server, and its name shows on the report.
            Assert.Equal(estudio.Olas.Last().Nombre, App.DbUtiles.Obtener_Ultima_Ola().Name);
            Assert.Contains(estudio.Olas.Last().Nombre, pantalla);
            // Every KPI name of the study must appear on the report, in any case.
            foreach (var kpi in estudio.Kpis)
                Assert.Contains(kpi.Nombre, pantalla, StringComparison.OrdinalIgnoreCase);
        }
    }
}
