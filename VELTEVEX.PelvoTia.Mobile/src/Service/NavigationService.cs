using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Views.Accessories;
using VELTEVEX.PelvoTia.Mobile.Views.FAQ;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.OperatorManual;
using VELTEVEX.PelvoTia.Mobile.Views.ProductRegistration;
using VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters;
using VELTEVEX.PelvoTia.Mobile.Views.User;
using VELTEVEX.PelvoTia.Mobile.Views.Welcome;
using Xamarin.Forms;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// Holds the app's root: the flyout menu (MasterPage) beside a navigation page whose root is
    /// the page of the chosen menu entry. Each menu entry starts a new navigation page.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private MasterDetailPage _rootPage;

        public NavigationPage CurrentNavigation { get; private set; }

        public MasterDetailPage Initialize(bool IsAuthenticated)
        {
            _rootPage = new MasterDetailPage { Master = new MasterPage() };
            // A signed-in user starts where the sign-in leads: the upgrade while a legacy upgrade
            // is pending, else the dashboard of the active machine, else My Equipment.
            if (!IsAuthenticated)
            {
                ShowPage(new WelcomePage(0));
            }
            else if (Resolver.Resolve<IUpgradeService>().CheckUpgradeStatus())
            {
                ShowPage(new UpgradePage());
            }
            else
            {
                NavigateMenu(MenuType.Dashboard);
            }
            return _rootPage;
        }

        public void NavigateMenu(MenuType menuType)
        {
            switch (menuType)
            {
                case MenuType.Dashboard:
                    if (Resolver.Resolve<IActiveEquipmentHelper>().HasActiveEquipment)
                        ShowPage(new EquipmentDashboardPage());
                    else
                        ShowPage(new MyEquipmentPage());
                    break;
                case MenuType.MyEquipment:
                    ShowPage(new MyEquipmentPage());
                    break;
                case MenuType.MaintenanceRecords:
                    ShowPage(new MaintenanceRecordsPage());
                    break;
                case MenuType.OperatorManual:
                    ShowPage(new OperatorManualPage());
                    break;
                case MenuType.ServiceCenters:
                    ShowPage(new ServiceCenterFormPage());
                    break;
                case MenuType.ProductRegistration:
                    ShowPage(new ProductRegistrationPage());
                    break;
                case MenuType.Faqs:
                    ShowPage(new FAQPage());
                    break;
                case MenuType.UserProfile:
                    ShowPage(new UserProfilePage());
                    break;
                case MenuType.Accessories:
                    ShowPage(new AccessoriesPage());
                    break;
                case MenuType.Login:
                    // The last welcome page holds the terms check box and Get Started.
                    ShowPage(new WelcomePage(3));
                    break;
                case MenuType.Logout:
                    // MasterPageViewModel hears this and runs the whole sign-out, which ends
                    // with NavigateMenu(MenuType.Login).
                    MessagingCenter.Send(this, "Logged Out");
                    break;
                case MenuType.CustomerService:
                case MenuType.UserFeedback:
                    Resolver.Resolve<IFeedback>().ShowFeedback();
                    break;
            }
            HidePresenting();
        }

        public void RefreshNav()
        {
            MessagingCenter.Send<INavigationService>(this, "Refresh Nav");
        }

        public void HidePresenting()
        {
            if (_rootPage != null)
                _rootPage.IsPresented = false;
        }

        private void ShowPage(Page page)
        {
            CurrentNavigation = new CustomNavigationPage(page);
            _rootPage.Detail = CurrentNavigation;
        }
    }
}
