// Stand-in for Xamarin.Forms.PlatformConfiguration.AndroidSpecific: the namespace, with one of its types.
namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { }
}
