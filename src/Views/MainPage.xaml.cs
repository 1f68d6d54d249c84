/*
 * Builds the master-detail root page from its XAML and, only when running on UWP, sets the master
 * pane to open as a popover over the detail content.
 */
using StoreExecution.Models;
using StoreExecution.Servicios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    public partial class MainPage: MasterDetailPage
	{
        public MainPage()
        {
            InitializeComponent();


            if (Device.RuntimePlatform == Device.UWP)
            {
                MasterBehavior = MasterBehavior.Popover;
            }

        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
        }
    }
}
