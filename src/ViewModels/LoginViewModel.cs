/*
 * Runs the login screen. On submit it signs the user in through AuthAWSCredentials, fetches the
 * user's profile and studies with the Cognito ID token, downloads the profile photo, and flattens
 * every client's studies into a list. With one study it approves automatically; with several it
 * swaps the login grid for a study selector, and AprobarIngresoCommand continues from there.
 * Approval saves the chosen study's settings and the user's tokens to the local database, loads
 * filters, then replaces MainPage. The fields responseUser, cognitoAccess and _ArrFoto are filled
 * by OnSubmit and read by the approval methods, so approval relies on a completed submit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Amazon.Extensions.CognitoAuthentication;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using StoreExecution.Models;
using StoreExecution.Models.Request_DATOSUSUARIO;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Page whose Entry controls named "Email" and "Password" are found by name to disable,
        /// re-enable and focus them. FindByName returns null when no such name exists, and the
        /// calls that follow then throw.
        /// </summary>
        private Page pagina;

        /// <summary>
        /// Bound to the email entry. OnSubmit reads the backing field email, declared further down,
        /// rather than this property.
        /// </summary>
        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        private ImageSource fotousuario;
        public ImageSource FotoUsuario
        {
            get { return fotousuario; }
            set
            {
                fotousuario = value;
                OnPropertyChanged(nameof(FotoUsuario));
            }
        }

        private string nombrecliente;
        public string NombreCliente
        {
            get { return nombrecliente; }
            set
            {
                nombrecliente = value;
                OnPropertyChanged(nameof(NombreCliente));
            }
        }

        private string nombrecompletousuario;
        public string NombreCompletoUsuario
        {
            get { return nombrecompletousuario; }
            set
            {
                nombrecompletousuario = value;
                OnPropertyChanged(nameof(NombreCompletoUsuario));
            }
        }

        private string correousuario;
        public string CorreoUsuario
        {
            get { return correousuario; }
            set
            {
                correousuario = value;
                OnPropertyChanged(nameof(CorreoUsuario));
            }
        }

        /// <summary>
        /// Plain auto-property, so setting it raises no PropertyChanged. A binding on it does not
        /// see later changes.
        /// </summary>
        public bool IsBussy { get; set; }

        private bool lverSelectorestudio;
        /// <summary>
        /// Works as a pair with LVerGridLogin. The code sets one true and the other false to switch
        /// between the login grid and the study selector.
        /// </summary>
        public bool LVerSelectorEstudio
        {
            get { return lverSelectorestudio; }
            set
            {
                lverSelectorestudio = value;
                OnPropertyChanged(nameof(LVerSelectorEstudio));
            }
        }

        private bool lvergridlogin;
        public bool LVerGridLogin
        {
            get { return lvergridlogin; }
            set
            {
                lvergridlogin = value;
                OnPropertyChanged(nameof(LVerGridLogin));
            }
        }

        private List<TB_Estudio> listaestudios;
        public List<TB_Estudio> ListaEstudios
        {
            get { return listaestudios; }
            set
            {
                listaestudios = value;
                OnPropertyChanged(nameof(ListaEstudios));
            }
        }

        private TB_Estudio objestudioseleccionado;
        /// <summary>
        /// Selecting a study copies its Est_Name into NombreCliente for display. Setting null
        /// leaves NombreCliente unchanged; MT_CancelarIngreso clears it explicitly.
        /// </summary>
        public TB_Estudio ObjEstudioSeleccionado
        {
            get { return objestudioseleccionado; }
            set
            {
                objestudioseleccionado = value;
                if (objestudioseleccionado != null)
                {
                    NombreCliente = objestudioseleccionado.Est_Name;                    
                }
                OnPropertyChanged(nameof(ObjEstudioSeleccionado));
            }
        }

        private ICommand cancelaringresocommand;
        public ICommand CancelarIngresoCommand
        {
            get { return cancelaringresocommand; }
            set { cancelaringresocommand = value; }
        }

        private ICommand aprobarIngresoCommand;
        public ICommand AprobarIngresoCommand
        {
            get { return aprobarIngresoCommand; }
            set { aprobarIngresoCommand = value; }
        }
        
        /// <summary>
        /// Supplied by the owner of this view model. It is called for rejected credentials, a null
        /// user response and most other exceptions in OnSubmit. It is invoked without a null check,
        /// so it has to be assigned before a login runs.
        /// </summary>
        public System.Action DisplayInvalidLoginPrompt;
        private string email;
        private string password;
        private ICommand botonLoginCommand;
        public ICommand BotonLoginCommand
        {
            get { return botonLoginCommand; }
            set
            {
                botonLoginCommand = value;
            }
        }

        private ICommand recuperarClaveCommand;
        public ICommand RecuperarClaveCommand
        {
            get { return recuperarClaveCommand; }
            set
            {

                recuperarClaveCommand = value;

            }
        }
        //FIN DE PROPIEDADES

        // VARIABLES GLOBALES 
        private Models.RequestModels.RequestLOGIN.RequestLogin responseUser;
        /// <summary>
        /// Cognito session from the last successful ValidateUser. MT_PersisteUsuario copies its ID,
        /// access and refresh tokens and its expiration time into the user table.
        /// </summary>
        private Amazon.Extensions.CognitoAuthentication.CognitoUser cognitoAccess;
        /// <summary>
        /// Bytes of the downloaded profile photo. It stays a zero-length array when the user has no
        /// photo URL, and it is stored as Usu_Foto either way.
        /// </summary>
        private byte[] _ArrFoto;

        /// <summary>
        /// Each construction calls MT_EliminarTablas and then MT_CrearTablas on App.DbUtiles,
        /// before any login is attempted. The default logo is shown and the login grid is visible
        /// until a login succeeds.
        /// </summary>
        public LoginViewModel(Page page)
        {
            FotoUsuario = ImageSource.FromFile("Logo.png");
            _ArrFoto = new byte[0];

            CancelarIngresoCommand = new Command(MT_CancelarIngreso);
            AprobarIngresoCommand = new Command(MT_AprobarIngreso);
            BotonLoginCommand = new Command(MT_BotonLoginCommand);
            RecuperarClaveCommand = new Command(MT_RecuperarClaveCommand);

            LVerSelectorEstudio = false;
            LVerGridLogin = true;

            pagina = page;
            App.DbUtiles.MT_EliminarTablas();
            App.DbUtiles.MT_CrearTablas();
        }        


        /// <summary>
        /// Opens the password recovery popup, passing it whatever is currently in Email.
        /// </summary>
        private async void MT_RecuperarClaveCommand(object obj)
        {
            var popup = new Views.Popups.PopupRecuperarClavePage(Email);
            await PopupNavigation.Instance.PushAsync(popup);
         }

        /// <summary>
        /// Checks connectivity first. Without a connection no Cognito call is made and only a
        /// message is shown.
        /// </summary>
        private void MT_BotonLoginCommand(object obj)
        {
            if (Servicios.DNUtils.IsConnected())
                OnSubmit();
            else
                Servicios.DNUtils.Mensaje("No es posible validar login, por favor verifique su conexión a Internet");
        }

        /// <summary>
        /// Async void, so callers cannot await it; every failure has to be handled in its own
        /// catch. The entries are disabled for the whole attempt and are re-enabled only in the
        /// catch or through MT_CancelarIngreso.
        /// </summary>
        public async void OnSubmit()
        {
            IsBussy = true;
            pagina.FindByName<Entry>("Email").IsEnabled = false;
            pagina.FindByName<Entry>("Password").IsEnabled = false;
            Servicios.AuthAWSCredentials cognitoAuth = new Servicios.AuthAWSCredentials();

            try
            {

                // The loading dialog closes when this using block ends. That happens before the
                // study-count branching below, so it never overlaps the selector or the approval
                // dialog.
                using (var progress = UserDialogs.Instance.Loading("Validando Usuario", maskType: MaskType.Black))
                {
                    Servicios.UsuarioAPI usuarioAPI = new Servicios.UsuarioAPI();                    
                    // Bad credentials come back as exceptions from here. The catch below maps them
                    // to the invalid-login prompt.
                    cognitoAccess = await cognitoAuth.ValidateUser(email, password);
                    // Refreshes the session with the refresh token before the ID token is read on
                    // the next step.
                    await cognitoAuth.RefreshIdentityToken(cognitoAccess.SessionTokens.RefreshToken);


                    progress.Title = "Consultando datos de usuario y estudios";

                    // The ID token from the Cognito session authorizes the user-info request. The
                    // response carries the user record and the client and study tree used below.
                    responseUser = await usuarioAPI.GetUserInfo(cognitoAccess.SessionTokens.IdToken);

                    progress.Title = "Descargando Foto";
                    // With no photo URL, FotoUsuario keeps the logo set in the constructor.
                    if (!string.IsNullOrEmpty(responseUser.User.PhotoUrl))
                    {
                        using (WebClient wc = new WebClient())
                        {

                            _ArrFoto = await wc.DownloadDataTaskAsync(responseUser.User.PhotoUrl);
                        }

                        // The lambda captures a local copy of the array. Each time the image
                        // source opens the stream it gets a new MemoryStream over the same bytes.
                        var foto = _ArrFoto;
                        FotoUsuario = ImageSource.FromStream(() => { return new MemoryStream(foto); });
                    }
                    // User.Setting is a JSON string of attributes. SingleOrDefault throws when a
                    // name such as "email" appears more than once, and that exception ends in the
                    // catch, where the invalid-login prompt is shown.
                    Request_DatosUsuario objDatosUsuario = Request_DatosUsuario.FromJson(responseUser.User.Setting);
                    if (objDatosUsuario != null)
                    {
                        NombreCompletoUsuario = objDatosUsuario.Attributes.Where(a => a.Name == "custom:full_name").SingleOrDefault()?.Value;
                        CorreoUsuario = objDatosUsuario.Attributes.Where(a => a.Name == "email").SingleOrDefault()?.Value;
                    }
                }

                if (responseUser != null)
                {

                    ListaEstudios = MT_CargaListaEstudios(responseUser);

                    // Example: two clients with two and one studies give three entries, so the
                    // selector is shown. Exactly one entry is selected and approved directly. Zero
                    // shows a message and cancels.
                    if (ListaEstudios.Count > 0)
                    {

                        if (ListaEstudios.Count > 1)
                        {
                            LVerGridLogin = false;
                            LVerSelectorEstudio = true;
                        }
                        else
                        {
                            ObjEstudioSeleccionado = ListaEstudios[0];
                            // MT_AprobarIngreso is async void and is not awaited, so OnSubmit
                            // returns while settings are saved and filters load.
                            MT_AprobarIngreso(null);
                        }
                    }
                    else
                    {
                        Servicios.DNUtils.Mensaje("No existe Estudio  para seleccionar");
                        MT_CancelarIngreso(null);
                        // IsBussy is cleared only here and in the catch. On the success paths it
                        // stays true.
                        IsBussy = false;
                    }

                }
                else
                {
                    DisplayInvalidLoginPrompt();
                }
            }
            catch (Exception e)
            {
                // Cognito codes UserNotFoundException and NotAuthorizedException show the
                // invalid-login prompt; any other AWS service error shows its own message. Non-AWS
                // exceptions with a message also show the prompt.
                if (e is Amazon.Runtime.AmazonServiceException)
                {
                    if ((e as Amazon.Runtime.AmazonServiceException).ErrorCode == "UserNotFoundException" || (e as Amazon.Runtime.AmazonServiceException).ErrorCode == "NotAuthorizedException")
                        DisplayInvalidLoginPrompt();
                    else
                        Servicios.DNUtils.Mensaje(e.Message);
                }
                else if (e.Message != null)
                    DisplayInvalidLoginPrompt();


                // After any failure the credentials can be edited again, and focus returns to the
                // email entry so the user can retry.
                pagina.FindByName<Entry>("Email").IsEnabled = true;
                pagina.FindByName<Entry>("Password").IsEnabled = true;
                pagina.FindByName<Entry>("Email").Focus();

                IsBussy = false;
            }
        }

        /// <summary>
        /// Order matters: the settings for the chosen study are saved before the user and tokens,
        /// and both are written before MT_Carguefiltros starts. Any exception from these steps,
        /// including one rethrown by MT_Carguefiltros, brings the selector back with a connectivity
        /// message.
        /// </summary>
        private async void MT_AprobarIngreso(object obj)
        {
            try
            {
                // Guards against approving from the selector before a study is picked.
                if (ObjEstudioSeleccionado == null)
                {
                    Servicios.DNUtils.Mensaje("Por favor seleccione el estudio a consultar");
                    return;
                }

                MT_PersisteSettings(responseUser, ObjEstudioSeleccionado.Id);
                MT_PersisteUsuario(cognitoAccess);                

                LVerSelectorEstudio = false;
                await MT_Carguefiltros();
                
            }
            catch (Exception)
            {
                LVerSelectorEstudio = true;
                Servicios.DNUtils.Mensaje("No fue posible consultar los filtros del estudio, revise su conexión a internet");
            }
        }

        /// <summary>
        /// Clears App.CurrentUser and the user table, restores the logo, empties the labels and
        /// shows the login grid again. Email and Password are kept, so the user can resubmit
        /// without retyping.
        /// </summary>
        private void MT_CancelarIngreso(object obj)
        {                                    
            App.CurrentUser = null;
            App.DbUtiles.LimpiarTB_Usuario();
            pagina.FindByName<Entry>("Email").IsEnabled = true;
            pagina.FindByName<Entry>("Password").IsEnabled = true;
            pagina.FindByName<Entry>("Email").Focus();
            FotoUsuario = ImageSource.FromFile("Logo.png");
            NombreCliente = "";
            NombreCompletoUsuario = "";
            CorreoUsuario = "";

            LVerGridLogin = true;
            LVerSelectorEstudio = false;
        }

        /// <summary>
        /// Walks every client and each of its studies; a null Clients or null Study list is
        /// skipped. Each entry is both returned and inserted into the local study table, so
        /// building the list also writes to the database.
        /// </summary>
        private List<TB_Estudio> MT_CargaListaEstudios(Models.RequestModels.RequestLOGIN.RequestLogin DatosUsuario)
        {
            List<TB_Estudio> listaestudios = new List<TB_Estudio>();

            if (DatosUsuario?.Clients != null)
                foreach (var ObjCliente in DatosUsuario?.Clients)
                    if (ObjCliente.Study != null)
                        foreach (var ObjEstudio in ObjCliente.Study)
                        {
                            // StudyId is converted with Convert.ToInt32, and MT_PersisteSettings
                            // later matches studies on that same int. Each URL is looked up by
                            // endpoint name, so a missing endpoint name leaves that property null.
                            // Found URLs are trimmed of surrounding whitespace.
                            TB_Estudio ObjMientidad = new TB_Estudio
                            {
                                Id = Convert.ToInt32(ObjEstudio.StudyId),
                                Est_Name = ObjEstudio.Name,
                                P_ClienteId = ObjCliente.Id,
                                P_NombreCliente = ObjCliente.Name,
                                P_Urlfilters = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Filters")?.Url?.Trim(),
                                P_Urlpdvcant = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "PdvCant")?.Url?.Trim(),
                                P_Urlnotasglobales = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "NotasGlobales")?.Url?.Trim(),
                                P_UrlMy_DashBoard_Notas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionNotas")?.Url?.Trim(),
                                P_UrlMy_DashBoard_Rutas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionGrid")?.Url?.Trim(),
                                P_UrlMy_DashBoard_Notas_Auditorias = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionAuditos")?.Url?.Trim(),
                                P_UrlPantallas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Pantallas")?.Url?.Trim(),
                                P_UrlDetalle_PdvInfo = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetallePdvInfo")?.Url?.Trim(),
                                P_UrlDetalle_Notas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleNotas")?.Url?.Trim(),
                                P_UrlDetalle_Items = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleItems")?.Url?.Trim(),
                                P_UrlDetalle_Galerias = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetallePhotos")?.Url?.Trim(),
                                P_UrlDetalle_Alertas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleAlertas")?.Url?.Trim(),
                                P_UrlNotificaciones = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Notificaciones")?.Url?.Trim(),
                                P_UrlNoticacionRevisada = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "NotificacionRevisada")?.Url?.Trim(),
                                P_UrlCambiarFotoPerfil = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "FotoPerfil")?.Url?.Trim(),
                                P_UrlEstadoFiltros = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "EstadoFiltros")?.Url?.Trim(),
                                P_UrlCambiarEstadoFiltros = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "CambiarEstadoFiltro")?.Url?.Trim(),
                                P_UrlGetSemaforos = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "GetSemaforos")?.Url?.Trim()
                            };

                            // The list keeps the order of the response: clients first, then each
                            // client's studies in turn.
                            listaestudios.Add(ObjMientidad);

                            App.DbUtiles.Mt_Insert_TB_Estudio(ObjMientidad);
                        }

            return listaestudios;
        }

        /// <summary>
        /// Runs the per-screen filter request on a worker thread and awaits it before the main
        /// filter request starts. Exceptions are rethrown to MT_AprobarIngreso, which shows the
        /// selector again.
        /// </summary>
        private async Task MT_Carguefiltros()
        {
            try
            {
                //ANTES DE LOS FILTROS CORREMOS EL LLAMADO A LOS FILTROS POR PANTALLA
                await Task.Run(async () =>
                {
                    Servicios.Filtros_x_PantallaAPI nuevafiltrosxpantalla = new Servicios.Filtros_x_PantallaAPI();
                    await nuevafiltrosxpantalla.PostFiltrosInfo(null);
                });

                // A loading dialog covers the main filter download and the saving of its
                // timestamp.
                using (var progress = UserDialogs.Instance.Loading("Configurando Filtros", maskType: MaskType.Black))
                {
                    Servicios.FiltrosAPI servicioFiltros = new Servicios.FiltrosAPI();
                    await servicioFiltros.PostFiltrosInfo();

                    // Stores the time the filters were loaded in the application properties.
                    // SavePropertiesAsync writes them so the value outlives the app process.
                    Application.Current.Properties["FechaFiltros"] = DateTime.Now;

                    await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                }

                // A download that throws nothing but left no filters in the local database still
                // counts as failure: the selector comes back and navigation is skipped.
                if (!(App.DbUtiles.FiltrosConsultados()))
                {
                    LVerSelectorEstudio = true;
                    Servicios.DNUtils.Mensaje("No fue posible consultar los filtros del estudio, revise su conexión a internet");
                    return;
                }

                // Replacing MainPage leaves the login page only after settings, user and filters
                // are all in place.
                Application.Current.MainPage = new MainPageViewModel();
            }
            catch (Exception)
            {

                // Rethrows with the original stack, so the caller's catch decides what the user
                // sees.
                throw;
            }
        }

        /// <summary>
        /// Finds the client whose study list contains the selected id, then that study. It builds
        /// one DNSettings row with the same endpoint-name mapping as MT_CargaListaEstudios.
        /// Existing settings are cleared just before the new row is written.
        /// </summary>
        private void MT_PersisteSettings(Models.RequestModels.RequestLOGIN.RequestLogin ObjParametro, int EstudioSeleccioadoId)
        {
            // P_Environment is always saved as an empty string.
            String environment = "";
            
            try
            {
                // When no client owns the id, nothing is cleared or written and the method returns
                // quietly.
                var ObjCliente = ObjParametro.Clients.FirstOrDefault(p => p.Study.Any(e => e.StudyId == EstudioSeleccioadoId));
                if (ObjCliente != null)
                {
                    var ObjEstudio = ObjCliente.Study.FirstOrDefault(e => e.StudyId == EstudioSeleccioadoId);
                    if (ObjEstudio != null)
                    {

                        DNSettings ObjMientidad = new DNSettings
                        {
                            P_Environment = environment,
                            P_ClienteId = ObjCliente.Id,
                            P_NombreCliente = ObjCliente.Name,
                            P_EstudioId = ObjEstudio.StudyId,
                            P_NombreEstudio = ObjEstudio.Name,
                            P_Urlfilters = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Filters")?.Url?.Trim(),
                            P_Urlpdvcant = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "PdvCant")?.Url?.Trim(),
                            P_Urlnotasglobales = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "NotasGlobales")?.Url?.Trim(),
                            P_UrlMy_DashBoard_Notas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionNotas")?.Url?.Trim(),
                            P_UrlMy_DashBoard_Rutas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionGrid")?.Url?.Trim(),
                            P_UrlMy_DashBoard_Notas_Auditorias = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "TableroGestionAuditos")?.Url?.Trim(),
                            P_UrlPantallas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Pantallas")?.Url?.Trim(),
                            P_UrlDetalle_PdvInfo = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetallePdvInfo")?.Url?.Trim(),
                            P_UrlDetalle_Notas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleNotas")?.Url?.Trim(),
                            P_UrlDetalle_Items = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleItems")?.Url?.Trim(),
                            P_UrlDetalle_Galerias = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetallePhotos")?.Url?.Trim(),
                            P_UrlDetalle_Alertas = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "DetalleAlertas")?.Url?.Trim(),
                            P_UrlNotificaciones = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "Notificaciones")?.Url?.Trim(),
                            P_UrlNoticacionRevisada = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "NotificacionRevisada")?.Url?.Trim(),
                            P_UrlCambiarFotoPerfil = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "FotoPerfil")?.Url?.Trim(),
                            P_UrlEstadoFiltros = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "EstadoFiltros")?.Url?.Trim(),
                            P_UrlCambiarEstadoFiltros = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "CambiarEstadoFiltro")?.Url?.Trim(),
                            P_UrlGetSemaforos = ObjEstudio.Endpoints.FirstOrDefault(f => f.Name == "GetSemaforos")?.Url?.Trim(),
                        };

                        App.DbUtiles.LimpiarDNSettings();
                        App.DbUtiles.Mt_Update_Settings(ObjMientidad);
                    }
                }
            }
            catch(System.Exception ex) {
                // Exceptions are only written to the console and swallowed. Approval goes on to
                // MT_PersisteUsuario even if no settings were saved.
                Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the stored user with one built from the user-info response, the downloaded
        /// photo bytes and the current Cognito session tokens. It dereferences responseUser without
        /// a check, so it depends on OnSubmit having filled it.
        /// </summary>
        private void MT_PersisteUsuario(CognitoUser objCognitoUser)
        {
            App.DbUtiles.LimpiarTB_Usuario();

            Request_DatosUsuario RequestDatosUsuario = Request_DatosUsuario.FromJson(responseUser.User.Setting);
            var NombrecompletoUsuario = "";
            // The full name is matched with Contains("full_name") here. OnSubmit matches the exact
            // name "custom:full_name" for the label, so the two can differ if both forms are
            // present.
            NombrecompletoUsuario = RequestDatosUsuario.Attributes.FirstOrDefault(p => p.Name.Contains("full_name"))?.Value;
            var ObjMientidad = new TB_Usuario
            {
                CognitoId = responseUser.User.CognitoId,
                Usu_Nombre = NombrecompletoUsuario,
                Usu_Correo = RequestDatosUsuario.Attributes.Where(a => a.Name == "email").SingleOrDefault()?.Value,
                Usu_Foto = _ArrFoto,
                idToken = objCognitoUser.SessionTokens.IdToken,
                RefreshToken = objCognitoUser.SessionTokens.RefreshToken,
                ExpirationTime = objCognitoUser.SessionTokens.ExpirationTime.ToString(),
                AccessToken = objCognitoUser.SessionTokens.AccessToken


            };

            // A null result from the insert leaves no current user, because App.CurrentUser is set
            // to null.
            TB_Usuario ObjUsuario = App.DbUtiles.Mt_Insertar_Usuario(ObjMientidad);
            if(ObjUsuario != null)
            {
                // A new CurrentUser object is assigned only when no "idUsuario" property is
                // stored. Otherwise the existing App.CurrentUser is kept, and only its name and
                // email are overwritten below.
                if (!Application.Current.Properties.ContainsKey("idUsuario"))
                    App.CurrentUser = ObjMientidad;

                App.CurrentUser.Usu_Nombre = NombrecompletoUsuario;
                App.CurrentUser.Usu_Correo = ObjMientidad.Usu_Correo;
            }
            else
            {
                App.CurrentUser = null;
            }
        }            
    }
}
