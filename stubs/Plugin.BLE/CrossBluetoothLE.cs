// Stands in for Plugin.BLE's CrossBluetoothLE and its adapter: the phone's Bluetooth is not here, so
// the adapter finds the simulated machines listed in HostSettings.BleDevicesFile (see SimulatedMachine.cs)
// and raises their advertisements once a second while it scans.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using StandIn;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        static readonly BleImplementation implementation = new BleImplementation();

        public static IBluetoothLE Current => implementation;
    }

    public class BleImplementation : IBluetoothLE
    {
        /// <summary>
        /// Only On or Off is reported, taken from HostSettings, and IsAvailable is always true;
        /// Plugin.BLE reads the phone's adapter, which can also be Unavailable or TurningOn.
        /// </summary>
        public BluetoothState State => HostSettings.BluetoothOff ? BluetoothState.Off : BluetoothState.On;
        public bool IsAvailable => true;
        public bool IsOn => State == BluetoothState.On;
        public IAdapter Adapter { get; } = new Adapter();
    }

    public class Adapter : IAdapter
    {
        /// <summary>Milliseconds between two advertisements of a machine.</summary>
        public const int AdvertisementInterval = 1000;

        readonly Dictionary<Guid, Device> known = new Dictionary<Guid, Device>();
        readonly List<IDevice> discovered = new List<IDevice>();
        readonly List<IDevice> connected = new List<IDevice>();
        CancellationTokenSource scan;

        public bool IsScanning => scan != null;
        public int ScanTimeout { get; set; } = 10000;
        public IReadOnlyList<IDevice> DiscoveredDevices { get { lock (known) return discovered.ToList(); } }
        public IReadOnlyList<IDevice> ConnectedDevices { get { lock (known) return connected.ToList(); } }

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler ScanTimeoutElapsed;

        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (IsScanning)
                return;
            var stop = scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            lock (known) discovered.Clear();
            var timeout = DateTime.UtcNow.AddMilliseconds(ScanTimeout);
            try
            {
                while (!stop.IsCancellationRequested)
                {
                    // The timeout is checked once per pass, so a scan can outlast ScanTimeout by
                    // up to AdvertisementInterval. With ScanTimeout 2500, the checks fall near 0,
                    // 1000, 2000 and 3000 ms, and the scan ends near 3000, whereas Plugin.BLE
                    // stops at the timeout itself.
                    if (DateTime.UtcNow >= timeout)
                    {
                        ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
                        break;
                    }
                    foreach (var device in InRange())
                    {
                        if (serviceUuids != null && serviceUuids.Length > 0 && !serviceUuids.Contains(Device.HourMeterService))
                            continue;
                        if (deviceFilter != null && !deviceFilter(device))
                            continue;
                        device.Advertise();
                        bool isNew;
                        lock (known)
                        {
                            isNew = !discovered.Contains(device);
                            if (isNew)
                                discovered.Add(device);
                        }
                        DeviceAdvertised?.Invoke(this, new DeviceEventArgs { Device = device });
                        if (isNew)
                            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                    }
                    try
                    {
                        await Task.Delay(AdvertisementInterval, stop.Token);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            }
            finally
            {
                scan = null;
                stop.Dispose();
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            try
            {
                scan?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The stub connects at once, never passes through Connecting, and does not use the token.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!InRange().Contains(device))
                throw new DeviceConnectionException(device.Id, device.Name, "The device is not in range.");
            var d = (Device)device;
            d.State = DeviceState.Connected;
            lock (known)
            {
                if (!connected.Contains(d))
                    connected.Add(d);
            }
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = d });
            return Task.CompletedTask;
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, CancellationToken cancellationToken = default(CancellationToken))
        {
            var device = InRange().FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null)
                throw new DeviceConnectionException(deviceGuid, null, "The device is not in range.");
            await ConnectToDeviceAsync(device, cancellationToken);
            return device;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            var d = (Device)device;
            bool was;
            lock (known) was = connected.Remove(d);
            d.State = DeviceState.Disconnected;
            if (was)
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = d });
            return Task.CompletedTask;
        }

        /// <summary>The machines the list names now, as the same device objects from call to call;
        /// none while Bluetooth is off.</summary>
        List<Device> InRange()
        {
            if (HostSettings.BluetoothOff)
                return new List<Device>();
            var devices = new List<Device>();
            lock (known)
            {
                foreach (var entry in SimulatedMachine.Load())
                {
                    if (!known.TryGetValue(entry.Id, out var device))
                        known[entry.Id] = device = new Device(entry.Id);
                    device.Entry = entry;
                    devices.Add(device);
                }
            }
            return devices;
        }
    }
}
