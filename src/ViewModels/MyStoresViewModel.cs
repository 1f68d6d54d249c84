/*
 * Drives a store-audit dashboard. It sends the current filter list to the notes, audits and
 * store-count services, then rebuilds the tile category and the audit list from what App.DbUtiles
 * returns. Mt_RefrescarDatos does the full load. The refresh and load-more commands reuse
 * UltimoFiltros with a page filter to reload or extend only the audits. UltimoFiltros is shared
 * state that several methods change in place, and it is saved in Application.Current.Properties.
 * IsDetalle, set by Mt_RefrescarDatos, chooses between the MyStores and MyStoresDetalle data sets
 * in the service calls and the local reads.
 */
using Acr.UserDialogs;
using StoreExecution.Models;
using StoreExecution.Servicios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using StoreExecution.Views;
using StoreExecution.Views.Popups;


namespace StoreExecution.ViewModels
{
    public class MyStoresViewModel : BaseViewModel
    {
        /// <summary>
        /// Route id kept as text. In detail mode it must parse as an integer, because
        /// ValidarFiltroDetalle converts it with Convert.ToInt32. When it is non-empty it also
        /// changes the key under which ConservarFiltros saves the filters.
        /// </summary>
        public string RutaId;

        private StackOrientation horizontal;
        public StackOrientation Horizontal
        {
            get => horizontal;
            set
            {
                horizontal = value;
                OnPropertyChanged("Horizontal");
            }
        }

        private string tituloPantalla;
        public string TituloPantalla
        {
            get => tituloPantalla;
            set
            {
                tituloPantalla = value;
                OnPropertyChanged("TituloPantalla");
            }
        }


        ObservableCollection<Categories> _categories = new ObservableCollection<Categories>();
        public ObservableCollection<Categories> Categories
        {
            get { return _categories; }
            set { _categories = value; OnPropertyChanged("Categories"); }
        }


        ObservableCollection<TB_MyDashboard_Auditorias> auditoriasinfo;
        public ObservableCollection<TB_MyDashboard_Auditorias> AuditoriasInfo
        {
            get => auditoriasinfo;
            set
            {
                auditoriasinfo = value;
                OnPropertyChanged("AuditoriasInfo");
            }
        }

        string cantidadAuditoriasGrid;
        public string CantidadAuditoriasGrid
        {
            get => cantidadAuditoriasGrid;
            set
            {
                cantidadAuditoriasGrid = value;
                OnPropertyChanged("CantidadAuditoriasGrid");
            }
        }


        public Command RefrescarAuditoriasCommand { get; set; }
        public Command ConsultarMasAuditoriasCommand { get; set; }
        /// <summary>
        /// Filter list shared by the refresh, load-more and save paths. It is changed in place when
        /// route and page filters are added or rewritten. After Mt_RefrescarDatos it is the same
        /// list object the caller passed in.
        /// </summary>
        public List<TB_Filtro> UltimoFiltros { get; set; }
        /// <summary>
        /// Used both as the query page name and as the suffix of the saved-filter key. Both
        /// commands do nothing while it is empty.
        /// </summary>
        public string NombrePantalla { get; set; }

        private bool mostrarAlertas;
        public bool XMostrarAlertas
        {
            get => mostrarAlertas;
            set
            {
                mostrarAlertas = value;
                OnPropertyChanged("XMostrarAlertas");
            }
        }

        bool habilitarPullRequest;
        public bool HabilitarPullRequest
        {
            get => habilitarPullRequest;
            set
            {
                habilitarPullRequest = value;
                OnPropertyChanged("HabilitarPullRequest");
            }
        }

        bool refrescando;
        public bool Refrescando
        {
            get => refrescando;
            set
            {
                refrescando = value;
                OnPropertyChanged("Refrescando");
            }
        }

        /// <summary>
        /// Set by Mt_RefrescarDatos. It picks the MyStoresDetalle data set over MyStores and turns
        /// on the route filter in ValidarFiltroDetalle.
        /// </summary>
        public bool IsDetalle { get; set; }

