/*
 * Drives the add-a-machine form. A serial number, typed or read from a barcode scanner page, is
 * checked with the web lookup service. The equipment id and model that the lookup returns are kept
 * for the final step. _lookedUpSerialNumber records which text was last looked up, so finishing
 * the entry or pressing add calls the service again only when the text has changed. AddEquipment
 * checks the serial, the purchase date and the nickname together. Only when all three pass does it
 * build the equipment record and push the Bluetooth kit question page with it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.Connect.Core.Models.ServiceModels;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;
using XLabs.Platform.Services;
using ZXing.Net.Mobile.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// Identifies a new machine: its serial number, typed or scanned, is looked up for the model;
    /// with a purchase date and a nickname it goes on to the Bluetooth kit question.
    /// </summary>
    public class EquipmentSetupViewModel : BaseViewModel
    {
        private readonly IWebRequestService _webRequestService;
        private readonly INetwork _network;
        private readonly IAuthenticator _authenticator;

        private string _serialNumber;
        /// <summary>
        /// Holds the serial number as it stood at the last lookup, whether that lookup succeeded or
        /// failed. Comparing it with SerialNumber is how repeat calls are skipped.
        /// </summary>
        private string _lookedUpSerialNumber;
        /// <summary>
        /// Cleared at the start of every lookup and set only by a successful one, so a non-null
        /// value means the last lookup succeeded.
        /// </summary>
        private string _equipmentId;
        private string _serialErrorString;
        private bool _serialErrorIsVisible;
        private string _modelNumber;
        private string _modelName;
        /// <summary>
        /// The picker starts on today, which passes the date check in AddEquipment.
        /// </summary>
        private DateTime _purchasedDate = DateTime.Today;
        private bool _purchaseDateErrorIsVisible;
        private string _nickname;
        private bool _nicknameErrorIsVisible;

        public string SerialNumber { get => _serialNumber; set => SetProperty(ref _serialNumber, value); }
        public string SerialErrorString { get => _serialErrorString; set => SetProperty(ref _serialErrorString, value); }
        public bool SerialErrorIsVisible { get => _serialErrorIsVisible; set => SetProperty(ref _serialErrorIsVisible, value); }
        public string ModelNumber { get => _modelNumber; set => SetProperty(ref _modelNumber, value); }
        public string ModelName { get => _modelName; set => SetProperty(ref _modelName, value); }
        public DateTime PurchasedDate { get => _purchasedDate; set => SetProperty(ref _purchasedDate, value); }
        public DateTime ManufactureDate { get; } = new DateTime(1900, 1, 1);
        /// <summary>
        /// Fixed when the view model is built, so a form left open past midnight still caps the
        /// date at the earlier day.
        /// </summary>
        public DateTime MaximumDate { get; } = DateTime.Today;
        public string PurchaseDateErrorString { get; } = Globalization.Translate("EquipSetup_DateError");
        public bool PurchaseDateErrorIsVisible { get => _purchaseDateErrorIsVisible; set => SetProperty(ref _purchaseDateErrorIsVisible, value); }
        public string Nickname { get => _nickname; set => SetProperty(ref _nickname, value); }
        public string NicknameErrorString { get; } = Globalization.Translate("EquipProfPage_InvalidNicknameText");
        public bool NicknameErrorIsVisible { get => _nicknameErrorIsVisible; set => SetProperty(ref _nicknameErrorIsVisible, value); }

        public ICommand ScanBarcodeCommand { get; }
        public ICommand SerialNumberCompletedCommand { get; }
        public ICommand AddEquipmentCommand { get; }

        public EquipmentSetupViewModel(IWebRequestService webRequestService, INetwork network, IAuthenticator authenticator)
        {
            _webRequestService = webRequestService;
            _network = network;
            _authenticator = authenticator;

            ScanBarcodeCommand = new Command(async () => await ScanBarcode());
            SerialNumberCompletedCommand = new Command(async () =>
            {
                // Completing the entry again with unchanged text does not repeat the lookup, even
                // one that failed; changing the text does.
                if (SerialNumber != _lookedUpSerialNumber)
                    await LookupSerialNumber();
            });
            AddEquipmentCommand = new Command(async () => await AddEquipment());
        }

        private async Task ScanBarcode()
        {
            var scanPage = new ZXingScannerPage();
            scanPage.OnScanResult += result =>
            {
                // Stops the scanner at the first result so the handler is not run again for later
                // frames.
                scanPage.IsScanning = false;
                // The scan result is handled on the main thread because it pops a page and sets
                // bound properties.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The scanner page is popped before the lookup, so any error text appears on
                    // the setup form.
                    await NavigationService.CurrentNavigation.PopAsync();
                    SerialNumber = result.Text;
                    await LookupSerialNumber();
                });
            };
            await NavigationService.CurrentNavigation.PushAsync(scanPage);
        }

        /// <summary>
        /// Fills the model number and name from the serial number, or shows why it cannot.
        /// </summary>
        private async Task<bool> LookupSerialNumber()
        {
            // Recorded before any check, so a failed lookup also counts as done for this text.
            _lookedUpSerialNumber = SerialNumber;
            _equipmentId = null;
            ModelNumber = null;
            ModelName = null;
            // The error is made visible up front and hidden only on success, so every early return
            // leaves it showing with the text set just below.
            SerialErrorIsVisible = true;

            if (string.IsNullOrWhiteSpace(SerialNumber))
            {
                SerialErrorString = Globalization.Translate("EquipSetup_SerialEmpty");
                return false;
            }
            if (_network.InternetConnectionStatus() == NetworkStatus.NotReachable)
            {
                SerialErrorString = Globalization.Translate("EquipSetup__InternetConnection_Parts_Error");
                return false;
            }

            EquipmentLookupResponse response;
            try
            {
                // The service gets the trimmed serial, while _lookedUpSerialNumber keeps the text
                // exactly as entered.
                response = await _webRequestService.LookupEquipmentBySerialNumber(SerialNumber.Trim());
            }
            catch (Exception)
            {
                // Any exception from the call is absorbed here and reported with one message.
                SerialErrorString = Globalization.Translate("EquipSetup_SerialServiceFailed");
                return false;
            }
            // A null response and any nonzero errorCode get the same message.
            if (response == null || response.errorCode != 0)
            {
                SerialErrorString = Globalization.Translate("EquipSetup_SerialError");
                return false;
            }

            _equipmentId = response.equipmentId;
            ModelNumber = response.modelNumber;
            ModelName = response.modelName;
            SerialErrorIsVisible = false;
            return true;
        }

        private async Task AddEquipment()
        {
            // && binds tighter than ||, so the form is valid when the last lookup succeeded for
            // the current text; otherwise a fresh lookup decides. For example, if the text was
            // edited after a good lookup but the entry was never completed, the texts differ and
            // the lookup runs now.
            var valid = _equipmentId != null && SerialNumber == _lookedUpSerialNumber || await LookupSerialNumber();
            // .Date drops the time of day; any day from ManufactureDate to MaximumDate inclusive
            // passes.
            PurchaseDateErrorIsVisible = PurchasedDate.Date < ManufactureDate || PurchasedDate.Date > MaximumDate;
            NicknameErrorIsVisible = string.IsNullOrWhiteSpace(Nickname);
            // All three checks have run by this point, so every failing field shows its error at
            // once.
            if (!valid || PurchaseDateErrorIsVisible || NicknameErrorIsVisible)
                return;

            // The serial and the nickname are stored trimmed, matching the trimmed serial the
            // lookup checked.
            var equipment = new VELTEVEX.Connect.Mobile.Models.MyEquipment
            {
                EquipmentId = _equipmentId,
                ModelNumber = ModelNumber,
                SerialNumber = SerialNumber.Trim(),
                PurchaseDate = PurchasedDate.Date,
                Nickname = Nickname.Trim(),
                UserProfileId = _authenticator.UserId
            };
            // Nothing is stored here; the record is handed to the next page.
            await NavigationService.CurrentNavigation.PushAsync(new IsAfterMarketBlePage(equipment));
        }
    }
}
