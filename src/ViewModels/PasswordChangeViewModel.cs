/*
 * Validates a password change form, submits it through AuthAWSCredentials and then signs the user
 * out. The command runs its checks in a fixed order and shows the first failing one as a
 * notification. Only when all checks pass does UpdatePasswordRequest call ChangePassword with the
 * signed-in user's email. On success it clears the stored user and resets the main page to the
 * login screen.
 */
using System;
using System.Windows.Input;
using StoreExecution.Servicios;
using Xamarin.Forms;
using Acr.UserDialogs;
using StoreExecution.Views;

namespace StoreExecution.ViewModels
{
    public class PasswordChangeViewModel : BaseViewModel
    {

        private string passwordOld;
        private string passwordNew;
        private string passwordConfirmation;
        private ICommand buttonPasswordChangeCommand;

        public string PasswordOld { get { return passwordOld; } set { passwordOld = value; OnPropertyChanged("PasswordOld"); } }
        public string PasswordNew { get { return passwordNew; } set { passwordNew = value; OnPropertyChanged("PasswordNew"); } }
        public string PasswordConfirmation { get { return passwordConfirmation; } set { passwordConfirmation = value; OnPropertyChanged("PasswordConfirmation"); } }

        public ICommand ButtonPasswordChangeCommand { get { return buttonPasswordChangeCommand; } set { buttonPasswordChangeCommand = value; } }

        public PasswordChangeViewModel(Page page)
        {
            ButtonPasswordChangeCommand = new Command(Mt_ButtonPasswordChangeCommand);
        }

        /// <summary>
        /// Checks run in order: old, new and confirmation must be non-empty, new must equal
        /// confirmation, and new must differ from old. For example, old "abc1", new "Abc123" and
        /// confirmation "Abc124" stop at the mismatch check.
        /// </summary>
        void Mt_ButtonPasswordChangeCommand(object obj)
        {
            if (string.IsNullOrEmpty(PasswordOld))
            {
                DNUtils.Notificar("Contraseña anterior requerida", 5);
                return;
            }

            if (string.IsNullOrEmpty(PasswordNew))
            {
                DNUtils.Notificar("Nueva contraseña requerida", 5);
                return;
            }
            if (string.IsNullOrEmpty(PasswordConfirmation))
            {
                DNUtils.Notificar("Confirmación contraseña requerida", 5);
                return;
            }
            if (PasswordNew != PasswordConfirmation)
            {
                DNUtils.Notificar("Nueva contraseña y Confirmación contraseña no coinciden", 5);
                return;
            }
            if (PasswordOld == PasswordNew)
            {
                DNUtils.Notificar("Favor colocar una nueva contraseña, diferente a la anterior", 5);
                return;
            }
            // UpdatePasswordRequest is async void, so the command returns before the request
            // finishes.
            this.UpdatePasswordRequest();

        }
        public async void UpdatePasswordRequest()
        {
            AuthAWSCredentials authAWS = new AuthAWSCredentials();
            try
            {
                var userToken = App.CurrentUser.Usu_Correo;
                // The using block disposes the loading dialog as soon as ChangePassword completes
                // or throws, before any message is shown.
                using (UserDialogs.Instance.Loading("Procesando", null, null, true, MaskType.None))
                {
                    await authAWS.ChangePassword(userToken, PasswordOld, PasswordNew);
                }
                // Both the in-memory user and the local user table are cleared before MainPage is
                // replaced, so the login page starts with no stored user.
                App.CurrentUser = null;

                App.DbUtiles.LimpiarTB_Usuario();
                Application.Current.MainPage = new NavigationPage(new LoginPage())
                { BarBackgroundColor = Color.FromHex("#0D5CAB") };
             
                DNUtils.Notificar("Cambio de contraseña realizado, favor inicie sesión de nuevo", 5);
            }
            catch (Exception ex)
            {
                // Errors are told apart only by text inside the exception message; any unmatched
                // message falls through to the general notice about password rules.
                if (ex.Message.Contains("Incorrect username or password"))
                {
                    DNUtils.Notificar("Password anterior incorrecto", 5);
                    return;
                }
                else if (ex.Message.Contains("Password attempts exceeded"))
                {
                    DNUtils.Notificar("Excede número de intentos permitidos", 5);
                    return;
                }
                else
                    DNUtils.Mensaje("Las contraseñas no coinciden, o No se cumplen con las reglas de " +
                        "seguridad: Debe contener como mínimo un caracter en minúscula, uno en mayúscula " +
                        "y un número, cumpliendo una longitud mínima de 6 caracteres");
            }
        }

    }
}
