/*
 * Hosts the filters view model as a page: the view model is built with this page and the caller's
 * navigation, and its exit event is passed on to subscribers as ExitSucceeded.
 */
using StoreExecution.ViewModels;
using System;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using SQLite;
using StoreExecution.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFiltrosPage : ContentPage {

        public PopupFiltrosViewModel contexto;

        public PopupFiltrosPage(INavigation navigation, string NombrePagina, bool asignarDefault = true) {
            Navigation = navigation;
            InitializeComponent();
            // The view model also receives the page name and asignarDefault, which is true when
            // the caller omits it.
            contexto = new PopupFiltrosViewModel(this, Navigation, NombrePagina, asignarDefault);
            contexto.EvSalida += Contexto_evSalida;
            BindingContext = contexto;
        }

        public INavigation Navigation { get; set; }

        public event EventHandler ExitSucceeded;


        private void Contexto_evSalida(object sender, EventArgs e) {

            // Any exception from an ExitSucceeded handler is caught and only its message is
            // written to the console.
            try { ExitSucceeded?.Invoke(this, EventArgs.Empty); }
            catch (Exception s) { Console.Write(s.Message); }
        }
    }
}
