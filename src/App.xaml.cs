/*
 * Picks the first page from the locally stored user and holds app-wide static state: a lazily
 * created SQLite data-access object, the current user, settings read through it, and timing fields
 * for page-usage logging. On sleep, the seconds since StartTime are posted with PaginaActual
 * through a fire-and-forget logger; on resume, StartTime restarts.
 */
using System;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Geolocator;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using StoreExecution.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution
{
    public partial class App : Application
    {
        /// <summary>
        /// Static screen metrics shared across the app; they stay 0 until other code assigns them.
        /// </summary>
        public static double ScreenHeight = 0;
        public static double ScreenWidth = 0;
        public static int ScreenWidthCompleto;

        public App()
        {
            InitializeComponent();
            MensajeGlobal = "OK";
            try
            {
                // An exception from this lookup falls to the catch below, which shows the same
                // login page as the null case.
                CurrentUser = DbUtiles.Mt_GetFirstUser();
                if (CurrentUser == null)
                    MainPage =
                        new NavigationPage(
                            new LoginPage())
                        {
                            BarBackgroundColor = Color.FromHex("#0D5CAB")
                        };
                else
                {
                    Current.MainPage = new MainPageViewModel();

                }
            }
            catch (Exception)
            {
                MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = Color.FromHex("#0D5CAB") };
            }
        }


        private static AccesoDatosSqLite _DbUtiles;

        public static AccesoDatosSqLite DbUtiles
        {
            get
            {
                // Created on first read and then reused by every later caller.
                if (_DbUtiles == null)
                {
                    _DbUtiles = new AccesoDatosSqLite();
                }
                return _DbUtiles;
            }
        }


        public static TB_Usuario CurrentUser { get; set; }
        public static DNSettings DNSettings
        {
            get
            {
                // Not cached: each read of DNSettings runs a fresh lookup.
                return DbUtiles.Mt_GetFirstDNSettings();
            }
        }

        public static string MensajeGlobal { get; set; }
        public static string PaginaActual { get; set; }
        public static DateTime StartTime { get; set; }
        protected override void OnStart()
        {

        }


        protected override void OnSleep()
        {

            TimeSpan DiffTime = DateTime.Now.Subtract(StartTime);
            // Convert.ToInt64 rounds to the nearest whole second with halves going to even, so
            // 12.5 s is logged as 12 and 13.5 s as 14.
            Mt_log(PaginaActual, Convert.ToInt64(DiffTime.TotalSeconds).ToString());

        }

        protected override void OnResume()
        {
            StartTime = DateTime.Now;
        }

        void HandleConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            Type CurrentPageType = MainPage.GetType();

            // Whether connected or not, any main page other than MainPage is replaced by a new
            // MainPage; an existing MainPage is left alone.
            if (e.IsConnected && CurrentPageType != typeof(MainPage))
            {
                MainPage = new MainPage();
            }
            else if (!e.IsConnected && CurrentPageType != typeof(MainPage))
            {
                MainPage = new MainPage();
            }
        }

        private async void Mt_log(string Pantalla, string Tiempo)
        {
            // Failures are swallowed because an exception leaving an async void method cannot be
            // caught by its caller.
            try
            {
                await ActualizaLogAPI.Mt_Post(Pantalla, Tiempo, false);
            }
            catch
            {

            }
        }




    }
}
