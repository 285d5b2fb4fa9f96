/*
 * Shows machines found by a Bluetooth scan and ties the tapped one to Equipment. Initialize
 * subscribes to discovery messages and starts the scan. When the scan ends with no device found,
 * while the page still listens and no connect has begun, troubleshooting opens; UnregisterEvents
 * stops listening and scanning. The flags _listening and _connecting are shared by these paths and
 * ConnectDevice. ConnectDevice saves an updated machine, hands an aftermarket one to offset hours,
 * or inserts a new one, and both save paths end in Finish.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Toasts;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.Views.Connection;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment
{
    /// <summary>
    /// Lists the machines a scan finds; tapping one connects it to the machine being added or
    /// updated. A scan that finds none leads to troubleshooting.
    /// </summary>
    public class BleConnectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Height of one row in the device list; ListViewHeightRequest is the count times this, so
        /// 3 devices give 180.
        /// </summary>
        private const int RowHeight = 60;

        private readonly IConnectionManager _connectionManager;
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly IUpgradeService _upgradeService;
        /// <summary>
        /// True between Initialize and UnregisterEvents; discovery callbacks and the no-device
        /// check act only while it holds.
        /// </summary>
        private bool _listening;
        /// <summary>
        /// Set by the first tap so that further taps are ignored; only Initialize resets it.
        /// </summary>
        private bool _connecting;

        public VELTEVEX.Connect.Mobile.Models.MyEquipment Equipment { get; set; }

        public bool IsAfterMarketBle { get; set; }

        public bool IsUpdate { get; set; }

        public ObservableCollection<IConnectedEquipmentData> DeviceList { get; } = new ObservableCollection<IConnectedEquipmentData>();

        public bool FoundTextVisible => DeviceList.Count > 0;

        public double ListViewHeightRequest => DeviceList.Count * RowHeight;

        public ICommand ConnectionButtonCommand { get; }

        public BleConnectionViewModel(IConnectionManager connectionManager, IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper, IUpgradeService upgradeService)
        {
            _connectionManager = connectionManager;
            _myEquipmentStore = myEquipmentStore;
            _activeEquipmentHelper = activeEquipmentHelper;
            _upgradeService = upgradeService;

            // Both computed properties depend on the count, so any change to the list raises both
            // again.
            DeviceList.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(FoundTextVisible));
                OnPropertyChanged(nameof(ListViewHeightRequest));
            };
            ConnectionButtonCommand = new Command<IConnectedEquipmentData>(async device => await ConnectDevice(device));
        }

        /// <summary>
        /// Scans afresh; when the scan ends with nothing found, troubleshooting opens.
        /// </summary>
        public async Task Initialize()
        {
            // Clears a flag left set by an earlier connect so that a fresh visit accepts taps
            // again.
            _connecting = false;
            DeviceList.Clear();
            // Additions run on the main thread because the list is bound to the view, and a device
            // already listed is not added twice.
            MessagingCenter.Subscribe<IConnectionManager, IConnectedEquipmentData>(this, "EQUIPMENT_DISCOVERED", (sender, device) =>
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Checked inside the queued action because UnregisterEvents may run between
                    // queueing and running.
                    if (_listening && !DeviceList.Contains(device))
                        DeviceList.Add(device);
                }));
            _listening = true;

            await _connectionManager.StartScan();

            // Reached when StartScan returns; a tap during the scan, or leaving the page, keeps
            // troubleshooting from opening.
            if (_listening && !_connecting && DeviceList.Count == 0)
                await NavigationService.CurrentNavigation.PushAsync(new TroubleshootingPage(Equipment, IsAfterMarketBle, IsUpdate));
        }

        public void UnregisterEvents()
        {
            // Cleared first so that callbacks still queued and the check after StartScan do
            // nothing.
            _listening = false;
            MessagingCenter.Unsubscribe<IConnectionManager, IConnectedEquipmentData>(this, "EQUIPMENT_DISCOVERED");
            _connectionManager.StopScan();
        }

        private async Task ConnectDevice(IConnectedEquipmentData device)
        {
            if (device == null || _connecting)
                return;
            // Set before the first await so that a second tap during StopScan returns at the
            // guard.
            _connecting = true;
            await _connectionManager.StopScan();

            // The hours the machine sent count from its module; hours from before it come by hand.
            Equipment.DeviceId = device.DeviceId.ToString();
            Equipment.HasConnected = true;
            // Without reported hours the stored HoursRun is kept.
            if (device.Hours.HasValue)
                Equipment.HoursRun = device.Hours.Value;

            if (IsUpdate)
            {
                ShowLoadingDialog();
                await _myEquipmentStore.UpdateAsync(Equipment);
                // Sent after the save and before the machine is made active and connected.
                MessagingCenter.Send(this, "Clear Alerts", Equipment.Id);
                await _activeEquipmentHelper.Set(Equipment.Id);
                await _connectionManager.Connect();
                Finish("BleConn_Updated");
            }
            else if (IsAfterMarketBle)
            {
                // Nothing is saved here; the offset hours page continues with this Equipment, and
                // _connecting stays set until Initialize runs again.
                await NavigationService.CurrentNavigation.PushAsync(new OffsetHoursPage(Equipment));
            }
            else
            {
                ShowLoadingDialog();
                // A new machine gets a fresh id and both timestamps before it is inserted.
                Equipment.Id = Guid.NewGuid().ToString();
                Equipment.CreatedAt = DateTimeOffset.Now;
                Equipment.UpdatedAt = DateTimeOffset.Now;
                await _myEquipmentStore.InsertAsync(Equipment);
                if (Settings.LegacyUpgradeInProgress)
                {
                    // The upgrade completes when no record import is wanted or when the import
                    // returns true; an import that returns false leaves it in progress.
                    if (!Settings.LegacyUpgradeImportMaintenanceRecords || await _upgradeService.ImportLegacyMaintenanceRecords(Equipment))
                        await _upgradeService.Complete();
                }
                // Making it active once its records are in connects it (ConnectionManager hears "Active Equipment Changed").
                await _activeEquipmentHelper.Set(Equipment.Id);
                Finish("BleConn_Created");
            }
        }

        private void Finish(string messageKey)
        {
            // Refreshes the menu, closes the loading dialog, shows the success toast for the given
            // key and returns to the home menu.
            NavigationService.RefreshNav();
            HideLoadingDialog();
            DisplayToast(ToastNotificationType.Success, Globalization.Translate("Common_Success"), Globalization.Translate(messageKey));
            NavigationService.NavigateMenu(MenuType.Home);
        }
    }
}
