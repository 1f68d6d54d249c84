/*
 * Builds the login screen and gives a LoginViewModel a reference to this page. The view model
 * becomes the binding context, and its invalid-login signal is turned into an alert.
 */
using Acr.UserDialogs;
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    /// <summary>
    /// Pantalla de ingreso del usuario y selección del estudio
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        #region Constructores
        public LoginPage()
        {
            InitializeComponent();

            var vm = new LoginViewModel(this);
            // Each time the view model raises DisplayInvalidLoginPrompt, a new alert opens with
            // this fixed text.
            vm.DisplayInvalidLoginPrompt += () => UserDialogs.Instance.Alert(new AlertConfig
            {
                Message = "Usuario o contraseña incorrectos, por favor intente de nuevo.",
                Title = "Store Execution"
            });

            BindingContext = vm;
        }
        #endregion
    }
}
