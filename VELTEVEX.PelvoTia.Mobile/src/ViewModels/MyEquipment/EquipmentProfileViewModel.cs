/*
 * Backs the active machine's profile page. Initialize loads the machine into _equipment and fills
 * the bound fields. All four commands act on that _equipment, so they assume Initialize found an
 * active machine. Changing the picture attaches a photo file to the machine and syncs before the
 * image path is read again. The nickname is validated, trimmed and saved. The connect/convert
 * button either opens the Bluetooth scan or converts the machine to manual hours. Delete removes
 * the records before the machine and lets the active-machine helper choose what becomes active
 * next.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Toasts;
using VELTEVEX.Connect.Core.Constants;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// The active machine's profile: its picture (a photo taken or chosen, attached to the machine
    /// and synced), model, serial number and nickname; switching between Bluetooth and hours by
    /// hand; and deleting the machine with its records.
    /// </summary>
    public class EquipmentProfileViewModel : BaseViewModel
    {
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly IConnectionManager _connectionManager;

        /// <summary>
        /// The active machine loaded by Initialize; every command reads and writes this instance
        /// and saves it through the store.
        /// </summary>
        private VELTEVEX.Connect.Mobile.Models.MyEquipment _equipment;
        private string _profileImageSource, _modelName, _equipmentDescription, _modelNumber, _serialNumber;
        private string _nicknameError, _nicknameEntryText, _connectConvertButtonText;
        private bool _nicknameValidationIsVisible;

        public EquipmentProfileViewModel(IMyEquipmentStore myEquipmentStore, IMyMaintenanceRecordsStore myMaintenanceRecordsStore, IActiveEquipmentHelper activeEquipmentHelper, IConnectionManager connectionManager)
        {
            _myEquipmentStore = myEquipmentStore;
            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;
            _activeEquipmentHelper = activeEquipmentHelper;
            _connectionManager = connectionManager;

            ProfileImageCommand = new Command(async () => await ChangePicture());
            UpdateProfileCommand = new Command(async () => await UpdateProfile());
            ConnectConvertCommand = new Command(async () => await ConnectOrConvert());
            DeleteEquipmentCommand = new Command(async () => await DeleteEquipment());
        }

        public string ProfileImageSource { get { return _profileImageSource; } set { SetProperty(ref _profileImageSource, value); } }
        public string ModelName { get { return _modelName; } set { SetProperty(ref _modelName, value); } }
        public string EquipmentDescription { get { return _equipmentDescription; } set { SetProperty(ref _equipmentDescription, value); } }
        public string ModelNumber { get { return _modelNumber; } set { SetProperty(ref _modelNumber, value); } }
        public string SerialNumber { get { return _serialNumber; } set { SetProperty(ref _serialNumber, value); } }
        public string NicknameError { get { return _nicknameError; } set { SetProperty(ref _nicknameError, value); } }
        public bool NicknameValidationIsVisible { get { return _nicknameValidationIsVisible; } set { SetProperty(ref _nicknameValidationIsVisible, value); } }
        public string NicknameEntryText { get { return _nicknameEntryText; } set { SetProperty(ref _nicknameEntryText, value); } }
        public string ConnectConvertButtonText { get { return _connectConvertButtonText; } set { SetProperty(ref _connectConvertButtonText, value); } }

        public ICommand ProfileImageCommand { get; }
        public ICommand UpdateProfileCommand { get; }
        public ICommand ConnectConvertCommand { get; }
        public ICommand DeleteEquipmentCommand { get; }

        public async Task Initialize()
        {
            _equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            // Without an active machine the fields keep their old values and _equipment stays
            // null.
            if (_equipment?.Id == null)
                return;
            await _equipment.SetImagesAsync();
            ProfileImageSource = _equipment.ImagePath;
            ModelName = _equipment.Equipment?.ModelName;
            // The catalogue model's number is used first; the machine's own ModelNumber is used
            // when there is no catalogue entry or its number is null.
            ModelNumber = _equipment.Equipment?.ModelNumber ?? _equipment.ModelNumber;
            SerialNumber = _equipment.SerialNumber;
            // The nickname fills both the heading and the entry; the entry is edited freely, and
            // the heading changes only after a successful save.
            EquipmentDescription = _equipment.Nickname;
            NicknameEntryText = _equipment.Nickname;
            NicknameValidationIsVisible = false;
            // A connected machine is offered conversion to manual tracking and a manual one a
            // Bluetooth connection, matching the two branches of ConnectOrConvert.
            ConnectConvertButtonText = Globalization.Translate(_equipment.HasConnected ? PageSpecific.EPP_CONVERT_TO_MANUAL_TRACKING_TEXT : PageSpecific.EPP_CONNECT_TO_BLUETOOTH_TEXT);
        }

        /// <summary>Attaches a photo taken or chosen to the machine, syncs it and shows it from its copy on the phone.</summary>
        private async Task ChangePicture()
        {
            var take = Globalization.Translate(PageSpecific.EPP_TAKE_NEW_PHOTO_ALERT_TEXT);
            var choose = Globalization.Translate(PageSpecific.EPP_CHOOSE_FROM_GALLERY_ALERT_TEXT);
            // The title reads "upload" while the shown picture is the model's default image and
            // "edit" once the machine's own picture is shown.
            var title = Globalization.Translate(ProfileImageSource == _equipment.Equipment?.DefaultImageUrl ? PageSpecific.EPP_UPLOAD_PHOTO_ALERT_TEXT : PageSpecific.EPP_EDIT_PHOTO_ALERT_TEXT);
            // The sheet returns the tapped button's text, so the choice is found by comparing it
            // with the two translated labels; cancelling or dismissing matches neither.
            var action = await Application.Current.MainPage.DisplayActionSheet(title, Globalization.Translate("Button_Cancel"), null, take, choose);

            MediaFile photo = null;
            if (action == take)
            {
                // Without a camera the user is told, and nothing changes.
                if (!CrossMedia.Current.IsCameraAvailable)
                {
                    await DisplayAlert(Globalization.Translate(PageSpecific.EPP_NO_CAMERA_ALERT_TEXT), Globalization.Translate(PageSpecific.EPP_NO_CAMERA_AVAILABLE_ALERT_TEXT), Globalization.Translate("Common_Okay"));
                    return;
                }
                // Photos taken are stored under the "PelvoTia" directory by the media plugin.
                photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "PelvoTia" });
            }
            else if (action == choose)
            {
                photo = await CrossMedia.Current.PickPhotoAsync();
            }
            // Covers cancelling the sheet, the camera or the picker.
            if (photo == null)
                return;

            ShowLoadingDialog();
            // The steps run in this order because the new ImagePath is known only after
            // SetImagesAsync runs on the machine with the file attached and synced.
            await _myEquipmentStore.AddFileAsync(_equipment, photo.Path);
            await _myEquipmentStore.SyncAsync(true);
            await _equipment.SetImagesAsync();
            ProfileImageSource = _equipment.ImagePath;
            HideLoadingDialog();
        }

        private async Task UpdateProfile()
        {
            // An empty or whitespace-only name shows the error and saves nothing.
            if (string.IsNullOrWhiteSpace(NicknameEntryText))
            {
                NicknameError = Globalization.Translate(PageSpecific.EPP_INVALID_NICKNAME_TEXT);
                NicknameValidationIsVisible = true;
                return;
            }
            NicknameValidationIsVisible = false;
            // The name is trimmed before saving; for example, "  Field truck " is stored as "Field
            // truck".
            _equipment.Nickname = NicknameEntryText.Trim();
            await _myEquipmentStore.UpdateAsync(_equipment);
            EquipmentDescription = _equipment.Nickname;
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate(PageSpecific.EPP_UPDATE_SUCCESS_ALERT_TEXT));
        }

        /// <summary>
        /// A machine counted over Bluetooth turns to hours by hand, keeping its total, and the user
        /// may then set or add hours; one counted by hand is connected over Bluetooth.
        /// </summary>
        private async Task ConnectOrConvert()
        {
            // A manual machine goes to the scan checklist, whose Initialize picks up the active
            // machine.
            if (!_equipment.HasConnected)
            {
                await NavigationService.CurrentNavigation.PushAsync(new BleScanPage());
                return;
            }
            if (!await ConfirmAlert(Globalization.Translate(PageSpecific.EPP_CONVERT), Globalization.Translate(PageSpecific.EPP_CONVERT_TO_MANUAL_ALERT), Globalization.Translate("Button_Confirm"), Globalization.Translate("Button_Cancel")))
                return;
            // The Bluetooth link is closed before the hours are rewritten.
            await _connectionManager.Disconnect();
            // The current total becomes the base and the counted hours restart at zero; for
            // example, a total of 512 gives BaseHours 512 and HoursRun 0.
            _equipment.BaseHours = _equipment.TotalHoursRun;
            _equipment.HoursRun = 0;
            _equipment.HasConnected = false;
            await _myEquipmentStore.UpdateAsync(_equipment);
            ConnectConvertButtonText = Globalization.Translate(PageSpecific.EPP_CONNECT_TO_BLUETOOTH_TEXT);
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate(PageSpecific.EPP_CONVERT_SUCCESS_ALERT));
            // Manual hour entry opens straight after the conversion is saved.
            await NavigationService.CurrentNavigation.PushAsync(new ManualHourEntryPage());
        }

        /// <summary>
        /// After confirmation removes the machine's records and the machine, and makes another machine
        /// active (its dashboard opens), or opens My Equipment when none is left.
        /// </summary>
        private async Task DeleteEquipment()
        {
            if (!await ConfirmAlert(Globalization.Translate("Button_Confirm"), Globalization.Translate(PageSpecific.EPP_CONFIRM_DELETE_ALERT_TEXT), Globalization.Translate("Common_Okay"), Globalization.Translate("Button_Cancel")))
                return;
            ShowLoadingDialog();
            // The records are fetched by the machine's id and removed before the machine itself is
            // removed.
            await _myMaintenanceRecordsStore.RemoveItemsAsync(await _myMaintenanceRecordsStore.GetItemsByMyEquipmentIdAsync(_equipment.Id));
            await _myEquipmentStore.RemoveAsync(_equipment);
            // Other listeners receive the id of the removed machine.
            MessagingCenter.Send(this, "Delete Equipment", _equipment.Id);
            await _activeEquipmentHelper.Set();
            HideLoadingDialog();
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate(PageSpecific.EPP_DELETE_SUCCESS_ALERT_TEXT));
            NavigationService.NavigateMenu(MenuType.Dashboard);
        }
    }
}
