/*
 * Builds the category-and-item tiles of a dashboard screen and refreshes them from remote queries.
 * Mt_RefrescarDatos normalizes the caller's filters and stores them under a key built from
 * TituloPantalla. It then runs two API posts in parallel and rebuilds Categories through
 * Mt_BindData from the local database via App.DbUtiles. CargarUltimosFiltros restores the last
 * filters from Application.Current.Properties and falls back to the database. TituloPantalla must
 * be set before either filter method runs, because it forms the storage key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using StoreExecution.Models;
using Acr.UserDialogs;
using Xamarin.Forms;
using StoreExecution.Views;
using Microsoft.IdentityModel.Tokens;
using StoreExecution.Servicios;

namespace StoreExecution.ViewModels
{
    /// <summary>
    /// Derives from ContentPage, so OnPropertyChanged comes from Xamarin's BindableObject and
    /// raises PropertyChanged for the bound view.
    /// </summary>
    public class PanoramicViewModel : ContentPage, INotifyPropertyChanged
    {
        private ObservableCollection<Categories> _categories = new ObservableCollection<Categories>();
        private StackOrientation horizontal;
        public StackOrientation Horizontal
        {
            get
            {
                return horizontal;
            }
            set
            {
                horizontal = value;
                OnPropertyChanged("Horizontal");
            }
        }
        private string tituloPantalla;
        public string TituloPantalla
        {
            get
            {
                return tituloPantalla;
            }
            set
            {
                tituloPantalla = value;
                OnPropertyChanged("TituloPantalla");
            }
        }
        public ObservableCollection<Categories> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }
        /// <summary>
        /// Rows from the last Mt_BindData run: the study's categories, the items of the first
        /// category and the trends of that category's first item. Each field keeps its previous
        /// value when its lookup is skipped.
        /// </summary>
        private List<TB_CategoriasEstudio> categorias;
        private List<TB_ItemsCategoriaEstudio> Itemscategoria;
        private List<TB_Trend> Trends;
        public List<TB_Filtro> UltimoFiltros { get; set; }
        public PanoramicViewModel()
        {
            this.Horizontal = StackOrientation.Horizontal;
        }
        /// <summary>
        /// Appends the result of Obtener_Ultima_Ola when no filter has Type "13", then keeps a copy
        /// and persists it. The Add changes the caller's list too, so the list later passed to
        /// MT_CreaQueryRequest includes the appended entry.
        /// </summary>
        private void EstandarizarFiltros(List<TB_Filtro> filtros)
        {
            if (filtros.Find(p => p.Type == "13") == null)
            {
                var ultimaOla = App.DbUtiles.Obtener_Ultima_Ola();
                filtros.Add(ultimaOla);
            }

            UltimoFiltros = filtros?.ToList();
            ConservarFiltros();
        }
        /// <summary>
        /// Callers continue without waiting, because this is async void, so the save may finish
        /// after Mt_RefrescarDatos moves on. The key is "Filtros" followed by the screen title,
        /// e.g. a title of Resumen gives "FiltrosResumen".
        /// </summary>
        private async void ConservarFiltros()
        {
            Application.Current.Properties[$"Filtros{TituloPantalla}"] = UltimoFiltros;
            await Application.Current.SavePropertiesAsync();
        }
        public void CargarUltimosFiltros()
        {
            if (Application.Current.Properties.ContainsKey($"Filtros{TituloPantalla}"))
            {
                // The as cast yields null when the stored value is not a List<TB_Filtro>, which
                // sends control to the database fallback below.
                UltimoFiltros = Application.Current.Properties[$"Filtros{TituloPantalla}"] as List<TB_Filtro>;
            }
            if (UltimoFiltros == null)
            {
                UltimoFiltros = App.DbUtiles.ObtenerUltimoFiltros(TituloPantalla);
            }
        }
        /// <summary>
        /// Returns "OK" on success or when offline, and the exception message on any failure. When
        /// offline no query runs, but Mt_BindData still rebuilds the tiles from whatever the local
        /// tables hold.
        /// </summary>
        public async Task<string> Mt_RefrescarDatos(List<TB_Filtro> filtros, string _NombrePagina, bool mostrarLoading = true)
        {
            try
            {
                if (DNUtils.IsConnected())
                {
                    EstandarizarFiltros(filtros);
                    QueryRequest _objRequest = await filtros.MT_CreaQueryRequest(_NombrePagina);

                    // A false request is overridden on Android: mostrarLoading=false becomes true
                    // there and stays false elsewhere. The flag is the show argument of Loading.
                    if (!mostrarLoading)
                        mostrarLoading = Device.RuntimePlatform == "Android";

                    using (UserDialogs.Instance.Loading($"Consultando {_NombrePagina}.", null, null, mostrarLoading, MaskType.None))
                    {
                        ConsultaNotasGlobalesAPI ObjConsulta = new ConsultaNotasGlobalesAPI();
                        ConsultaPDVCantAPI ObjConsultaPdvCant = new ConsultaPDVCantAPI();
                        // Both posts run on pool threads and WhenAll waits for both, so the
                        // breadcrumb update starts only after both finish. If either throws,
                        // WhenAll rethrows and the catch returns its message.
                        var t1 = Task.Run(() => ObjConsulta.PostNotasGlobalesInfo(_objRequest));
                        var t2 = Task.Run(() => ObjConsultaPdvCant.PostPDVCantInfo(_objRequest, _NombrePagina));
                        await Task.WhenAll(t1, t2);

                        await App.DbUtiles.MT_ActualizaBreadCrumb_Filtrado(_objRequest, false);
                    }
                } 
                else
                    DNUtils.Notificar("No hay conexión a internet. Verifique su red de datos.", 5);

                Mt_BindData();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return ex.Message.ToString();
            }
            return "OK";
        }
        public void Mt_BindData()
        {
            try
            {
                categorias = App.DbUtiles.Obtener_TB_CategoriasEstudio_x_EstudioId(App.DNSettings.P_EstudioId);
                // Only the first category's items and the first item's trends are looked up here;
                // the items displayed per category come from GetCatItem.
                if (categorias?.Count > 0)
                {
                    Itemscategoria = App.DbUtiles.Obtener_TB_ItemsCategoriaEstudio_x_Categoria(categorias[0].TB_CategoriasEstudioId);
                    
                }
                if (Itemscategoria != null && Itemscategoria.Count > 0)
                {
                    Trends = App.DbUtiles.Obtener_TB_Trends_x_ItemCategoria(Itemscategoria[0].TB_ItemsCategoriaEstudioId);
                }

                // The instance the view currently holds is emptied before a new collection
                // replaces it through the setter, which raises the change notification once.
                Categories.Clear();

                _categories = new ObservableCollection<Categories>();
                // A category named "global" in any letter case gets an empty Name and
                // TituloVisible false, so its tiles appear without a heading. If categorias is
                // null, this call throws and the catch only writes the message.
                categorias.ForEach(tb_categorias_estudio =>
                {
                    _categories.Add
                    (
                        new Categories
                        {
                            Id = tb_categorias_estudio.TB_CategoriasEstudioId,
                            Name = tb_categorias_estudio.Cat_Name.ToLower() == "global" ? "" : tb_categorias_estudio.Cat_Name,
                            CategoryItem = GetCatItem(tb_categorias_estudio.TB_CategoriasEstudioId),
                            TituloVisible = tb_categorias_estudio.Cat_Name.ToLower() == "global" ? false : true
                        }
                    );
                });

                Categories = _categories;

            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
        /// <summary>
        /// Maps one category's item rows to tiles, using defaults when a size string is empty:
        /// width 80, height 70, name font 13 and value font 24. An item named "total" spans
        /// App.ScreenWidthCompleto instead. For example, Ancho "120" and Alto "" give a 120 by 70
        /// tile. A non-numeric size makes Convert.ToInt32 throw, and the catch returns only the
        /// items added before it.
        /// </summary>
        private List<CategoryItems> GetCatItem(int tb_CategoriasEstudioId)
        {
            // This lookup sits outside the try, so its failures reach the catch in Mt_BindData.
            List<TB_ItemsCategoriaEstudio> ItemscategoriaEst = App.DbUtiles.Obtener_TB_ItemsCategoriaEstudio_x_Categoria(tb_CategoriasEstudioId);
            List<CategoryItems> categoryItems = new List<CategoryItems>();
            try
            {
                ItemscategoriaEst.ForEach(tb_items_categoria_estudio =>
                {
                    categoryItems.Add
                    (
                        new CategoryItems
                        {
                            Id = tb_items_categoria_estudio.TB_ItemsCategoriaEstudioId,
                            ItemName = tb_items_categoria_estudio.Ite_Name.Trim().FirstCharToUpper(),
                            ItemValue = tb_items_categoria_estudio.Ite_Valor,
                            CatId = tb_items_categoria_estudio.TB_CategoriasEstudioId,
                            ImageUrl = "iconYellow.png",
                            ImageColor = tb_items_categoria_estudio.Ite_Color, 
                            TextColor = "White",
                            ImageWidthRequest = tb_items_categoria_estudio.Ite_Name.ToLower() == "total" ? App.ScreenWidthCompleto :
                                (string.IsNullOrEmpty(tb_items_categoria_estudio.Ancho)? 80 : Convert.ToInt32(tb_items_categoria_estudio.Ancho)),
                            ImageHeightRequest = string.IsNullOrEmpty(tb_items_categoria_estudio.Alto)? 70 : Convert.ToInt32(tb_items_categoria_estudio.Alto)
                            ,FontSizeName = string.IsNullOrEmpty(tb_items_categoria_estudio.SizeName)? 13 : Convert.ToInt32(tb_items_categoria_estudio.SizeName), 
                            FontSizeValue = string.IsNullOrEmpty(tb_items_categoria_estudio.SizeValue)? 24 : Convert.ToInt32(tb_items_categoria_estudio.SizeValue),
                            VerDetalle = true
                        });
                });
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return categoryItems;
        }
    }
}
