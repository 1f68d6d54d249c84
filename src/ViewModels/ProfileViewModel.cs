/*
 * Backs the user profile screen. The constructor shows the current user's stored photo or a
 * default image, with the study name, full name and e-mail taken from App state. Changing the
 * photo takes two steps. SeleccionarFoto or TomarFoto gets an image, shows it in
 * FotoUsuarioPreview, and keeps an open stream plus a byte copy of it. GuardarFoto uploads the
 * stream and, only if the upload succeeds, writes the bytes to the stored user and
 * App.CurrentUser, updates FotoUsuario and navigates back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using Xamarin.Forms;
using StoreExecution.Code;
using StoreExecution.Servicios;
using StoreExecution.Models;
using Rg.Plugins.Popup.Services;
using StoreExecution.Views.Popups;

namespace StoreExecution.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        #region PROPERTIES

        ImageSource fotousuario;
        public ImageSource FotoUsuario
        {
            get => fotousuario;
            set
            {
                fotousuario = value;
                OnPropertyChanged("FotoUsuario");
            }
        }

        string nombrecliente;
        public string NombreCliente
        {
            get => nombrecliente;
            set
            {
                nombrecliente = value;
                OnPropertyChanged("NombreCliente");
            }
        }

        string nombrecompletousuario;
        public string NombreCompletoUsuario
        {
            get => nombrecompletousuario;
            set
            {
                nombrecompletousuario = value;
                OnPropertyChanged("NombreCompletoUsuario");
            }
        }

        string correousuario;
        public string CorreoUsuario
        {
            get => correousuario;
            set
            {
                correousuario = value;
                OnPropertyChanged("CorreoUsuario");
            }
        }

        public ICommand CambiarEstudioCommand { private set; get; }

        bool _verNotificaciones;
        public bool VerNotificaciones
        {
            get => _verNotificaciones;
            set
            {
                _verNotificaciones = value;
                OnPropertyChanged("VerNotificaciones");
            }
        }

        long _totalNotificaciones;
        public long TotalNotificaciones
        {
            get => _totalNotificaciones;
            set
            {
                _totalNotificaciones = value;
                OnPropertyChanged("TotalNotificaciones");
            }
        }

        ImageSource fotoUsuarioPreview;
        public ImageSource FotoUsuarioPreview
        {
            get => fotoUsuarioPreview;
            set
            {
                fotoUsuarioPreview = value;
                OnPropertyChanged("FotoUsuarioPreview");
            }
        }

        /// <summary>
        /// A non-null value is what GuardarFoto takes as "a new photo was chosen". This stream is
        /// used for the upload; BytesFoto holds the same image for local storage.
        /// </summary>
        Stream NuevaFotoPerfil;
        byte[] BytesFoto;

        public ICommand SeleccionarFotoComand { get; set; }
        public ICommand TomarFotoComand { get; set; }
        public ICommand GuardarFotoComand { get; set; }
        #endregion

        public ProfileViewModel()
        {
            // The bytes are captured in a local, so the stream factory builds a fresh MemoryStream
            // each time the image is loaded.
            if (App.CurrentUser.Usu_Foto != null && App.CurrentUser.Usu_Foto.Length > 0)
            {
                var image = App.CurrentUser.Usu_Foto;
                FotoUsuario = ImageSource.FromStream(() => { return new MemoryStream(image); });
            }
            else
                FotoUsuario = ImageSource.FromFile("male.png");

            NombreCliente = App.DNSettings.P_NombreEstudio.ToUpper();
            NombreCompletoUsuario = App.CurrentUser.Usu_Nombre;
            CorreoUsuario = App.CurrentUser.Usu_Correo;

            SeleccionarFotoComand = new Command(SeleccionarFoto);
            TomarFotoComand = new Command(TomarFoto);
            GuardarFotoComand = new Command(GuardarFoto);
            CambiarEstudioCommand = new Command(MT_CambiarEstudioCommand);

        }

        /// <summary>
        /// Opens the study-change page modally on the view model's shared navigation.
        /// </summary>
        async void MT_CambiarEstudioCommand(object obj)
        {
            PopupCambioEstudioPage popPage = new PopupCambioEstudioPage();
            await Navegacion.PushModalAsync(popPage);
        }

        /// <summary>
        /// Resets the preview to the saved photo, or to the default image when none is stored.
        /// </summary>
        public void CargarPreviewFotoPerfil()
        {
            if (App.CurrentUser.Usu_Foto != null && App.CurrentUser.Usu_Foto.Length > 0)
            {
                var image = App.CurrentUser.Usu_Foto;
                FotoUsuarioPreview = ImageSource.FromStream(() => { return new MemoryStream(image); });
            }
            else
                FotoUsuarioPreview = ImageSource.FromFile("male.png");
        }

        public async void SeleccionarFoto()
        {
            try
            {
                MediaFile file = await Camara.Instancia.SeleccionarFotoAsync();
                if (file != null)
                {
                    FotoUsuarioPreview = ImageSource.FromFile(file.Path);
                    // Two streams are opened from the file. This one stays open for the upload;
                    // the next one is copied into BytesFoto and disposed right away.
                    NuevaFotoPerfil = file.GetStream();
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var copia = file.GetStream()) copia.CopyTo(memoryStream);
                        BytesFoto = memoryStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                DNUtils.Mensaje("No fue posible seleccionar la foto");
                Console.WriteLine(ex);
            }
        }

        public async void TomarFoto()
        {
            try
            {
                // Same flow as SeleccionarFoto, with the camera as the image source.
                MediaFile file = await Camara.Instancia.CapturarFotoAsync();
                if (file != null)
                {
                    FotoUsuarioPreview = ImageSource.FromFile(file.Path);
                    NuevaFotoPerfil = file.GetStream();
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var copia = file.GetStream()) copia.CopyTo(memoryStream);
                        BytesFoto = memoryStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                DNUtils.Mensaje("No fue posible tomar la foto");
                Console.WriteLine(ex);
            }
        }

        public async void GuardarFoto()
        {
            // Saving needs a photo picked or captured first; otherwise the user is told to choose
            // one.
            if (NuevaFotoPerfil != null)
            {
                try
                {
                    using (UserDialogs.Instance.Loading("Guardando foto de perfil"))
                    {
                        FotoPerfilAPI api = new FotoPerfilAPI();
                        var guardada = await api.UploadImageAsync(NuevaFotoPerfil);
                        // The log call runs whether or not the upload reported success.
                        await ActualizaLogAPI.Mt_Post("Actualiza Avatar", "", false);

                        // When the upload returns false, nothing changes locally and no message is
                        // shown; the loading dialog just closes.
                        if (guardada)
                        {
                            // Both the first stored user row and App.CurrentUser get the new
                            // bytes, keeping the saved record and the session in step.
                            TB_Usuario usuario = App.DbUtiles.Mt_GetFirstUser();
                            usuario.Usu_Foto = BytesFoto;
                            App.CurrentUser.Usu_Foto = BytesFoto;

                            // The bytes are copied to a local before BytesFoto is cleared below,
                            // so the image source still has them whenever it loads.
                            var image = BytesFoto;
                            FotoUsuario = ImageSource.FromStream(() => { return new MemoryStream(image); });
                            App.DbUtiles.Mt_Update_TB_Usuario(usuario);

                            // Disposing the upload stream and clearing the bytes ends this edit
                            // before leaving the page.
                            NuevaFotoPerfil.Dispose();
                            BytesFoto = null;
                            await Navegacion.PopAsync();
                            DNUtils.Notificar("Foto de perfil actualizada", 5);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the upload, the log call or the local update all show this same
                    // message.
                    DNUtils.Mensaje("No fue posible guardar la foto");
                    Console.WriteLine(ex);
                    return;
                }
            }
            else
                DNUtils.Notificar("Debe seleccionar una foto de perfil", 5);
        }
    }
}
