/*
 * Shows a Xamarin.Forms page bound to the profile view model the caller supplies.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotoPerfilPage : ContentPage
    {
        public FotoPerfilPage(ProfileViewModel profileViewModel)
        {
            // Assigned before the XAML loads, so its bindings find the view model when they are
            // created.
            BindingContext = profileViewModel;
            InitializeComponent();
        }
    }
}
