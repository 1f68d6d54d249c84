/*
 * Shows a popup that creates its own view model as the binding context, copies the login the
 * caller passes into EmailRecuperacion, and runs MT_EnvioCorreoRecuperaClaveCommand when
 * ImagenCorreoRecuperacion is tapped.
 */
using StoreExecution.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRecuperarClavePage : PopupPage
    {
        private PopupRecuperarClaveViewModel vm;

        public PopupRecuperarClavePage(string _LoginDigitado)
        {
            InitializeComponent();

            vm = new PopupRecuperarClaveViewModel();
            BindingContext = vm;
           
            // A null or empty login leaves EmailRecuperacion at whatever value the view model
            // starts with.
            if (!String.IsNullOrEmpty(_LoginDigitado))
            {
                vm.EmailRecuperacion = _LoginDigitado;
            }

            TapGestureRecognizer tapGestureRecognizerCorreo = new TapGestureRecognizer();
            // The handler calls the method directly, so each tap runs it once.
            tapGestureRecognizerCorreo.Tapped += (s, e) =>
            {
                vm.MT_EnvioCorreoRecuperaClaveCommand();
            };
            ImagenCorreoRecuperacion.GestureRecognizers.Add(tapGestureRecognizerCorreo);


        }

    }
}
