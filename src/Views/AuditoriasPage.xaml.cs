using StoreExecution.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    /// <summary>
    /// Página de listado de las auditorías de la tienda seleccionada
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditoriasPage : ContentPage
    {
        /// <summary>
        /// Constructor de la pantalla
        /// </summary>
        /// <param name="myDashboardViewModel"></param>
        public AuditoriasPage(MyDashboardViewModel myDashboardViewModel)
        {
            // Asigna los datos del ViewModel de origen
            this.BindingContext = myDashboardViewModel;
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it from the start.
            this.ViewModel = myDashboardViewModel;

            InitializeComponent();

            // Establecemos el evento del gesto
            MyDashboardViewModel vm = this.BindingContext as MyDashboardViewModel;

            var tapOrden = new TapGestureRecognizer();
            // The order image tap is handled by the dashboard view model itself, not by the page.
            tapOrden.Tapped += vm.Mt_CallPopupOrden;
            ImagenOrden.GestureRecognizers.Add(tapOrden);

            var tapMapa = new TapGestureRecognizer();
            tapMapa.Tapped += Objmapa_Tapped;
            ImagenMapa.GestureRecognizers.Add(tapMapa);
        }

        /// <summary>
        /// Ir al mapa de la tienda seleccionada
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Objmapa_Tapped(object sender, EventArgs e)
        {
            // The map opens only when audits exist. A null or empty AuditoriasInfo does nothing.
            if ((this.BindingContext as MyDashboardViewModel).AuditoriasInfo?.Count > 0)
            {
                // Permite mostrar la pantalla
                await Navigation.PushAsync(new MapsPage(Models.TipoPantallaEnum.MyDashBoard));
            }
        }

        public UserControls.BreadCrumbUserControl Barra
        {
            get { return this.ObjBarra; }
        }

        public MyDashboardViewModel ViewModel { get; set; }
    }
}