        TB_MyDashboard_Auditorias auditoriaSeleccionada;
        public TB_MyDashboard_Auditorias AuditoriaSeleccionada
        {
            get => auditoriaSeleccionada;
            set
            {
                auditoriaSeleccionada = value;

                // A non-null selection opens the detail page. VerDetalle then sets this property
                // back to null, which re-enters this setter, and this check stops it from
                // navigating again.
                if (auditoriaSeleccionada != null)
                {
                    VerDetalle();
                }
                
                OnPropertyChanged("AuditoriaSeleccionada");
            }
        }

     

        public MyStoresViewModel()
        {
            Horizontal = StackOrientation.Horizontal;
            RefrescarAuditoriasCommand = new Command(RefrescarAuditorias);
            ConsultarMasAuditoriasCommand = new Command(ConsultarMasAuditorias);
 
            // Decides whether alerts are shown; Mt_PintarAuditorias reads it again after each
            // repaint.
            XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertasAuditorias();
        }

        async void VerDetalle()
        {
            // Without a connection nothing is pushed, but the selection is still cleared below.
            if (DNUtils.ValidarConexion())
            {
                if (auditoriaSeleccionada != null)
                {
                    await Navegacion.PushAsync(new StoreCheckPage(auditoriaSeleccionada.interviewId));
                }
            }
            AuditoriaSeleccionada = null;
        }

        void AsignarFiltroPaginado(bool refrescar)
        {
            // A page filter (page 1, 200 rows) is added only when none is present, and it is
            // looked up again so paginado is not null below.
            TB_Filtro paginado = UltimoFiltros.FirstOrDefault(f => !string.IsNullOrEmpty(f.Type) && f.Type == "paginado");
            if (paginado == null)
            {
                UltimoFiltros.Add(new TB_Filtro { Type = "paginado", Pagina = 1, CantidadRegistros = 200 });
            }

            paginado = UltimoFiltros.FirstOrDefault(f => !string.IsNullOrEmpty(f.Type) && f.Type == "paginado");

            if (refrescar)
            {
                paginado.Pagina = 1;
                paginado.CantidadRegistros = 200;
            }
            else
            {
                // The next page is one past the pages already loaded at 200 rows each: 200 items
                // give ceil(1.0)+1 = 2, and 450 give ceil(2.25)+1 = 4. With no items loaded the
                // page is left as it was.
                if (AuditoriasInfo?.Count > 0)
                {
                    paginado.Pagina = Convert.ToInt32(Math.Ceiling(AuditoriasInfo.Count / Convert.ToDouble(200)) + 1);
                    paginado.CantidadRegistros = 200;
                }
            }
        }

