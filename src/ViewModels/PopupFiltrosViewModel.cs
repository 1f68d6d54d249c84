/*
 * Builds a popup page of filter dropdowns at runtime from a per-screen configuration and turns the
 * user's choices into a list of selected filters. The constructor wires three commands and calls
 * PintarFiltros. PintarFiltros reads the screen's filter rows from App.DbUtiles and creates one
 * Grid per row, with an EntryFilter in column 0 and a clear button in column 1. It then preselects
 * stored or default values and loads the dependent child lists. Tapping a filter opens a selection
 * popup; picking a value clears and disables its child filters, then reloads and enables them for
 * the new parent. Every later handler finds the filters by walking the page's ScrollView, then
 * StackLayout, then Grid children, so that layout must stay as built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.Views;
using StoreExecution.Views.Popups;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    /// <summary>
    /// Shares the page reference, the screen name, the selection dictionary and the last tapped
    /// filter between the page builder and the event handlers.
    /// </summary>
    public class PopupFiltrosViewModel : BaseViewModel
    {
        #region Atributos

        /// <summary>
        /// Page whose Content PintarFiltros replaces; all later lookups cast that Content to
        /// ScrollView and then to StackLayout.
        /// </summary>
        PopupFiltrosPage _VLpagina;
        public PopupFiltrosPage VLpagina
        {
            get { return _VLpagina; }
            set
            {
                _VLpagina = value;
            }
        }


        /// <summary>
        /// Maps a filter's ObjectType to its selected value id while rows are built, so a child row
        /// can find its parent's id by ParentType; for duplicate types only the first value is
        /// kept. Cleared at the start of PintarFiltros and by Limpiar.
        /// </summary>
        public Dictionary<string, string> DiccionarioSeleccionados = new Dictionary<string, string>();
        /// <summary>
        /// Rebuilt on every successful Consultar, before EvSalida is raised, so listeners can read
        /// it from the handler.
        /// </summary>
        public List<TB_Filtro> ListaFiltrosSeleccionados { get; set; }
        string nombrePantalla;
        /// <summary>
        /// One configuration row per dropdown; rows are shown in the order this list returns them.
        /// </summary>
        public List<TB_Filtros_X_Pantalla> ListaConguracionFiltros;
        /// <summary>
        /// Set to true while building when saved detail filters replace the stored values; in that
        /// case Consultar does not write the selection back through Mt_Setear_Seleccionados.
        /// </summary>
        bool IsDetalle = false;

        /// <summary>
        /// When true, saved detail filters are ignored and the Alcance defaults are applied to
        /// every filter left without a value.
        /// </summary>
        public bool CargarFiltrosDefaul { get; set; }
        /// <summary>
        /// Filter that was tapped last; the selection popup's exit handler writes into it, so it
        /// must still point at that filter when the popup closes.
        /// </summary>
        private EntryFilter ObjFiltroSeleccionado { get; set; }

        #endregion

        #region Eventos
        /// <summary>
        /// Raised both after a successful Consultar and on Cancelar, always before the modal is
        /// popped; App.MensajeGlobal is empty in the first case and "Cancelado" in the second.
        /// </summary>
        public event EventHandler EvSalida;

        public ICommand BuscarCommand { get; set; }
        public ICommand CancelarCommand { get; set; }
        public ICommand LimpiarCommand { get; set; }

        public INavigation Navigation { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// CargarFiltrosDefaul is assigned before PintarFiltros runs because the build step reads
        /// it for every row.
        /// </summary>
        public PopupFiltrosViewModel(PopupFiltrosPage _Pagina, INavigation navigation, string NombrePagina, bool asignarDefaul = true)
        {
            Navigation = navigation;
            BuscarCommand = new Command(MT_BuscarCommand);
            CancelarCommand = new Command(MT_CancelarCommand);
            LimpiarCommand = new Command(MT_LimpiarCommand);
            CargarFiltrosDefaul = asignarDefaul;

            PintarFiltros(_Pagina, NombrePagina);
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Replaces the page content with a new layout, fills it with one row per configured filter
        /// and applies stored or default selections. Child lists are loaded last, once every row
        /// exists, because that loading searches the built rows.
        /// </summary>
        private void PintarFiltros(PopupFiltrosPage _Pagina, string NombrePagina)
        {
            try
            {
                nombrePantalla = NombrePagina;
                _VLpagina = _Pagina;

                // Loaded before the dictionary is cleared; MT_CrearDropDowns iterates these rows
                // and may overwrite their ValorSeleccionado.
                ListaConguracionFiltros = App.DbUtiles.Obtener_TB_Filtros_X_Pantalla(NombrePagina);
                DiccionarioSeleccionados.Clear();

                var ObScroll = new ScrollView();
                StackLayout Stacklayout = new StackLayout();

                Label LBL_Filtrar = new Label
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    HeightRequest = 30,
                    Text = "Filtrar por",
                    TextColor = Color.FromHex("1976d2"),
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                Stacklayout.Children.Add(LBL_Filtrar);

                // Without a connection no rows are built, so only the message and the buttons
                // appear, and the loops below find no Grid and do nothing.
                if (DNUtils.IsConnected())
                {
                    MT_CrearDropDowns(Stacklayout);
                }
                else
                {
                    Label LBL_NoConexion = new Label { Text = "No es posible aplicar filtros sin conexión a internet", TextColor = Color.Red, FontSize = 15 };
                    LBL_NoConexion.Margin = new Thickness(10, 10, 0, 0);
                    Stacklayout.Children.Add(LBL_NoConexion);
                }

                StackLayout slAcciones = Mt_CrearBotones();
                Stacklayout.Children.Add(slAcciones);

                ObScroll.Content = Stacklayout;

                _Pagina.Content = ObScroll;

                // Reads the stack back through the same Content path that the other handlers use.
                StackLayout StackFiltros = (StackLayout)((ScrollView)_VLpagina.Content).Content;

                // Defaults are applied when they are requested, when nothing was preselected, or
                // when the screen has no configuration; AsignarFiltrosDefaul skips filters that
                // already have a value, so stored selections take priority.
                if (CargarFiltrosDefaul || DiccionarioSeleccionados.Count == 0 || ListaConguracionFiltros.Count == 0)
                {
                    AsignarFiltrosDefaul(StackFiltros);
                }

                // For each filter that now holds a value, its dependent filters get their lists
                // narrowed by that value and are enabled.
                var grillas = StackFiltros.Children.Where(v => v is Grid && ((v as Grid).Children[0] as EntryFilter).SelectedItem != null);

                foreach (View item in grillas)
                {
                    EntryFilter filtro = ((Grid)item).Children[0] as EntryFilter;
                    CargarCombosHijos(filtro.SelectedItem, filtro);
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, so the page may stay partly built.
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Appends one Grid row per configuration entry to the given stack, restoring any stored
        /// value for each entry.
        /// </summary>
        private void MT_CrearDropDowns(StackLayout st)
        {
            try
            {
                foreach (var fil in ListaConguracionFiltros)
                {
                    // A single auto-height row: the filter fills the star column and the clear
                    // button sits in the 20-unit column. The handlers rely on the filter being
                    // Children[0].
                    Grid g = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                    };
                    g.RowDefinitions.Add(new RowDefinition
                    {
                        Height = GridLength.Auto
                    });

                    g.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = GridLength.Star
                    });

                    g.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = 20
                    });

                    List<TB_Filtro> listaFiltros = new List<TB_Filtro>();
                    string delimitador = fil.ObjectType;

                    // Only root filters, meaning those with an empty ParentType or "0", get their
                    // list at build time; child filters start with an empty list unless they carry
                    // a stored value below.
                    if (string.IsNullOrEmpty(fil.ParentType) || fil.ParentType.Trim() == "0")
                    {
                        listaFiltros = App.DbUtiles.CargarListaFiltrosHomologada(fil.ID, delimitador);
                    }

                    var filtro = new EntryFilter
                    {
                        Titulo = fil.Text,
                        Delimiter = fil.ObjectType,
                        Margin = new Thickness(10, 0, 0, 0),
                        TextColor = Color.Gray,
                        Text = fil.Text,
                        FontSize = 17,
                        HeightRequest = 40,
                        VerticalTextAlignment = TextAlignment.Center,
                        DataSource = listaFiltros,
                        TipoFiltroId = fil.ObjectType,
                        TipoFiltroPadreId = fil.ParentType,
                        Default = fil.Alcance,
                        IdTipoFiltro = fil.ID,
                        Nivel = DNUtils.IsNumeric(fil.Nivel) ? Convert.ToInt32(fil.Nivel) : 0
                    };

                    var Tap_Filtro = new TapGestureRecognizer();
                    Tap_Filtro.Tapped += TapGestureRecognizer_Tapped;
                    filtro.GestureRecognizers.Add(Tap_Filtro);

                    filtro.BackgroundColor = Color.WhiteSmoke;

                    // Required filters get a tinted background, and Consultar refuses to continue
                    // while an EsObligatorio filter is empty.
                    if (fil.FilterRequiered)
                    {
                        filtro.BackgroundColor = Color.FromHex("#ffece4");
                        filtro.EsObligatorio = true;
                    }

                    // When defaults are off and detail filters were saved under "Filtros" plus the
                    // Detalle screen order, the saved value for this ObjectType replaces
                    // ValorSeleccionado. When no saved entry matches, the value is cleared.
                    if (CargarFiltrosDefaul == false)
                    {
                        if (Application.Current.Properties.ContainsKey(string.Format("Filtros{0}", App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle))))
                        {
                            IsDetalle = true;
                            var filtrosDetalle = Application.Current.Properties[string.Format("Filtros{0}", App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.Detalle))] as List<TB_Filtro>;
                            TB_Filtro filtroDet = null;

                            //CAMBIO PARA ESTUDIO DEMO QUE SOLICITARON EN CASO DE PROBAR
                            if (App.DNSettings.P_EstudioId == EstudioEnum.Demo.GetHashCode())
                            {
                                // In the Demo study the saved entry must also match Nivel, so two
                                // filters of the same type on different levels each receive their
                                // own value.
                                filtroDet = filtrosDetalle.FirstOrDefault(p => p.Type == fil.ObjectType && p.Nivel.ToString() == fil.Nivel);

                            }
                            else
                            {
                                filtroDet = filtrosDetalle.FirstOrDefault(p => p.Type == fil.ObjectType);
                            }


                            if (filtroDet != null)
                            {
                                fil.ValorSeleccionado = filtroDet.Id.ToString();
                            }
                            else
                            {
                                fil.ValorSeleccionado = null;
                            }
                        }
                    }
                    // For a stored value, the value is recorded for children to use, this filter's
                    // list is loaded if it is still empty, and the matching item is selected.
                    if (!string.IsNullOrEmpty(fil.ValorSeleccionado))
                    {
                        if (!DiccionarioSeleccionados.ContainsKey(fil.ObjectType))
                        {
                            DiccionarioSeleccionados.Add(fil.ObjectType, fil.ValorSeleccionado);
                        }

                        // A child filter's list is fetched using the parent id recorded in the
                        // dictionary, so the parent row must come earlier in the configuration.
                        // Convert.ToInt32 turns a missing (null) parent value into 0.
                        if (listaFiltros.Count == 0)
                        {
                            KeyValuePair<string, string> valorPadre = DiccionarioSeleccionados.Where(p => p.Key == fil.ParentType).FirstOrDefault();
                            string idPadre = valorPadre.Value;
                            listaFiltros = App.DbUtiles.ObtenerFiltros_x_ParentId(fil.ObjectType, Convert.ToInt32(idPadre));

                            // When the parent id yields no items, it falls back to the homologated
                            // list for this filter's own id.
                            if (listaFiltros?.Count == 0)
                            {
                                listaFiltros = App.DbUtiles.CargarListaFiltrosHomologada(fil.ID, fil.ObjectType);
                            }
                            filtro.DataSource = listaFiltros;
                        }

                        // Selects the item whose Id_Torlelin equals the stored value; when none
                        // matches, SelectedItem is null and the defaults step may fill it.
                        filtro.SelectedItem = listaFiltros.Find(p => p.Id_Torlelin == fil.ValorSeleccionado);

                    }

                    g.Children.Add(filtro, 0, 0);

                    // The button keeps its filter in Combo so Btn_Clicked knows which row to
                    // clear.
                    var btn = new ButtonIOS
                    {
                        Combo = filtro,
                        Image = "Trash.png",
                        WidthRequest = 15,
                        HeightRequest = 15,
                        BackgroundColor = Color.WhiteSmoke,

                    };

                    btn.Clicked += Btn_Clicked;

                    g.Children.Add(btn, 1, 0);

                    st.Children.Add(g);
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }
        }

        /// <summary>
        /// Opens the selection popup for the tapped filter. A root filter with an empty list loads
        /// its list here first. The popup opens only when the list has items and no other
        /// Rg.Plugins popup is on the stack, so a second tap does not stack a second popup. A child
        /// filter whose list is still empty does nothing.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ObjFiltroSeleccionado = (EntryFilter)sender;

            if (ObjFiltroSeleccionado?.DataSource?.Count == 0 && string.IsNullOrEmpty(ObjFiltroSeleccionado.TipoFiltroPadreId))
            {
                ObjFiltroSeleccionado.DataSource = App.DbUtiles.CargarListaFiltrosHomologada(ObjFiltroSeleccionado.IdTipoFiltro, ObjFiltroSeleccionado.TipoFiltroId);
            }

            if (ObjFiltroSeleccionado?.DataSource?.Count > 0 && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0)
            {
                var popupSeleccion = new PopupSeleccionFiltroPage(ObjFiltroSeleccionado.DataSource, ObjFiltroSeleccionado.Titulo);
                popupSeleccion.Ev_SalidaPopup += PopupSeleccion_Ev_SalidaPopup;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popupSeleccion);
            }
        }

        /// <summary>
        /// The sender is the chosen TB_Filtro. Children are cleared and disabled first, and then
        /// reloaded for the new parent value, so no child keeps a selection made under the old
        /// parent.
        /// </summary>
        private void PopupSeleccion_Ev_SalidaPopup(object sender, EventArgs e)
        {
            TB_Filtro Fil = (TB_Filtro)sender;
            ObjFiltroSeleccionado.Text = Fil.Name;
            ObjFiltroSeleccionado.SelectedItem = Fil;

            MT_LimpiarCombos_FiltrosHijos(ObjFiltroSeleccionado);
            EV_FiltroSeleccionado(Fil);
        }

        /// <summary>
        /// Clears and disables the filter's dependents before removing its own selection.
        /// </summary>
        private void Btn_Clicked(object sender, EventArgs e)
        {
            var btn = (ButtonIOS)sender;
            MT_LimpiarCombos_FiltrosHijos(btn.Combo);
            btn.Combo.SelectedItem = null;
        }

        /// <summary>
        /// Signals cancellation through App.MensajeGlobal and EvSalida, then closes the modal
        /// without rebuilding ListaFiltrosSeleccionados.
        /// </summary>
        private void MT_CancelarCommand(object obj)
        {
            try
            {
                App.MensajeGlobal = "Cancelado";
                EvSalida?.Invoke(this, EventArgs.Empty);
                Navigation.PopModalAsync(true);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Validates every filter in a first pass, then rebuilds the selected list in a second
        /// pass. In the first pass, the first empty required filter shows a message and returns
        /// before any state changes.
        /// </summary>
        private async void MT_BuscarCommand()
        {
            try
            {
                App.MensajeGlobal = string.Empty;

                var listado = ((StackLayout)((ScrollView)_VLpagina.Content).Content).Children.Where(p => p.GetType() == typeof(Grid));
                EntryFilter objFiltro;
                StringBuilder lstrTitulo = new StringBuilder();

                foreach (View objView in listado)
                {
                    objFiltro = ((Grid)objView).Children[0] as EntryFilter;

                    if (objFiltro.EsObligatorio)
                    {
                        // A null SelectedItem gives a null string, which counts as not selected,
                        // and so does an item whose ToString is empty.
                        if (string.IsNullOrEmpty(objFiltro.SelectedItem?.ToString()))
                        {
                            DNUtils.Mensaje(string.Format("Favor seleccione el filtro {0}, ya que éste es requerido", objFiltro.Titulo.ToUpper()));
                            return;
                        }
                    }
                }

                if (ListaFiltrosSeleccionados == null)
                {
                    ListaFiltrosSeleccionados = new List<TB_Filtro>();
                }
                else
                {
                    ListaFiltrosSeleccionados.Clear();
                }

                // Stored selections for the screen are cleared before the loop so that filters the
                // user emptied do not keep an old value.
                if (!IsDetalle)
                {
                    App.DbUtiles.Mt_Limpiar_Seleccionados(nombrePantalla);
                }

                foreach (View objView in listado)
                {
                    objFiltro = ((Grid)objView).Children[0] as EntryFilter;
                    if (objFiltro.SelectedItem != null && !string.IsNullOrEmpty(objFiltro.SelectedItem.ToString()))
                    {
                        TB_Filtro item = objFiltro.SelectedItem;
                        ListaFiltrosSeleccionados.Add(item);
                        lstrTitulo.Append("/" + item.Name);

                        if (!IsDetalle)
                        {
                            // Items of type "25" and "24" are stored together with the filter's
                            // Nivel; every other type is stored with only its type and
                            // Id_Torlelin.
                            if (item.Type != "25" && item.Type != "24")
                            {
                                App.DbUtiles.Mt_Setear_Seleccionados(nombrePantalla, item.Type, item.Id_Torlelin);
                            }
                            else
                            {
                                App.DbUtiles.Mt_Setear_Seleccionados(nombrePantalla, item.Type, item.Id_Torlelin, objFiltro.Nivel.ToString());
                            }
                        }

                    }
                }

                // For MyStores in detail mode the selection is kept in
                // Application.Current.Properties under "FiltrosDetalleMyStores" and persisted
                // before closing, and PaginaActual becomes the screen order plus "_Detalle".
                if (IsDetalle && nombrePantalla == App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores))
                {
                    App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)PantallasFiltros.MyStores) + "_Detalle";
                    Application.Current.Properties["FiltrosDetalleMyStores"] = ListaFiltrosSeleccionados;
                    await Application.Current.SavePropertiesAsync();
                }

                // Raised before the modal is popped, so listeners can read
                // ListaFiltrosSeleccionados while the page is still open.
                EvSalida?.Invoke(this, EventArgs.Empty);

                await Navigation.PopModalAsync(true);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
                DNUtils.Mensaje(ex.Message);
            }
        }

        //Método para asignar filtros por defaul
        private void AsignarFiltrosDefaul(StackLayout Stack)
        {
            // Only filters without a value are touched. Default comes from the configuration's
            // Alcance: "MAX" picks the highest Id and "MIN" the lowest, case-insensitively. Any
            // other value is read as an Id, so "7" selects Id 7, and a non-numeric "abc" looks for
            // Id 0. An empty Default, "0", or an empty list leaves the filter unchanged, so child
            // filters that are still unloaded get no default here.
            foreach (Grid item in Stack.Children.Where(v => v is Grid && ((v as Grid).Children[0] as EntryFilter).SelectedItem == null))
            {
                EntryFilter combo = item.Children[0] as EntryFilter;
                string strDefault = combo.Default.Trim();
                var list = combo.DataSource;
                if (strDefault != "0" && !string.IsNullOrEmpty(strDefault) && list != null && list.Count > 0 && !string.IsNullOrEmpty(strDefault))
                    switch (strDefault.ToUpper())
                    {
                        case "MAX":
                            combo.SelectedItem = list.OrderByDescending(z => z.Id).FirstOrDefault();
                            break;
                        case "MIN":
                            combo.SelectedItem = list.OrderBy(z => z.Id).FirstOrDefault();
                            break;
                        default: combo.SelectedItem = list.FirstOrDefault(p => p.Id == (DNUtils.IsNumeric(strDefault) ? Convert.ToInt32(strDefault) : 0)); //Valor númerico del filtro
                            break;
                    }
            }
        }
        /// <summary>
        /// limpia Los campos de la pantalla
        /// </summary>
        public void MT_LimpiarCommand()
        {
            // Resets every filter, not only the empty ones. A filter with a default gets its list
            // loaded if needed and then the same MAX/MIN/Id choice as AsignarFiltrosDefaul. A
            // filter without a default loses its selection, and a child filter is also disabled.
            try
            {
                DiccionarioSeleccionados.Clear();
                EntryFilter combo;

                foreach (View item in ((StackLayout)((ScrollView)_VLpagina.Content).Content).Children.Where(p => p.GetType() == typeof(Grid)))
                {
                    combo = ((Grid)item).Children[0] as EntryFilter;
                    string strDefault = combo.Default.Trim();
                    var list = combo.DataSource;

                    if (strDefault != "0" && !string.IsNullOrEmpty(strDefault))
                    {
                        if (list?.Count == 0)
                        {
                            // A filter with a default whose list is still empty, such as a child
                            // filter that was never loaded, gets its homologated list so the
                            // default can be found.
                            list = App.DbUtiles.CargarListaFiltrosHomologada(combo.IdTipoFiltro, combo.TipoFiltroId);
                            combo.DataSource = list;
                        }

                        if (list != null && list.Count > 0 && !string.IsNullOrEmpty(strDefault))
                        switch (strDefault.ToUpper())
                        {
                            case "MAX":
                                combo.SelectedItem = list.OrderByDescending(z => z.Id).FirstOrDefault();
                                break;
                            case "MIN":
                                combo.SelectedItem = list.OrderBy(z => z.Id).FirstOrDefault();
                                break;
                            default: combo.SelectedItem = list.FirstOrDefault(p => p.Id == (DNUtils.IsNumeric(strDefault) ? Convert.ToInt32(strDefault) : 0)); //Valor númerico del filtro
                                break;
                        }
                    }
                    else
                    {
                        combo.SelectedItem = null;
                        // Child filters stay disabled until a parent value is chosen again.
                        if (!string.IsNullOrEmpty(combo.TipoFiltroPadreId))
                        {
                            combo.IsEnabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Retorna un stack con los botones de limpiar, cancelar y consultar
        /// </summary>
        /// <returns></returns>
        private StackLayout Mt_CrearBotones()
        {
            // Returns a centred horizontal row with the three action buttons. Their commands come
            // from bindings to BuscarCommand, CancelarCommand and LimpiarCommand, resolved against
            // the BindingContext the buttons inherit.
            StackLayout ObjStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 10
            };

            Button buttonbuscar = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(2),
                HeightRequest = 37,
                WidthRequest = 98,
                CornerRadius = 20,
                Text = "Consultar",
                TextColor = Color.White,
                BorderColor = Color.FromHex("#1976d2"),
                BackgroundColor = Color.FromHex("#0D5CAB")
            };

            // Passes the binding context itself as the parameter; only the Cancelar handler
            // accepts a parameter, and it does not use it.
            buttonbuscar.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonbuscar.SetBinding(Button.CommandProperty, new Binding("BuscarCommand"));

            Button buttonCancelar = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(2),
                HeightRequest = 37,
                WidthRequest = 98,
                CornerRadius = 15,
                Text = "Cancelar",
                BackgroundColor = Color.FromHex("#B4C7E7"),
                TextColor = Color.FromHex("#1976d2"),
                BorderColor = Color.FromHex("#1976d2")
            };

            buttonCancelar.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonCancelar.SetBinding(Button.CommandProperty, new Binding("CancelarCommand"));

            Button ButtonLimpiar = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(2),
                HeightRequest = 37,
                WidthRequest = 98,
                CornerRadius = 15,
                Text = "Limpiar",
                BackgroundColor = Color.FromHex("#B4C7E7"),
                TextColor = Color.FromHex("#1976d2"),
                BorderColor = Color.FromHex("#1976d2")
            };

            ButtonLimpiar.SetBinding(Button.CommandParameterProperty, new Binding("."));
            ButtonLimpiar.SetBinding(Button.CommandProperty, new Binding("LimpiarCommand"));

            // The order added here sets the order on screen, from left to right: Limpiar,
            // Cancelar, Consultar.
            ObjStack.Children.Add(ButtonLimpiar);
            ObjStack.Children.Add(buttonCancelar);
            ObjStack.Children.Add(buttonbuscar);

            return ObjStack;
        }

        /// <summary>
        /// Pairs the chosen value with the tapped filter so the child lookup uses that filter's id
        /// and level.
        /// </summary>
        private void EV_FiltroSeleccionado(TB_Filtro ObjFiltro)
        {
            CargarCombosHijos(ObjFiltro, ObjFiltroSeleccionado);
        }

        /// <summary>
        /// Carga los filtros hijos dependiendo del objeto seleccionado
        /// </summary>
        /// <param name="CurrentObj"></param>
        private void CargarCombosHijos(TB_Filtro CurrentObj, EntryFilter objetoActual)
        {
            // Looks up the dependencies with the level first. Outside the Demo study, when nothing
            // is found, it retries without the level; in Demo only the level-specific lookup is
            // used.
            var filtrosHijos = App.DbUtiles.Mt_GetFiltrosHijos(CurrentObj.Type, nombrePantalla, objetoActual.IdTipoFiltro, objetoActual.Nivel);

            if (filtrosHijos == null)
            {
                if (App.DNSettings.P_EstudioId != EstudioEnum.Demo.GetHashCode())
                {
                    filtrosHijos = App.DbUtiles.Mt_GetFiltrosHijos(CurrentObj.Type, nombrePantalla, objetoActual.IdTipoFiltro);
                }
            }

            if (filtrosHijos != null)
            {

                // Arguments are the parent's Type, the parent's Id_Torlelin and the parent
                // filter's IdTipoFiltro, in that order.
                MT_CargarCombosHijos(filtrosHijos, CurrentObj.Type, CurrentObj.Id_Torlelin, objetoActual.IdTipoFiltro);
            }
        }

        /// <summary>
        /// limpia los filtros hijos del filtro que limpia
        /// </summary>
        /// <param name="_FiltroPadre"></param>
        private void MT_LimpiarCombos_FiltrosHijos(EntryFilter _FiltroPadre)
        {
            // Uses the same level-first lookup as CargarCombosHijos, based on the parent's
            // TipoFiltroId.
            var filtrosHijos = App.DbUtiles.Mt_GetFiltrosHijos(_FiltroPadre.TipoFiltroId, nombrePantalla, _FiltroPadre.IdTipoFiltro, _FiltroPadre.Nivel);

            // Se agrega excepcion para el estudio DEMO
            if (filtrosHijos == null)
            {
                if (App.DNSettings.P_EstudioId != EstudioEnum.Demo.GetHashCode())
                {
                    filtrosHijos = App.DbUtiles.Mt_GetFiltrosHijos(_FiltroPadre.TipoFiltroId, nombrePantalla, _FiltroPadre.IdTipoFiltro);
                }
            }


            if (filtrosHijos != null)
            {
                try
                {
                    var grillas = ((StackLayout)((ScrollView)_VLpagina.Content).Content).Children.Where(p => p.GetType() == typeof(Grid));
                    foreach (var hijo in filtrosHijos)
                    {
                        // A dependency matches a row only when type, filter id and Nivel all
                        // agree; dependencies with no matching row are skipped.
                        var grillaCombo = grillas.FirstOrDefault(objgrilla => ((EntryFilter)((Grid)objgrilla).Children[0]).TipoFiltroId == hijo.TipoHijo
                                                                             && ((EntryFilter)((Grid)objgrilla).Children[0]).IdTipoFiltro == hijo.Id
                                                                             && ((EntryFilter)((Grid)objgrilla).Children[0]).Nivel == hijo.Nivel);

                        if (grillaCombo != null)
                        {
                            var combo = (EntryFilter)((Grid)grillaCombo).Children[0];
                            // The matched child is disabled, loses its value and shows its title
                            // again until a parent value reloads it.
                            combo.IsEnabled = false;
                            combo.SelectedItem = null;
                            combo.Text = combo.Titulo;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are only logged, so some children may stay enabled.
                    System.Console.Write(ex.Message);
                }
            }
        }

        /// <summary>
        /// Habilita y carga los combos hijos
        /// </summary>
        /// <param name="filtrosHijos"></param>
        private void MT_CargarCombosHijos(List<TB_Dependencias_x_Filtro> filtrosHijos, string idTipoPadre, string PadreId, string tipoPadre)
        {
            // Parameter roles: idTipoPadre is the parent's Type, PadreId is its selected
            // Id_Torlelin, and tipoPadre is the parent filter's IdTipoFiltro. An empty dependency
            // list changes nothing.
            if (filtrosHijos.Count > 0)
            {
                try
                {
                    EntryFilter combo;

                    //Esto es porque para filtrar un seg región o zona, se debe hacer por el segmento nivel
                    foreach (var itemStack in ((StackLayout)((ScrollView)_VLpagina.Content).Content).Children.Where(z => z is Grid))
                    {
                        combo = ((Grid)itemStack).Children[0] as EntryFilter;
                        // Skips the parent's own row. Any other row whose TipoFiltroPadreId equals
                        // some dependency's TipoPadre is refreshed.
                        if (combo.IdTipoFiltro != tipoPadre)
                        {
                            var filtroEncontrado = filtrosHijos.FirstOrDefault(f => f.TipoPadre == combo.TipoFiltroPadreId);

                            if (filtroEncontrado != null)
                            {
                                string delimitador = combo.Delimiter;

                                List<TB_Filtro> listaFiltros = null;
                                // Types "25" and "24" are listed by type and then narrowed by the
                                // row's filter id and the parent value; other types are fetched by
                                // parent type, own type and parent value.
                                if (delimitador == "25")
                                {
                                    listaFiltros = App.DbUtiles.ObtenerFiltros_x_Tipo(delimitador);
                                    listaFiltros = App.DbUtiles.Filtrarubicaciones(listaFiltros, combo.IdTipoFiltro, PadreId);
                                }
                                else if (delimitador == "24")
                                {
                                    listaFiltros = App.DbUtiles.ObtenerFiltros_x_Tipo(delimitador);
                                    listaFiltros = App.DbUtiles.FiltrarPersonas(listaFiltros, combo.IdTipoFiltro, PadreId);
                                }
                                else
                                {
                                    listaFiltros = App.DbUtiles.ObtenerFiltros_x_Parent_Hijo(idTipoPadre, delimitador, PadreId);
                                }

                                // The list is replaced and the row enabled, but its current
                                // selection is kept; on the tap path MT_LimpiarCombos_FiltrosHijos
                                // has already cleared it.
                                combo.DataSource = listaFiltros;
                                combo.IsEnabled = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion
    }
}
