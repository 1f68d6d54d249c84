/*
 * Lets the user switch to another study from a popup that lists the local study table. On
 * selection, the stored settings record takes the chosen study's id, name and endpoint URLs.
 * Study-dependent tables are then wiped and the filters are downloaded again. MainPage is rebuilt
 * only if FiltrosConsultados reports filters present. Errors during the switch surface as a
 * connectivity message.
 */
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class PopupCambioEstudioViewModel : BaseViewModel
    {
        private List<TB_Estudio> listaestudios;
        private TB_Estudio objestudioseleccionado;
        private string estudioActual;
        public List<TB_Estudio> ListaEstudios
        {
            get
            {
                return this.listaestudios;
            }
            set
            {
                this.listaestudios = value;
                OnPropertyChanged("ListaEstudios");
            }
        }
        public TB_Estudio ObjEstudioSeleccionado
        {
            get
            {
                return this.objestudioseleccionado;
            }
            // PropertyChanged is raised only for a non-null selection; setting null clears the
            // value without notifying the view.
            set
            {
                this.objestudioseleccionado = value;
                if (objestudioseleccionado != null)
                {
                    OnPropertyChanged("ObjEstudioSeleccionado");
                }
            }
        }
        public ICommand SeleccionarEstudioCommand { private set; get; }
        public ICommand CancelarSeleccionEstudioCommand { private set; get; }
        public string EstudioActual
        {
            get
            {
                return this.estudioActual;
            }
            // Set once in the constructor from the current study name; it raises no change
            // notification.
            set { this.estudioActual = value; }
        }
        public PopupCambioEstudioViewModel()
        {
            ListaEstudios = App.DbUtiles.GetTB_EstudioAll();
            SeleccionarEstudioCommand = new Command(this.MT_seleccionarEstudioCommand);
            CancelarSeleccionEstudioCommand = new Command(this.MT_CancelarPopupCommand);
            EstudioActual = App.DNSettings.P_NombreEstudio;
        }
        /// <summary>
        /// The guards run before anything changes: with no selection or no connection, the method
        /// returns with a message and leaves the settings untouched.
        /// </summary>
        async void MT_seleccionarEstudioCommand(object obj)
        {
            try
            {
                if (ObjEstudioSeleccionado == null)
                {
                    DNUtils.Notificar("Para cambiar de estudio, debe seleccionar una opción", 5);
                    return;
                }
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == false)
                {
                    DNUtils.Mensaje("No es posible consultar los filtros del estudio, revise su conexión a internet");                    
                    return;
                }
                // Each endpoint URL is copied from the chosen study onto the first settings
                // record, which Mt_Update_Settings then saves. A URL left out of this list keeps
                // the previous study's value.
                var _componenteSeting = App.DbUtiles.Mt_GetFirstDNSettings();

                _componenteSeting.P_EstudioId = ObjEstudioSeleccionado.Id;
                _componenteSeting.P_NombreEstudio = ObjEstudioSeleccionado.Est_Name;
                _componenteSeting.P_Urlpdvcant = ObjEstudioSeleccionado.P_Urlpdvcant;
                _componenteSeting.P_Urlnotasglobales = ObjEstudioSeleccionado.P_Urlnotasglobales;
                _componenteSeting.P_Urlfilters = ObjEstudioSeleccionado.P_Urlfilters;
                _componenteSeting.P_UrlMy_DashBoard_Notas = ObjEstudioSeleccionado.P_UrlMy_DashBoard_Notas;
                _componenteSeting.P_UrlMy_DashBoard_Rutas = ObjEstudioSeleccionado.P_UrlMy_DashBoard_Rutas;
                _componenteSeting.P_UrlMy_DashBoard_Notas_Auditorias = ObjEstudioSeleccionado.P_UrlMy_DashBoard_Notas_Auditorias;
                _componenteSeting.P_UrlPantallas = ObjEstudioSeleccionado.P_UrlPantallas;
                _componenteSeting.P_UrlDetalle_Notas = ObjEstudioSeleccionado.P_UrlDetalle_Notas;
                _componenteSeting.P_UrlDetalle_PdvInfo = ObjEstudioSeleccionado.P_UrlDetalle_PdvInfo;
                _componenteSeting.P_UrlDetalle_Items = ObjEstudioSeleccionado.P_UrlDetalle_Items;
                _componenteSeting.P_UrlDetalle_Galerias = ObjEstudioSeleccionado.P_UrlDetalle_Galerias;
                _componenteSeting.P_UrlDetalle_Alertas = ObjEstudioSeleccionado.P_UrlDetalle_Alertas;
                _componenteSeting.P_UrlNotificaciones = ObjEstudioSeleccionado.P_UrlNotificaciones;
                _componenteSeting.P_UrlNoticacionRevisada = ObjEstudioSeleccionado.P_UrlNoticacionRevisada;
                _componenteSeting.P_UrlCambiarFotoPerfil = ObjEstudioSeleccionado.P_UrlCambiarFotoPerfil;
                _componenteSeting.P_UrlEstadoFiltros = ObjEstudioSeleccionado.P_UrlEstadoFiltros;
                _componenteSeting.P_UrlCambiarEstadoFiltros = ObjEstudioSeleccionado.P_UrlCambiarEstadoFiltros;
                _componenteSeting.P_UrlGetSemaforos = ObjEstudioSeleccionado.P_UrlGetSemaforos;
                App.DbUtiles.Mt_Update_Settings(_componenteSeting);
                //Borra data no necesaria
                App.DbUtiles.Mt_BorrarTablasCambioEstudio();
                //Descarga filtros del estudio
                await this.MT_Carguefiltros();
                // By this point the settings are saved and the old tables cleared. When no filters
                // came back, the app keeps the new study with no filter data and stays on the
                // current page.
                if (App.DbUtiles.FiltrosConsultados() )
                {
                    Application.Current.MainPage = new MainPageViewModel();

                } else
                {
                    DNUtils.Mensaje("No fue posible consultar los filtros del estudio, revise su conexión a internet");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the settings update, the table cleanup or MT_Carguefiltros all
                // end here and show the same connectivity message, whatever their cause.
                DNUtils.Mensaje("No fue posible consultar los filtros del estudio, revise su conexión a internet");
            }
        }
        /// <summary>
        /// Runs in two stages. First, the list of Func&lt;Task&gt; holds one job, the per-screen
        /// filter post, and WhenAll waits for it. Then, behind a loading dialog, the general
        /// filters are fetched and the current time is saved as FechaFiltros in the Application
        /// properties. Exceptions are rethrown to MT_seleccionarEstudioCommand.
        /// </summary>
        private async System.Threading.Tasks.Task MT_Carguefiltros()
        {
            try
            {
                var _componentesConsulta = new System.Collections.Generic.List<Func<Task>>();
                _componentesConsulta.Add(async () =>
                {
                    //Consulta API de Filtros_x_Pantalla
                    Filtros_x_PantallaAPI objConsultaFiltrosxPantalla = new Filtros_x_PantallaAPI();
                    await objConsultaFiltrosxPantalla.PostFiltrosInfo(null);
                });

                await Task.WhenAll(_componentesConsulta.ConvertAll(c => c()));

                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Configurando Filtros", null, null, true, Acr.UserDialogs.MaskType.None))
                {
                    //Consulta API de Filtros
                    FiltrosAPI objConsulta = new FiltrosAPI();
                    await objConsulta.PostFiltrosInfo();
                    //Guarda la fecha de actualizacioń de los filtros
                    App.Current.Properties["FechaFiltros"] = DateTime.Now;
                    await App.Current.SavePropertiesAsync();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Closes the popup through the Navegacion inherited from BaseViewModel without awaiting
        /// the pop; errors thrown before the returned task are written to the console.
        /// </summary>
        public void MT_CancelarPopupCommand(object obj)
        {
            try
            {
                this.Navegacion.PopModalAsync(true);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
    }
}
