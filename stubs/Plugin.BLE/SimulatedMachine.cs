// Part of the Plugin.BLE stand-in: the simulated machines in range, read from the JSON file that
// HostSettings.BleDevicesFile names (an empty file: none in range), else from the list shipped here
// (BleDevices.json): [{ "name", "id" (a Guid), "rssi", "hours", "voltage" }], hours and voltage optional.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace Plugin.BLE
{
    public class SimulatedMachine
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public int Rssi { get; set; }
        public double? Hours { get; set; }
        public double? Voltage { get; set; }

        public static List<SimulatedMachine> Load()
        {
            string json;
            if (string.IsNullOrEmpty(HostSettings.BleDevicesFile))
            {
                using (var stream = typeof(SimulatedMachine).Assembly.GetManifestResourceStream("BleDevices.json"))
                using (var reader = new StreamReader(stream))
                    json = reader.ReadToEnd();
            }
            else
            {
                json = File.Exists(HostSettings.BleDevicesFile) ? File.ReadAllText(HostSettings.BleDevicesFile) : "";
            }
            if (string.IsNullOrWhiteSpace(json))
                return new List<SimulatedMachine>();
            return JsonSerializer.Deserialize<List<SimulatedMachine>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
