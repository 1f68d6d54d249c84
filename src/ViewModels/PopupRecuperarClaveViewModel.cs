/*
 * Backs a password-recovery popup in two steps. EnvioCorreoRecuperaClaveCommand validates the
 * e-mail and asks AuthAWSCredentials to send a verification code. CambiarClaveCommand then checks
 * the e-mail, code and new password and submits them through UpdatePassword. Validation failures
 * and service errors are shown to the user through DNUtils.Mensaje instead of being thrown. A
 * successful update closes the popup through the same method the cancel command uses.
 */
using System;
using System.Net.Mail;
using System.Windows.Input;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using StoreExecution.Servicios;
using Xamarin.Forms;
namespace StoreExecution.ViewModels
{
    public class PopupRecuperarClaveViewModel : BaseViewModel
    {
        #region PROPERTIES

        public string CodigoVerificacionRecuperado;

        string emailRecuperacion;
        public string EmailRecuperacion
        {
            get => emailRecuperacion;
            set
            {
                emailRecuperacion = value;
                OnPropertyChanged("EmailRecuperacion");
            }
        }

        string codigoRecuperacion;
        public string CodigoRecuperacion
        {
            get => codigoRecuperacion;
            set
            {
                codigoRecuperacion = value;
                OnPropertyChanged("CodigoRecuperacion");
            }
        }


        string password;
        public string Password
        {
            get => password;
            set
            {
                password = value;
                OnPropertyChanged("Password");
            }
        }

        ICommand cancelarCommand;
        public ICommand CancelarCommand
        {
            get { return cancelarCommand; }
            set { cancelarCommand = value; }
        }

        ICommand cambiarClaveCommand;       
        public ICommand CambiarClaveCommand
        {
            get { return cambiarClaveCommand; }
            set { cambiarClaveCommand = value; }
        }


        ICommand envioCorreoRecuperaClaveCommand;
        public ICommand EnvioCorreoRecuperaClaveCommand
        {
            get { return envioCorreoRecuperaClaveCommand; }
            set { envioCorreoRecuperaClaveCommand = value; }
        }
        #endregion

        public PopupRecuperarClaveViewModel()
        {  
            CodigoVerificacionRecuperado = "";

            CancelarCommand = new Command(MT_CancelarCommand);            
            CambiarClaveCommand = new Command(MT_CambiarClaveCommand);
            EnvioCorreoRecuperaClaveCommand = new Command(MT_EnvioCorreoRecuperaClaveCommand);

        }

        public async void MT_EnvioCorreoRecuperaClaveCommand()
        {
            try
            {

                // MT_validaEmail already shows its own message on failure, so only the "OK" case
                // needs handling here.
                if (MT_validaEmail() == "OK")
                {
                    var authAWS = new AuthAWSCredentials();
                    // The loading dialog is disposed when the await completes or throws. It
                    // therefore closes before the catch block shows any message.
                    using (UserDialogs.Instance.Loading($"Enviando codigo de verificación al correo {EmailRecuperacion}."))                    
                        await authAWS.ResetPassword(EmailRecuperacion);
                       

                }                
            }
            catch (Exception)
            {
                // Every failure from the service, whatever its cause, becomes this one generic
                // message.
                DNUtils.Mensaje("No ha sido posible enviar el código de verificación al correo, por favor notifique al administrador del sistema.");
            }
        }

        async void MT_CambiarClaveCommand(object obj)
        {
            // The checks run in order and stop at the first failure. The e-mail check shows its
            // own message; the others show theirs here.
            if (MT_validaEmail() != "OK")
                return;

            if (!MT_validaCodigoDeVerificacion())
            {
                DNUtils.Mensaje("Código de verificación Incorrecto. Favor digitarlo nuevamente");
                return;
            }
                

            if (!MT_validaPassword())
            {
                DNUtils.Mensaje("Contraseña incorrecta. Favor digitarlo nuevamente.");
                return; 
            }
               

            try
            {
                var authAWS = new AuthAWSCredentials();
                using (UserDialogs.Instance.Loading($"Actualizando su contraseña, por favor espere."))                
                    await authAWS.UpdatePassword(EmailRecuperacion, CodigoRecuperacion, Password);

                DNUtils.Mensaje("Su contraseña de ingreso ha sido actualizado satisfactoriamente.");
            }
            catch (Exception ex)
            {
                // The service's exception text is matched by substring. An invalid code and a
                // failed validation each get a specific message; anything else gets a generic one.
                if (ex.Message.Contains("Invalid verification code provided") || ex.Message.Contains("Invalid code provided"))
                    DNUtils.Mensaje("El código de verificación no corresponde, por favor ingrese el código enviado a su correo.");
                else if (ex.Message.Contains("validation error detected"))
                    DNUtils.Mensaje("Las contraseñas no coinciden, o No se cumplen con las reglas de seguridad: Debe contener como mínimo un caracter en minúscula, uno en mayúscula y un número, cumpliendo una longitud mínima de 6 caracteres");
                else
                    DNUtils.Mensaje("No ha sido posible actualizar su clave de acceso, por favor notifique al administrador del sistema.");
                // Returning here keeps the popup open so the user can correct the input and retry.
                return;
            }

            // Reached only after a successful update, and it closes the popup.
            this.MT_CancelarCommand(null);
        }

        async void MT_CancelarCommand(object obj)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Returns "OK", or the error text it has already shown; callers compare the result against
        /// "OK". The MailAddress constructor throws on malformed input, so a value without "@"
        /// fails.
        /// </summary>
        public string MT_validaEmail()
        {
            if (string.IsNullOrEmpty(EmailRecuperacion))
            {
                DNUtils.Mensaje("Debe ingresar el correo del usuario");
                return "Debe ingresar el correo del usuario";
            }

            try
            {
                MailAddress email = new MailAddress(EmailRecuperacion);
            }
            catch
            {
                DNUtils.Mensaje("Debe ingresar una dirección de correo válida");
                return "Debe ingresar una dirección de correo válida";
            }

            return "OK";
        }

        /// <summary>
        /// Only checks that something was typed; whether the code is correct is left to the
        /// service.
        /// </summary>
        bool MT_validaCodigoDeVerificacion()
        {
            return !string.IsNullOrEmpty(CodigoRecuperacion);                 
        }

        /// <summary>
        /// Only checks that something was typed; the password rules are enforced by the service,
        /// whose error is handled in MT_CambiarClaveCommand.
        /// </summary>
        bool MT_validaPassword()
        {
            return !string.IsNullOrEmpty(Password);
        }        
    }

}
