// Stand-in for Rg.Plugins.Popup (Rg.Plugins.Popup.Pages.PopupPage): a ContentPage shown over the others by PopupNavigation.
using Rg.Plugins.Popup.Animations.Base;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public BaseAnimation Animation { get; set; }
    }
}
