/*
 * Builds the side menu page. It holds a list of five entries: three screens whose titles come from
 * App.DbUtiles.MT_GetOrdenPantalla with fixed fallback text, then Perfil and Cerrar Sesión. The
 * ListView is exposed so MainPageViewModel can react to selections and clear them. Each row is a
 * two-column grid with the icon bound to IconSource and the text bound to Title.
 */
using StoreExecution.Models;
using StoreExecution.Views;
using StoreExecution.Views.UserControls;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class MasterPageViewModel : ContentPage
    {
        #region Propiedades
        private readonly ListView listView;
        public ListView ListView { get { return listView; } }
        /// <summary>
        /// Marker type that is never instantiated. Only its name is used, to recognise the logout
        /// entry.
        /// </summary>
        private class LogOutPage { }
        #endregion
        #region Constructores
        public MasterPageViewModel()
        {
            this.BackgroundColor = Color.FromHex("#0D5CAB");

            // Each result becomes a menu title. A null or empty result falls back to the starred
            // default text below.
            var displayReporteGeneral = App.DbUtiles.MT_GetOrdenPantalla(1);
            var displayTableroEjecucion = App.DbUtiles.MT_GetOrdenPantalla(2);
            var displayTiendasEvaluadas = App.DbUtiles.MT_GetOrdenPantalla(3);

            if (string.IsNullOrEmpty(displayReporteGeneral))
                displayReporteGeneral = " ** Reporte General **";

            if (string.IsNullOrEmpty(displayTableroEjecucion))
                displayTableroEjecucion = "** Tablero de Ejecución **";

            if (string.IsNullOrEmpty(displayTiendasEvaluadas))
                displayTiendasEvaluadas = "** Tiendas Evaluadas **";

            var menuPages = new List<MasterPageItem>
            {
                new MasterPageItem { Title = displayReporteGeneral, IconSource = "iconReporteGeneral.png",  TargetType= typeof(PanoramicViewPage) },
                new MasterPageItem { Title = displayTableroEjecucion, IconSource = "iconTableroEjecucion.png",  TargetType= typeof(MyDashboardPage) },
                new MasterPageItem { Title = displayTiendasEvaluadas, IconSource = "iconTiendasEvaluadas.png", TargetType= typeof(MyStoresPage) },
                new MasterPageItem { Title = "Perfil", IconSource = "iconPerfil.png",  TargetType= typeof(ProfilePage) },
            };
            // Logout is always the last entry.
            menuPages.Add(new MasterPageItem { Title = "Cerrar Sesión", IconSource = "iconLogOut.png", TargetType = typeof(LogOutPage) });

            listView = new ListView
            {
                ItemsSource = menuPages,
                ItemTemplate = new DataTemplate(() => 
                {
                    // A fixed 30-unit column holds the icon, and the rest of the width goes to the
                    // title.
                    Grid grid = new Grid()
                    {
                        Padding = new Thickness(5, 10)
                    };
                    grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(30),
                    });
                    grid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(4, GridUnitType.Star),
                    });

                    Image image = new Image();
                    image.SetBinding(Image.SourceProperty, "IconSource");
                    Label label = new Label
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        TextColor = Color.White
                    };
                    label.SetBinding(Label.TextProperty, "Title");

                    grid.Children.Add(image);
                    // The label goes in column 1, row 0, and the image stays in the default column
                    // 0.
                    grid.Children.Add(label, 1, 0);

                    // Selected rows are highlighted with a lighter blue than the menu background.
                    return new ExtendedViewCell { View = grid, SelectedBackgroundColor = Color.FromHex("#B4C7E7") };
                }),
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                BackgroundColor = Color.FromHex("#0D5CAB")
            };

            Icon = "hamburger.png";
            // A MasterDetailPage requires its master page to have a Title, so this must stay set.
            Title = "Store Execution";
            // The 40-unit top padding pushes the list below the top of the menu.
            Padding = new Thickness(0, 40, 0, 0);
            Content = new StackLayout { Children = { listView } };
        }
        #endregion
    }
}
