/*
 * Async connect and scan control, plus flags for connection, scanning, enabled and Bluetooth
 * state.
 */
using System.Threading.Tasks;

namespace VELTEVEX.Connect.Mobile.Service {
	public interface IConnectionManager {
		Task Connect();
		Task Disconnect();

		Task StartScan();
		Task StopScan();

		bool ActiveEquipmentConnected { get; }

		bool IsScanning { get; }

		bool IsEnabled { get; }

		bool IsBluetoothOn { get; }
	}
}
