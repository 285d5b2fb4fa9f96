/*
 * Drives the maintenance details page. Initialize builds the picker items from the machine's
 * records and shows one record. Show swaps the current record and raises change notices for every
 * value derived from it. The page takes part through three events: it sets the slider from
 * SliderMaxValueCallback and SliderValueCallback, and it opens the DIY page on
 * HyperLinkTappedCallback. Dragging the slider to its maximum asks for confirmation, inserts a new
 * record at the hour count given to Initialize, sends MAINTENANCE_RESET and shows the new record.
 * Initialize must run before any reset or DIY tap, since both read the current record.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Toasts;
using VELTEVEX.Connect.Core.Constants;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords
{
    /// <summary>
    /// Details of one maintenance item of the active machine: the type's description, the hours
    /// it was last done at and is due at, the reset slider and the link to its do-it-yourself page.
    /// The picker switches between the machine's items.
    /// </summary>
    public class MaintenanceDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// The slider's end value; only reaching it starts a reset.
        /// </summary>
        const double SliderMaximum = 100;

        readonly IMyMaintenanceRecordsStore _myMaintenanceRecordsStore;
        readonly IActiveEquipmentHelper _activeEquipmentHelper;
        readonly IAuthenticator _authenticator;

        MyMaintenanceRecords _currentRecord;
        double _activeHourCount;
        bool _filterShowing;
        /// <summary>
        /// Set while a confirmation is open, so further slider events at the maximum cannot open a
        /// second one.
        /// </summary>
        bool _resetting;
        /// <summary>
        /// Image name for the picker's arrow; Show puts it back to the down arrow.
        /// </summary>
        string _arrowDirection = "arrow_black_down";

        /// <summary>The page sets the slider's maximum from this.</summary>
        public event Action<double> SliderMaxValueCallback;
        /// <summary>The page puts the slider at this value.</summary>
        public event Action<double> SliderValueCallback;
        /// <summary>The do-it-yourself link was tapped: the page opens the DIY page of the type for the machine.</summary>
        public event Action<MaintenanceType, Equipment> HyperLinkTappedCallback;

        public MaintenanceDetailsViewModel(IMyMaintenanceRecordsStore myMaintenanceRecordsStore, IActiveEquipmentHelper activeEquipmentHelper, IAuthenticator authenticator)
        {
            _myMaintenanceRecordsStore = myMaintenanceRecordsStore;
            _activeEquipmentHelper = activeEquipmentHelper;
            _authenticator = authenticator;
            DiyCommand = new Command(async () => await OpenDiy());
        }

        public ObservableCollection<MaintenanceFilterItem> MaintenanceItems { get; private set; }

        public MaintenanceFilterItem SelectedMaintenanceItem
        {
            // Always reads null. A pick is handled in the setter and not kept, so the record shown
            // lives in _currentRecord.
            get { return null; }
            set
            {
                // Raised so the picker reads null again after each pick.
                OnPropertyChanged(nameof(SelectedMaintenanceItem));
                // A null pick, or an item without a record, leaves the shown record unchanged.
                if (value?.Record != null)
                    Show(value.Record);
            }
        }

        public bool FilterShowing
        {
            get { return _filterShowing; }
            set { _filterShowing = value; OnPropertyChanged(nameof(FilterShowing)); }
        }

        public string ArrowDirection
        {
            get { return _arrowDirection; }
            set { _arrowDirection = value; OnPropertyChanged(nameof(ArrowDirection)); }
        }

        public MyMaintenanceRecords CurrentRecord => _currentRecord;
        public string MaintenanceName => Globalization.Translate(_currentRecord?.MaintenanceType?.MaintenanceNameKey);

        /// <summary>The type's description (resource "&lt;name key&gt;_Description"), or the no-description text.</summary>
        public string Description
        {
            get
            {
                // With no current record the key is just "_Description". Translate returns a key
                // that has no entry unchanged, and that equality is what selects the fallback
                // text.
                var key = _currentRecord?.MaintenanceType?.MaintenanceNameKey + "_Description";
                var text = Globalization.Translate(key);
                return text == key ? Messaging.MAINTENANCE_TYPE_NO_DESCRIPTION_TEXT : text;
            }
        }

        /// <summary>
        /// The translated text is a format pattern filled with the record's hours, or 0 when no
        /// record is shown.
        /// </summary>
        public string HoursRecordedText => string.Format(Globalization.Translate("MaintDetails_HoursRecorded"), _currentRecord?.HoursRecorded ?? 0);
        public string HoursDueText => string.Format(Globalization.Translate("MaintDetails_HoursDue"), _currentRecord?.HourToFireMaintenance ?? 0);
        /// <summary>
        /// True whenever the type has a DIY resource key at all, even an empty one.
        /// </summary>
        public bool DiyVisible => _currentRecord?.MaintenanceType?.DoItYourselfResourceKey != null;

        public Command DiyCommand { get; }

        public void Initialize(ObservableCollection<MyMaintenanceRecords> allMaintenanceRecords, MyMaintenanceRecords currentMaintenanceRecord, double activeHourCount)
        {
            _activeHourCount = activeHourCount;
            // A null list gives no items. Records without a MaintenanceType are left out because
            // each picker item is built from its type.
            MaintenanceItems = new ObservableCollection<MaintenanceFilterItem>((allMaintenanceRecords ?? new ObservableCollection<MyMaintenanceRecords>())
                .Where(x => x.MaintenanceType != null)
                .Select(x => new MaintenanceFilterItem(x.MaintenanceType) { Record = x }));
            OnPropertyChanged(nameof(MaintenanceItems));
            // Shown directly rather than through the picker, so this record need not be one of
            // MaintenanceItems.
            Show(currentMaintenanceRecord);
        }

        public Task InitOnAppearing()
        {
            // Sets the slider's range and puts the thumb at the start each time the page appears.
            SliderMaxValueCallback?.Invoke(SliderMaximum);
            SliderValueCallback?.Invoke(0);
            return Task.CompletedTask;
        }

        public Task OnDisappearing()
        {
            FilterShowing = false;
            return Task.CompletedTask;
        }

        /// <summary>The slider moved: at its end the user is asked to confirm, then the maintenance is recorded.</summary>
        public async Task SliderValueChanged(double value)
        {
            // A value short of the maximum is an ordinary drag and is ignored; while the guard is
            // set, further events at the maximum are dropped.
            if (_resetting || value < SliderMaximum)
                return;
            _resetting = true;
            try
            {
                if (await ConfirmAlert(Globalization.Translate("Button_Confirm"), Globalization.Translate("MaintDetails_ConfirmReset"), Globalization.Translate("Common_Okay"), Globalization.Translate("Button_Cancel")))
                    await ResetMaintenance();
            }
            finally
            {
                // Runs after a confirm, a cancel or an exception alike, so the thumb returns to
                // the start and the guard is cleared for the next drag.
                SliderValueCallback?.Invoke(0);
                _resetting = false;
            }
        }

        /// <summary>Records the maintenance as done at the machine's current hours and tells the alert service.</summary>
        async Task ResetMaintenance()
        {
            // A null active machine still produces a record, with a null machine id.
            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            // The new record copies the type of the shown record and takes its hours from the
            // count passed to Initialize, not from a fresh reading. It is inserted as a new row,
            // and the old record is left in place.
            var record = new MyMaintenanceRecords
            {
                Id = Guid.NewGuid().ToString(),
                MyEquipmentId = equipment?.Id,
                MaintenanceTypeId = _currentRecord.MaintenanceTypeId,
                MaintenanceType = _currentRecord.MaintenanceType,
                MyEquipment = equipment,
                HoursRecorded = _activeHourCount,
                CreatedAt = DateTimeOffset.Now,
                DateEntered = DateTimeOffset.Now,
                Description = _currentRecord.MaintenanceType?.MaintenanceName,
                EnteredByUserProfileId = _authenticator.UserId
            };
            ShowLoadingDialog();
            await _myMaintenanceRecordsStore.InsertAsync(record);
            HideLoadingDialog();

            // Listeners receive the type id of the reset item, only after the insert has
            // completed.
            MessagingCenter.Send(this, Messaging.MAINTENANCE_RESET, record.MaintenanceTypeId);
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("MaintDetails_ResetSuccess"));

            // Found by reference, the picker item that held the old record now holds the new one,
            // so picking it again shows the reset values.
            var item = MaintenanceItems.FirstOrDefault(x => x.Record == _currentRecord);
            if (item != null)
                item.Record = record;
            Show(record);
        }

        async Task OpenDiy()
        {
            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            // The type comes from the record shown at the moment of the tap; a null active machine
            // passes null as the equipment.
            HyperLinkTappedCallback?.Invoke(_currentRecord.MaintenanceType, equipment?.Equipment);
        }

        void Show(MyMaintenanceRecords record)
        {
            // Every derived property reads _currentRecord, so it is set first; the filter is
            // closed and all six derived properties are then notified.
            _currentRecord = record;
            FilterShowing = false;
            ArrowDirection = "arrow_black_down";
            foreach (var name in new[] { nameof(CurrentRecord), nameof(MaintenanceName), nameof(Description), nameof(HoursRecordedText), nameof(HoursDueText), nameof(DiyVisible) })
                OnPropertyChanged(name);
        }
    }
}
