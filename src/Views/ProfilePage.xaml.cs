/*
 * Binds a ProfileViewModel to the profile page, adds tap gestures to the profile photo and the
 * notification grid, and reloads the user's notifications each time the page appears. The loaded
 * list is kept in a field shared by the tap handler and the toolbar handler. Both open a popup
 * with that list, but only when no modal page is open and the list is non-empty. A busy flag keeps
 * repeated taps from pushing several popups at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using StoreExecution.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using ImageSource = Xamarin.Forms.ImageSource;

namespace StoreExecution.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        private ProfileViewModel vm;
        /// <summary>
        /// Stays null until the first query returns. While it is null, both notification handlers
        /// do nothing, so taps made before then are ignored.
        /// </summary>
        private List<TB_Notificacion> ListaNotificaciones;
        /// <summary>
        /// Set while TapNotificaciones_Tapped is working and cleared in its finally block. The
        /// toolbar handler does not check it.
        /// </summary>
        private bool ConsultandoNotificaciones;

        public ProfilePage()
        {
            ListaNotificaciones = null;
            InitializeComponent();

            vm = new ProfileViewModel
            {
                Navegacion = Navigation
            };
            BindingContext = vm;

            ConsultandoNotificaciones = false;

            var tapNotificaciones = new TapGestureRecognizer();
            tapNotificaciones.Tapped += TapNotificaciones_Tapped;
            notificacionGrid.GestureRecognizers.Add(tapNotificaciones);

            var tappedFotoPerfil = new TapGestureRecognizer();
            tappedFotoPerfil.Tapped += TapFotoPerfil_Tapped;
            fotoPefil.GestureRecognizers.Add(tappedFotoPerfil);
        }

        private async void TapFotoPerfil_Tapped(object sender, EventArgs e)
        {
            // The preview is loaded into the shared view model before FotoPerfilPage receives that
            // same instance.
            vm.CargarPreviewFotoPerfil();
            var fotoPage = new FotoPerfilPage(vm);
            await Navigation.PushAsync(fotoPage);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MT_ConsultarNotificaciones();
        }

        /// <summary>
        /// OnAppearing does not await this method. The flags are reset before the API call, and the
        /// list field is replaced with the result, which may be null, when the call returns.
        /// </summary>
        private async void MT_ConsultarNotificaciones()
        {
            vm.VerNotificaciones = false;
            vm.TotalNotificaciones = 0;

            var notificacionesAPI = new NotificacionesAPI();

            ListaNotificaciones = await notificacionesAPI.ConsultarNotificacionesUsuario();

            if (ListaNotificaciones != null)
            {
                if (ListaNotificaciones.Count > 0)
                {
                    ImagenNotificar.Source = "NotificacionActiva.png";

                    DNUtils.Notificar("Tiene auditorias pendientes por ver.", 5);

                    vm.VerNotificaciones = true;

                    // The count shown comes from the first item's Total, not from the list's
                    // Count. For example, three items whose first Total is 7 show 7.
                    vm.TotalNotificaciones = ListaNotificaciones.FirstOrDefault().Total;
                }
            }

            // Runs whether or not any notifications were found. Only the active icon and the toast
            // depend on a non-empty list.
            vm.VerNotificaciones = true;

            ImagenNotificar.IsVisible = true;
        }

        private async void TapNotificaciones_Tapped(object sender, EventArgs e)
        {
            if (!ConsultandoNotificaciones)
            {
                try
                {
                    ConsultandoNotificaciones = true;

                    // Skipped entirely when a modal page is already on the stack.
                    if (Navigation.ModalStack.Count == 0)
                    {
                        if (ListaNotificaciones != null)
                        {
                            if (ListaNotificaciones.Count > 0)
                            {
                                var page = new PopupNotificacionesPage(ListaNotificaciones, Navigation);
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
                            }
                            else
                            {
                                DNUtils.Notificar("No tiene auditorias pendientes por ver.", 5);
                                // The finally block still runs after this return, so the busy flag
                                // is cleared.
                                return;
                            }
                        }
                    }
                }
                catch (Exception except)
                {
                    // Exceptions are written to the console and not rethrown.
                    Console.Write(except.Message);
                }
                finally
                {
                    ConsultandoNotificaciones = false;
                }
            }
        }

        private async void ButtonPasswordChange_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PasswordChangePage());
        }

        /// <summary>
        /// Follows the same path as the tap handler, but has no busy flag and shows no message when
        /// the list is empty.
        /// </summary>
        private async void ToolbarItemNotificaciones_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Navigation.ModalStack.Count == 0)
                {
                    if (ListaNotificaciones != null)
                    {
                        if (ListaNotificaciones.Count > 0)
                        {

                            var page = new PopupNotificacionesPage(ListaNotificaciones, Navigation);
                            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
                        }
                    }
                }
            }
            catch (Exception except)
            {
                Console.Write(except.Message);
            }
        }
    }
}
