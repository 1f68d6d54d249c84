/*
 * Dashboard built as two tabs, a routes tab and an audits tab, that share one MyDashboardViewModel
 * for data, filters and navigation. The constructor takes the screen name from DbUtiles and then
 * takes one of two paths. If this screen has not been queried yet, it runs the default query.
 * Otherwise it rebinds stored data using the last filters, or the default filters when there are
 * none. The filter toolbar button opens PopupFiltrosPage, and that popup's exit handler refreshes
 * the data with the chosen filters. Both tabs' breadcrumb bars raise ActualizarData, which
 * restarts the default query, and the Refrescando flag stops these requests from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StoreExecution.ViewModels;
using StoreExecution.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StoreExecution.Servicios;
using StoreExecution.Views.Popups;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyDashboardPage : TabbedPage, IDisposable
    {
        #region Propiedades
        public Command BuscarCommand { get; private set; }
        #endregion

        #region VM
        MyDashboardViewModel vm;
        #endregion

        private string _NombrePantalla;
        private string breadcrumb;
        /// <summary>
        /// Raises a property-changed notification on each set so bound views update.
        /// </summary>
        public string BreadCrumbs
        {
            get { return breadcrumb; }
            set
            {
                breadcrumb = value;
                OnPropertyChanged("BreadCrumbs");
            }
        }
        public object BaseContext { get; private set; }
        /// <summary>
        /// Set by ObjVm_ActualizarData before a default query starts and cleared after
        /// Mt_InvocaConsultaDefault finishes refreshing, so bar events during a refresh are
        /// ignored.
        /// </summary>
        public bool Refrescando { get; set; }

        public DateTime startTime { get; set; }

        public MyDashboardPage()
        {
            InitializeComponent();

            startTime = DateTime.Now;

            vm = new MyDashboardViewModel()
            {
                Navegacion = Navigation
            };

            // Creacion de Pages
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Tab order matters: Mt_RefrescaBarra casts Children[0] to RutasPage and
                // Children[1] to AuditoriasPage. Only on iOS do the tabs get icons.
                Children.Add(new RutasPage(vm) { Title = vm.NombreAgrupador, Icon = "iconReporteGeneral", BackgroundColor = Color.FromHex("#0D5CAB") });
                Children.Add(new AuditoriasPage(vm) { Title = "Auditorias", Icon = "iconTiendasEvaluadas", BackgroundColor = Color.FromHex("#0D5CAB") });
            }
            else
            {
                Children.Add(new RutasPage(vm) { Title = vm.NombreAgrupador, BackgroundColor = Color.FromHex("#0D5CAB") });
                Children.Add(new AuditoriasPage(vm) { Title = "Auditorias", BackgroundColor = Color.FromHex("#0D5CAB") });
            }

            // Seteo de la Pestaña Default
            _NombrePantalla = App.DbUtiles.MT_GetOrdenPantalla(2);
            this.Title = _NombrePantalla;

            // The view model's navigation is set again here because it was first assigned before
            // the tabs were added.
            BindingContext = vm;
            vm.TituloPantalla = _NombrePantalla;
            vm.NombrePantalla = _NombrePantalla;
            vm.Navegacion = this.Navigation;

            // Limpiando filtros seleccionados en vista chekcout default
            if (Application.Current.Properties.ContainsKey("CanalStoreCheckTitulo"))
            {
                // Clears the channel title filter kept by the checkout view, so this screen starts
                // without it; the save is not awaited.
                Application.Current.Properties["CanalStoreCheckTitulo"] = null;
                Application.Current.SavePropertiesAsync();
            }

            // Verificando Conexión
            if (!DNUtils.IsConnected())
            {
                // When there is no connection, the second toolbar item's icon is switched to the
                // disconnected image.
                ToolbarItems[1].Icon.File = "IconDesconectado.png";
            }

            // Verifica consulta incial
            if (App.DbUtiles.YaConsultada_TB_MyDashboard_Auditorias(TipoPantallaEnum.MyDashBoard) == 0)
            {
                // A result of 0 means no stored dashboard query exists, so data is fetched; any
                // other value reuses the stored data.
                Mt_InvocaConsultaDefault();
            }
            else
            {
                vm.CargarUltimosFiltros();
                if (vm.UltimoFiltros == null)
                {
                    vm.UltimoFiltros = App.DbUtiles.CargarFiltrosDefault(_NombrePantalla);
                }

                vm.Mt_BindDataTiles();
                vm.Mt_BindataGrid_Rutas();
                vm.Mt_PintarAuditorias(null, null);

                Mt_RefrescaBarra();
            }
        }

        /// <summary>
        /// Refreshes with the last-used filters, resetting the pagination filter to page 1 with 200
        /// rows, or with the screen's default filters when none are stored. Exceptions are
        /// rethrown.
        /// </summary>
        private async void Mt_InvocaConsultaDefault()
        {
            try
            {
                var lstFiltros = new List<TB_Filtro>();
                vm.CargarUltimosFiltros();

                if (vm.UltimoFiltros != null)
                {
                    // Se trabajo los paginados al 200
                    lstFiltros = vm.UltimoFiltros;
                    // Only the first filter whose Type is "paginado" is reset; it is the same
                    // object held in vm.UltimoFiltros, so the stored filter changes too.
                    var Paginado = lstFiltros.FirstOrDefault(f => !string.IsNullOrEmpty(f.Type) && f.Type == "paginado");
                    if (Paginado != null)
                    {
                        Paginado.Pagina = 1;
                        Paginado.CantidadRegistros = 200;
                    }
                }
                else
                {
                    lstFiltros = App.DbUtiles.CargarFiltrosDefault(_NombrePantalla);
                }

                await vm.Mt_RefrescarDatos(lstFiltros, _NombrePantalla);
                // Cleared only after the refresh has completed, which re-enables
                // ObjVm_ActualizarData.
                Refrescando = false;
                Mt_RefrescaBarra();
            }
            catch (Exception)
            {

                throw;
            }
        }


        private async void ToolbarItemFiltro_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Runs only when no modal page is showing, so repeated taps cannot stack several
                // filter popups.
                if (Navigation.ModalStack.Count == 0)
                {
                    var getFiltros = new FiltrosAPI();
                    await getFiltros.CargarFiltros();
                    // Drops any saved filter set for the detail screen before the popup opens.
                    if (Application.Current.Properties.ContainsKey("Filtros" + App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle)))
                    {
                        Application.Current.Properties.Remove("Filtros" + App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle));
                        await Application.Current.SavePropertiesAsync();
                    }

                    PopupFiltrosPage _objPopup;
                    // The popup's third argument is true only when there are no last-used filters.
                    if (vm.UltimoFiltros?.Count > 0)
                    {
                        _objPopup = new PopupFiltrosPage(Navigation, _NombrePantalla, false);
                    }
                    else
                    {
                        _objPopup = new PopupFiltrosPage(Navigation, _NombrePantalla, true);
                    }
                    _objPopup.ExitSucceeded += Mt_HandleSalidaFiltros;
                    await Navigation.PushModalAsync(_objPopup);
                }
            }
            catch (Exception ex)
            {
                DNUtils.Mensaje(ex.Message);
            }
        }


        /// <summary>
        /// Runs when the filter popup exits. Unless App.MensajeGlobal is "Cancelado", it reads the
        /// popup's selected filters. If any non-null filter is selected, the data is refreshed with
        /// those filters; if all are null, the default query runs instead. A null list leaves the
        /// data unchanged.
        /// </summary>
        private async void Mt_HandleSalidaFiltros(object sender, EventArgs e)
        {
            try
            {
                if (App.MensajeGlobal != "Cancelado")
                {
                    var vmFiltro = (PopupFiltrosViewModel)(sender as PopupFiltrosPage).BindingContext;
                    if (vmFiltro.ListaFiltrosSeleccionados != null)
                    {
                        if (vmFiltro.ListaFiltrosSeleccionados.Where(x => x != null).Count() > 0)
                        {
                            await vm.Mt_RefrescarDatos(vmFiltro.ListaFiltrosSeleccionados.Where(p => p != null).ToList<TB_Filtro>(), _NombrePantalla);
                        }
                        else
                        {
                            Mt_InvocaConsultaDefault();
                        }
                        Mt_RefrescaBarra();
                    }
                }
            }
            catch (Exception ex)
            {
                DNUtils.Mensaje(ex.Message);
            }

            // Checked after the try block as well, so a "No hay datos para" message is shown even
            // when the refresh path was skipped.
            if (App.MensajeGlobal.Contains("No hay datos para"))
            {
                DNUtils.Mensaje(App.MensajeGlobal);
            }
        }

        /// <summary>
        /// Resets both tabs' breadcrumb bars and refreshes their text for this screen. Only the
        /// routes bar is marked Segundario.
        /// </summary>
        public void Mt_RefrescaBarra()
        {
            try
            {
                var vmBar = (BreadCrumbUserControlViewModel)(((RutasPage)this.Children[0]).Barra).BindingContext;
                vmBar.Segundario = true;
                vmBar.PDVCant = "0";
                vmBar.IsVisiblePDVCant = true;
                // Unsubscribing before subscribing keeps exactly one ActualizarData handler,
                // however often this method runs.
                vmBar.ActualizarData -= ObjVm_ActualizarData;
                vmBar.ActualizarData += ObjVm_ActualizarData;
                vmBar.MT_RefrescarBreadCrumb(_NombrePantalla);

                var vmBar2 = (BreadCrumbUserControlViewModel)(((AuditoriasPage)this.Children[1]).Barra).BindingContext;
                vmBar2.PDVCant = "0";
                vmBar2.IsVisiblePDVCant = true;
                vmBar2.ActualizarData -= ObjVm_ActualizarData;
                vmBar2.ActualizarData += ObjVm_ActualizarData;
                vmBar2.MT_RefrescarBreadCrumb(_NombrePantalla);
            }
            catch (Exception)
            {

            }
        }

        private void ObjVm_ActualizarData(object sender, EventArgs e)
        {
            if (!Refrescando)
            {
                Refrescando = true;
                Mt_InvocaConsultaDefault();
            }
        }

        public void Dispose()
        {
            DateTime endTime = DateTime.Now;
            TimeSpan timeDiff = endTime.Subtract(startTime);
        }

        protected override void OnAppearing()
        {
            // Records this dashboard's screen name as the current page each time it appears.
            App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla(2);
            base.OnAppearing();
        }


    }
}
