/*
 * Holds a single bindable quantity text for an information grid, raising a change notification
 * whenever it is set.
 */
using Xamarin.Forms;
using SkiaSharp;
using StoreExecution.Servicios;

namespace StoreExecution.ViewModels
{
    public class InformacionGridViewModel : BaseViewModel
    {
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
        public InformacionGridViewModel()
        {

        }
    }
}
