// Part of the Plugin.BLE stand-in: a simulated machine's hour meter. Its advertisements carry the
// local name and a manufacturer record whose last four bytes are one reading, hours and voltage in
// turn; its one service has an hours and a voltage characteristic with the same four bytes. A reading
// is a tag hex digit (C hours, B volts) and seven decimal digits of the value times 100, packed two
// digits a byte: 1234.56 hours is C0 12 34 56, 12.6 volts is B0 00 12 60.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public class Device : IDevice
    {
        public static readonly Guid HourMeterService = Guid.Parse("0000fff0-0000-1000-8000-00805f9b34fb");
        public static readonly Guid HoursCharacteristic = Guid.Parse("0000fff1-0000-1000-8000-00805f9b34fb");
        public static readonly Guid VoltageCharacteristic = Guid.Parse("0000fff2-0000-1000-8000-00805f9b34fb");
        /// <summary>The company id in front of the manufacturer data (0xFFFF: none assigned).</summary>
        static readonly byte[] CompanyId = { 0xFF, 0xFF };

        int advertisements;

        public Device(Guid id)
        {
            Id = id;
            AdvertisementRecords = new List<AdvertisementRecord>();
        }

        internal SimulatedMachine Entry { get; set; }

        public Guid Id { get; }
        public string Name => Entry.Name;
        public int Rssi => Entry.Rssi;
        public DeviceState State { get; internal set; }
        public IList<AdvertisementRecord> AdvertisementRecords { get; private set; }

        /// <summary>Makes the next advertisement: the name and the hours, then the name and the voltage.</summary>
        internal void Advertise()
        {
            var records = new List<AdvertisementRecord>
            {
                new AdvertisementRecord(AdvertisementRecordType.Flags, new byte[] { 0x06 }),
                new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(Name ?? ""))
            };
            byte[] reading = advertisements++ % 2 == 0 ? Reading('C', Entry.Hours) ?? Reading('B', Entry.Voltage)
                                                       : Reading('B', Entry.Voltage) ?? Reading('C', Entry.Hours);
            if (reading != null)
                records.Add(new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, CompanyId.Concat(reading).ToArray()));
            AdvertisementRecords = records;
        }

        internal static byte[] Reading(char tag, double? value)
        {
            if (value == null)
                return null;
            long hundredths = Math.Max(0, Math.Min(9999999, (long)Math.Round(value.Value * 100)));
            return Convert.FromHexString(tag + hundredths.ToString("D7", CultureInfo.InvariantCulture));
        }

        public Task<IList<IService>> GetServicesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.FromResult<IList<IService>>(new List<IService> { new Service(this) });
        }

        public async Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await GetServicesAsync(cancellationToken)).FirstOrDefault(s => s.Id == id);
        }

        class Service : IService
        {
            public Service(Device device)
            {
                Device = device;
            }

            public Guid Id => HourMeterService;
            public string Name => "Hour meter";
            public IDevice Device { get; }

            public Task<IList<ICharacteristic>> GetCharacteristicsAsync()
            {
                return Task.FromResult<IList<ICharacteristic>>(new List<ICharacteristic>
                {
                    new Characteristic(this, HoursCharacteristic, "Hours", 'C'),
                    new Characteristic(this, VoltageCharacteristic, "Voltage", 'B')
                });
            }

            public async Task<ICharacteristic> GetCharacteristicAsync(Guid id)
            {
                return (await GetCharacteristicsAsync()).FirstOrDefault(c => c.Id == id);
            }
        }

        class Characteristic : ICharacteristic
        {
            readonly char tag;

            public Characteristic(IService service, Guid id, string name, char tag)
            {
                Service = service;
                Id = id;
                Name = name;
                this.tag = tag;
            }

            public Guid Id { get; }
            public string Name { get; }
            public byte[] Value { get; private set; }
            public IService Service { get; }

            public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default(CancellationToken))
            {
                var device = (Device)Service.Device;
                var machine = SimulatedMachine.Load().FirstOrDefault(m => m.Id == device.Id);
                if (device.State != DeviceState.Connected || machine == null)
                    throw new DeviceConnectionException(device.Id, device.Name, "The device is not connected.");
                device.Entry = machine;
                Value = Reading(tag, tag == 'C' ? device.Entry.Hours : device.Entry.Voltage) ?? new byte[0];
                return Task.FromResult(Value);
            }
        }
    }
}
