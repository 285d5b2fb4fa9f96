/*
 * Backs the service-centre search form. The two picker lists are read from translated JSON arrays
 * when the view model is built. Every change to the zip entry recomputes whether Locate is enabled
 * and whether the zip error shows. Locate turns the picker choices into the locator's values and
 * pushes the results page. The call button confirms the customer-service number before opening a
 * call URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using VELTEVEX.Connect.Core.Constants;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters
{
    /// <summary>
    /// The search form for service centres: where the machine was bought, the radius and the zip
    /// code; Locate opens the results page. The picker items are the JSON lists the resource keys name.
    /// </summary>
    public class ServiceCenterFormViewModel : BaseViewModel
    {
        private string _zipEntryText;
        private bool _zipErrorVisibility;
        private bool _locateServiceCentersButtonEnabled;

        public IEnumerable<string> PurchasedFromPickerItems { get; }
        public IEnumerable<string> MilesPickerItems { get; }

        /// <summary>
        /// Both indexes start at 0, the first item of each picker, and setting them raises no
        /// change notification.
        /// </summary>
        public int PurchasedFromPickerSelectedIndex { get; set; }
        public int MilesPickerSelectedIndex { get; set; }

        public string ZipErrorText { get; } = Globalization.Translate(PageSpecific.UP_ERROR_ZIP);

        public bool ZipErrorVisibility
        {
            get { return _zipErrorVisibility; }
            // Raises a change on every set, even when the value is the same.
            set { _zipErrorVisibility = value; OnPropertyChanged("ZipErrorVisibility"); }
        }

        /// <summary>A five-digit zip code enables Locate; anything else typed shows the error.</summary>
        public string ZipEntryText
        {
            get { return _zipEntryText; }
            set
            {
                _zipEntryText = value;
                OnPropertyChanged("ZipEntryText");
                // The button state is computed first because the error flag below reads it.
                LocateServiceCentersButtonEnabled = IsValidZipCode(value);
                // For example, "123" disables Locate and shows the error, an empty or null entry
                // disables Locate and hides the error, and "12345" enables Locate and hides the
                // error.
                ZipErrorVisibility = !string.IsNullOrEmpty(value) && !LocateServiceCentersButtonEnabled;
            }
        }

        public bool LocateServiceCentersButtonEnabled
        {
            get { return _locateServiceCentersButtonEnabled; }
            set { _locateServiceCentersButtonEnabled = value; OnPropertyChanged("LocateServiceCentersButtonEnabled"); }
        }

        public ICommand LocateServiceCenterCommand { get; }
        public ICommand CustomerServiceCommand { get; }

        public ServiceCenterFormViewModel()
        {
            // The lists are read once here, so they stay in the language that was current when the
            // view model was built.
            PurchasedFromPickerItems = JsonConvert.DeserializeObject<List<string>>(Globalization.Translate(PageSpecific.SC_PURCHASED_FROM_PICKER_OPTIONS_KEY));
            MilesPickerItems = JsonConvert.DeserializeObject<List<string>>(Globalization.Translate(PageSpecific.SC_MILES_PICKER_OPTIONS_KEY));
            LocateServiceCenterCommand = new Command(async () => await LocateServiceCenters());
            CustomerServiceCommand = new Command(async () => await CallCustomerService());
        }

        public Task Initialize()
        {
            // Assigning the stored text again reruns the setter, so the button and error are
            // refreshed for the current text.
            ZipEntryText = _zipEntryText;
            return Task.CompletedTask;
        }

        public static bool IsValidZipCode(string zipCode)
        {
            // char.IsDigit accepts any Unicode decimal digit, not only 0–9; null, "1234" and
            // "12a45" all fail.
            return zipCode != null && zipCode.Length == 5 && zipCode.All(char.IsDigit);
        }

        private async Task LocateServiceCenters()
        {
            // Repeats the button's check, so the command does nothing if it fires with an invalid
            // zip code.
            if (!IsValidZipCode(ZipEntryText))
                return;
            // The first option is the independent dealer; the locator takes the literal values.
            var purchasedFrom = PurchasedFromPickerSelectedIndex == 0
                ? PageSpecific.SC_PURCHASED_FROM_OPTION_INDEPENDENT
                : PageSpecific.SC_PURCHASED_FROM_OPTION_NON_INDEPENDENT;
            // The radius passed on is the picker's text itself; an index outside the list makes
            // ElementAt throw.
            var mileRadius = MilesPickerItems.ElementAt(MilesPickerSelectedIndex);
            await NavigationService.CurrentNavigation.PushAsync(new ServiceCenterPage(purchasedFrom, mileRadius, ZipEntryText));
        }

        private async Task CallCustomerService()
        {
            var phoneNumber = Globalization.Translate(PageSpecific.SC_CUSTOMER_SERVICE_NUMBER_KEY);
            // The number is shown as the alert's title, and only choosing Call goes on.
            if (await ConfirmAlert(phoneNumber, null, Globalization.Translate("Button_Call"), Globalization.Translate("Button_Cancel")))
            {
                // The URI is the dial prefix followed by the number exactly as translated.
                Device.OpenUri(new Uri(PageSpecific.PREFIX_TO_MAKE_CALL + phoneNumber));
            }
        }
    }
}
