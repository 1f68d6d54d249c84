using System;
using System.IO;
using System.Linq;
using Microcharts;
using Acr.UserDialogs;
using SkiaSharp;
using StoreExecution.Code;
using StoreExecution.ViewModels;
using StoreExecution.Views.Modals;
using StoreExecution.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoreCheckPage : ContentPage
    {
        StoreCheckViewModel vm;
        public bool EsNotificacion = false;

        public object ImageCollection { get; }

        public StoreCheckPage()
        {
            InitializeComponent();
            // BindingContext is only available after InitializeComponent, so this cast must follow
            // it; if it yields null, the next line throws.
            vm = BindingContext as StoreCheckViewModel;
            vm.Navegacion = Navigation;
            App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)UITabs.StoreCheck);

            if (!Servicios.DNUtils.IsConnected())
                ToolbarItems[1].Icon.File = "IconDesconectado.png";
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="InterviewId"></param>
        public StoreCheckPage(string InterviewId, bool esNotificacion = false)
        {
            InitializeComponent();
            EsNotificacion = esNotificacion;
            vm = BindingContext as StoreCheckViewModel;
            vm.Navegacion = Navigation;
            vm.Interviewid = InterviewId;
            // The view model calls MT_ActBarra through this reference when moving between results.
            vm.ObjPage = this;//Se hace para poder actualizar la barra de navegación al pasar de pantalla en la misma lista de resultados
            // ConsultarDatos is not awaited, so the constructor carries on while data loads, and
            // the next line shows the waiting message meanwhile.
            ConsultarDatos();
            MT_ActBarra("Consultando, por favor espere", "*", "");

            if (!Servicios.DNUtils.IsConnected())
                ToolbarItems[1].Icon.File = "IconDesconectado.png";

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Objmapa_Tapped;
            ImagenMapa.GestureRecognizers.Add(tapGestureRecognizer);
        }

       
        /// <summary>
        /// Llena el viewModel
        /// </summary>
        async void ConsultarDatos()
        {
            await vm.Mt_RefrescarDatos(EsNotificacion);
        }

        /// <summary>
        /// Tap sobre la imagen del mapa
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Objmapa_Tapped(object sender, EventArgs e)
         => await Navigation.PushAsync(new MapsPage((BindingContext as StoreCheckViewModel).Interviewid));

       /// <summary>
       /// Actualiza la barra de navegación
       /// </summary>
       /// <param name="TituloMostrar"></param>
       /// <param name="InterviewId"></param>
       /// <param name="titulo"></param>
        public void MT_ActBarra(string TituloMostrar, string InterviewId, string titulo)
        {
            // Any title containing "Consultando" is shown as is; otherwise InterviewId must not be
            // null, because it is trimmed.
            if (TituloMostrar.Contains("Consultando"))
            {
                ObjBarra.Mt_actBC(TituloMostrar);
            }
            else
            {
                // For example, " 12 " and "345 " give "PDV:12, InterviewId:345".
                ObjBarra.Mt_actBC(string.Format("PDV:{0}, InterviewId:{1}", TituloMostrar.Trim(),
                                                InterviewId.Trim()));
            }
            txtLabelTitulo.Text = titulo;
        }

        /// <summary>
        /// Lanaza la página para seleccionar las fotos vinculadas al pdv
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void Button_Clicked(object sender, EventArgs e)
        {
            // The gallery is loaded before the page is pushed, so the new page has data to show.
            await vm.ConsultarGalleria();
            await Navigation.PushAsync(new PhotoGalleryPage());
        }

        protected override bool OnBackButtonPressed()
        {
            // Resets the current screen order to the audit list before leaving; returning true
            // marks the back press as handled.
            App.PaginaActual = App.DbUtiles.MT_GetOrdenPantalla((int)UITabs.ListaAudi);
            base.OnBackButtonPressed();    
            return true;
        }
        /// <summary>
        /// Cuando un buscar con el boton de filtro, abre la ventana emergente y por
        /// codigo le coloca el focus al campo para que el telefono lebante el teclado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ToolbarItemFiltro_Clicked(object sender, EventArgs e)
        {
            try
            {
                txtBuscar.Focus();
                vm.InterviewIdBuscar = "";
                vm.PopupBuscarVisible = true;
            }
            catch (Exception ex)
            {

                Console.Write(ex.Message);
            }
            
        }
    }
}
