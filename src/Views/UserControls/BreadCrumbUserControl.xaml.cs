/*
 * A breadcrumb header Grid binds to its own view model and shows a path text, read from the
 * application properties at startup or set later through Mt_actBC. It has two tap targets: a
 * refresh image and a notifications area. MT_ConsultarNotificaciones fetches the user's
 * notifications, keeps them in a field, and updates the count and icon. Tapping the notifications
 * area then uses that stored list to open a popup, so until a fetch has completed the tap does
 * nothing. A flag blocks overlapping taps while the popup is being opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StoreExecution.Models;
using System.Windows.Input;
using StoreExecution.ViewModels;
using StoreExecution.Views.Popups;
using Rg.Plugins.Popup.Services;
using StoreExecution.Servicios;

namespace StoreExecution.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BreadCrumbUserControl : Grid
	{
 
        /// <summary>
        /// Set as the BindingContext in the constructor, so every displayed value goes through this
        /// view model.
        /// </summary>
        BreadCrumbUserControlViewModel vm = new BreadCrumbUserControlViewModel();
        /// <summary>
        /// Stays null until MT_ConsultarNotificaciones finishes, and the tap handler ignores taps
        /// while it is null.
        /// </summary>
        List<TB_Notificacion> ListaNotificaciones;
        /// <summary>
        /// Set while a tap is being handled, so repeated taps cannot push several popups.
        /// </summary>
        bool ConsultandoNotificaciones = false;
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
														propertyName: "Command",
														returnType: typeof(ICommand),
														declaringType: typeof(BreadCrumbUserControl),
														defaultValue: null,
														defaultBindingMode: BindingMode.TwoWay
														);

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static void Execute(ICommand command)
		{
			// A null command, or one whose CanExecute(null) is false, is silently skipped.
			if (command == null)
				return;

			if (command.CanExecute(null))
				command.Execute(null);
		}
        public BreadCrumbUserControl()
		{
			InitializeComponent();
            
            BindingContext = vm;

            vm.PDVCant = "";
            vm.LastUpdate = "";
            ConsultandoNotificaciones = false;
			// If no breadcrumb is stored, "/" is shown.
			if (Xamarin.Forms.Application.Current.Properties.ContainsKey("strBreadCrumbs"))
			{
				vm.BreadCrumbs = Xamarin.Forms.Application.Current.Properties["strBreadCrumbs"].ToString();
			}
			else
			{
				vm.BreadCrumbs = "/";
			}

            TapGestureRecognizer tapActualizar = new TapGestureRecognizer();
            tapActualizar.Tapped += (a, b) =>
            {
                vm.Refrescar(true);
            };
            ImagenActualizar.GestureRecognizers.Add(tapActualizar);

            TapGestureRecognizer tapNotificaciones = new TapGestureRecognizer();
            tapNotificaciones.Tapped += TapNotificaciones_Tapped;
            notificacionGrid.GestureRecognizers.Add(tapNotificaciones);
        }


        async void TapNotificaciones_Tapped(object sender, EventArgs e)
        {
            if (!ConsultandoNotificaciones)
            {
                try
                {
                    ConsultandoNotificaciones = true;
                    // Opens nothing while a modal page is on the stack or before any fetch has
                    // completed.
                    if (Navigation.ModalStack.Count == 0 && ListaNotificaciones != null)
                    {
                        if (ListaNotificaciones.Count > 0)
                        {
                            // The query is logged before the popup is pushed.
                            await ActualizaLogAPI.Mt_Post("Consulta Notificaciones usuario", "", false);

                            PopupNotificacionesPage objPopup = new PopupNotificacionesPage(ListaNotificaciones, Navigation);
                            await PopupNavigation.Instance.PushAsync(objPopup);
                        }
                        else
                        {
                            DNUtils.Notificar("No tiene auditorias pendientes por ver", 5);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
                finally
                {
                    // Cleared in finally, so an exception from logging or navigation does not
                    // block later taps.
                    ConsultandoNotificaciones = false;
                }
            }
        }

		public void Mt_actBC(string bc)
		{
			vm.BreadCrumbs = bc;
			// Shows the day and the abbreviated month name, formatted with the current culture.
			vm.LastUpdate = DateTime.Now.ToString("dd-MMM");
		}

        public void OcultarNotificaciones()
        {
            notificacionGrid.IsVisible = false;
        }
        public async void MT_ConsultarNotificaciones()
        {
            // Cleared before the await, so a null or empty result leaves the count at zero and
            // hidden.
            vm.TotalNotificaciones = 0;
            vm.VerNotificaciones = false;
            NotificacionesAPI notificacionesAPI = new NotificacionesAPI();
            ListaNotificaciones = await notificacionesAPI.ConsultarNotificacionesUsuario();
            if (ListaNotificaciones != null && ListaNotificaciones.Count > 0)
            {
               // The count comes from the first item's Total field, not from the list length.
               vm.TotalNotificaciones= Convert.ToInt32(ListaNotificaciones.FirstOrDefault().Total);
               vm.VerNotificaciones = true;

               ImagenNotificar.Source = "NotificacionActiva.png";
               DNUtils.Notificar("Tiene auditorias pendientes por ver.", 5);
            }
            // Shown whatever the result, which undoes OcultarNotificaciones.
            notificacionGrid.IsVisible = true;
        }
	}
}
