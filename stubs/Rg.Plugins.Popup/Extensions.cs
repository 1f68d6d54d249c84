// Stand-in for Rg.Plugins.Popup (Rg.Plugins.Popup.Extensions): only the namespace is imported by the app.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NavigationExtensions
    {
    }
}
