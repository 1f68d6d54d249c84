/*
 * An empty content page that adds no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace StoreExecution.ViewModels
{
    public class LogOutViewModel : ContentPage
    {
        #region Constructores
        public LogOutViewModel()
        {
        }
        #endregion
    }
}
