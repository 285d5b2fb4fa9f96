/*
 * Drives the app on a simulated phone to add a machine over Bluetooth, then checks what is stored
 * and what is shown. Each test instance points the static HostSettings.BleDevicesFile at its own
 * devices.json, whose contents InRange writes, and Dispose puts the shared settings back.
 * ScanForMachine, also used by DashboardReadingsTests, walks from My Equipment to the scan. The
 * first test reads the hours twice: once when adding the machine, and again after an app restart
 * on the same data and backend folders. The second test gives an empty file and expects the
 * troubleshooting path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Plugin.BLE;
using StandIn;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.Connection;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// A machine is added over Bluetooth from the simulated machines in range, and its hours are read.
    /// </summary>
    public class BluetoothTests : IDisposable
    {
        /// <summary>
        /// The id the simulated machine advertises; the first test expects it to be stored as the
        /// machine's DeviceId.
        /// </summary>
        const string DeviceId = "3f2a6c1e-8b47-4d2a-9e51-0c7d1b2a4e01";
        /// <summary>
        /// A fresh folder for each test instance, so no two tests share a devices file.
        /// </summary>
        readonly string _devices = Path.Combine(SignedInPhone.NewFolder(), "devices.json");

        public BluetoothTests()
        {
            // HostSettings is static, so every phone started in the test sees this file until
            // Dispose clears it.
            HostSettings.BleDevicesFile = _devices;
        }

        public void Dispose()
        {
            HostSettings.BleDevicesFile = null;
            // The adapter is shared across tests, so this restores the timeout that
            // AScanThatFindsNothingLeadsToTroubleshooting lowers to 1000.
            CrossBluetoothLE.Current.Adapter.ScanTimeout = 10000;
        }

        void InRange(double hours) => InRange(_devices, hours, 12.6);

        /// <summary>Writes the Bluetooth machines' file: the one simulated machine in range, with these readings.</summary>
        internal static void InRange(string file, double hours, double voltage)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            // The invariant culture keeps the decimal point a dot, so 37.5 is written as 37.5 and
            // not as 37,5, which would not be valid JSON.
            File.WriteAllText(file, "[{\"name\":\"PT Hour Meter 4021\",\"id\":\"" + DeviceId + "\",\"rssi\":-58,\"hours\":" + hours.ToString(culture) + ",\"voltage\":" + voltage.ToString(culture) + "}]");
        }

        /// <summary>From My Equipment: setup by serial number, "Yes" to the Bluetooth kit, Connect on the checklist.</summary>
        internal static void ScanForMachine(Phone phone)
        {
            phone.Do("tap Add Equipment");
            phone.WaitFor("entry: (Serial number)");
            phone.Do("type 6 PT21000101");
            phone.Do("type 14 Front lawn");
            phone.Do("tap Add Equipment");
            // The second Add Equipment tap submits the serial number and nickname, and answering
            // Yes takes the Bluetooth path.
            phone.WaitFor("Bluetooth kit");
            phone.Do("tap Yes");
            phone.WaitFor("Searching for equipment");
            phone.Do("tap Connect");
        }

        [Fact]
        public async Task ConnectingASimulatedMachineStoresTheHoursItsBytesCarry()
        {
            InRange(37.5);
            string data = SignedInPhone.NewFolder(), backend = SignedInPhone.NewFolder();
            using (var phone = SignedInPhone.Start("alice", data, backend))
            {
                ScanForMachine(phone);
                phone.WaitFor("row: PT Hour Meter 4021");
                // The row's button is the machine: tapping it runs the page's command with the row's item.
                phone.Do("tap link: PT Hour Meter 4021");
                phone.WaitFor("Starting Hours");
                // Tapping the found machine opens the starting-hours page.
                Assert.IsType<OffsetHoursPage>(phone.CurrentPage);
                // Two plus taps set the starting hours to 2, which the store keeps as BaseHours.
                phone.Do("tap plus.png");
                phone.Do("tap plus.png");
                phone.Do("tap Add Equipment");
                phone.WaitFor("Equipment added.");

                var store = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>());
                var machine = (await store.GetItemsAsync()).Single();
                Assert.Equal(DeviceId, machine.DeviceId);
                Assert.True(machine.HasConnected);
                // HoursRun is the 37.5 from the machine's file, kept apart from the 2 base hours.
                Assert.Equal(37.5, machine.HoursRun);
                Assert.Equal(2, machine.BaseHours);

                Assert.Empty(phone.Errors);
            }

            // After a restart the dashboard connects the machine and shows the hours its meter reads now.
            InRange(41.25);
            // Starting the app again on the same data and backend folders stands for a restart, so
            // the stored machine is reloaded rather than added again.
            using (var phone = Phone.StartApp(data, backend))
            {
                // Reads the dashboard's count on the phone's thread; it is null while another
                // page, or a page with another view model, is current.
                double? Shown() => phone.Run(() => (phone.CurrentPage?.BindingContext as EquipmentDashboardViewModel)?.ActiveHourCount);
                // Polls every 100 ms for up to 20 seconds, because the dashboard connects to the
                // machine and reads its meter in the background.
                for (var end = DateTime.UtcNow.AddSeconds(20); Shown() != 43.25 && DateTime.UtcNow < end;)
                    await Task.Delay(100);
                // 43.25 is the meter's new 41.25 plus the 2 base hours set before the restart.
                Assert.Equal(43.25, Shown());
                Assert.True(phone.Run(() => Resolver.Resolve<IConnectionManager>()).ActiveEquipmentConnected);
                var store = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>());
                // Only the meter reading is stored as HoursRun; the base hours are added only in
                // the count shown.
                Assert.Equal(41.25, (await store.GetItemsAsync()).Single().HoursRun);
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void AScanThatFindsNothingLeadsToTroubleshooting()
        {
            // An empty file leaves no machine in range.
            File.WriteAllText(_devices, "");
            // Shortens the scan to one second so the failure comes quickly; Dispose restores the
            // timeout.
            CrossBluetoothLE.Current.Adapter.ScanTimeout = 1000;
            using (var phone = SignedInPhone.Start())
            {
                ScanForMachine(phone);

                phone.WaitFor("Could not connect");
                Assert.IsType<TroubleshootingPage>(phone.CurrentPage);
                // Answering No on the troubleshooting page falls back to entering the hours by
                // hand.
                phone.Do("tap No");
                phone.WaitFor("How many hours");
                Assert.IsType<ManualConnectionPage>(phone.CurrentPage);
            }
        }
    }
}
