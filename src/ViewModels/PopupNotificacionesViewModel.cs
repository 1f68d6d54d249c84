/*
 * Backs a popup that lists notifications, where picking one opens its store check. The constructor
 * copies the given list into an observable collection for binding. Setting
 * NotificacionSeleccionada to a non-null item starts VerDetalle. When a connection is available,
 * VerDetalle closes the popup and pushes StoreCheckPage for the item's InterviewId. It then resets
 * the selection to null so the same row can be tapped again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.Views;
using Xamarin.Forms;
using StoreExecution.Code;

namespace StoreExecution.ViewModels
{
    public class PopupNotificacionesViewModel : BaseViewModel
    {
        #region PROPIEDADES
        private int totalNotificacines;
        public int TotalNotificaciones
        {
            get => totalNotificacines;
            set
            {
                totalNotificacines = value;
                OnPropertyChanged("TotalNotificaciones");
            }
        }

        ObservableCollection<TB_Notificacion> listaNotificaciones;
        public ObservableCollection<TB_Notificacion> ListaNotificaciones
        {
            get => listaNotificaciones;
            set
            {
                listaNotificaciones = value;
                OnPropertyChanged("ListaNotificaciones");
            }
        }

        TB_Notificacion notificacionSeleccionada;
        public TB_Notificacion NotificacionSeleccionada
        {
            get => notificacionSeleccionada;
            set
            {
                notificacionSeleccionada = value;
                // The null check stops the reset inside VerDetalle from starting it again.
                if (value != null)
                    VerDetalle();
                OnPropertyChanged("NotificacionSeleccionada");
            }
        }
#endregion

        public PopupNotificacionesViewModel(List<TB_Notificacion> _ListaNotificaciones)
        {
            ListaNotificaciones = new ObservableCollection<TB_Notificacion>(_ListaNotificaciones);
        }

        async void VerDetalle()
        {
            if (DNUtils.ValidarConexion() && NotificacionSeleccionada != null)
            {
                await PopupNavigation.Instance.PopAsync(true);
                await Navegacion.PushAsync(new StoreCheckPage(NotificacionSeleccionada.InterviewId.ToString(), true));
            }

            // The reset runs whether or not navigation happened. Without a connection it runs
            // before the outer setter raises its notification, so that notification reports null.
            NotificacionSeleccionada = null;
        }
    }
}
