using System;
using System.IO;
using System.Threading.Tasks;
using StoreExecution.Host;
using StoreExecution.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StoreExecution.Tests
{
    /// <summary>One server on a free loopback port and one app data folder for the whole run; the app is started as the Host does.</summary>
    public static class Entorno
    {
        static Task<Servidor> servidor;

        public static Task<Servidor> Servidor => servidor ??= Iniciar();

        static async Task<Servidor> Iniciar()
        {
            var s = await StoreExecution.Server.Servidor.Iniciar(0);
            Plataforma.Configurar(s.Direccion, Path.Combine(Path.GetTempPath(), "storeexecution-pruebas-" + Guid.NewGuid().ToString("N")));
            return s;
        }

        /// <summary>A new start of the app (as a new launch of the Host), waiting for its work.</summary>
        public static async Task<App> Arrancar()
        {
            await Servidor;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            Telefono.CerrarAlertas();
            Plugin.Connectivity.CrossConnectivity.Current.ForcedState = null;
            var app = Plataforma.Arrancar();
            await Telefono.EsperarAsync();
            Telefono.Pantalla();
            return app;
        }

        /// <summary>A touch or entry of the user (null when done), then the wait for the app's work, with any alert closed first.</summary>
        public static async Task Tocar(Func<string> accion)
        {
            Telefono.CerrarAlertas();
            Assert.Null(accion());
            Assert.True(await Telefono.EsperarAsync());
        }

        public static Task Tocar(string nombre) => Tocar(() => Telefono.Tocar(nombre));

        /// <summary>Starts the app on the login page and signs in with that user's email and password.</summary>
        public static async Task<string> Ingresar(string correo, string clave)
        {
            await Arrancar();
            if (Telefono.PaginaActual() is not StoreExecution.Views.LoginPage)
                Plataforma.Aplicacion.MainPage = new Xamarin.Forms.NavigationPage(new StoreExecution.Views.LoginPage());
            Assert.Null(Telefono.Escribir("Email", correo));
            Assert.Null(Telefono.Escribir("Password", clave));
            Assert.Null(Telefono.Tocar("Ingresar"));
            await Telefono.EsperarAsync();
            return Telefono.Pantalla();
        }
    }
}
