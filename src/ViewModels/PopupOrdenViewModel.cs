/*
 * Drives a modal sort dialog. The user picks a field from ListaOpcionesOrden and a direction, then
 * OrdenarCommand raises EvSalida. The caller reads OrdenSeleccionado and SentidoOrdenamiento from
 * the sender before the modal is popped. CancelarCommand only pops the modal and raises no event.
 * The constructor drops the alert-count option when alerts are not handled, defaults the direction
 * to ascending and builds the record-count text.
 */
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using StoreExecution.Code;
using Rg.Plugins.Popup.Services;
using StoreExecution.Servicios;
using System;
namespace StoreExecution.ViewModels
{
    public class PopupOrdenViewModel : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {

        readonly INavigation ObjNavegacion;

        ObservableCollection<string> listaOpcionesOrden = new ObservableCollection<string>();


        /// <summary>
        /// Raised by ClickOrdenar with this dialog as sender; subscribers take the chosen field and
        /// direction from it.
        /// </summary>
        public event EventHandler EvSalida;
        public ObservableCollection<string> ListaOpcionesOrden
        {
            get => listaOpcionesOrden;
            set
            {
                listaOpcionesOrden = value;
                OnPropertyChanged("ListaOpcionesOrden");
            }
        }

        string ordenseleccionado;
        public string OrdenSeleccionado
        {
            get => ordenseleccionado;
            set
            {
                if (ordenseleccionado != value)
                {
                    ordenseleccionado = value;
                    OnPropertyChanged("OrdenSeleccionado");
                }
            }
        }

        ICommand ordenarCommand;
        public ICommand OrdenarCommand
        {
            get { return ordenarCommand; }
            set { ordenarCommand = value; }
        }

        ICommand cancelarCommand;
        public ICommand CancelarCommand
        {
            get { return cancelarCommand; }
            set { cancelarCommand = value; }
        }

        bool sentidoOrdenamiento;
        public bool SentidoOrdenamiento
        {
            get => sentidoOrdenamiento;
            set
            {
                sentidoOrdenamiento = value;
                // True means ascending. This setter raises no notification of its own; the change
                // reaches the view through SentidoSeleccionado.
                SentidoSeleccionado = (value) ? "Ascendente" : "Descendente";

            }
        }

        string sentidoseleccionado;
        public string SentidoSeleccionado
        {
            get => sentidoseleccionado;
            set
            {
                sentidoseleccionado = value;
                OnPropertyChanged("SentidoSeleccionado");
            }
        }

        string textoCantidad;
        public string TextoCantidad
        {
            get => textoCantidad;
            set
            {
                textoCantidad = value;
                OnPropertyChanged("TextoCantidad");
            }
        }

        bool mostrarAlertas;
        public bool XMostrarAlertas
        {
            get
            {
                return mostrarAlertas;
            }
            set
            {
                mostrarAlertas = value;
                OnPropertyChanged("XMostrarAlertas");
            }
        }

        string imagenBtnSentido;
        public string ImagenBtnSentido
        {
            get
            {
                return imagenBtnSentido;
            }
            set
            {
                imagenBtnSentido = value;
                OnPropertyChanged("ImagenBtnSentido");
            }
        }


        public PopupOrdenViewModel(INavigation _Navegacion, List<string> ListaOpciones, int cantidadRegistros)
        {
            try
            {
                XMostrarAlertas = App.DbUtiles.Mt_ManejaAlertas();
                // Entries are removed from the list the caller passed in, so the caller's own list
                // loses the alert-count option too.
                if (!XMostrarAlertas)
                {
                    for (int a = 0; a < ListaOpciones.Count; a++)
                    {
                        if (ListaOpciones[a].Equals("Cantidad Alertas"))
                        {
                            ListaOpciones.RemoveAt(a);
                        }
                    }
                }

                // The filtered list is copied into a new observable collection for binding.
                ListaOpcionesOrden = (new ObservableCollection<string>(ListaOpciones));
                ObjNavegacion = _Navegacion;
                // Going through the property setter makes SentidoSeleccionado start as
                // "Ascendente".
                SentidoOrdenamiento = true;
                // The commands are stored in the backing fields; their properties raise no change
                // notification.
                ordenarCommand = new Command(ClickOrdenar);
                cancelarCommand = new Command(ClickCancelar);
                // With cantidadRegistros 25 this reads "El ordenamiento se realizará sobre 25
                // registros cargados".
                TextoCantidad = string.Format("El ordenamiento se realizará sobre {0} registros cargados", cantidadRegistros);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so the caller still sees the failure.
                Console.Write(ex.Message);
                throw;
            }
        }

        async void ClickCancelar(object obj)
        {
            await ObjNavegacion.PopModalAsync(true);
        }

        async void ClickOrdenar(object obj)
        {
            // Handlers run synchronously before the pop begins, while the dialog is still open;
            // the pop itself is not animated.
            EvSalida?.Invoke(this, EventArgs.Empty);
            await ObjNavegacion.PopModalAsync(false);
        }
    }
}
