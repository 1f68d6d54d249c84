/*
 * Code-behind for a Xamarin.Forms page: it loads the XAML layout, then binds it to a new view
 * model that holds the page's navigation service.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCambioEstudioPage : ContentPage
    {
        public PopupCambioEstudioPage()
        {
            // The elements built here take their bindings from the BindingContext set below.
            InitializeComponent();

            var customPopupCambioEstudioViewModel = new PopupCambioEstudioViewModel()
            {
                Navegacion = Navigation
            };

            BindingContext = customPopupCambioEstudioViewModel;
        }
    }
}
