/*
 * Shows a history page whose XAML bindings resolve against a HistoryViewModel built from the id
 * given to the constructor.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : ContentPage
    {
        HistoryViewModel vm;

        public HistoryPage(string id)
        {
            InitializeComponent();
            vm = new HistoryViewModel(id);
            // Setting this after InitializeComponent lets the controls already loaded from XAML
            // resolve their bindings.
            BindingContext = vm;
        }
    }
}
