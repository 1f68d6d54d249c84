/*
 * Shows the stores list either in general mode or for one route, when a route id is passed. The
 * constructor takes the view model from the binding context and sets the current page key. It then
 * either reuses data already queried or runs a default query through Mt_InvocaConsultaDefault. The
 * filter popup reports back to HandleSalidaFiltros, which refreshes with the chosen filters or
 * falls back to the default query. Mt_RefrescaBarra updates the breadcrumb bar and subscribes to
 * its ActualizarData event, so the bar can start the default query again.
 */
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using StoreExecution.Servicios;
using Xamarin.Forms.DataGrid;
using System.Linq;
using StoreExecution.Models;
using StoreExecution.Views.Popups;
using System.Collections.Generic;

namespace StoreExecution.Views
{
    /// <summary>
    /// MyStoresPage expone la página de StoresExecution.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyStoresPage : ContentPage
    {
        /// <summary>
        /// Read from BindingContext with an as-cast in the constructor, so the XAML context must be
        /// a MyStoresViewModel before any assignment to vm's members runs.
        /// </summary>
        MyStoresViewModel vm;
        private string _NombrePantalla;
        TB_MyDashboard_Rutas objruta;
        public TB_MyDashboard_Rutas ObjRuta
        {
            get { return objruta; }
            // Raises change notification so bindings on ObjRuta see each new value.
            set
            {
                objruta = value;
                OnPropertyChanged("ObjRuta");
            }
        }
        /// <summary>
        /// Null or empty means general mode; any other value means route detail mode, and it
        /// selects the screen type, breadcrumb key and detail flag used below.
        /// </summary>
        public string RutaID { get; set; }

        public MyStoresPage(List<TB_Filtro> FiltrosSeleccionados, string RutaId = null)
        {
            InitializeComponent();
            RutaID = RutaId;
            _NombrePantalla = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores);
            vm = BindingContext as MyStoresViewModel;
            vm.Navegacion = Navigation;
            vm.NombrePantalla = _NombrePantalla;
            vm.TituloPantalla = _NombrePantalla;
            vm.RutaId = RutaId;
            // In detail mode the page key gets a "_Detalle" suffix, and any stored detail filters
            // are set to null so the detail view does not reuse them.
            if (RutaId == null)
            {
                App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores);
            }
            else
            {
                App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores) + "_Detalle";
                if (Application.Current.Properties.ContainsKey("FiltrosDetalleMyStores"))
                {
                    Application.Current.Properties["FiltrosDetalleMyStores"] = null;
                    Application.Current.SavePropertiesAsync();
                }
            }
            // When offline, the second toolbar item's icon is swapped for the disconnected icon.
            if (!DNUtils.IsConnected())
            {
                ToolbarItems[1].Icon.File = "IconDesconectado.png";
            }
            // A null list becomes empty so Mt_InvocaConsultaDefault can read Count and fall back
            // to the last or default filters.
            if(FiltrosSeleccionados == null)
            {
                FiltrosSeleccionados = new List<TB_Filtro>();
            }
            // Cached results are reused only in general mode and only when the screen was already
            // queried; otherwise a fresh default query runs.
            if (string.IsNullOrEmpty(RutaId) && App.DbUtiles.YaConsultada_TB_MyDashboard_Auditorias(RutaId != null ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores) != 0)
            {
                // The reuse path loads the last filters, or the screen defaults if there are none,
                // and repaints tiles and audits without querying again.
                vm.CargarUltimosFiltros();
                if (vm.UltimoFiltros == null)
                {
                    vm.UltimoFiltros = App.DbUtiles.CargarFiltrosDefault(_NombrePantalla);
                }
                vm.Mt_BindDataTiles();
                vm.Mt_PintarAuditorias(null, null);
                Mt_RefrescaBarra();
            }
                
            else
            {
                Mt_InvocaConsultaDefault(RutaId, FiltrosSeleccionados);
            }
            var gestureOrden = new TapGestureRecognizer();
            gestureOrden.Tapped += vm.Mt_CallPopupOrden;
            ImagenOrden.GestureRecognizers.Add(gestureOrden);

            var gestureMapa = new TapGestureRecognizer();
            gestureMapa.Tapped += Objmapa_Tapped;
            ImagenMapa.GestureRecognizers.Add(gestureMapa);
        }

        private async void Objmapa_Tapped(object sender, EventArgs e)
        {
            // The map opens only when there is at least one audit; a null AuditoriasInfo makes the
            // comparison false.
            if (vm.AuditoriasInfo?.Count > 0)
            {
                await Navigation.PushAsync(new MapsPage(string.IsNullOrEmpty(RutaID)? TipoPantallaEnum.MyStores:TipoPantallaEnum.MyStoresDetalle));
            }
        }

        /// <summary>
        /// Filters are taken in this order: the passed list if it is non-empty, else the last
        /// filters, else the screen defaults. As async void, callers continue before the refresh
        /// ends.
        /// </summary>
        private async void Mt_InvocaConsultaDefault(string _RutaId, List<TB_Filtro> ParamFiltros)
        {
            List<TB_Filtro> lstFiltro;
            if(ParamFiltros.Count == 0)
            {
                vm.CargarUltimosFiltros();
                if (vm.UltimoFiltros != null)
                {
                    lstFiltro = vm.UltimoFiltros;
                } 
                else
                {
                    lstFiltro = App.DbUtiles.CargarFiltrosDefault(_NombrePantalla);
                }
            }
            else
            {
                lstFiltro = ParamFiltros;
            }
            // A paging filter is reset to page 1 with 200 records. The filter object is changed in
            // place, so the list it came from sees the change too.
            var pag = lstFiltro.FirstOrDefault(f => !String.IsNullOrEmpty(f.Type) && f.Type == "paginado");
            if(pag != null)
            {
                pag.Pagina = 1;
                pag.CantidadRegistros = 200;
            }
            
            // In detail mode, every grouping filter is replaced by one for this route; for
            // example, RutaId "15" gives a single filter with Id 15 and type P_AgrupadorId. A
            // non-numeric id makes Convert.ToInt32 throw.
            if (!String.IsNullOrEmpty(_RutaId))
            {
                lstFiltro.RemoveAll(r => r.Type == App.DNSettings.P_AgrupadorId);
                var objRuta = new TB_Filtro();
                objRuta.Id = Convert.ToInt32(_RutaId);
                objRuta.Type = App.DNSettings.P_AgrupadorId;
                objRuta.Name = App.DNSettings.P_AgrupadorNombre;
                lstFiltro.Add(objRuta);
            }
            await vm.Mt_RefrescarDatos(lstFiltro, _NombrePantalla, (string.IsNullOrEmpty(_RutaId)? false: true));
            Mt_RefrescaBarra();
        }

        async void ToolbarItemFiltro_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The popup opens only when no modal is shown, so repeated taps do not stack
                // filter popups.
                if (this.Navigation.ModalStack.Count == 0)
                {
                    var consultarFiltros = new StoreExecution.Servicios.FiltrosAPI();
                    await consultarFiltros.CargarFiltros();
                    // In general mode, stored filters of the Detalle screen are removed so they do
                    // not carry into a later detail view.
                    if (string.IsNullOrEmpty(RutaID) &&  Application.Current.Properties.ContainsKey("Filtros" + App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle)))
                    {
                        Application.Current.Properties.Remove("Filtros" + App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle));
                        await Application.Current.SavePropertiesAsync();
                    }
                    PopupFiltrosPage _Popup;
                    // The popup's third argument is true only when there are no last filters,
                    // whether the list is null or empty.
                    if (vm.UltimoFiltros?.Count > 0)
                    {
                        _Popup = new PopupFiltrosPage(Navigation, _NombrePantalla, false);
                    }
                    else
                    {
                        _Popup = new PopupFiltrosPage(Navigation, _NombrePantalla, true);
                    }

                    _Popup.ExitSucceeded += HandleSalidaFiltros;
                    await this.Navigation.PushModalAsync(_Popup);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        private async void HandleSalidaFiltros(object sender, EventArgs e)
        {
            
            try
            {
                // The sender is cast to PopupFiltrosPage; any failure here is caught below and
                // only written to the console.
                var objFiltros = (PopupFiltrosViewModel)(sender as PopupFiltrosPage).BindingContext;
                if (objFiltros.ListaFiltrosSeleccionados != null)
                {
                    // Null entries are dropped. If every entry is null, the default query runs
                    // instead. A null list refreshes nothing.
                    if(objFiltros.ListaFiltrosSeleccionados.Count(x => x != null) > 0)
                    {
                        List<TB_Filtro> lstFiltro = objFiltros.ListaFiltrosSeleccionados.Where(p => p != null).ToList<TB_Filtro>();
                        await vm.Mt_RefrescarDatos(lstFiltro, _NombrePantalla, !string.IsNullOrEmpty(RutaID));
                    }
                    else
                    {
                        Mt_InvocaConsultaDefault(RutaID, new List<TB_Filtro>());
                    }
                    Mt_RefrescaBarra();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            
            
            // This check runs after every outcome, including a caught exception, and shows the
            // global message when it reports missing data.
            if (App.MensajeGlobal.Contains("No hay datos para"))
            {
                DNUtils.Mensaje(App.MensajeGlobal);
            }
        }

        /// <summary>
        /// Actualiza los datos por encabezado de pantalla
        /// </summary>
        public void Mt_RefrescaBarra()
        {
            try
            {
                // In detail mode the bar's notifications are hidden.
                if (!string.IsNullOrEmpty(RutaID))
                {
                    ObjBarra.OcultarNotificaciones();
                }
                var objViewModel = (BreadCrumbUserControlViewModel)ObjBarra.BindingContext;
                objViewModel.PDVCant = "0";
                objViewModel.IsVisiblePDVCant = true;
                // Removing before adding keeps a single handler, even though this method runs
                // after every refresh; otherwise one bar update would start several default
                // queries.
                objViewModel.ActualizarData -= ObjViewModel_ActualizarData;
                objViewModel.ActualizarData += ObjViewModel_ActualizarData;
                if (string.IsNullOrEmpty(RutaID))
                {
                    objViewModel.MT_RefrescarBreadCrumb(_NombrePantalla);
                }
                else
                {
                    objViewModel.MT_RefrescarBreadCrumb(App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle));
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A bar update passes an empty filter list, so the last filters or the screen defaults are
        /// used.
        /// </summary>
        private void ObjViewModel_ActualizarData(object sender, EventArgs e)
        {
            Mt_InvocaConsultaDefault(RutaID, new List<TB_Filtro>());
        }

        protected override bool OnBackButtonPressed()
        {
            // The current page key is set to the screen of order 2. Returning true reports the
            // back press as handled.
            App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla(2);
            base.OnBackButtonPressed();
            return true;
        }
    }

}
