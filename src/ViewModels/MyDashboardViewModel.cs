/*
 * Presents a dashboard screen with a tile panel of notes, a grid of routes and a grid of audits,
 * all read back from the local database through App.DbUtiles after API posts whose return values
 * are ignored. Mt_RefrescarDatos is the full reload: it normalizes and persists the filters,
 * builds paged and unpaged query requests, runs four posts concurrently, then rebinds tiles,
 * routes and audits. The refresh and load-more commands reuse UltimoFiltros and NombrePantalla, so
 * nothing happens until those are set by CargarUltimosFiltros or Mt_RefrescarDatos. Selecting a
 * route or audit row opens a detail page and then clears the selection.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    //BASE DEL PANEL DE TILES Y GRID DE RUTAS
    public class MyDashboardViewModel : BaseViewModel
    {
        #region NuevoTilesControl
        /// <summary>
        /// Starts as an empty collection so the Clear call in Mt_BindDataTiles works before the
        /// first bind.
        /// </summary>
        private ObservableCollection<Categories> _categories = new ObservableCollection<Categories>();

        private StackOrientation horizontal;
        public StackOrientation Horizontal
        {
            get { return horizontal; }
            set
            {
                horizontal = value;
                OnPropertyChanged(nameof(Horizontal));
            }
        }
        #endregion
        /// <summary>
        /// Null until Mt_BindataGrid_Rutas first runs, which is why AsignarFiltroPaginado reads its
        /// count with a null-conditional.
        /// </summary>
        private ObservableCollection<TB_MyDashboard_Rutas> tb_MyDashboard_Rutas;

        private ObservableCollection<TB_MyDashboard_Auditorias> auditoriasinfo;

        /// <summary>
        /// The Refrescar commands reset paging to page 1; the ConsultarMas commands ask for the
        /// page after the rows already loaded.
        /// </summary>
        public Command RefrescarRutasCommand { get; set; }
        public Command ConsultarMasRutasCommand { get; set; }
        public Command RefrescarAuditoriasCommand { get; set; }
        public Command ConsultarMasAuditoriasCommand { get; set; }
        #region NuevoTilesControl
        public ObservableCollection<Categories> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }
        #endregion
        public ObservableCollection<TB_MyDashboard_Rutas> TBMyDashboardRutas
        {
            get { return tb_MyDashboard_Rutas; }
            set
            {
                tb_MyDashboard_Rutas = value;
                OnPropertyChanged("TBMyDashboardRutas");
            }

        }
        public ObservableCollection<TB_MyDashboard_Auditorias> AuditoriasInfo
        {
            get { return auditoriasinfo; }
            set
            {
                auditoriasinfo = value;
                OnPropertyChanged("AuditoriasInfo");
            }

        }

        private TB_MyDashboard_Notas objICE;
        /// <summary>
        /// The setter also drives LVerNotaICE: a null note hides the note view and any non-null
        /// note shows it.
        /// </summary>
        public TB_MyDashboard_Notas ObjICE
        {
            get
            { return this.objICE; }
            set
            {
                this.objICE = value;
                if (value == null)
                {
                    this.LVerNotaICE = false;
                }
                else
                {
                    this.LVerNotaICE = true;
                }
                OnPropertyChanged("ObjICE");
            }
        }

        private bool lVerNotaICE;
        public bool LVerNotaICE
        {
            get { return lVerNotaICE; }
            set
            {
                lVerNotaICE = value;
                OnPropertyChanged("LVerNotaICE");
            }
        }
        private string nombreAgrupador;
        public string NombreAgrupador
        {
            get { return nombreAgrupador; }
            set
            {
                nombreAgrupador = value;
                OnPropertyChanged("NombreAgrupador");
            }
        }
        #region grid relacionados
        /// <summary>
        /// Shared filter list for every query on this screen. It is the same list passed into
        /// Mt_RefrescarDatos and the same object stored in Application.Current.Properties, so
        /// AsignarFiltroPaginado adding or changing the paging filter changes all of them.
        /// </summary>
        public List<TB_Filtro> UltimoFiltros { get; set; }
        private string cantidadRutasGrid;
        public string CantidadRutasGrid
        {
            get { return cantidadRutasGrid; }
            set
            {
                cantidadRutasGrid = value;
                OnPropertyChanged("CantidadRutasGrid");
            }
        }

        private string cantidadAuditoriasGrid;
        public string CantidadAuditoriasGrid
        {
            get { return cantidadAuditoriasGrid; }
            set
            {
                cantidadAuditoriasGrid = value;
                OnPropertyChanged("CantidadAuditoriasGrid");
            }
        }
        #endregion

        /// <summary>
        /// Used as the key for persisted filters, breadcrumbs and query requests, so it must be set
        /// before CargarUltimosFiltros or any command runs.
        /// </summary>
        public string NombrePantalla { get; set; }
        bool mostrarAlertas;
        /// <summary>
        /// Alerts are mapped inversely onto OcultarColumnaAlertas, which in turn sets the width of
        /// the alerts column.
        /// </summary>
        public bool XMostrarAlertas
        {
            get
            { return this.mostrarAlertas; }
            set
            {
                this.mostrarAlertas = value;
                if (value)
                {
                    this.OcultarColumnaAlertas = false;
                }
                else
                {
                    this.OcultarColumnaAlertas = true;
                }
                OnPropertyChanged("XMostrarAlertas");
            }
        }
        public bool ocultarcolumnaalertas;
        /// <summary>
        /// Also raises ColumnaAlertas because that property has no setter and is computed from this
        /// field.
        /// </summary>
        public bool OcultarColumnaAlertas
        {
            get
            { return this.ocultarcolumnaalertas; }
            set
            {
                this.ocultarcolumnaalertas = value;
                OnPropertyChanged("OcultarColumnaAlertas");
                OnPropertyChanged("ColumnaAlertas");
            }
        }
        /// <summary>
        /// Width 0 hides the alerts column; for example when Mt_ManejaAlertas returns true,
        /// OcultarColumnaAlertas becomes false and the column is 45 wide.
        /// </summary>
        public GridLength ColumnaAlertas
        {
            get
            {
                return new GridLength(this.ocultarcolumnaalertas ? 0 : 45);
            }

        }


        private TB_MyDashboard_Rutas rutaSeleccionada;
        /// <summary>
        /// A non-null value starts VerDetalleRuta, which later sets this property back to null; the
        /// null pass only raises the change, so the list loses its highlight and the same row can
        /// be tapped again.
        /// </summary>
        public TB_MyDashboard_Rutas RutaSeleccionada
        {
            get { return rutaSeleccionada; }
            set
            {
                rutaSeleccionada = value;
                if (rutaSeleccionada != null)
                {
                    VerDetalleRuta();
                }
                OnPropertyChanged("RutaSeleccionada");
            }
        }


        private string tituloPantalla;
        public string TituloPantalla
        {
            get { return tituloPantalla; }
            set
            {
                tituloPantalla = value;
                OnPropertyChanged("TituloPantalla");
            }
        }

        /// <summary>
        /// Set to true only when Mt_PintarAuditorias finds at least one audit.
        /// </summary>
        private bool habilitarPullRequest;
        public bool HabilitarPullRequest
        {
            get { return habilitarPullRequest; }
            set
            {
                habilitarPullRequest = value;
                OnPropertyChanged("HabilitarPullRequest");
            }
        }

        private TB_MyDashboard_Auditorias auditoriaSeleccionada;
        /// <summary>
        /// Works like RutaSeleccionada: a non-null value opens the audit detail through VerDetalle,
        /// which then resets the selection to null.
        /// </summary>
        public TB_MyDashboard_Auditorias AuditoriaSeleccionada
        {
            get
            {
                return auditoriaSeleccionada;
            }
            set
            {
                this.auditoriaSeleccionada = value;
                if (auditoriaSeleccionada != null)
                {
                    VerDetalle();
                }
                OnPropertyChanged("AuditoriaSeleccionada");
            }
        }


        /// <summary>
        /// The ICE note and the alerts setting are read from the local database here, so the note
        /// view and alerts column are correct before any refresh; a null grouping name falls back
        /// to "Rutas".
        /// </summary>
        public MyDashboardViewModel()
        {
            Horizontal = StackOrientation.Horizontal;

            ObjICE = App.DbUtiles.GetTB_MyDashboard_ICE();

            RefrescarRutasCommand = new Command(RefrescarRutas);
            ConsultarMasRutasCommand = new Command(ConsultarMasRutas);
            RefrescarAuditoriasCommand = new Command(RefrescarAuditorias);
            ConsultarMasAuditoriasCommand = new Command(ConsultarMasAuditorias);

            this.NombreAgrupador = App.DNSettings.P_AgrupadorNombre ?? "Rutas";
            this.XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertas();
        }

        /// <summary>
        /// Passes a new list to the stores page so that page can add or remove filters without
        /// touching UltimoFiltros; the TB_Filtro objects inside are still shared. The selection is
        /// cleared whether or not the connection check passed.
        /// </summary>
        private async void VerDetalleRuta()
        {
            if (DNUtils.ValidarConexion())
            {
                if (this.rutaSeleccionada != null)
                {
                    List<TB_Filtro> lst_copy = new List<TB_Filtro>(UltimoFiltros);

                    await Navegacion.PushAsync(new MyStoresPage(lst_copy, this.rutaSeleccionada.Ruta));
                }
            }
            RutaSeleccionada = null;
        }


        /// <summary>
        /// Opens the store check for the selected audit's interviewId, passing false as the second
        /// argument, and clears the selection afterwards in every case.
        /// </summary>
        private async void VerDetalle()
        {
            if (DNUtils.ValidarConexion())
            {
                if (this.auditoriaSeleccionada != null)
                {
                    await Navegacion.PushAsync(new StoreCheckPage(this.auditoriaSeleccionada.interviewId, false));
                }
            }
            AuditoriaSeleccionada = null;
        }
        #region NavegacionEntreFiltros
        private bool refrescando;
        /// <summary>
        /// Raised around each paged fetch so the view can show its refresh indicator.
        /// </summary>
        public bool Refrescando
        {
            get { return this.refrescando; }
            set
            {
                this.refrescando = value;
                OnPropertyChanged("Refrescando");
            }
        }
        #endregion

        /// <summary>
        /// Loads the next page of routes: AsignarFiltroPaginado computes the page from the rows
        /// already shown before the request is built.
        /// </summary>
        private async void ConsultarMasRutas()
        {
            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla))
            {
                if (DNUtils.ValidarConexion())
                {
                    AsignarFiltroPaginado(false, false);
                    await ConsultarDataRutas(UltimoFiltros, NombrePantalla);
                }
            }
        }

        /// <summary>
        /// Reloads routes from the first page.
        /// </summary>
        private async void RefrescarRutas()
        {
            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla))
            {
                if (DNUtils.ValidarConexion())
                {
                    AsignarFiltroPaginado(true, false);
                    await ConsultarDataRutas(UltimoFiltros, NombrePantalla);
                }
            }
        }

        /// <summary>
        /// The request is built from the full filter list, paging filter included. The post's
        /// result is not read; the grid is rebuilt from the local database afterwards.
        /// </summary>
        private async Task ConsultarDataRutas(List<TB_Filtro> filtros, string _NombrePagina)
        {
            this.Refrescando = true;

            QueryRequest queryRequest = await DNUtils.MT_CreaQueryRequest(filtros, _NombrePagina);

            Consulta_MyDashboard_RutasAPI objConsulta = new Consulta_MyDashboard_RutasAPI();
            await objConsulta.PostMy_Dashboard_RutasInfo(queryRequest);
            Mt_BindataGrid_Rutas();

            this.Refrescando = false;
        }

        /// <summary>
        /// Ensures UltimoFiltros holds one paging filter and sets its page, always with 200 rows
        /// per page. The page after the loaded rows is ceil(count / 200) + 1, so 400 loaded rows
        /// give page 3 and 450 give page 4.
        /// </summary>
        private void AsignarFiltroPaginado(bool refrescar, bool auditorias)
        {
            var filtroPaginado = UltimoFiltros.FirstOrDefault(f => !string.IsNullOrEmpty(f.Type) && f.Type == "paginado");
            if (filtroPaginado == null)
            {
                UltimoFiltros.Add(new TB_Filtro { Type = "paginado", Pagina = 1, CantidadRegistros = 200 });
            }
            // Looked up again so the filter just added is the one that gets edited.
            filtroPaginado = UltimoFiltros.FirstOrDefault(f => !string.IsNullOrEmpty(f.Type) && f.Type == "paginado");
            if (refrescar)
            {
                filtroPaginado.Pagina = 1;
                filtroPaginado.CantidadRegistros = 200;
                return;
            }
            // When audits are requested but AuditoriasInfo is still null, execution falls through
            // to the route count below.
            if (auditorias)
            {
                if (AuditoriasInfo != null)
                {
                    filtroPaginado.Pagina = (Convert.ToInt32(Math.Ceiling(AuditoriasInfo.Count / Convert.ToDouble(200)))) + 1;
                    filtroPaginado.CantidadRegistros = 200;
                    return;
                }
            }
            // With no routes loaded the page is left as it was, which is 1 for a newly added
            // filter.
            if (TBMyDashboardRutas?.Count > 0)
            {
                filtroPaginado.Pagina = (Convert.ToInt32(Math.Ceiling(TBMyDashboardRutas.Count / Convert.ToDouble(200)))) + 1;
            }
            filtroPaginado.CantidadRegistros = 200;
        }

        /// <summary>
        /// Reloads audits from the first page.
        /// </summary>
        private async void RefrescarAuditorias()
        {
            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla))
            {
                AsignarFiltroPaginado(true, true);
                await ConsultarDataAuditorias(UltimoFiltros, NombrePantalla);
            }
        }

        /// <summary>
        /// Loads the next page of audits, computed from the current AuditoriasInfo count.
        /// </summary>
        private async void ConsultarMasAuditorias()
        {
            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla))
            {
                AsignarFiltroPaginado(false, true);
                await ConsultarDataAuditorias(UltimoFiltros, NombrePantalla);
            }
        }

        /// <summary>
        /// The grid is rebuilt from local data in default order, since empty order and direction
        /// are passed.
        /// </summary>
        private async Task ConsultarDataAuditorias(List<TB_Filtro> filtros, string _NombrePagina)
        {
            this.Refrescando = true;

            QueryRequest queryRequest = await DNUtils.MT_CreaQueryRequest(filtros, _NombrePagina);

            Consulta_MyDashboard_AuditoriasAPI objConsulta = new Consulta_MyDashboard_AuditoriasAPI(TipoPantallaEnum.MyDashBoard);
            await objConsulta.PostMy_dashboard_AuditoriasInfo(queryRequest);
            Mt_PintarAuditorias("", "");

            this.Refrescando = false;
        }


        /// <summary>
        /// Opens the sort popup with the fixed list of sort keys and the current audit count. If
        /// AuditoriasInfo is still null, the resulting exception is caught and only written to the
        /// console.
        /// </summary>
        public async void Mt_CallPopupOrden(object sender, EventArgs e)
        {
            try
            {
                List<String> lista = new List<string>()
                {
                    "Fecha Auditoria","Cercania","Canal","Tipo Negocio","Valor","Vendedor","Cantidad Alertas","Nombre PDV",
                };

                PopupOrdenPage popup = new PopupOrdenPage(lista, AuditoriasInfo.Count);
                popup.EvSalidaOrden += Mt_HandlePopupOrden;
                await Navegacion.PushModalAsync(popup);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Reads the choice from the popup's view model and re-sorts only when both a sort key and
        /// a direction were picked; otherwise the grid stays as it is.
        /// </summary>
        private void Mt_HandlePopupOrden(object sender, EventArgs e)
        {
            try
            {
                PopupOrdenPage v = (PopupOrdenPage)sender;
                var popupVM = (PopupOrdenViewModel)v.BindingContext;

                var ordenseleccionado = popupVM.OrdenSeleccionado;
                var sentidoseleccionado = popupVM.SentidoSeleccionado;

                if (!string.IsNullOrEmpty(ordenseleccionado) && !string.IsNullOrEmpty(sentidoseleccionado))
                {
                    Mt_PintarAuditorias(ordenseleccionado, sentidoseleccionado);
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Full reload of the dashboard, returning "OK" or the exception message. Notes and
        /// point-of-sale counts use a request without the paging filter, while audits and routes
        /// use the paged one; all four posts run on the thread pool and are awaited together.
        /// Without a connection it notifies the user and still rebinds from whatever is already
        /// stored locally.
        /// </summary>
        public async Task<string> Mt_RefrescarDatos(List<TB_Filtro> filtros, string _NombrePagina)
        {
            try
            {
                if (DNUtils.IsConnected())
                {
                    Consulta_MyDashboard_NotasAPI ObjConsulta;
                    QueryRequest _objRequest;

                    Consulta_MyDashboard_AuditoriasAPI ObjConsultaAuditoriasRecientes;
                    QueryRequest _objRequestPaginado;

                    ConsultaPDVCantAPI ObjConsultaPdvCant;

                    Consulta_MyDashboard_RutasAPI ObjConsultaRutas;

                    // Has to run before the requests are built, since it may add the wave filter
                    // and makes this list the new UltimoFiltros.
                    EstandarizarFiltros(filtros);

                    // The loading dialog is disposed when the block ends, including when an
                    // exception leaves it.
                    using (var diag = UserDialogs.Instance.Loading($"Consultando {_NombrePagina}.", maskType: MaskType.Black))
                    {
                        // The Where also drops filters with an empty Type, so the unpaged request
                        // can have fewer filters than the paged one even apart from the paging
                        // filter.
                        _objRequest = await DNUtils.MT_CreaQueryRequest(filtros.Where(f => !string.IsNullOrEmpty(f.Type) && f.Type != "paginado").ToList(), _NombrePagina);
                        _objRequestPaginado = await DNUtils.MT_CreaQueryRequest(filtros, _NombrePagina);
                        ObjConsulta = new Consulta_MyDashboard_NotasAPI(TipoPantallaEnum.MyDashBoard);
                        ObjConsultaAuditoriasRecientes = new Consulta_MyDashboard_AuditoriasAPI(TipoPantallaEnum.MyDashBoard);
                        ObjConsultaPdvCant = new ConsultaPDVCantAPI();
                        Task<string> Tarea1 = Task.Run(() => ObjConsulta.PostMy_Dashboard_NotasInfo(_objRequest, false));
                        Task<string> Tarea2 = Task.Run(() => ObjConsultaAuditoriasRecientes.PostMy_dashboard_AuditoriasInfo(_objRequestPaginado));
                        Task<string> Tarea3 = Task.Run(() => ObjConsultaPdvCant.PostPDVCantInfo(_objRequest, _NombrePagina));
                        ObjConsultaRutas = new Consulta_MyDashboard_RutasAPI();
                        Task<string> Tarea4 = Task.Run(() => ObjConsultaRutas.PostMy_Dashboard_RutasInfo(_objRequestPaginado));
                        await Task.WhenAll(Tarea1, Tarea2, Tarea3, Tarea4);
                        if (App.DbUtiles.GetTB_Breadcrumbs_x_Pantalla(NombrePantalla).CantPDVs == 0)
                        {
                            if (App.DbUtiles.GetTB_MyDashboard_AuditoriasAll(null, null, TipoPantallaEnum.MyStores).Count() > 0) // si ya existen audiorias ya ejecutadas
                            {
                                await Task.WhenAll(Tarea3);
                            }
                        }
                        // The breadcrumb is updated from the unpaged request.
                        await App.DbUtiles.MT_ActualizaBreadCrumb_Filtrado(_objRequest, false);
                    }
                }
                else
                {
                    DNUtils.Notificar("No hay conexión a internet. Verifique su red de datos.", 5);
                }
                // Rebinding happens on both the online and offline paths.
                Mt_BindDataTiles();
                Mt_BindataGrid_Rutas();
                Mt_PintarAuditorias("", "");
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
                return ex.Message.ToString();
            }
            return "OK";
        }

        /// <summary>
        /// Changes the caller's list in place when it adds the filter, then stores the same list as
        /// UltimoFiltros and persists it.
        /// </summary>
        private void EstandarizarFiltros(List<TB_Filtro> filtros)
        {
            //Cada vez que recarguemos Mi Dashboard debemos que verificar que venga el filtro de ola de lo contrario siempre lo asignamos porque MiAuditoria siempre me asigna la ola más actual
            var filtroOla = filtros.Find(p => p.Type == "13");
            if (filtroOla == null)
            {
                TB_Filtro objOlaActual = App.DbUtiles.Obtener_Ultima_Ola();
                filtros.Add(objOlaActual);
            }
            UltimoFiltros = filtros;
            ConservarFiltros();

        }

        /// <summary>
        /// Stores the list under a key that includes the screen name, so each screen keeps its own
        /// filters. Being async void, the save runs without the caller waiting for it.
        /// </summary>
        private async void ConservarFiltros()
        {
            Application.Current.Properties[$"Filtros{NombrePantalla}"] = UltimoFiltros;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Prefers the in-memory application properties; the as cast yields null for a value of any
        /// other type, and a null result falls back to the filters stored in the database.
        /// </summary>
        public void CargarUltimosFiltros()
        {
            if (Application.Current.Properties.ContainsKey($"Filtros{NombrePantalla}"))
            {
                UltimoFiltros = Application.Current.Properties[$"Filtros{NombrePantalla}"] as List<TB_Filtro>;
            }

            if (UltimoFiltros == null)//Que se obtengan de la base de datos
            {
                UltimoFiltros = App.DbUtiles.ObtenerUltimoFiltros(NombrePantalla);
            }
        }

        #region GRID defino columnas de grid

        /// <summary>
        /// Exposes the instance itself so bindings can reach the view model as a property.
        /// </summary>
        public MyDashboardViewModel ViewModel
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Replaces the whole collection, so the grid rebinds through the property change. With no
        /// routes, the ICE note is hidden and the count label reads 0.
        /// </summary>
        public void Mt_BindataGrid_Rutas()
        {
            try
            {
                List<TB_MyDashboard_Rutas> rutas = App.DbUtiles.GetTB_MyDashboard_RutasAll();

                if (rutas != null && rutas.Count > 0)
                {
                    TBMyDashboardRutas = new ObservableCollection<TB_MyDashboard_Rutas>(rutas);
                    // Self-assignment that only raises the change notification again for
                    // LVerNotaICE.
                    this.LVerNotaICE = LVerNotaICE;
                }
                else
                {
                    TBMyDashboardRutas = new ObservableCollection<TB_MyDashboard_Rutas>();
                    this.LVerNotaICE = false;
                }
                // The alerts setting is read again on each bind, so the alerts column follows the
                // current local value.
                XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertas();
                CantidadRutasGrid = $"# items cargados {TBMyDashboardRutas.Count}";
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }
        #endregion

        #region tiles

        /// <summary>
        /// Builds the tile panel from the stored notes. When the screen's semaphore filter has a
        /// selected value, only notes whose Id equals that value or "0" are kept; with "3"
        /// selected, notes with Ids "0", "1" and "3" are reduced to "0" and "3".
        /// </summary>
        public void Mt_BindDataTiles()
        {
            List<TB_CategoriasEstudio> categoriasenEstudio = new List<TB_CategoriasEstudio>();

            //Todas las notas
            List<TB_MyDashboard_Notas> notas = App.DbUtiles.GetTB_MyDashboard_NotasAll(TipoPantallaEnum.MyDashBoard);
            string CodSemaforo = App.DNSettings.SemaforObjectType.ToString();
            string pantalla = App.DbUtiles.MT_GetOrdenPantalla(2);
            List<TB_Filtros_X_Pantalla> lst_filtros = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(pantalla);
            TB_Filtros_X_Pantalla filtroSemaforo = lst_filtros.Find(p => p.ObjectType == CodSemaforo && !string.IsNullOrEmpty(p.ValorSeleccionado));
            if (filtroSemaforo != null)
            {
                List<TB_MyDashboard_Notas> DescartadasdeSemaforo = notas.Where(z => z.Id != filtroSemaforo.ValorSeleccionado && z.Id != "0").ToList();
                if (DescartadasdeSemaforo != null)
                {
                    foreach (TB_MyDashboard_Notas r in DescartadasdeSemaforo)
                    {
                        notas.Remove(r);
                    }
                }
            }
            try
            {
                // The ICE note is reloaded for every study except Demo; GetHashCode on an enum
                // returns its underlying integer, which is compared with the stored study id.
                if (App.DNSettings.P_EstudioId != EstudioEnum.Demo.GetHashCode())
                {
                    ObjICE = App.DbUtiles.GetTB_MyDashboard_ICE();
                }
                if (notas != null)
                {
                    this.Categories.Clear();
                    // The field is replaced without going through the setter, so the explicit
                    // OnPropertyChanged below is what makes the view pick up the new collection.
                    _categories = new ObservableCollection<Categories>();
                    Categories.Add(new Categories()
                    {
                        Name = String.Empty,
                        TituloVisible = false,
                        Id = 1,
                        CategoryItem = GetCatItem(notas)
                    });
                    OnPropertyChanged(nameof(Categories));
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        #region
        /// <summary>
        /// Maps each note to a tile with fixed sizes and colors. A non-numeric Id becomes 0. In the
        /// value, both '.' and ',' are replaced with the current culture's currency decimal
        /// separator before conversion, so "12.5" is read as 12.5 in cultures using either
        /// separator. On an exception it returns null, and the category gets null items.
        /// </summary>
        public List<CategoryItems> GetCatItem(List<TB_MyDashboard_Notas> _ListaTiles)
        {
            try
            {
                List<CategoryItems> lista = new List<CategoryItems>();
                foreach (var nota in _ListaTiles)
                {
                    lista.Add(
                    new CategoryItems()
                    {
                        Id = (DNUtils.IsNumeric(nota.Id) ? Convert.ToInt32(nota.Id) : 0),
                        ItemName = DNUtils.FirstCharToUpper(nota.Name),
                        ItemValue = (DNUtils.IsNumeric(nota.Value) ? Convert.ToDecimal(nota.Value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).
                        Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)) : 0),
                        CatId = 1,
                        ImageUrl = "",
                        ImageColor = nota.Color,
                        TextColor = "White",
                        ImageWidthRequest = 80,
                        ImageHeightRequest = 70,
                        FontSizeName = 13,
                        FontSizeValue = 24
                    }
                    );
                }
                return lista;
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
                return null;
            }
        }
        #endregion
        #endregion

        #region GRID defino columnas de grid

        /// <summary>
        /// Empty order and direction are what the refresh paths pass. The pull-to-refresh switch
        /// and the count label follow the number of audits found locally.
        /// </summary>
        public void Mt_PintarAuditorias(string ordenseleccionado, string sentidoseleccionado)
        {
            try
            {
                List<TB_MyDashboard_Auditorias> auditorias = App.DbUtiles.GetTB_MyDashboard_AuditoriasAll(ordenseleccionado, sentidoseleccionado, TipoPantallaEnum.MyDashBoard);
                if (auditorias?.Count > 0)
                {
                    AuditoriasInfo = new ObservableCollection<TB_MyDashboard_Auditorias>(auditorias);
                    HabilitarPullRequest = true;
                }
                else
                {
                    AuditoriasInfo = new ObservableCollection<TB_MyDashboard_Auditorias>();
                    HabilitarPullRequest = false;
                }
                CantidadAuditoriasGrid = $"# items cargados {AuditoriasInfo.Count}";
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }



        #endregion

    }
}
