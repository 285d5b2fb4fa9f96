/*
 * Drives a welcome carousel and the sign-in flow. The constructor builds four pages once: an
 * upgrade or a welcome page, chosen by the upgrade service, then how-it-works, easy-maintenance
 * and get-started pages. Assigning Pages also moves CurrentPage to the first entry. LoginCommand
 * runs Login, which authenticates, refreshes the title, clears any active equipment, refreshes
 * navigation, initializes maintenance alerts and then navigates. Each failure re-enables the login
 * form and shows an error toast instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;


using VELTEVEX.PelvoTia.Mobile.ViewModels.EquipmentList;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Service;

using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using CustomLayouts.ViewModels;

using System.Collections.ObjectModel;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Controls;
using XLabs.Platform.Services;
using Plugin.Toasts;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.Welcome
{
    public class WelcomePageViewModel : WelcomeBaseViewModel
    {
        #region Fields

        private IEnumerable<WelcomeViewModel> _pages;
        private WelcomeViewModel _currentPage;
        readonly IAuthenticator _authenticator;
        readonly IActiveEquipmentHelper _activeEquipmentHelper;

        readonly IUpgradeService _upgradeService;
        readonly ILogger _logger;
        readonly INetwork _network;
        readonly IMaintenanceAlertService _alertService;

        private bool _initialized;

        public IEnumerable<WelcomeViewModel> Pages
        {
            get { return _pages; }
            set
            {
                // Raises change notification before the selected page is reset, so bindings see
                // the new collection first.
                SetObservableProperty(ref _pages, value);

                // set first page
                CurrentPage = Pages.FirstOrDefault();
            }
        }

        public WelcomeViewModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                SetObservableProperty(ref _currentPage, value);
            }
        }

        /// <summary>
        /// Cleared while Login runs and set back to true after a failure or a cancelled sign-in.
        /// </summary>
        public bool LoginFormEnabled { get; set; }

        /// <summary>
        /// Gets the command allowing the user to login.
        /// </summary>
        public ICommand LoginCommand { get; private set; }

        #endregion

        #region ctor

        public WelcomePageViewModel(IAuthenticator authenticator, IActiveEquipmentHelper activeEquipmentHelper, ILogger logger, IUpgradeService upgradeService, INetwork network, IMaintenanceAlertService alertService)
        {
            _authenticator = authenticator;
            _activeEquipmentHelper = activeEquipmentHelper;

            _logger = logger;
            _upgradeService = upgradeService;
            _network = network;
            _alertService = alertService;

            if (!_initialized)
            {
                // Login catches its own exceptions, so the async lambda does not let sign-in
                // errors escape from the command.
                LoginCommand = new Command(async () => await Login());

                InitPages();

                _initialized = true;
            }
        }

        private void InitPages()
        {
            var welcomeText = new FormattedString();
            welcomeText.Spans.Add(new Span { Text = Globalization.Translate("Common_PelvoTia"), FontAttributes = FontAttributes.Bold, FontSize = 12 });
            welcomeText.Spans.Add(new Span { Text = " " + Globalization.Translate("WelcPage_WelcomeParagraphText") });

            var howItWorksText = new FormattedString();
            howItWorksText.Spans.Add(new Span { Text = Globalization.Translate("WelcPage_HowItWorksTextStart") + " " });
            howItWorksText.Spans.Add(new Span { Text = Globalization.Translate("Common_PelvoTia"), FontAttributes = FontAttributes.Bold, FontSize = 12 });
            howItWorksText.Spans.Add(new Span { Text = " " + Globalization.Translate("WelcPage_HowItWorksTextEnd") });

            var easyMaintenanceText = new FormattedString();
            easyMaintenanceText.Spans.Add(new Span { Text = Globalization.Translate("Common_PelvoTia"), FontAttributes = FontAttributes.Bold, FontSize = 12 });
            easyMaintenanceText.Spans.Add(new Span { Text = " " + Globalization.Translate("WelcPage_EasyMaintParagraphText") });

            var upgradeText = new FormattedString();
            upgradeText.Spans.Add(new Span { Text = " " + Globalization.Translate("WelcPage_UpgradeParagraphText") });

            var pages = new ObservableCollection<WelcomeViewModel>();

            // The same upgrade check is repeated in Login after sign-in, where it chooses between
            // the UpgradePage and the normal menu.
            if (_upgradeService.CheckUpgradeStatus())
            {
                pages.Add(new WelcomeViewModel
                {
                    Title = Globalization.Translate("WelcPage_Upgrade"),
                    Text = upgradeText,
                    IsLoginVisible = false,
                });
            }
            else
            {
                pages.Add(new WelcomeViewModel
                {
                    Title = Globalization.Translate("WelcPage_Welcome"),
                    Text = welcomeText,
                    IsLoginVisible = false,
                });
            }

            // The pages after the first one are the same in both upgrade states, so there are
            // always four pages.
            pages.Add(new WelcomeViewModel
            {
                Title = Globalization.Translate("WelcPage_HowItWorks"),
                Text = howItWorksText,
                IsLoginVisible = false,
            });

            pages.Add(new WelcomeViewModel
            {
                Title = Globalization.Translate("WelcPage_EasyMaintenance"),
                Text = easyMaintenanceText,
                IsLoginVisible = false,
            });

            // Only this last page sets IsLoginVisible to true, so the login control appears only
            // at the end of the carousel.
            pages.Add(new WelcomeViewModel
            {
                Title = Globalization.Translate("WelcPage_GetStarted"),
                Text = Globalization.Translate("WelcPage_GetStarted_Text"),
                IsLoginVisible = true,
            });

            // Passing the list through the Pages setter selects the first page as part of
            // construction.
            Pages = pages.ToList();
        }
        #endregion

        /// <summary>
        /// The argument is a zero-based index into Pages, so ElementAt throws for values outside 0
        /// to 3. For example, 3 selects the get-started page.
        /// </summary>
        public void SetFirstPage(int i)
        {
            CurrentPage = Pages.ElementAt(i);
        }

        public async Task Login()
        {
            // Android shows the loading dialog before sign-in starts, while iOS shows it only
            // after LoginAsync returns. Both paths end at the HideLoadingDialog call
            // below.
            if (Device.OS == TargetPlatform.Android)
                ShowLoadingDialog();

            // Turned off before the awaited sign-in so the form stays disabled while
            // authentication is in progress.
            LoginFormEnabled = false;

            try
            {
                _logger.Report("LoginAsync() Begin");

                // If this throws, the catch below skips UpdateLoginState and the completion log.
                await _authenticator.LoginAsync();

                if (Device.OS == TargetPlatform.iOS)
                    ShowLoadingDialog();

                UpdateLoginState();

                _logger.Report(string.Format("{0}() Complete. {1}: {2}", "LoginAsync", "IsAuthenticated", _authenticator.IsAuthenticated));
            }
            catch (Exception e)
            {
                // The user can retry because the form is enabled again before the error toast
                // appears.
                LoginFormEnabled = true;

                _logger.Report(e, "Location", string.Format("{0}", "Login"), Severity.Error);

                DisplayToast(
                    ToastNotificationType.Error,
                    Globalization.Translate("WelcPage_AuthenticationFailed"),
                    e.Message
                );
            }

            // This runs after the try/catch whatever its outcome, and IsAuthenticated alone
            // decides the next step. A false value with no exception is treated as a cancelled
            // sign-in.
            if (_authenticator.IsAuthenticated)
            {
                // Clear the ActiveEquipment in case there is an unfinished job.
                try
                {
                    // Set(false) returns a flag that picks the destination below: true leads to
                    // CubHome and false to MyEquipmentNav.
                    var hasActiveEquipment = await _activeEquipmentHelper.Set(false);

                    // Navigation and the flyout are updated for the signed-in user before any page
                    // is pushed or a menu is chosen.
                    NavigationService.RefreshNav();
                    MessagingCenter.Send(this, "Update Flyout Nav With Authentication");

                    // Alerts are initialized inside the same try, so an alert failure also
                    // produces the equipment error toast and navigation is skipped.
                    await _alertService.Initialize();

                    // Navigate to the MyEquipment page
                    if (_upgradeService.CheckUpgradeStatus())
                    {
                        await NavigationService.CurrentNavigation.PushAsync(new UpgradePage());
                    }
                    else
                    {
                        NavigationService.NavigateMenu(hasActiveEquipment ? MenuType.CubHome : MenuType.MyEquipmentNav);
                    }
                }
                catch (Exception e)
                {
                    LoginFormEnabled = true;

                    _logger.Report(e, "Location", string.Format("{0}", "Login"), Severity.Error);

                    DisplayToast(
                        ToastNotificationType.Error,
                        Globalization.Translate("WelcPage_EquipError"),
                        e.Message
                    );
                }
            }
            else
            {
                // the user canceled the login operation
                LoginFormEnabled = true;
            }
            // Both try blocks catch every exception, so this is reached on every path, including
            // the iOS failure path where the dialog was never shown.
            HideLoadingDialog();
        }

        #region Private Methods

        private void UpdateLoginState()
        {
            (LoginCommand as Command)?.ChangeCanExecute();

            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // When signed in, the user id fills the translated template's placeholder. When not
            // signed in, a fixed translated title is used.
            Title = _authenticator.IsAuthenticated
                ? string.Format(Globalization.Translate("WelcPage_Authenticated_Title_Template"), _authenticator?.UserId)
                : Globalization.Translate("WelcPage_Unauthenticated_Title");
        }

        #endregion

        /// <summary>
        /// Returns true for every network status except NotReachable.
        /// </summary>
        public bool InternetConnectionAccessible => _network.InternetConnectionStatus() != NetworkStatus.NotReachable;
    }

    /// <summary>
    /// Holds the data for one carousel page. Title, formatted Text and IsLoginVisible are set in
    /// InitPages, and Background is not assigned there.
    /// </summary>
    public class WelcomeViewModel : WelcomeBaseViewModel
    {
        public string Title { get; set; }

        public FormattedString Text { get; set; }

        public bool IsLoginVisible { get; set; }

        public Color Background { get; set; }
    }
}
