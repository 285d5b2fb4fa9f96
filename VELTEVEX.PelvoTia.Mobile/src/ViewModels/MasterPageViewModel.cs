/*
 * View model for the flyout menu. It picks one of four prebuilt menu lists depending on whether
 * the user is signed in and whether there is an active piece of equipment that is registered. It
 * also exposes a list height derived from the chosen list's item count. Much of its behavior is
 * driven by MessagingCenter messages from other view models, services and views: refreshing the
 * menu, navigating to a menu entry on the main thread, pushing or popping pages, closing the
 * flyout, and logging out. The lists are built once by GenerateNavStates in the constructor, so
 * later menu changes only swap which list NavItems points to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Badge.Plugin;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels.Welcome;
using VELTEVEX.PelvoTia.Mobile.Views.Accessories;
using VELTEVEX.PelvoTia.Mobile.Views.DIY;
using VELTEVEX.PelvoTia.Mobile.Views.FAQ;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.OperatorManual;
using VELTEVEX.PelvoTia.Mobile.Views.ProductRegistration;
using VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters;
using VELTEVEX.PelvoTia.Mobile.Views.TOU;
using VELTEVEX.PelvoTia.Mobile.Views.User;
using Plugin.Toasts;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels
{
    public class MasterPageViewModel : BaseViewModel
    {
        ObservableCollection<MasterPageItem> _navItems;
        public ObservableCollection<MasterPageItem> NavItems
        {
            get { return _navItems; }
            set { _navItems = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set to null by NavItemSelected just before navigating, so a bound list does not keep the
        /// last tapped entry selected.
        /// </summary>
        MasterPageItem _selectedNavItem;
        public MasterPageItem SelectedNavItem
        {
            get
            {
                return _selectedNavItem;
            }
            set
            {
                _selectedNavItem = value;
                OnPropertyChanged("SelectedNavItem");
            }
        }

        /// <summary>
        /// Filled by UpdateFlyoutNavWithAuthentication and emptied by HideLoggedInLabel, both on
        /// the main thread together with LoggedInLabelIsVisible.
        /// </summary>
        string _loggedInLabel;

        public string LoggedInLabel
        {
            get
            {
                return _loggedInLabel;
            }
            set
            {
                _loggedInLabel = value;
                OnPropertyChanged("LoggedInLabel");
            }
        }

        bool _loggedInLabelIsVisible;

        public bool LoggedInLabelIsVisible
        {
            get
            {
                return _loggedInLabelIsVisible;
            }
            set
            {
                _loggedInLabelIsVisible = value; OnPropertyChanged("LoggedInLabelIsVisible");
            }
        }

        /// <summary>
        /// Always the current list's item count times 45. For example, the guest list has 5 items,
        /// giving 225, and the unregistered-equipment list has 11, giving 495. Each place that
        /// replaces NavItems recomputes it right after.
        /// </summary>
        double _navListItemHeightRequest;

        public double NavListItemHeightRequest
        {
            get
            {
                return _navListItemHeightRequest;
            }
            set
            {
                _navListItemHeightRequest = value; OnPropertyChanged("NavListItemHeightRequest");
            }
        }

        /// <summary>
        /// Can execute only while the authenticator reports the user as authenticated.
        /// UpdateLoginState calls ChangeCanExecute so that bound controls re-query that after
        /// logout.
        /// </summary>
        public ICommand LogoutCommand
        {
            get;
            private set;
        }

        public ICommand NavItemSelectedCommand { get; }

        public ICommand MobileSiteLabelClickedCommand { get; }

        public ICommand TermsAndConditionsLabelClickedCommand { get; }

        /// <summary>
        /// These are built once and reused by reference, so switching menus reassigns one of these
        /// same instances and never rebuilds it.
        /// </summary>
        private ObservableCollection<MasterPageItem> _authNav, _authNavWithUnRegisteredEquipment,
            _authNavWithRegisteredEquipment, _guestNav;

        Dictionary<MenuType, NavigationPage> _pages = new Dictionary<MenuType, NavigationPage>();

        readonly INavigationService _navigationService;

        readonly IUpgradeService _upgradeService;

        readonly IAuthenticator _authenticator;

        readonly IActiveEquipmentHelper _activeEquipmentHelper;

        readonly IMaintenanceAlertService _maintenanceAlertService;

        readonly IMyEquipmentStore _myEquipmentStore;

        readonly IConnectionManager _connectionManager;

        /// <summary>
        /// Stores the dependencies, wires the commands and message subscriptions, then builds the
        /// menu lists. The lists must exist before the selection at the end of the constructor
        /// reads them.
        /// </summary>
        public MasterPageViewModel(INavigationService navigationService, IAuthenticator authenticator, IActiveEquipmentHelper activeEquipmentHelper, IMaintenanceAlertService maintenanceAlertService, IUpgradeService upgradeService, IMyEquipmentStore myEquipmentStore, IConnectionManager connectionManager)
        {
            Title = "MasterPage";
            Icon = string.Empty;
            LoggedInLabel = string.Empty;
            LoggedInLabelIsVisible = false;

            _navigationService = navigationService;

            _activeEquipmentHelper = activeEquipmentHelper;

            _authenticator = authenticator;

            _maintenanceAlertService = maintenanceAlertService;

            _upgradeService = upgradeService;

            _myEquipmentStore = myEquipmentStore;

            _connectionManager = connectionManager;

            // The null-conditional makes a missing authenticator count as not authenticated, so
            // the command is disabled in that case.
            LogoutCommand = new Command(async () => await Logout(), () => (_authenticator?.IsAuthenticated ?? false));

            NavItemSelectedCommand = new Command<SelectedItemChangedEventArgs>(NavItemSelected);
            MobileSiteLabelClickedCommand = new Command(MobileSiteLabelClicked);
            TermsAndConditionsLabelClickedCommand = new Command(TermsAndConditionsLabelClicked);

            // MessagingCenter matches subscriptions on the sender type argument used by Send. That
            // is why "Refresh Nav" and "Navigate Menu" each need one subscription per publishing
            // type.
            MessagingCenter.Subscribe<WelcomePageViewModel>(this, "Update Flyout Nav With Authentication", UpdateFlyoutNavWithAuthentication);
            MessagingCenter.Subscribe<INavigationService>(this, "Refresh Nav", RefreshNavStatus);
            MessagingCenter.Subscribe<IActiveEquipmentHelper>(this, "Refresh Nav", RefreshNavStatus);

            MessagingCenter.Subscribe<IMaintenanceAlertService, MenuType>(this, "Navigate Menu", NavigateMenuOnMainThread);
            MessagingCenter.Subscribe<INavigationService, MenuType>(this, "Navigate Menu", NavigateMenuOnMainThread);
            // Views send these to act on the current navigation stack without holding a reference
            // to the navigation service.
            MessagingCenter.Subscribe<PartsShoppingCartWebView>(this, "Pop Navigation", PopBack);
            MessagingCenter.Subscribe<ProductRegistrationWebView>(this, "Record Registration and Return to Dashboard", async (o) => await UpdateRegistrationAndReturnToDashboard());

            MessagingCenter.Subscribe<DiyVideoWebView, string>(this, "Go to full-screen YouTube page", NavigateToYouTubePage);
            MessagingCenter.Subscribe<ImageTwoStates>(this, "Close Flyout Menu", CloseFlyoutMenu);
            // Only a Send whose sender type argument is the concrete NavigationService reaches
            // this handler, unlike the interface-typed subscriptions above.
            MessagingCenter.Subscribe<NavigationService>(this, "Logged Out", async (o) => await Logout());

            GenerateNavStates();

            // An authenticated user for whom CheckUpgradeStatus returns true still gets the guest
            // menu. Otherwise the equipment state picks the list. The backing field is assigned
            // directly here, so no change notification is raised during construction.
            if (_authenticator?.IsAuthenticated ?? false)
            {
                if (_upgradeService.CheckUpgradeStatus())
                {
                    _navItems = _guestNav;
                }
                else
                {
                    _navItems = GetCorrectAuthenticatedNav();
                }
            }
            else
            {
                _navItems = _guestNav;
            }

            // Reads NavItems after _navItems was set above, so the height matches the chosen list.
            NavListItemHeightRequest = NavItems.Count * 45;

        }

        void NavigateToYouTubePage(object sender, string url)
        {
            // The URL is the string payload of the "Go to full-screen YouTube page" message. The
            // page is pushed onto whatever stack is current.
            _navigationService.CurrentNavigation.PushAsync(new YouTubeVideoPage(url));
        }

        void CloseFlyoutMenu(object sender)
        {
            _navigationService.HidePresenting();
        }

        /// <summary>
        /// Chooses the signed-in menu. With no active equipment it returns the 7-item list. With
        /// active registered equipment it returns the list without Product Registration (10 items).
        /// With active unregistered equipment it returns the list that includes Product
        /// Registration (11 items).
        /// </summary>
        ObservableCollection<MasterPageItem> GetCorrectAuthenticatedNav()
        {
            if (_activeEquipmentHelper.HasActiveEquipment)
            {
                if (_activeEquipmentHelper.IsRegistered)
                {
                    return _authNavWithRegisteredEquipment;
                }
                else
                {
                    return _authNavWithUnRegisteredEquipment;
                }
            }
            else
            {
                return _authNav;
            }
        }

        /// <summary>
        /// Marks the active equipment registered in memory and in Settings, stamps the registration
        /// time, and persists it through the store. It then switches straight to the
        /// registered-equipment menu without going through RefreshNavStatus, recomputes the height,
        /// and opens the dashboard.
        /// </summary>
        async Task UpdateRegistrationAndReturnToDashboard()
        {
            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            equipment.IsRegistered = true;
            Settings.ActiveEquipmentRegistered = true;
            equipment.ProductRegisteredDate = DateTimeOffset.Now;
            await UpdateEquipment(equipment);
            NavItems = _authNavWithRegisteredEquipment; //Updates Nav afterwards 
            NavListItemHeightRequest = NavItems.Count * 45;
            _navigationService.NavigateMenu(MenuType.Dashboard);
        }

        void PopBack(object sender)
        {
            _navigationService.CurrentNavigation.PopAsync();
        }

        /// <summary>
        /// The Bluetooth-style connection is stopped and disconnected before settings and the
        /// session are cleared. UpdateLoginState runs after LogoutAsync so the command state and
        /// title read the logged-out state. RefreshNavStatus then picks the guest menu whenever the
        /// authenticator reports not authenticated. Navigation to login is queued on the main
        /// thread and a success toast is shown.
        /// </summary>
        async Task Logout()
        {

            await _connectionManager.StopScan();
            await _connectionManager.Disconnect();

            Settings.DeleteSettings();
            await _authenticator.LogoutAsync();
            UpdateLoginState();
            RefreshNavStatus();
            HideLoggedInLabel();
            CrossBadge.Current.ClearBadge();
            Device.BeginInvokeOnMainThread(NavigateToLogin);
            DisplayToast(ToastNotificationType.Info, Globalization.Translate("Common_Success"), Globalization.Translate("LogoutPage_LogoutSuccess"));
        }

        /// <summary>
        /// The pattern match also fails for null. The selection change raised when SelectedNavItem
        /// is reset to null therefore returns here instead of navigating again.
        /// </summary>
        void NavItemSelected(SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is MasterPageItem item))
                return;

            SelectedNavItem = null;
            _navigationService.NavigateMenu(item.MenuType);
        }

        void MobileSiteLabelClicked()
        {
            // The target address comes from the translation resources, and the flyout is closed
            // after the browser is asked to open it.
            Device.OpenUri(new Uri(Globalization.Translate("Url_SeltaLix")));
            _navigationService.HidePresenting();
        }

        void TermsAndConditionsLabelClicked()
        {
            // Pushes onto the current stack, then closes the flyout so the pushed page is visible.
            _navigationService.CurrentNavigation.PushAsync(new TermsAndPrivacyPage());
            _navigationService.HidePresenting();
        }

        void HideLoggedInLabel()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoggedInLabel = string.Empty;
                LoggedInLabelIsVisible = false;
            });
        }

        /// <summary>
        /// Public so it can serve as the Action for the WelcomePageViewModel subscription; the
        /// sender is ignored. The label is shown only when there is a user id and it is not already
        /// visible, so repeated messages leave it unchanged. For a user id of abc, the label reads
        /// "Logged in as: abc".
        /// </summary>
        public void UpdateFlyoutNavWithAuthentication(object sender)
        {
            var currentUser = _authenticator.UserId;
            if (currentUser != null && !LoggedInLabelIsVisible)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoggedInLabel = "Logged in as: " + currentUser;
                    LoggedInLabelIsVisible = true;
                });
            }
        }

        /// <summary>
        /// Refreshes the Logout command's enabled state and the title after the authentication
        /// state changes.
        /// </summary>
        void UpdateLoginState()
        {
            (LogoutCommand as Command)?.ChangeCanExecute();

            UpdateTitle();
        }

        /// <summary>
        /// Reads IsAuthenticated at call time, so the title reflects the state after LogoutAsync
        /// when called from Logout.
        /// </summary>
        void UpdateTitle()
        {
            if (_authenticator.IsAuthenticated)
            {
                Title = $"Welcome {_authenticator?.UserId}";
            }
            else
            {
                Title = "Please Login";
            }

        }

        /// <summary>
        /// This overload exists to match the single-argument Action signature that
        /// MessagingCenter.Subscribe needs. It discards the sender and delegates to the
        /// parameterless version.
        /// </summary>
        public void RefreshNavStatus(object sender)
        {
            RefreshNavStatus();
        }

        /// <summary>
        /// Same choice as the constructor, but without the upgrade check. Assigning through
        /// NavItems raises the change notification, so a bound list updates, and the height is
        /// recomputed from the new count.
        /// </summary>
        void RefreshNavStatus()
        {
            if (_authenticator.IsAuthenticated)
            {
                NavItems = GetCorrectAuthenticatedNav();
            }
            else
            {
                NavItems = _guestNav;
            }

            NavListItemHeightRequest = NavItems.Count * 45;

        }

        /// <summary>
        /// Wraps NavigateMenu in BeginInvokeOnMainThread so navigation runs on the UI thread
        /// whichever thread published the message.
        /// </summary>
        void NavigateMenuOnMainThread(object sender, MenuType menuType)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _navigationService.NavigateMenu(menuType);
            });
        }

        async Task UpdateEquipment(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
        {
            await _myEquipmentStore.UpdateAsync(equipment);
        }

        /// <summary>
        /// Builds all four menu lists. Guest users get 5 entries ending in Login. Signed-in users
        /// without active equipment get 7 entries ending in Logout.
        /// </summary>
        void GenerateNavStates()
        {
            _guestNav = new ObservableCollection<MasterPageItem>
            {
                new MasterPageItem(null)
                {
                    Title = Globalization.Translate("Nav_ServiceCenters"),
                    IconSource ="icon_service.png",
                    TargetType =typeof(ServiceCenterPage),
                    MenuType =MenuType.Locate
                },
                new MasterPageItem(null)
                {
                    Title =Globalization.Translate("Nav_ProductRegistration"),
                    IconSource ="icon_product.png",
                    TargetType =typeof(ProductRegistrationPage),
                    MenuType = MenuType.ProductRegistration
                },
                new MasterPageItem(null)
                {
                    Title = Globalization.Translate("Nav_Faqs"),
                    IconSource ="icon_faq.png",
                    TargetType =typeof(FAQPage),
                    MenuType = MenuType.FAQ },
                new MasterPageItem(null){
                    Title = Globalization.Translate("Nav_CustomerService"),
                    IconSource ="icon_customer.png",
                    TargetType = null,
                    MenuType = MenuType.Email
                },
                new MasterPageItem(null){
                    Title = Globalization.Translate("Nav_Login"),
                    IconSource ="icon_login.png",
                    TargetType = null,
                    MenuType = MenuType.Login
                }
            };

            // The Logout entry here uses the base Page type as its target, while Customer Service
            // has no target type, matching the guest list.
            _authNav = new ObservableCollection<MasterPageItem>
            {
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_ManageEquipment"), IconSource ="icon_manage.png", TargetType = typeof(MyEquipmentPage), MenuType = MenuType.ManageEquipment},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_MyProfile"), IconSource ="icon_profile.png", TargetType = typeof(UserProfilePage), MenuType =MenuType.Profile},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_ServiceCenters"), IconSource ="icon_service.png", TargetType = typeof(ServiceCenterPage), MenuType =MenuType.Locate},
                new MasterPageItem(null){ Title =Globalization.Translate("Nav_ProductRegistration"), IconSource ="icon_product.png", TargetType = typeof(ProductRegistrationPage), MenuType = MenuType.ProductRegistration},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_Faqs"), IconSource ="icon_faq.png", TargetType = typeof(FAQPage), MenuType = MenuType.FAQ},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_CustomerService"), IconSource ="icon_customer.png", TargetType = null, MenuType = MenuType.Email},
                new MasterPageItem(null){ Title = "Logout", IconSource ="icon_login.png", TargetType = typeof(Page), MenuType = MenuType.Logout},
            };

            // The argument controls the Product Registration entry: true for unregistered
            // equipment includes it, false for registered equipment leaves it out.
            _authNavWithUnRegisteredEquipment = CreateAuthNavWithEquipment(true);
            _authNavWithRegisteredEquipment = CreateAuthNavWithEquipment(false);
        }
        

        /// <summary>
        /// Returns a new list on each call. It has 6 fixed leading entries, then Product
        /// Registration when requested, then FAQ, Customer Service, Accessories and Logout. That
        /// gives 11 entries when ShowProductRegistration is true and 10 when it is false.
        /// </summary>
        ObservableCollection<MasterPageItem> CreateAuthNavWithEquipment(bool ShowProductRegistration)
        {
            var authNav = new ObservableCollection<MasterPageItem>
            {
                new MasterPageItem("Active Equipment Total Maintenance Alert Changed"){
                    Title = Globalization.Translate("Nav_Dashboard"), IconSource ="icon_dashboard.png", TargetType = typeof(EquipmentDashboardPage), MenuType = MenuType.Dashboard},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_OperatorsManual"), IconSource ="icon_manual.png", TargetType = typeof(OperatorManualPage), MenuType = MenuType.Operator_Manual},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_MaintenanceRecords"), IconSource ="icon_maintenance.png", TargetType = typeof(MaintenanceRecordsPage), MenuType = MenuType.MaintenanceRecords},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_ServiceCenters"), IconSource ="icon_service.png", TargetType = typeof(ServiceCenterPage), MenuType =MenuType.Locate},
                new MasterPageItem("Total Maintenance Alert Changed"){ Title = Globalization.Translate("Nav_ManageEquipment"), IconSource ="icon_manage.png", TargetType = typeof(MyEquipmentPage), MenuType = MenuType.ManageEquipment},
                new MasterPageItem(null){ Title = Globalization.Translate("Nav_MyProfile"), IconSource ="icon_profile.png", TargetType = typeof(UserProfilePage), MenuType =MenuType.Profile}
                
            };

            // Inserted after My Profile and before FAQ, so the remaining entries keep their
            // relative order in both variants.
            if (ShowProductRegistration)
            {
                authNav.Add(new MasterPageItem(null) { Title = Globalization.Translate("Nav_ProductRegistration"), IconSource = "icon_product.png", TargetType = typeof(ProductRegistrationPage), MenuType = MenuType.ProductRegistration });
            }

            authNav.Add(new MasterPageItem(null) { Title = Globalization.Translate("Nav_Faqs"), IconSource = "icon_faq.png", TargetType = typeof(FAQPage), MenuType = MenuType.FAQ });
            authNav.Add(new MasterPageItem(null) { Title = Globalization.Translate("Nav_CustomerService"), IconSource = "icon_customer.png", TargetType = null, MenuType = MenuType.Email });
            authNav.Add(new MasterPageItem(null) { Title = Globalization.Translate("Nav_Accessories"), IconSource = "icon_accessories.png", TargetType = typeof(AccessoriesPage), MenuType = MenuType.Accessories});
            authNav.Add(new MasterPageItem(null) { Title = "Logout", IconSource = "icon_login.png", TargetType = typeof(Xamarin.Forms.Page), MenuType = MenuType.Logout });

            return authNav;
        }
        
        /// <summary>
        /// Kept as a parameterless method so Logout can hand it directly to
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        void NavigateToLogin()
        {
            _navigationService.NavigateMenu(MenuType.Login);
        }
    }
}