        async void RefrescarAuditorias()
        {
            ValidarFiltroDetalle();

            // Runs only with a filter list, a screen name and a connection. Refrescando is true
            // while the query runs.
            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla) && DNUtils.ValidarConexion())
            {
                Refrescando = true;
                // Passing true resets paging to page 1, so the reload starts again from the first
                // 200 rows.
                AsignarFiltroPaginado(true);
                await ConsultarDataAuditorias(UltimoFiltros, NombrePantalla);
                Refrescando = false;
            }
        }

        void ValidarFiltroDetalle()
        {
            // Applies only in detail mode with a route. Any earlier agrupador filter is removed
            // first, so the list carries one filter for the current route.
            if (IsDetalle && !string.IsNullOrEmpty(RutaId))
            {
                if (UltimoFiltros == null)
                {
                    UltimoFiltros = new List<TB_Filtro>();
                }

                UltimoFiltros.RemoveAll(r => r.Type == App.DNSettings.P_AgrupadorId);
                TB_Filtro _filtroRuta = new TB_Filtro
                {
                    Id = Convert.ToInt32(RutaId),
                    Type = App.DNSettings.P_AgrupadorId,
                    Name = App.DNSettings.P_AgrupadorNombre
                };
                UltimoFiltros.Add(_filtroRuta);
            }
        }

        async void ConsultarMasAuditorias()
        {
            ValidarFiltroDetalle();

            if (UltimoFiltros != null && !string.IsNullOrEmpty(NombrePantalla) && DNUtils.ValidarConexion())
            {
                Refrescando = true;
                // Passing false moves the page on from the current item count instead of resetting
                // it.
                AsignarFiltroPaginado(false);
                await ConsultarDataAuditorias(UltimoFiltros, NombrePantalla);
                Refrescando = false;
            }
        }

        async Task ConsultarDataAuditorias(List<TB_Filtro> filtros, string _NombrePagina)
        {
            QueryRequest _objRequest = await DNUtils.MT_CreaQueryRequest(filtros, _NombrePagina);

            Consulta_MyDashboard_AuditoriasAPI ObjConsultaAuditoriasRecientes = new Consulta_MyDashboard_AuditoriasAPI((IsDetalle) ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores);
            await ObjConsultaAuditoriasRecientes.PostMy_dashboard_AuditoriasInfo(_objRequest);

            // The list is read again through App.DbUtiles in the default order (empty order and
            // direction), not taken from the post.
            Mt_PintarAuditorias("", "");
        }

        void EstandarizarFiltros(List<TB_Filtro> filtros)
        {
            // When the caller sent no filter of type "13", one is added from Obtener_Ultima_Ola.
            // The caller's own list is changed and becomes UltimoFiltros.
            TB_Filtro objFiltroOla = filtros.Find(p => p.Type == "13");
            if (objFiltroOla == null)
            {
                TB_Filtro objOlaFiltro = App.DbUtiles.Obtener_Ultima_Ola();
                filtros.Add(objOlaFiltro);
            }

            UltimoFiltros = filtros;
            ConservarFiltros();
        }

        async void ConservarFiltros()
        {
            // The key is "Filtros" plus the screen name, or plus the detail screen's order name
            // when RutaId is set. CargarUltimosFiltros reads only the screen-name form.
            Application.Current.Properties[$"Filtros{(string.IsNullOrEmpty(RutaId) ? NombrePantalla : App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle))}"] = UltimoFiltros;
            await Application.Current.SavePropertiesAsync();
        }

        public void CargarUltimosFiltros()
        {
            if (Application.Current.Properties.ContainsKey($"Filtros{NombrePantalla}"))
            {
                // The as-cast gives null if the stored value is not a List<TB_Filtro>, and the
                // check below then falls back to App.DbUtiles.
                UltimoFiltros = Application.Current.Properties[$"Filtros{NombrePantalla}"] as List<TB_Filtro>;
            }

            if (UltimoFiltros == null)
            {
                UltimoFiltros = App.DbUtiles.ObtenerUltimoFiltros(NombrePantalla);
            }
        }

        public async void Mt_CallPopupOrden(object sender, EventArgs e)
        {
            try
            {
                List<string> listaOrden = new List<string> { "Fecha Auditoria", "Cercania", "Canal", "Tipo Negocio", "Valor", "Vendedor", "Cantidad Alertas" };
                // The popup gets the current audit count. Its EvSalidaOrden event brings the
                // chosen order back through Mt_HandlePopupOrden.
                PopupOrdenPage OrdenPage = new PopupOrdenPage(listaOrden, AuditoriasInfo.Count);
                OrdenPage.EvSalidaOrden += new EventHandler(Mt_HandlePopupOrden);
                await Navegacion.PushModalAsync(OrdenPage);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        private void Mt_HandlePopupOrden(object sender, EventArgs e)
        {
            try
            {
                //  Check Popup resultado
                var resultado = ((PopupOrdenPage)sender).BindingContext as PopupOrdenViewModel;
                string ordenseleccionado = resultado.OrdenSeleccionado;
                string sentidoseleccionado = resultado.SentidoSeleccionado;

                // Both an order and a direction are required; otherwise the list keeps its current
                // order. A sender that is not a PopupOrdenPage, or a context that is not a
                // PopupOrdenViewModel, ends in the catch.
                if (!string.IsNullOrEmpty(ordenseleccionado) && !string.IsNullOrEmpty(sentidoseleccionado))
                {
                    Mt_PintarAuditorias(ordenseleccionado, sentidoseleccionado);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        public async Task<string> Mt_RefrescarDatos(List<TB_Filtro> filtros, string _NombrePagina, bool lDetalleRuta = false)
        {
            // Set first so that every IsDetalle check below, including the tile and list rebuild,
            // uses the matching data set.
            IsDetalle = lDetalleRuta;
            try
            {
                if (DNUtils.IsConnected())
                {
                    // Adds the "13" filter and saves the list before any request is built.
                    EstandarizarFiltros(filtros);

                    using (UserDialogs.Instance.Loading($"Consultando {_NombrePagina}.", null, null, true, MaskType.Black))
                    {
                        // Notes, store count and breadcrumb use filtrosMy, which drops the page
                        // filter and any filter without a type. Only the audit call gets the full
                        // list with paging.
                        List<TB_Filtro> filtrosMy = filtros.Where(f => !string.IsNullOrEmpty(f.Type) && f.Type != "paginado")?.ToList();
                        QueryRequest _objRequest = await DNUtils.MT_CreaQueryRequest(filtrosMy, _NombrePagina);
                        QueryRequest _objRequestPaginado = await DNUtils.MT_CreaQueryRequest(filtros, _NombrePagina);

                        // MyDashBoard 
                        Consulta_MyDashboard_NotasAPI ObjConsulta = new Consulta_MyDashboard_NotasAPI((IsDetalle) ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores);

                        // The three service calls run at the same time on the thread pool and are
                        // awaited together. If any of them throws, WhenAll rethrows and the method
                        // returns that message.
                        var Tarea1 = Task.Run(() => ObjConsulta.PostMy_Dashboard_NotasInfo(_objRequest, lDetalleRuta));

                        // Auditorias 
                        Consulta_MyDashboard_AuditoriasAPI ObjConsultaAuditoriasRecientes = new Consulta_MyDashboard_AuditoriasAPI((IsDetalle) ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores);
                    
                        var Tarea2 = Task.Run(() => ObjConsultaAuditoriasRecientes.PostMy_dashboard_AuditoriasInfo(_objRequestPaginado));

                        // Cantidad Pdvs
                        ConsultaPDVCantAPI ObjConsultaPdvCant = new ConsultaPDVCantAPI();
                        // In detail mode the count is requested under the detail screen's order
                        // name instead of _NombrePagina.
                        var Tarea3 = Task.Run(() => ObjConsultaPdvCant.PostPDVCantInfo(_objRequest, (IsDetalle) ? App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle) : _NombrePagina));

                        await Task.WhenAll(Tarea1, Tarea2, Tarea3);

                        // En el caso que la ruta esté vacia y se tenga seleccionado un insight/auditorias
                        if (App.DbUtiles.GetTB_Breadcrumbs_x_Pantalla(NombrePantalla).CantPDVs == 0 && App.DbUtiles.GetTB_MyDashboard_AuditoriasAll(null, null, TipoPantallaEnum.MyStores).Count() > 0)
                        {
                            await Task.WhenAll(Tarea3);
                        }

                        // Llenar de nuevo el BreadCrumb
                        await App.DbUtiles.MT_ActualizaBreadCrumb_Filtrado(_objRequest, IsDetalle);
                    }
                }
                else
                {
                    DNUtils.Notificar("No hay conexión a internet. Verifique su red de datos.", 5);
                }

                // Runs online or offline, so without a connection the screen is rebuilt from
                // whatever App.DbUtiles already holds.
                Mt_BindDataTiles();
                Mt_PintarAuditorias("", "");
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                // Failures come back as the exception message; "OK" is returned only when no
                // exception escaped.
                return ex.Message.ToString();
            }
            return "OK";
        }

        public void Mt_BindDataTiles()
        {
            List<TB_MyDashboard_Notas> ListaTiles = App.DbUtiles.GetTB_MyDashboard_NotasAll((IsDetalle) ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores);
            string CodSemaforo = App.DNSettings.SemaforObjectType.ToString();

            string sPantalla = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores);
            // On the MyStores detail page the filters of screen order 2 are used instead.
            if (App.PaginaActual == App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores) + "_Detalle")
            {
                sPantalla = App.DbUtiles.MT_GetOrdenPantalla(2);
            }
            List<TB_Filtros_X_Pantalla> Filtros = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(sPantalla);
            TB_Filtros_X_Pantalla filtroSemaforo = Filtros.Find(p => p.ObjectType == CodSemaforo && !string.IsNullOrEmpty(p.ValorSeleccionado));
            if (filtroSemaforo != null)
            {
                // When a semaphore value is selected, only two tiles are kept: the one with that
                // Id and the one with Id "0". For example, Ids 0, 1, 2 and 3 with 2 selected leave
                // 0 and 2.
                List<TB_MyDashboard_Notas> lExclusionLista = ListaTiles.Where(z => z.Id != filtroSemaforo.ValorSeleccionado && z.Id != "0").ToList();
                if (lExclusionLista != null)
                    foreach (TB_MyDashboard_Notas objeto in lExclusionLista)
                    {
                        ListaTiles.Remove(objeto);
                    }
            }

            try
            {
                if (ListaTiles != null)
                {
                    // The bound collection is cleared first. The field is then replaced with a new
                    // one holding a single untitled category. The change is raised by hand because
                    // the setter is bypassed.
                    this.Categories.Clear();                    
                    _categories = new ObservableCollection<Categories>();
                    _categories.Add(new Categories
                    {
                        Name = "",
                        TituloVisible = false,
                        Id = 1,
                        CategoryItem = GetCatItem(ListaTiles)
                    });
                    
                    OnPropertyChanged("Categories");

                }

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        public List<CategoryItems> GetCatItem(List<TB_MyDashboard_Notas> _ListaTiles)
        {
            try
            {
                List<CategoryItems> catItems = new List<CategoryItems>();
                foreach (TB_MyDashboard_Notas NotaObj in _ListaTiles)
                {
                    // Both '.' and ',' become the current culture's currency decimal separator,
                    // and Convert.ToDecimal then parses with the current culture. So "12.5" and
                    // "12,5" both give 12.5, but "1.234,5" ends with two separators and fails. Any
                    // failed conversion makes the whole method return null.
                    catItems.Add(new CategoryItems
                    {
                        Id = Convert.ToInt32(NotaObj.Id),
                        ItemName = DNUtils.FirstCharToUpper(NotaObj.Name),
                        ItemValue = Convert.ToDecimal(NotaObj.Value.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)),
                        CatId = 1,
                        ImageUrl = "",
                        ImageColor = NotaObj.Color,
                        TextColor = "White",
                        ImageWidthRequest = 80,
                        ImageHeightRequest = 70,
                        FontSizeName = 13,
                        FontSizeValue = 24,
                    });
                }
                return catItems;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return null;
            }
        }

        public void Mt_PintarAuditorias(string ordenseleccionado, string sentidoseleccionado)
        {
            try
            {
                List<TB_MyDashboard_Auditorias> lstAuditorias = App.DbUtiles.GetTB_MyDashboard_AuditoriasAll(ordenseleccionado, sentidoseleccionado, (IsDetalle) ? TipoPantallaEnum.MyStoresDetalle : TipoPantallaEnum.MyStores);

                // A non-empty result sets HabilitarPullRequest to true; otherwise an empty
                // collection is used, so AuditoriasInfo is not null after a successful run.
                if (lstAuditorias?.Count > 0)
                {
                    AuditoriasInfo = new ObservableCollection<TB_MyDashboard_Auditorias>(lstAuditorias);
                    HabilitarPullRequest = true;
                }
                else
                {
                    AuditoriasInfo = new ObservableCollection<TB_MyDashboard_Auditorias>();
                    HabilitarPullRequest = false;
                }

                // Gives text such as "# items cargados 200". The same Count sets the next page
                // number in AsignarFiltroPaginado.
                CantidadAuditoriasGrid = $"# items cargados {AuditoriasInfo.Count}";

                XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertasAuditorias();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
