// Stand-in for the Android platform project (the start): the settings of the device, the set-up of the plug-ins and the
// app's start, as MainActivity did it.
using System;
using System.IO;
using StoreExecution.Code;
using Xamarin.Forms;

namespace StoreExecution.Host
{
    public static class Plataforma
    {
        #region Propiedades
        public const double AnchoPantalla = 411;
        public const double AltoPantalla = 820;

        public static App Aplicacion { get; private set; }
        #endregion

        #region Metodos
        /// <summary>
        /// Points the app at the server (host:port), keeps its files in the data folder, gives the device its position and
        /// photo (null leaves the environment as it is), and counts the HTTP requests for the wait.
        /// </summary>
        public static void Configurar(string servidor, string datos, string posicion = null, string foto = null)
        {
            RutasEstaticas.Ambiente = servidor;
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER", "https://" + servidor + "/cognito");
            // The app keeps its SQLite file and Application.Properties in SpecialFolder.Personal, which .NET takes
            // from XDG_DOCUMENTS_DIR on Linux ($HOME/Documents without it); HOME itself is left alone.
            var carpeta = Path.GetFullPath(datos);
            Directory.CreateDirectory(carpeta);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", carpeta);
            if (posicion != null)
                Environment.SetEnvironmentVariable("GEOLOCATOR_POSITION", posicion);
            if (foto != null)
                Environment.SetEnvironmentVariable("MEDIA_PHOTO", Path.GetFullPath(foto));
            Telefono.Escuchar();
        }

        /// <summary>Creates the app with the screen's size and starts it (OnStart).</summary>
        public static App Arrancar()
        {
            App.ScreenWidth = AnchoPantalla;
            App.ScreenHeight = AltoPantalla;
            App.ScreenWidthCompleto = (int)AnchoPantalla;
            HiloPrincipal.Ejecutar(() =>
            {
                Aplicacion = new App();
                Aplicacion.SendStart();
            });
            return Aplicacion;
        }

        public static void Dormir()
        {
            HiloPrincipal.Ejecutar(() => Aplicacion?.SendSleep());
        }

        public static void Despertar()
        {
            HiloPrincipal.Ejecutar(() => Aplicacion?.SendResume());
        }
        #endregion
    }
}
