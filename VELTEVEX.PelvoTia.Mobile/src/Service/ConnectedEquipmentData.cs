/*
 * Wraps one discovered BLE device, optionally paired with a saved MyEquipment entry, as a bindable
 * record of signal strength and of the hours and voltage read from its advertisement. The
 * constructor takes a snapshot from the device, and later scans feed UpdateData, whose private
 * setters raise PropertyChanged only when a value changes. Identity rests on DeviceId alone, so
 * equality and hashing treat two snapshots of the same device as one entry, letting a collection
 * find and refresh the existing item.
 */
using System;
using System.Linq;
using Plugin.BLE.Abstractions.Contracts;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Models;
using System.ComponentModel;
using VELTEVEX.PelvoTia.Mobile.Utility;
using System.Runtime.CompilerServices;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    public class ConnectedEquipmentData : IConnectedEquipmentData, IEquatable<ConnectedEquipmentData>, IEquatable<IConnectedEquipmentData>, INotifyPropertyChanged
    {
        #region private members
        private int _rssi;
        private double? _voltage;
        private double? _hours;
        #endregion

        #region public members

        public string MyEquipmentId { get; }
        public string MyEquipmentName { get; }
        public string DeviceName { get; }
        public Guid DeviceId { get; }
        public int Rssi
        {
            get { return _rssi; }
            private set
            {
                // Comparing before assigning keeps repeated scans with an unchanged reading from
                // raising PropertyChanged and redrawing bound views.
                if(_rssi != value)
                {
                    _rssi = value;
                    OnPropertyChanged(nameof(Rssi));
                }
            }
        }
        public double? Voltage
        {
            get { return _voltage; }
            private set
            {
                if(_voltage != value)
                {
                    _voltage = value;
                    OnPropertyChanged(nameof(Voltage));
                }
            }
        }
        public double? Hours
        {
            get { return _hours; }
            private set
            {
                if(_hours != value)
                {
                    _hours = value;
                    OnPropertyChanged(nameof(Hours));
                }
            }
        }

        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public ConnectedEquipmentData(IDevice device, MyEquipment myEquipment)
        {
            // myEquipment may be null for a device not yet saved, which leaves both identifiers
            // null; device itself is used without a check.
            MyEquipmentId = myEquipment?.Id;
            MyEquipmentName = myEquipment?.Nickname;
            DeviceId = device.Id;
            DeviceName = device.Name;
            Rssi = device.Rssi;

            double? hours = null;
            double? voltage = null;

            // Only the first manufacturer-specific record is parsed; without one, Hours and
            // Voltage stay null.
            var data = device.AdvertisementRecords.FirstOrDefault(x => x.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ManufacturerSpecificData);
            if( data != null )
            {
                BleDataParser.ParseData(data.Data, out hours, out voltage);
            }

            Hours = hours;
            Voltage = voltage;
        }

        #region IEquatable
        public bool Equals(ConnectedEquipmentData other)
        {
            if(other == null)
                return false;

            if(ReferenceEquals(this, other))
                return true;

            // Only DeviceId is compared, so two instances with different Rssi or readings are
            // still equal.
            return this.DeviceId == other.DeviceId;
        }

        public bool Equals(IConnectedEquipmentData other)
        {
            if(other == null)
                return false;

            if(ReferenceEquals(this, other))
                return true;

            return this.DeviceId == other.DeviceId;
        }

        public override bool Equals(Object obj)
        {
            var other = obj as IConnectedEquipmentData;
            // A null obj, or one that is not IConnectedEquipmentData, fails the as cast and yields
            // false.
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashing the same DeviceId that Equals compares keeps equal instances in the same
            // hash bucket.
            return DeviceId.GetHashCode();
        }
        #endregion

        public void UpdateData(IConnectedEquipmentData updatedData)
        {
            // Rssi is always overwritten, but Hours and Voltage are copied only when present, so
            // an advertisement without manufacturer data keeps the last known readings instead of
            // clearing them.
            this.Rssi = updatedData.Rssi;

            if(updatedData.Hours.HasValue)
                this.Hours = updatedData.Hours;

            if(updatedData.Voltage.HasValue)
                this.Voltage = updatedData.Voltage;
        }
    }
}
