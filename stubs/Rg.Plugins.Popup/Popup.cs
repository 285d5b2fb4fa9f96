// Stands in for Rg.Plugins.Popup. The code only imports its namespaces Rg.Plugins.Popup.Pages and
// Rg.Plugins.Popup.Extensions and calls nothing in them, so each holds one type and no members.
namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : Xamarin.Forms.ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}
