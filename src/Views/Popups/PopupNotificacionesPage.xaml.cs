/*
 * Shows a popup of notifications that can be re-sorted by tapping the InterViewId or Nombre header
 * labels. The view model is created from the passed list and navigation and set as binding
 * context. One tap recognizer is shared by both headers and branches on the tapped label's text.
 * Each tap replaces the bound collection with a newly sorted copy and flips that column's flag, so
 * repeated taps alternate the direction.
 */
using StoreExecution.Models;
using StoreExecution.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using Xamarin.Forms;
namespace StoreExecution.Views.Popups
{
    public partial class PopupNotificacionesPage : PopupPage
    {
        public PopupNotificacionesViewModel Vm;
        /// <summary>
        /// Per-column direction flags; both start false.
        /// </summary>
        private bool OrdenInterview;
        private bool OrdenNombre;

        public PopupNotificacionesPage(List<TB_Notificacion> ListaNotificaciones, INavigation navigation)
        {

            Vm = new PopupNotificacionesViewModel(ListaNotificaciones)
            {
                Navegacion = navigation
            };
            this.BindingContext = Vm;
            InitializeComponent();


            var GestureInterviewId = new TapGestureRecognizer();
            GestureInterviewId.Tapped += ObjGestureInterviewId_Tapped;
            LblInterViewId.GestureRecognizers.Add(GestureInterviewId);
            LblNombre.GestureRecognizers.Add(GestureInterviewId);
        }

        private void ObjGestureInterviewId_Tapped(object sender, EventArgs e)
        {
            var encabezado = (Label)sender;
            // The label text must match a case exactly; any other text sorts nothing.
            switch (encabezado.Text)
            {
                case "InterViewId":
                    // The first tap sorts ascending, the second descending, and so on.
                    if (OrdenInterview)
                    {
                        // The sorted items are copied into a new collection that replaces the
                        // whole property.
                        Vm.ListaNotificaciones = new ObservableCollection<TB_Notificacion>(Vm.ListaNotificaciones.OrderByDescending(p => p.InterviewId));
                    }
                    else
                    {
                        Vm.ListaNotificaciones = new ObservableCollection<TB_Notificacion>(Vm.ListaNotificaciones.OrderBy(p => p.InterviewId));
                    }

                    OrdenInterview = !OrdenInterview;
                    break;

                case "Nombre":
                    // Unlike InterviewId, the first tap on Nombre sorts descending, the next
                    // ascending.
                    if (OrdenNombre)
                    {
                        Vm.ListaNotificaciones = new ObservableCollection<TB_Notificacion>(Vm.ListaNotificaciones.OrderBy(p => p.Nombre));
                    }
                    else
                    {
                        Vm.ListaNotificaciones = new ObservableCollection<TB_Notificacion>(Vm.ListaNotificaciones.OrderByDescending(p => p.Nombre));
                    }

                    OrdenNombre = !OrdenNombre;
                    break;
            }
        }

        /// <summary>
        /// PopAsync closes the topmost popup on the shared popup stack, with animation.
        /// </summary>
        private async void OnClose(object sender, EventArgs e)
        {
            // Cierra el popup
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
