using System;
using System.Threading.Tasks;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    /// <summary>
    /// The Bluetooth connection to the active machine. Until a scan or connection has started,
    /// stopping and disconnecting have nothing to do.
    /// </summary>
    public class ConnectionManager : IConnectionManager
    {
        public bool ActiveEquipmentConnected { get; private set; }

        public bool IsScanning { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsBluetoothOn { get; private set; }

        public Task Connect()
        {
            throw new NotImplementedException();
        }

        public Task Disconnect()
        {
            ActiveEquipmentConnected = false;
            return Task.CompletedTask;
        }

        public Task StartScan()
        {
            throw new NotImplementedException();
        }

        public Task StopScan()
        {
            IsScanning = false;
            return Task.CompletedTask;
        }
    }
}
