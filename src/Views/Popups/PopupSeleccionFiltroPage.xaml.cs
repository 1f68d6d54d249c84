/*
 * Shows a popup with a list of filter options under a title, backed by a view model built from
 * that list. When the view model reports a selection, the page forwards it through Ev_SalidaPopup
 * and closes itself. The close handler dismisses the popup without raising the event.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using StoreExecution.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSeleccionFiltroPage : PopupPage
    {
        public PopupSeleccionFiltroViewModel Vm;

        public event EventHandler Ev_SalidaPopup;

        public PopupSeleccionFiltroPage(List<Models.TB_Filtro> _listaOpciones,
            string strTitulo)
        {
            Title = strTitulo;
            // The view model is created and wired before InitializeComponent, so bindings resolve
            // against it as soon as the XAML loads.
            Vm = new PopupSeleccionFiltroViewModel(_listaOpciones, strTitulo);
            Vm.Ev_seleccion += Vm_Ev_seleccion;
            BindingContext = Vm;
            InitializeComponent();
        }

        async void Vm_Ev_seleccion(object sender, EventArgs e)
        {
            // Listeners are notified before the popup is popped. The view model's sender is passed
            // on as is, with null event args.
            Ev_SalidaPopup?.Invoke(sender, null);
            await PopupNavigation.Instance.PopAsync();
        }

        async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
