/*
 * Hosts the traffic-light popup for one selected tile. Callers run Mt_consultarSemaforo first,
 * which loads data through the view model and records whether loading succeeded in CargoSemaforo.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Enums;
using StoreExecution.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StoreExecution.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSemaforoPage : PopupPage
    {

        PopupSemaforosViewModel ObjViewModel;
        public bool CargoSemaforo { get; set; }
        public PopupSemaforoPage()
        {
            // Starts true and is replaced by the load result, so callers should read it only after
            // the query completes.
            CargoSemaforo = true;
            InitializeComponent();
            ObjViewModel = new PopupSemaforosViewModel();
            BindingContext = ObjViewModel;
            // Set after InitializeComponent, because the named XAML element is assigned only
            // there.
            ReapeterPPal.WidthRequest = App.ScreenWidthCompleto - 20;
        }
        public async Task Mt_consultarSemaforo(string NombreTileSeleccionado)
        {
            CargoSemaforo = await ObjViewModel.MT_GetSemaforoAsync(NombreTileSeleccionado);
        }
    }
}
