/*
 * Creates a popup page whose bindings come from a PopupAlertasViewModel built from the given
 * navigation and interview id.
 */
using Plugin.Geolocator.Abstractions;
using StoreExecution.ViewModels;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupAlertasPage : ContentPage
	{
        /// <summary>
        /// Stays null if the view model constructor throws.
        /// </summary>
        public PopupAlertasViewModel vm;

		public PopupAlertasPage(INavigation navegacion, string _interviewid)
		{
			InitializeComponent();


            try
            {
                vm = new PopupAlertasViewModel(navegacion, _interviewid);
                BindingContext = vm;

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                // Errors from the view model constructor are shown to the user rather than
                // propagated, so the page is still constructed without a binding context.
                Servicios.DNUtils.Mensaje(ex.Message);
            }
        }
	}
}
