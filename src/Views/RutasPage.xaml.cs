/*
 * Page that binds its XAML to a supplied dashboard view model, keeping that same instance in
 * ViewModel, and sorts its grid by the first column.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RutasPage : ContentPage
    {

        public RutasPage(MyDashboardViewModel myDashboardViewModel)
        {
            BindingContext = myDashboardViewModel;
            ViewModel = myDashboardViewModel;

            InitializeComponent();

            // gridRutas only exists once InitializeComponent has run, so this line must stay after
            // that call.
            gridRutas.SortedColumnIndex = 0;
        }


        public UserControls.BreadCrumbUserControl Barra => ObjBarra;
        
        public MyDashboardViewModel ViewModel { get; set; }

    }
}
