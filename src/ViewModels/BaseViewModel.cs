/*
 * Gives view models change notification for data binding. Property setters call SetProperty, which
 * stores the value and raises PropertyChanged with the caller's property name. Navegacion holds
 * the navigation of the page that uses the view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    /// <summary>
    /// Base de los ViewModel: notificación de cambios para los Binding y navegación de la página que lo usa.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Constructor
        public BaseViewModel()
        {
        }
        #endregion

        #region Variables
        /// <summary>
        /// Nothing here sets it, so it stays null until a page or a subclass assigns it.
        /// </summary>
        public INavigation Navegacion { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the field under the type's
        /// default equality, so setting the same string twice notifies only once.
        /// </summary>
        public bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
