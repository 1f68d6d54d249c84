/*
 * Builds the app's master-detail shell, with the menu page on the master side and a navigation
 * page on the detail side that starts on PanoramicViewPage. Picking a menu item does one of two
 * things. It either logs out, by clearing saved properties, the current user and the local user
 * table and then swapping in a login page, or it replaces the detail with a new navigation page
 * for the item's page type. Time spent on each screen is tracked through the shared
 * App.PaginaActual and App.StartTime. When the screen title changes, the previous screen's seconds
 * are posted without waiting.
 */
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class MainPageViewModel : MasterDetailPage
    {
        #region Constructores
        public MainPageViewModel()
        {
            try
            {
                this.BackgroundColor = Color.FromHex("#0D5CAB");

                //Cargar Pantallla Inicial
                PintarCargarInicial();
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown, so a failed setup
                // still reaches whoever created the page.
                Console.Write(ex);
                throw;
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Kept as a field so the selection handler can clear the menu's selected item after each
        /// navigation.
        /// </summary>
        MasterPageViewModel masterPage;

        void PintarCargarInicial()
        {
            masterPage = new MasterPageViewModel();
            Master = masterPage;
            Detail = new NavigationPage(new PanoramicViewPage()) { Title = "Detail", BarTextColor = Color.White, BarBackgroundColor = Color.FromHex("#0D5CAB") };

            #region Tracks Pantallas por tiempo
            // Starts the time tracking with the title of the first detail page, so the first menu
            // change has a start time to measure from.
            App.PaginaActual = ((Detail as NavigationPage).CurrentPage).Title;
            App.StartTime = DateTime.Now;
            #endregion

            //Cuando se selecciona una opción Seleccionamos la pantalla con la opción del listview
            masterPage.ListView.ItemSelected += OnItemSelected;
            // UWP uses a popover menu instead of the platform's default master behaviour.
            if (Device.RuntimePlatform == "UWP")
            {
                MasterBehavior = MasterBehavior.Popover;
            }

        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // Type.Name leaves out the enclosing type, so the private nested LogOutPage marker
                // class in MasterPageViewModel matches here.
                if (item.TargetType.Name == "LogOutPage")
                {
                    // If Current or Properties is null, the comparison is false and nothing is
                    // cleared or saved.
                    if (Application.Current?.Properties?.Count > 0)
                    {
                        Application.Current.Properties.Clear();
                        await Application.Current.SavePropertiesAsync();
                    }

                    App.CurrentUser = null;
                    App.DbUtiles.LimpiarTB_Usuario();

                    //Mostar pantalla principal
                    Application.Current.MainPage = new NavigationPage(new LoginPage()) { BarBackgroundColor = Color.FromHex("#0D5CAB") };

                    this.IsPresented = false;
                }
                else
                {
                    // MyStoresPage is built by hand because it needs constructor arguments, here
                    // an empty filter list and null. Types with no special case are created
                    // through their parameterless constructor.
                    if (item.TargetType.ToString().Contains("MyStoresPage"))
                        Detail = new NavigationPage(new MyStoresPage(new List<TB_Filtro>(), null)) { Title = "Detail", BarTextColor = Color.White, BarBackgroundColor = Color.FromHex("#0D5CAB") };
                    else if(item.TargetType == typeof(MyDashboardPage))
                    {
                        Detail = new NavigationPage(new MyDashboardPage()) { Title = "Detail", BarTextColor = Color.White, BarBackgroundColor = Color.FromHex("#0D5CAB") };
                    }
                    else
                        Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType)) { Title = "Detail", BarTextColor = Color.White, BarBackgroundColor = Color.FromHex("#0D5CAB") };


                    // Clearing the selection lets the same item be picked again. The null
                    // selection this raises is ignored by the null check at the top of the
                    // handler.
                    masterPage.ListView.SelectedItem = null;
                    this.IsPresented = false;

                    #region Tracks Pantallas por tiempo
                    // Re-selecting the current title rebuilds the page but keeps the timer
                    // running. For example, if "Perfil" was entered at 10:00:00 and another item
                    // is picked at 10:02:05, then "Perfil" and "125" are posted.
                    if (App.PaginaActual != item.Title)
                    {
                        if (!string.IsNullOrEmpty(App.PaginaActual))
                        {
                            var tiempo = DateTime.Now.Subtract(App.StartTime);
                            // Convert.ToInt64 rounds the elapsed seconds to the nearest whole
                            // number.
                            Mt_log(App.PaginaActual, Convert.ToInt64(tiempo.TotalSeconds).ToString());
                        }
                        App.PaginaActual = item.Title;
                        App.StartTime = DateTime.Now;
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// async void with an empty catch, so a failed log post neither delays navigation nor
        /// raises an error.
        /// </summary>
        async void Mt_log(string Pantalla, string Tiempo)
        {
            try
            {
                await ActualizaLogAPI.Mt_Post(Pantalla, Tiempo, false);
            }
            catch { }

        }
        #endregion


    }
}
