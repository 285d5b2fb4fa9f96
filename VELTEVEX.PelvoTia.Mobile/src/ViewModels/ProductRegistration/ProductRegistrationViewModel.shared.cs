/*
 * Builds the product registration page address and pre-fills its form by appending URL-encoded
 * query parameters taken from the signed-in user's profile and the active equipment. Initialize
 * starts from the translated base URL set in the constructor, appends the user fields and then the
 * equipment fields, and publishes the result through ProductRegistrationUrl. Equipment fields are
 * added only when a profile was found. Any failure while collecting the data is logged, and the
 * page still loads. Without internet, it shows an alert and returns to the equipment menu instead.
 */
using VELTEVEX.Connect.Mobile;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using XLabs.Platform.Services;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.ProductRegistration
{
    public class ProductRegistrationViewModel : BaseViewModel
    {
        /// <summary>
        /// Each pattern begins with '&amp;' and is appended directly to the base URL, with no '?'
        /// added. Values that are null come out as empty parameters.
        /// </summary>
        private const string PRE_FILL_USER_FORM_DATA_PATTERN = "&firstName={0}&lastName={1}&zipCode={2}&phone={3}&email={4}";
        private const string PRE_FILL_EQUIPMENT_FORM_DATA_PATTERN = "&modelNumber={0}&serialNumber={1}&datePurchased={2}";
        private const string JAVASCRIPT_ONLOAD_KEY = "ProductRegistration_OnLoadJavascript";

        private readonly IUserProfileStore _userProfileStore;
        private readonly IActiveEquipmentHelper _equipmentHelper;
        private readonly IAuthenticator _authenticator;
        private readonly ILogger _logger;
        private readonly INetwork _network;

        private const int LOADING_DIALOG_DELAY = 2000;

        private string _productRegistrationUrl;

        public string ProductRegistrationUrl
        {
            get { return _productRegistrationUrl; }
            set
            {
                _productRegistrationUrl = value;
                OnPropertyChanged("ProductRegistrationUrl");
            }
        }

        /// <summary>
        /// Translated again on every read; the script text comes from the translation resources
        /// under JAVASCRIPT_ONLOAD_KEY.
        /// </summary>
        public string JavascriptToRunOnLoad
        {
            get { return Globalization.Translate(JAVASCRIPT_ONLOAD_KEY); }
        }

        public ProductRegistrationViewModel(IAuthenticator authenticator
            , IUserProfileStore userProfileStore
            , IActiveEquipmentHelper equipmentHelper
            , ILogger logger
            , INetwork network)
        {
            _network = network;
            _authenticator = authenticator;
            _userProfileStore = userProfileStore;
            _equipmentHelper = equipmentHelper;
            _logger = logger;
            ProductRegistrationUrl = Globalization.Translate("Url_ProductRegistration");
        }


        public async Task Initialize()
        {
            if (_network.InternetConnectionStatus() != NetworkStatus.NotReachable)
            {
                ShowLoadingDialog();
                // Parameters are collected in a local copy and assigned once at the end, so the
                // bound URL changes only after collection finishes or fails.
                string customUrl = ProductRegistrationUrl;

                try
                {
                    var profile = await GetUserProfile();

                    if (profile != null)
                    {
                        customUrl += string.Format(
                            PRE_FILL_USER_FORM_DATA_PATTERN
                            , UrlEncodeData(profile.FirstName)
                            , UrlEncodeData(profile.LastName)
                            , UrlEncodeData(profile.PostalCode)
                            , UrlEncodeData(FormatPhone(profile.Phone))
                            , UrlEncodeData(profile.Email));

                        var equipment = await GetActiveMyEquipmentAsync();

                        if (equipment != null)
                        {
                            // The purchase date uses month/day/two-digit year, and UrlEncodeData
                            // percent-encodes its slashes. A missing date leaves the datePurchased
                            // parameter empty.
                            var datePurchased = equipment.PurchaseDate.HasValue
                                ? UrlEncodeData(equipment.PurchaseDate.Value.Date.ToString("MM/dd/yy"))
                                : string.Empty;

                            customUrl += string.Format(
                                PRE_FILL_EQUIPMENT_FORM_DATA_PATTERN
                                , UrlEncodeData(equipment.Equipment.ModelNumber)
                                , UrlEncodeData(equipment.SerialNumber)
                                , datePurchased);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Whatever was appended before the failure is kept. For example, the user
                    // fields remain if the equipment lookup throws, and the page still loads with
                    // them.
                    _logger.Report(ex, "Failed to populate User data into ProductRegistration page");
                }

                ProductRegistrationUrl = customUrl;
                // The loading dialog closes after LOADING_DIALOG_DELAY (2000) rather than
                // immediately.
                HideLoadingDialogAfterSpecifiedTime(LOADING_DIALOG_DELAY);
            }
            else
            {
                // The loading dialog is never shown on this path, so there is nothing to hide
                // before the alert.
                await DisplayAlert(Globalization.Translate("Common_InternetConection_Error"), Globalization.Translate("ProductRegistration_NoInternetConnection_Error"), Globalization.Translate("Common_Okay"));
                NavigationService.NavigateMenu(MenuType.Equipment);
            }
        }

        /// <summary>
        /// Hyphenates only strings of exactly 10 characters. Inserting at 6 before 3 keeps the
        /// first insert from shifting the second position, so "0123456789" becomes "012345-6789"
        /// and then "012-345-6789". Strings of other lengths pass through unchanged.
        /// </summary>
        private string FormatPhone(string Phone)
        {
            var builder = new StringBuilder(Phone);

            if (builder.Length == 10)
            {
                builder.Insert(6, "-");
                builder.Insert(3, "-");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns null when nobody is signed in, which makes Initialize skip every pre-fill
        /// parameter.
        /// </summary>
        private async Task<UserProfile> GetUserProfile()
        {
            if (_authenticator.IsAuthenticated)
                return await _userProfileStore.GetItemAsync(_authenticator.UserId);

            return null;
        }

        private async Task<VELTEVEX.Connect.Mobile.Models.MyEquipment> GetActiveMyEquipmentAsync() => await _equipmentHelper.GetActiveEquipmentAsync();

        /// <summary>
        /// Maps null to an empty string so that absent fields produce empty parameters.
        /// WebUtility.UrlEncode turns spaces into '+' and reserved characters into %XX escapes.
        /// </summary>
        private string UrlEncodeData(string Data) => WebUtility.UrlEncode(Data ?? string.Empty);
    }
}
