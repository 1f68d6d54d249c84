/*
 * Shows a panoramic summary screen whose title and fixed execution order come from the
 * screen-order lookup. On construction, the page either runs a default query or rebinds data
 * already loaded in the view model. Queries use the last saved filters when present and otherwise
 * the defaults for this screen. The filter toolbar button opens a modal popup, and the popup's
 * exit event refreshes the data with the chosen filters. After each refresh the breadcrumb bar is
 * re-wired, and its ActualizarData event re-runs the default query.
 */
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using StoreExecution.Views.Popups;
using StoreExecution.Views.UserControls;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanoramicViewPage : ContentPage
    {
        public Command BuscarCommand { get; private set; }

        private string _NombrePantalla;
        private string breadcrumb;

        /// <summary>
        /// Taken from the XAML-created BindingContext, so it is only set after InitializeComponent
        /// runs.
        /// </summary>
        private PanoramicViewModel vm;

        public string BreadCrumbs
        {
            get
            {
                return breadcrumb;
            }
            set
            {
                breadcrumb = value;
                OnPropertyChanged("BreadCrumbs");
            }
        }

        public PanoramicViewPage()
        {
            try
            {

                //solo se usa el nombre para titulo y poder traer el orden fijo de la ejecucion de la pantalla.
                _NombrePantalla = App.DbUtiles.MT_GetOrdenPantalla(1);

                // InitializeComponent must run before the cast below, because the BindingContext
                // does not exist until the XAML loads.
                InitializeComponent();
                vm = BindingContext as PanoramicViewModel;
                vm.TituloPantalla = _NombrePantalla;

                // Assumes the toolbar has at least two items; the second item's icon switches to
                // the disconnected image when there is no connection.
                if (DNUtils.IsConnected() == false)
                    ToolbarItems[1].Icon.File = "IconDesconectado.png";

                // A result of 0 means the categories table has not been queried yet, so a full
                // default query runs. Otherwise the view model rebinds its existing data.
                if (App.DbUtiles.YaConsultada_TB_CategoriasEstudio() == 0)
                {
                    // This async void call is not awaited, so the constructor returns before the
                    // data loads, and errors raised after its first await are not caught here.
                    this.Mt_InvocaConsultaDefault();
                }
                else
                {
                    vm.Mt_BindData();
                    this.Mt_RefrescaBarra();
                }

            }

            catch (Exception ex)
            {
                Console.Write(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Notifications are reloaded on every appearance, not only on the first.
            ObjBarra.MT_ConsultarNotificaciones();
        }

	    //Realizar consulta cuando se inicializa la pantalla en caso de que todos los filtros 
        //esten en la ultima posicion
        private async void Mt_InvocaConsultaDefault(bool mostrarLoading = true)
        {
            var ListaFiltrosSeleccionados = new System.Collections.Generic.List<TB_Filtro>();

            // Fills vm.UltimoFiltros; null means no saved filters, so the screen's default filters
            // are used instead.
            vm.CargarUltimosFiltros();

            if (vm.UltimoFiltros != null)
            {
                ListaFiltrosSeleccionados = vm.UltimoFiltros;
            }
            else
            {
                ListaFiltrosSeleccionados = App.DbUtiles.CargarFiltrosDefault(_NombrePantalla);
            }

            // The breadcrumb refresh waits for this call so that it reflects the new data.
            await vm.Mt_RefrescarDatos(ListaFiltrosSeleccionados,_NombrePantalla,mostrarLoading );
            
            this.Mt_RefrescaBarra();

        }

        

        private async void ToolbarItemFiltro_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Skipped while any modal is open, so repeated taps cannot stack a second popup.
                if (Navigation.ModalStack.Count == 0)
                {
                    //Obtener Filtros desde la nube
                    FiltrosAPI objAPI = new FiltrosAPI();
                    await objAPI.CargarFiltros();

                    //limpiar ultimo filtro si se regresa atras en la 2da pantalla
                    if (Application.Current.Properties.ContainsKey(string.Format("Filtros{0}", App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle))))
                    {
                        // The key is "Filtros" followed by the Detalle screen's name. Saving
                        // afterwards persists the removal.
                        Application.Current.Properties.Remove(string.Format("Filtros{0}", App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle)));
                        await Application.Current.SavePropertiesAsync();
                    }

                    PopupFiltrosPage objPopup;

                    // With ?. a null list gives false, so both null and empty lists open the popup
                    // with the last argument true.
                    if (vm.UltimoFiltros?.Count > 0)
                    {
                        objPopup = new PopupFiltrosPage(Navigation, _NombrePantalla, false);
                    }
                    else
                    {
                        objPopup = new PopupFiltrosPage(Navigation, _NombrePantalla,true);
                    }

                    objPopup.ExitSucceeded += Mt_HandleSalidaFiltros;
                    await Navigation.PushModalAsync(objPopup);
                }
            }

            catch (Exception ex)
            {
                Console.Write(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }
        }

        private async void Mt_HandleSalidaFiltros(object sender, EventArgs e)
        {
            try
            {
                // Assumes sender is the popup; its view model holds the selection.
                PopupFiltrosViewModel vmFiltro = (PopupFiltrosViewModel)(sender as PopupFiltrosPage).BindingContext;

                if (vmFiltro.ListaFiltrosSeleccionados != null)
                {
                    // Null entries are dropped. If nothing remains, the default query runs; a null
                    // list refreshes nothing.
                    if (vmFiltro.ListaFiltrosSeleccionados.Count(x => x != null) > 0)
                        await vm.Mt_RefrescarDatos(vmFiltro.ListaFiltrosSeleccionados.Where(p => p != null).ToList(), _NombrePantalla, true);
                    else
                        this.Mt_InvocaConsultaDefault();

                    this.Mt_RefrescaBarra();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }

            // Runs even after an exception above, showing the global message when it contains the
            // no-data text.
            if (App.MensajeGlobal.Contains("No hay datos para"))
            {
                DNUtils.Mensaje(App.MensajeGlobal);
            }
        }

        public void Mt_RefrescaBarra()
        {
            try
            {
                // This local vm hides the page's view model field.
                BreadCrumbUserControlViewModel vm = (BreadCrumbUserControlViewModel)ObjBarra.BindingContext;
                // Removing before adding keeps exactly one subscription across repeated refreshes.
                vm.ActualizarData -= ObjViewModel_ActualizarData;
                vm.ActualizarData += ObjViewModel_ActualizarData;
                vm.PDVCant = "0";
                vm.IsVisiblePDVCant = true;
                vm.MT_RefrescarBreadCrumb(_NombrePantalla);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        private void ObjViewModel_ActualizarData(object sender, EventArgs e)
        {
            // The sender carries the Boolean passed as mostrarLoading; any other type would throw
            // on the cast.
            this.Mt_InvocaConsultaDefault((Boolean)sender);
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The category code travels in CommandParameter and is converted to a string for
            // HistoryPage.
            string CodigoCategoria = ((Button)sender).CommandParameter.ToString();

            await Navigation.PushAsync(new HistoryPage(CodigoCategoria));
		}
	}
}
