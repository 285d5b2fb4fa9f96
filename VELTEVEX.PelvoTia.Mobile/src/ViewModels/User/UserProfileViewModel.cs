/*
 * Loads the signed-in user's profile from the store into bindable entry fields, checks them with
 * Validate and writes them back on update. _profile holds the record between Initialize and
 * UpdateProfile. When no record exists, _profile stays null, and the update then creates a record
 * with the user's id and inserts it instead of updating. Validate sets each field's visibility
 * flag, so the view shows the error of every failing field at once.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Plugin.Toasts;
using VELTEVEX.Connect.Core.Constants;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.User
{
    /// <summary>
    /// The signed-in user's profile: its fields, each with an error text shown while it is not
    /// valid, and the update that saves them.
    /// </summary>
    public class UserProfileViewModel : BaseViewModel
    {
        private readonly IUserProfileStore _userProfileStore;
        private readonly IAuthenticator _authenticator;
        /// <summary>
        /// Null until Initialize finds a record or UpdateProfile inserts a new one.
        /// </summary>
        private UserProfile _profile;

        private string _firstNameEntryText, _lastNameEntryText, _emailAddressEntryText, _zipCodeEntryText, _phoneNumberEntryText;
        private bool _firstNameValidationVisible, _lastNameValidationVisible, _emailValidationVisible, _zipValidationVisible, _phoneValidationVisible, _isMobile;
        private int _countryPickerSelectedIndex;

        public string FirstNameEntryText { get { return _firstNameEntryText; } set { _firstNameEntryText = value; OnPropertyChanged("FirstNameEntryText"); } }
        public string LastNameEntryText { get { return _lastNameEntryText; } set { _lastNameEntryText = value; OnPropertyChanged("LastNameEntryText"); } }
        public string EmailAddressEntryText { get { return _emailAddressEntryText; } set { _emailAddressEntryText = value; OnPropertyChanged("EmailAddressEntryText"); } }
        public string ZipCodeEntryText { get { return _zipCodeEntryText; } set { _zipCodeEntryText = value; OnPropertyChanged("ZipCodeEntryText"); } }
        public string PhoneNumberEntryText { get { return _phoneNumberEntryText; } set { _phoneNumberEntryText = value; OnPropertyChanged("PhoneNumberEntryText"); } }
        public bool IsMobile { get { return _isMobile; } set { _isMobile = value; OnPropertyChanged("IsMobile"); } }
        public int CountryPickerSelectedIndex { get { return _countryPickerSelectedIndex; } set { _countryPickerSelectedIndex = value; OnPropertyChanged("CountryPickerSelectedIndex"); } }

        public bool FirstNameValidationVisible { get { return _firstNameValidationVisible; } set { _firstNameValidationVisible = value; OnPropertyChanged("FirstNameValidationVisible"); } }
        public bool LastNameValidationVisible { get { return _lastNameValidationVisible; } set { _lastNameValidationVisible = value; OnPropertyChanged("LastNameValidationVisible"); } }
        public bool EmailValidationVisible { get { return _emailValidationVisible; } set { _emailValidationVisible = value; OnPropertyChanged("EmailValidationVisible"); } }
        public bool ZipValidationVisible { get { return _zipValidationVisible; } set { _zipValidationVisible = value; OnPropertyChanged("ZipValidationVisible"); } }
        public bool PhoneValidationVisible { get { return _phoneValidationVisible; } set { _phoneValidationVisible = value; OnPropertyChanged("PhoneValidationVisible"); } }

        /// <summary>
        /// Both name fields share one error text, translated again on each read.
        /// </summary>
        public string FirstNameError => Globalization.Translate(PageSpecific.UP_ERROR_NAME);
        public string LastNameError => Globalization.Translate(PageSpecific.UP_ERROR_NAME);
        public string EmailError => Globalization.Translate(PageSpecific.UP_ERROR_EMAIL);
        public string ZipError => Globalization.Translate(PageSpecific.UP_ERROR_ZIP);
        public string PhoneError => Globalization.Translate(PageSpecific.UP_ERROR_PHONE);

        /// <summary>
        /// The country picker's items, a JSON array of names in the translations.
        /// </summary>
        public List<string> CountryItems { get; }

        public ICommand UpdateProfileClick { get; }

        public UserProfileViewModel(IUserProfileStore userProfileStore, IAuthenticator authenticator)
        {
            _userProfileStore = userProfileStore;
            _authenticator = authenticator;
            CountryItems = JsonConvert.DeserializeObject<List<string>>(Globalization.Translate(PageSpecific.UP_COUNTRY_PICKER_OPTIONS));
            UpdateProfileClick = new Command(async () => await UpdateProfile());
        }

        public async Task Initialize()
        {
            // The record is fetched by the authenticator's user id, the same id a new record is
            // given in UpdateProfile.
            _profile = await _userProfileStore.GetItemAsync(_authenticator.UserId);
            // With no stored profile the entries keep their current values, which are empty on a
            // fresh view model.
            if (_profile == null)
                return;

            // Going through the property setters raises the change notifications, so the view
            // shows the loaded values.
            FirstNameEntryText = _profile.FirstName;
            LastNameEntryText = _profile.LastName;
            EmailAddressEntryText = _profile.Email;
            ZipCodeEntryText = _profile.PostalCode;
            PhoneNumberEntryText = _profile.Phone;
        }

        /// <summary>
        /// Names must be given; the email must look like one; the postcode is a 5-digit zip code or
        /// a Canadian postal code; the phone, when given, is 10 digits.
        /// </summary>
        public bool Validate()
        {
            // A name made only of whitespace counts as missing.
            FirstNameValidationVisible = string.IsNullOrWhiteSpace(FirstNameEntryText);
            LastNameValidationVisible = string.IsNullOrWhiteSpace(LastNameEntryText);
            EmailValidationVisible = !Regex.IsMatch(EmailAddressEntryText ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
            // The text is trimmed before matching. "12345", "A1B 2C3" and "a1b2c3" pass; "1234"
            // and "A1B  2C3" fail.
            ZipValidationVisible = !Regex.IsMatch((ZipCodeEntryText ?? "").Trim(), @"^(\d{5}|[A-Za-z]\d[A-Za-z] ?\d[A-Za-z]\d)$");
            // An empty or null phone number is accepted. Otherwise it must be exactly ten digits:
            // "5551234567" passes, while "555-123-4567" and whitespace-only text fail.
            PhoneValidationVisible = !string.IsNullOrEmpty(PhoneNumberEntryText) && !Regex.IsMatch(PhoneNumberEntryText, @"^\d{10}$");

            // All five flags are set before this point, so one call refreshes every error.
            return !(FirstNameValidationVisible || LastNameValidationVisible || EmailValidationVisible || ZipValidationVisible || PhoneValidationVisible);
        }

        private async Task UpdateProfile()
        {
            // Passing validation means the names, email and postcode are non-null, so the Trim
            // calls below cannot meet null.
            if (!Validate())
                return;

            var isNew = _profile == null;
            if (isNew)
                _profile = new UserProfile { Id = _authenticator.UserId };

            _profile.FirstName = FirstNameEntryText.Trim();
            _profile.LastName = LastNameEntryText.Trim();
            _profile.Email = EmailAddressEntryText.Trim();
            _profile.PostalCode = ZipCodeEntryText.Trim();
            // The phone is stored as typed and not trimmed; validation allows only null, empty or
            // ten digits.
            _profile.Phone = PhoneNumberEntryText;

            // A profile created in this call is inserted; a loaded one is updated. After an
            // insert, _profile is no longer null, so a second save updates it.
            if (isNew)
                await _userProfileStore.InsertAsync(_profile);
            else
                await _userProfileStore.UpdateAsync(_profile);

            // The toast is shown only after the store call has completed.
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate(PageSpecific.UP_SUCCESS));
        }
    }
}
