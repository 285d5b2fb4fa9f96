/*
 * Drives the active machine's dashboard. Initialize subscribes again to the hour and voltage
 * messages, loads the machine and its maintenance list into _items, shows the hours and reconnects
 * a Bluetooth machine. ShowHours is the one place that turns an hour count into each item's
 * countdown and rebuilds MaintenanceRecords from _items, for both the stored total and live hour
 * messages. UpdateEquipmentOnPageLeave writes back a changed count, and UnregisterEvents drops
 * both subscriptions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// The dashboard of the active machine: its picture, model and nickname, its hours (from
    /// Bluetooth or entered by hand) and its maintenance items with the hours left on each.
    /// </summary>
    public class EquipmentDashboardViewModel : BaseViewModel
    {
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly IMaintenanceAlertService _maintenanceAlertService;
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IConnectionManager _connectionManager;

        private VELTEVEX.Connect.Mobile.Models.MyEquipment _activeMyEquipment;
        private string _equipmentImage;
        private string _timeOrBleImage;
        private double _activeHourCount;
        private double _currentVoltage;
        private ObservableCollection<MyMaintenanceRecords> _maintenanceRecords;
        private MyMaintenanceRecords _selectedMaintenanceRecord;
        /// <summary>
        /// Holds the maintenance list from the alert service; ShowHours recomputes its countdowns,
        /// and the details page gets a copy of it.
        /// </summary>
        private List<MyMaintenanceRecords> _items = new List<MyMaintenanceRecords>();

        public EquipmentDashboardViewModel(IActiveEquipmentHelper activeEquipmentHelper, IMaintenanceAlertService maintenanceAlertService, IMyEquipmentStore myEquipmentStore, IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _activeEquipmentHelper = activeEquipmentHelper;
            _maintenanceAlertService = maintenanceAlertService;
            _myEquipmentStore = myEquipmentStore;

            DashboardClickCommand = new Command(async () => await NavigationService.CurrentNavigation.PushAsync(new EquipmentProfilePage()));
            TimeClickCommand = new Command(async () => await NavigationService.CurrentNavigation.PushAsync(new ManualHourEntryPage()));
            MaintenanceItemSelectedCommand = new Command<SelectedItemChangedEventArgs>(async e => await MaintenanceItemSelected(e));
        }

        public VELTEVEX.Connect.Mobile.Models.MyEquipment ActiveMyEquipment
        {
            get { return _activeMyEquipment; }
            set { SetProperty(ref _activeMyEquipment, value); }
        }

        public string EquipmentImage
        {
            get { return _equipmentImage; }
            set { SetProperty(ref _equipmentImage, value); }
        }

        public string TimeOrBleImage
        {
            get { return _timeOrBleImage; }
            set { SetProperty(ref _timeOrBleImage, value); }
        }

        public double ActiveHourCount
        {
            get { return _activeHourCount; }
            set { SetProperty(ref _activeHourCount, value); }
        }

        public double CurrentVoltage
        {
            get { return _currentVoltage; }
            set { SetProperty(ref _currentVoltage, value); }
        }

        public ObservableCollection<MyMaintenanceRecords> MaintenanceRecords
        {
            get { return _maintenanceRecords; }
            set { SetProperty(ref _maintenanceRecords, value); }
        }

        public MyMaintenanceRecords SelectedMaintenanceRecord
        {
            get { return _selectedMaintenanceRecord; }
            set { SetProperty(ref _selectedMaintenanceRecord, value); }
        }

        public ICommand DashboardClickCommand { get; }

        public ICommand TimeClickCommand { get; }

        public ICommand MaintenanceItemSelectedCommand { get; }

        /// <summary>Loads the active machine and its items, and listens for its hours and voltage while the page shows.</summary>
        public async Task Initialize()
        {
            // Removing the subscriptions first keeps repeated Initialize calls from subscribing
            // twice.
            await UnregisterEvents();
            // Messages are handled on the main thread because they change bound properties. An
            // hour message that arrives before _items is loaded is applied to the list held at
            // that time.
            MessagingCenter.Subscribe<IConnectionManager, double>(this, "Active Hour Changed", (sender, hours) => Device.BeginInvokeOnMainThread(() => ShowHours(hours)));
            MessagingCenter.Subscribe<IConnectionManager, double>(this, "Active Voltage Changed", (sender, voltage) => Device.BeginInvokeOnMainThread(() => CurrentVoltage = voltage));

            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            // With no active machine the page keeps its previous values, while the subscriptions
            // above stay in place.
            if (equipment?.Id == null)
                return;
            await equipment.SetImagesAsync();

            ActiveMyEquipment = equipment;
            EquipmentImage = equipment.ImagePath;
            // The resource key follows the connection type: the bluetooth icon for a connected
            // machine, the plus icon otherwise.
            TimeOrBleImage = (string)Application.Current.Resources[equipment.HasConnected ? "bluetoothIcon" : "plusIcon"];
            _items = await _maintenanceAlertService.GetMaintenanceRecordList(equipment);
            // Starts from the stored total; hour messages later replace it with live values.
            ShowHours(equipment.TotalHoursRun);
            // A Bluetooth machine is (re)connected each time the page shows, to read its hours and voltage now.
            if (equipment.HasConnected)
                await _connectionManager.Connect();
        }

        /// <summary>Sets the hours and each item's countdown; the list is set anew so its rows show the new countdowns.</summary>
        private void ShowHours(double hours)
        {
            ActiveHourCount = hours;
            foreach (var item in _items)
                item.MaintenanceType.CountdownText = (item.HourToFireMaintenance - hours).ToString("0.0", CultureInfo.InvariantCulture);
            MaintenanceRecords = new ObservableCollection<MyMaintenanceRecords>(_items);
        }

        /// <summary>Stores hours the machine reported over Bluetooth while the page showed.</summary>
        public async Task UpdateEquipmentOnPageLeave()
        {
            // Saves only when the shown count differs from the stored total, which happens after a
            // live hour message changed it.
            if (ActiveMyEquipment != null && ActiveHourCount != ActiveMyEquipment.TotalHoursRun)
            {
                // Stores the hours past BaseHours; for example, a count of 512 with BaseHours 12
                // stores HoursRun 500.
                ActiveMyEquipment.HoursRun = ActiveHourCount - ActiveMyEquipment.BaseHours;
                await _myEquipmentStore.UpdateAsync(ActiveMyEquipment);
            }
        }

        public Task UnregisterEvents()
        {
            MessagingCenter.Unsubscribe<IConnectionManager, double>(this, "Active Hour Changed");
            MessagingCenter.Unsubscribe<IConnectionManager, double>(this, "Active Voltage Changed");
            // Does synchronous work but returns a completed task, so callers can await it like the
            // other lifecycle calls.
            return Task.CompletedTask;
        }

        private async Task MaintenanceItemSelected(SelectedItemChangedEventArgs e)
        {
            // Ignores a null or non-record item, such as the one raised when the selection is
            // cleared below.
            if (!(e?.SelectedItem is MyMaintenanceRecords record))
                return;
            // Clearing the bound selection lets the same item be tapped again.
            SelectedMaintenanceRecord = null;
            // The details page gets a new collection over the same records, together with the
            // tapped record and the current hour count.
            await NavigationService.CurrentNavigation.PushAsync(new MaintenanceDetailsPage(new ObservableCollection<MyMaintenanceRecords>(_items), record, ActiveHourCount));
        }
    }
}
