// Stand-in for Rg.Plugins.Popup.Extensions: the code imports this namespace but calls none of its
// extension methods, so the class only keeps the namespace.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
    }
}
