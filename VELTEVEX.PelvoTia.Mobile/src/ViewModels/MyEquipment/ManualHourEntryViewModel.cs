using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Toasts;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// Sets the active machine's total hours by hand: plus and minus move them an hour, never
    /// below where they started; confirm stores them and tells the alerts.
    /// </summary>
    public class ManualHourEntryViewModel : BaseViewModel
    {
        protected readonly IMyEquipmentStore _myEquipmentStore;
        protected readonly IActiveEquipmentHelper _activeEquipmentHelper;

        protected VELTEVEX.Connect.Mobile.Models.MyEquipment _activeMyEquipment;
        protected double _initialManualHours;
        protected bool _isInitialized;

        private double _currentManualHours;

        public double CurrentManualHours { get => _currentManualHours; set => SetProperty(ref _currentManualHours, value); }

        public ICommand MinusClick { get; }
        public ICommand PlusClick { get; }
        public ICommand CancelClick { get; }
        public ICommand ConfirmClick { get; }

        public ManualHourEntryViewModel(IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper)
        {
            _myEquipmentStore = myEquipmentStore;
            _activeEquipmentHelper = activeEquipmentHelper;

            MinusClick = new Command(() => CurrentManualHours = Math.Max(_initialManualHours, CurrentManualHours - 1));
            PlusClick = new Command(() => CurrentManualHours += 1);
            CancelClick = new Command(async () => await NavigationService.CurrentNavigation.PopAsync());
            ConfirmClick = new Command(async () => await ConfirmHours());
        }

        /// <summary>
        /// Starts from the active machine's total hours, once.
        /// </summary>
        public async Task Initialize()
        {
            if (_isInitialized)
                return;
            _activeMyEquipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            _initialManualHours = _activeMyEquipment?.TotalHoursRun ?? 0;
            CurrentManualHours = _initialManualHours;
            _isInitialized = true;
        }

        private async Task ConfirmHours()
        {
            if (_activeMyEquipment == null)
                return;
            // The hours counted by the machine stay; the hours entered by hand make up the rest.
            _activeMyEquipment.BaseHours = CurrentManualHours - _activeMyEquipment.HoursRun;
            await _myEquipmentStore.UpdateAsync(_activeMyEquipment);

            MessagingCenter.Send(this, "Active Hour Changed Manual", CurrentManualHours);
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate("ManHourEntry_UpdateSuccess"));
            await NavigationService.CurrentNavigation.PopAsync();
        }
    }
}
