using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// The Bluetooth connection to the active machine. A scan sends each machine it finds as
    /// "EQUIPMENT_DISCOVERED" and keeps its readings up to date; the connected machine's hours are
    /// stored and sent as "Active Hour Changed", its battery voltage as "Active Voltage Changed".
    /// Until a scan or connection has started, stopping and disconnecting have nothing to do.
    /// </summary>
    public class ConnectionManager : IConnectionManager
    {
        private readonly IBluetoothLE _bluetooth = CrossBluetoothLE.Current;
        private readonly IMyEquipmentStore _myEquipmentStore;
        private readonly IActiveEquipmentHelper _activeEquipmentHelper;
        private readonly List<ConnectedEquipmentData> _discovered = new List<ConnectedEquipmentData>();
        private List<MyEquipment> _myEquipment = new List<MyEquipment>();
        private IDevice _device;

        public bool ActiveEquipmentConnected => _device != null;

        public bool IsScanning => _bluetooth.Adapter.IsScanning;

        public bool IsEnabled => _bluetooth.IsAvailable;

        public bool IsBluetoothOn => _bluetooth.IsOn;

        public ConnectionManager(IMyEquipmentStore myEquipmentStore, IActiveEquipmentHelper activeEquipmentHelper)
        {
            _myEquipmentStore = myEquipmentStore;
            _activeEquipmentHelper = activeEquipmentHelper;

            // A machine that becomes active is connected when it has a Bluetooth module; the one
            // before is let go either way.
            MessagingCenter.Subscribe<IActiveEquipmentHelper>(this, "Active Equipment Changed", async sender => await Connect());
        }

        /// <summary>
        /// Connects to the active machine's Bluetooth module, if it has one in range, and reads its
        /// hours and voltage.
        /// </summary>
        public async Task Connect()
        {
            await Disconnect();
            var equipment = await _activeEquipmentHelper.GetActiveEquipmentAsync();
            Guid deviceId;
            if (!IsBluetoothOn || !Guid.TryParse(equipment?.DeviceId, out deviceId))
                return;

            try
            {
                _device = await _bluetooth.Adapter.ConnectToKnownDeviceAsync(deviceId);
                foreach (var service in await _device.GetServicesAsync())
                {
                    foreach (var characteristic in await service.GetCharacteristicsAsync())
                    {
                        double? hours, voltage;
                        BleDataParser.ParseData(await characteristic.ReadAsync(), out hours, out voltage);
                        if (hours.HasValue)
                            await UpdateActiveHours(equipment, hours.Value);
                        if (voltage.HasValue)
                            MessagingCenter.Send<IConnectionManager, double>(this, "Active Voltage Changed", voltage.Value);
                    }
                }
            }
            catch (DeviceConnectionException)
            {
                // Out of range or gone: the machine stays not connected.
                _device = null;
            }
        }

        public async Task Disconnect()
        {
            var device = _device;
            _device = null;
            if (device != null)
                await _bluetooth.Adapter.DisconnectDeviceAsync(device);
        }

        /// <summary>
        /// Scans until the scan times out or is stopped.
        /// </summary>
        public async Task StartScan()
        {
            if (!IsBluetoothOn || IsScanning)
                return;

            _myEquipment = (await _myEquipmentStore.GetItemsAsync()).ToList();
            _discovered.Clear();
            _bluetooth.Adapter.DeviceAdvertised += DeviceAdvertised;
            try
            {
                await _bluetooth.Adapter.StartScanningForDevicesAsync();
            }
            finally
            {
                _bluetooth.Adapter.DeviceAdvertised -= DeviceAdvertised;
            }
        }

        public Task StopScan()
        {
            return _bluetooth.Adapter.StopScanningForDevicesAsync();
        }

        private void DeviceAdvertised(object sender, DeviceEventArgs e)
        {
            var data = new ConnectedEquipmentData(e.Device, _myEquipment.FirstOrDefault(x => x.DeviceId == e.Device.Id.ToString()));
            var known = _discovered.FirstOrDefault(x => x.Equals(data));
            if (known != null)
            {
                known.UpdateData(data);
                return;
            }
            _discovered.Add(data);
            MessagingCenter.Send<IConnectionManager, IConnectedEquipmentData>(this, "EQUIPMENT_DISCOVERED", data);
        }

        private async Task UpdateActiveHours(MyEquipment equipment, double hours)
        {
            if (equipment.HoursRun != hours)
            {
                equipment.HoursRun = hours;
                await _myEquipmentStore.UpdateAsync(equipment);
            }
            MessagingCenter.Send<IConnectionManager, double>(this, "Active Hour Changed", equipment.TotalHoursRun);
        }
    }
}
