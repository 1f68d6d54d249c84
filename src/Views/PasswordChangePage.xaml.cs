/*
 * Builds the password change screen from its compiled XAML and binds it to a view model that is
 * given the page itself.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordChangePage : ContentPage
    {
        PasswordChangeViewModel vm;

        public PasswordChangePage()
        {
            InitializeComponent();

            vm = new PasswordChangeViewModel(this);

            // Assigned last, so the XAML bindings resolve against a view model that has already
            // been built.
            this.BindingContext = vm;
        }
    }
}
