/*
 * Names, IDs and signal strength of one connected device, with nullable hours and voltage;
 * UpdateData takes another instance of the same contract.
 */
using System;

namespace VELTEVEX.Connect.Mobile.Service {
    public interface IConnectedEquipmentData {
        string MyEquipmentId { get; }
        string MyEquipmentName { get; }
        string DeviceName { get; }
        Guid DeviceId { get; }
        int Rssi { get; }
        double? Hours { get; }
        double? Voltage { get; }
        void UpdateData(IConnectedEquipmentData updatedData);
    }
}
