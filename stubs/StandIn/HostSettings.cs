// Stand-in support, not a replaced library: the settings that point a run of the stand-ins somewhere.
// They are environment variables, read here and nowhere else; tests set the properties directly.
using System;
using System.IO;

namespace StandIn
{
    public static class HostSettings
    {
        static string Home => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>VELTEVEX_DATA_DIR: the phone's app data folder (settings, local store, files).</summary>
        public static string DataFolder { get; set; } =
            Environment.GetEnvironmentVariable("VELTEVEX_DATA_DIR") ?? Path.Combine(Home, ".veltevex", "phone");

        /// <summary>VELTEVEX_BACKEND_DIR: where the in-process app backend keeps its tables.</summary>
        public static string BackendFolder { get; set; } =
            Environment.GetEnvironmentVariable("VELTEVEX_BACKEND_DIR") ?? Path.Combine(Home, ".veltevex", "backend");

        /// <summary>VELTEVEX_OFFLINE=1: the phone has no network.</summary>
        public static bool Offline { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_OFFLINE") == "1";

        /// <summary>VELTEVEX_BLE_DEVICES: a JSON file of the machines in Bluetooth range (an empty file: none);
        /// unset, the list shipped in stubs/Plugin.BLE.</summary>
        public static string BleDevicesFile { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_BLE_DEVICES");

        /// <summary>VELTEVEX_BLUETOOTH_OFF=1: the phone's Bluetooth is switched off.</summary>
        public static bool BluetoothOff { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_BLUETOOTH_OFF") == "1";

        /// <summary>VELTEVEX_USER: the user name that the sign-in stand-in signs in with by itself; unset, the user types one.</summary>
        public static string SignInUser { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_USER");

        /// <summary>VELTEVEX_SCAN: the code that the camera's barcode scan reads; unset, the scan is cancelled.</summary>
        public static string ScanResult { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_SCAN");

        /// <summary>VELTEVEX_PHOTO: the picture that the camera takes and the photo gallery hands; unset, there is no camera and no photo is chosen.</summary>
        public static string PhotoFile { get; set; } = Environment.GetEnvironmentVariable("VELTEVEX_PHOTO");

        public static string EnsureFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
