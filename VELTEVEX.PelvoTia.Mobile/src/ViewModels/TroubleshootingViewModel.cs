/*
 * Drives a troubleshooting screen whose header, steps HTML, call-to-action text and phone number
 * all come from Globalization translations set up in the constructor. Three commands let the user
 * scan again, give up scanning, or call customer service. Giving up depends on IsUpdate: an update
 * flow goes back to the navigation root, and a new connection moves on to manual connection with
 * the current Equipment. Callers should set IsUpdate and Equipment before the user taps, since the
 * handlers read them at tap time.
 */
using System;
using System.Linq;
using System.Windows.Input;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using System.Threading.Tasks;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels
{
    public class TroubleshootingViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field read directly by ScanAgainNo_OnClicked, so the branch follows whatever
        /// IsUpdate was last set to.
        /// </summary>
        private bool _isUpdate;
        private bool _isAfterMarketBle;
        private VELTEVEX.Connect.Mobile.Models.MyEquipment _equipment;

        public string Header { get; private set; }

        public string CustomerServiceCta { get; private set; }

        public HtmlWebViewSource WebViewSource { get; private set; }

        public ICommand ScanAgainNoClick { get; }

        public ICommand ScanAgainYesClick { get; }

        public ICommand TroubleshootingClick { get; }

        /// <summary>
        /// If this troubleshooting is from an equipment details update or new connection
        /// </summary>
        public bool IsUpdate
        {
            get
            {
                return _isUpdate;
            }
            set
            {
                _isUpdate = value;
                OnPropertyChanged("IsUpdate");
            }
        }

        /// <summary>
        /// If this troubleshooting is from an aftermarket ble equipment
        /// </summary>
        public bool IsAfterMarketBle
        {
            get
            {
                return _isAfterMarketBle;
            }
            set
            {
                _isAfterMarketBle = value;
                OnPropertyChanged("IsAfterMarketBle");
            }
        }

        /// <summary>
        /// Equipment for the troubleshooting
        /// </summary>
        public VELTEVEX.Connect.Mobile.Models.MyEquipment Equipment
        {
            get
            {
                return _equipment;
            }
            set
            {
                _equipment = value;
                OnPropertyChanged("Equipment");
            }
        }

        public TroubleshootingViewModel()
        {
            // Each command wraps an async handler; Command invokes it without awaiting, so the tap
            // returns before navigation completes.
            ScanAgainNoClick = new Command(async () => await ScanAgainNo_OnClicked());
            ScanAgainYesClick = new Command(async () => await ScanAgainYes_OnClicked());
            TroubleshootingClick = new Command(async () => await TroubleShootingPhoneButtonClicked());

            Icon = "";

            Title = Globalization.Translate("Troubleshooting");

            // The steps text is a translated HTML string rendered by a web view instead of plain
            // labels.
            WebViewSource = new HtmlWebViewSource()
            {
                Html = Globalization.Translate("Troubleshooting_StepsText")
            };

            Header = Globalization.Translate("Troubleshooting_Header");
            CustomerServiceCta = Globalization.Translate("Troubleshooting_CustomerServiceCTA");
        }

        /// <summary>
        /// Pops one page, returning the user to the page that pushed this one so the scan can be
        /// retried.
        /// </summary>
        async Task ScanAgainYes_OnClicked()
        {
            await NavigationService.CurrentNavigation.PopAsync();
        }

        /// <summary>
        /// User is not going to scan again
        /// </summary>
        /// <returns>Task</returns>
        private async Task ScanAgainNo_OnClicked()
        {
            // An update started from equipment details has nowhere to fall back to, so the whole
            // stack is cleared back to the root.
            if (_isUpdate)
            {
                await NavigationService.CurrentNavigation.PopToRootAsync();
            }
            else
            {
                // A new connection continues with manual entry; if Equipment was never set, null
                // is passed to the page.
                await NavigationService.CurrentNavigation.PushAsync(new ManualConnectionPage(Equipment));
            }
        }

        /// <summary>
        /// Asks to call customer service and opens the phone app
        /// </summary>
        /// <returns>task</returns>
        private async Task TroubleShootingPhoneButtonClicked()
        {
            var phoneNumber = Globalization.Translate("Troubleshooting_PhoneNumber");
            // The phone number is the alert's message text; the dialer opens only when
            // ConfirmAlert returns true.
            if (await ConfirmAlert(phoneNumber, null, Globalization.Translate("Button_Call"), Globalization.Translate("Button_Cancel")))
            {
                // The tel: scheme hands the translated number to the device's phone app.
                Device.OpenUri(new Uri("tel:" + phoneNumber));
            }
        }
    }
}
