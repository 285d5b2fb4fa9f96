/*
 * Gives pages a shared base that resolves analytics, navigation and authentication services from
 * the XLabs container and blanks the back button title. A back press is taken over when the page
 * on top of the navigation is a BasePage with OverrideBackButton set. Signed-in users then go to
 * the dashboard, and others log out unless they are already on the welcome page. The BLE handlers
 * share two timestamps: a read shows the "on" icon, and a discovery more than five seconds after
 * the last read shows the red icon.
 */
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Views.Welcome;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using XLabs.Ioc;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views
{
    public class BasePage : ContentPage
    {
        public bool OverrideBackButton { get; set; } = false;
        protected IAnalyticsTracker AnalyticsTracker { get; private set; }

        private DateTime _timeDeviceLastRead;
        private DateTime _timeDevicesDiscovered;

        private readonly INavigationService _navigationService;
        private readonly IAuthenticator _authenticator;

        public BasePage()
        {
            this.AnalyticsTracker = Resolver.Resolve<IAnalyticsTracker>();
            _navigationService = Resolver.Resolve<INavigationService>();
            _authenticator = Resolver.Resolve<IAuthenticator>();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        protected override bool OnBackButtonPressed()
        {
            // This checks the page currently on top of the navigation stack, which is not
            // necessarily this instance.
            if (OverridesBackButton(_navigationService.CurrentNavigation.CurrentPage as BasePage))
            {
                if (_authenticator.IsAuthenticated)
                {
                    _navigationService.NavigateMenu(MenuType.Dashboard);
                }
                else if(!(_navigationService.CurrentNavigation.CurrentPage is WelcomePage))
                {
                    _navigationService.NavigateMenu(MenuType.Logout);
                }
                // True consumes the press even when nothing navigates, as for a signed-out user on
                // WelcomePage.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
            
        }

        private bool OverridesBackButton(BasePage CurrentPage)
        {
            // A null current page, or one that is not a BasePage, gives false and so keeps the
            // default back behaviour.
            return CurrentPage?.OverrideBackButton ?? false;
        }

        void DeviceDiscovered_Handler(object s, EventArgs e)
        {
            _timeDevicesDiscovered = DateTime.Now;
            // For example, a read at 10:00:00 and a discovery at 10:00:06 gives 6 > 5, so the icon
            // turns red. Before any read the last-read time is DateTime.MinValue, so the first
            // discovery turns it red.
            if ((_timeDevicesDiscovered - _timeDeviceLastRead).TotalSeconds > 5)
            {
                BleIconRed();
            }
        }

        void BleIconOn(object sender, EventArgs e)
        {

            _timeDeviceLastRead = DateTime.Now;

            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first keeps a single indicator item in the toolbar.
                this.ToolbarItems.Clear();
                this.ToolbarItems.Add(new ToolbarItem { Icon = "ble_indicator_on.png" });
            });
        }

        void BleIconRed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.ToolbarItems.Clear();
                this.ToolbarItems.Add(new ToolbarItem { Icon = "ble_indicator_red.png" });
            });
        }
    }
}
