// Stand-in for AiForms.Layouts: only the namespace is imported by the app.
namespace AiForms.Layouts
{
    internal static class LayoutsNamespace
    {
    }
}
