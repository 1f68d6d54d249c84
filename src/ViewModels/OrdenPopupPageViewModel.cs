/*
 * Serves as both the sort popup's page and its bound state: it holds the sort options, the chosen
 * option and a direction flag. Its two commands only close the modal. The choice is not passed
 * back by the commands; it stays on OrdenSeleccionado and SentidoOrdenamiento for whoever holds
 * this object to read after the pop.
 */
using Acr.UserDialogs;
using StoreExecution.Models;
using StoreExecution.Servicios;
using StoreExecution.ViewModels;
using Plugin.Connectivity;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class OrdenPopupPageViewModel : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Navigation supplied by the caller. Both commands pop through it, while
        /// OnDismissButtonClicked uses the page's own Navigation.
        /// </summary>
        private readonly INavigation ObjNavegacion;

        private ObservableCollection<string> _listaOpcionesOrden = new ObservableCollection<string>();
        
        
        private string _ordenseleccionado;

        private bool mostrarAlertas;

        public ObservableCollection<string> ListaOpcionesOrden
        {
            get => _listaOpcionesOrden;
            set
            {
                _listaOpcionesOrden = value;
                OnPropertyChanged("ListaOpcionesOrden");
            }
        }

        /// <summary>
        /// Sort direction as a flag; the value set is still there after the popup closes.
        /// </summary>
        private bool _sentidoOrdenamiento;
        public bool SentidoOrdenamiento
        {
            get => _sentidoOrdenamiento;
            set
            {
                _sentidoOrdenamiento = value;
                OnPropertyChanged("SentidoOrdenamiento");
            }
        }

        private ICommand _ordenarCommand;
        public ICommand OrdenarCommand
        {
            get { return _ordenarCommand; }
            set { _ordenarCommand = value; }
        }


        private ICommand _cancelarCommand;
        public ICommand CancelarCommand
        {
            get { return _cancelarCommand; }
            set { _cancelarCommand = value; }
        }

        public string OrdenSeleccionado
        {
            get => _ordenseleccionado;
            set
            {
                // Raises the change only when the value differs, unlike the other setters here.
                if (_ordenseleccionado != value)
                {
                    _ordenseleccionado = value;
                    OnPropertyChanged("OrdenSeleccionado");
                }
            }
        }


        public bool XMostrarAlertas
        {
            get => mostrarAlertas;
            set
            {
                mostrarAlertas = value;
                OnPropertyChanged("XMostrarAlertas");
            }
        }

        public OrdenPopupPageViewModel(INavigation _Navegacion, List<string> ListaOpciones)
        {
            this.ObjNavegacion = _Navegacion;
            this._ordenarCommand = new Command(this.ClickOrdenar);
            this._cancelarCommand = new Command(this.ClickCancelar);

            // When alerts are off, the "CantidadAlertas" entry is removed from the caller's own
            // list before it is copied into ListaOpcionesOrden.
            XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertas();
            if (!XMostrarAlertas)
            {
                for (int i = 0; i < ListaOpciones.Count; i++)
                {
                    if (ListaOpciones[i].Equals("CantidadAlertas"))
                    {
                        ListaOpciones.RemoveAt(i);
                    }
                }
            }

            ListaOpcionesOrden = new ObservableCollection<string>(ListaOpciones);
        }

        /// <summary>
        /// Pops with the default animation and leaves the selection properties unchanged.
        /// </summary>
        private async void ClickCancelar(object obj)
        {
            await this.ObjNavegacion.PopModalAsync();
        }

        /// <summary>
        /// Pops without animation, leaving OrdenSeleccionado and SentidoOrdenamiento as they were
        /// set for the reader.
        /// </summary>
        private async void ClickOrdenar(object obj)
        {
            await this.ObjNavegacion.PopModalAsync(false);
        }

        //CloseButton Click event handler
        async void OnDismissButtonClicked(object sender, System.EventArgs args)
        {
            await Navigation.PopModalAsync();
        }

    }
}
