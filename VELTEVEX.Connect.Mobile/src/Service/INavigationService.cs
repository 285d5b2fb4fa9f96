/*
 * Contract for app navigation, where Initialize returns the root master-detail page chosen by
 * whether the user is authenticated.
 */
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;

namespace VELTEVEX.Connect.Mobile.Service
{
    public interface INavigationService
    {
        NavigationPage CurrentNavigation { get; }

        MasterDetailPage Initialize(bool IsAuthenticated);

        void NavigateMenu(MenuType menuType);

        void RefreshNav();

        void HidePresenting();
    }
}
