/*
 * Adds the simulated Bluetooth machine through the BluetoothTests helpers, then changes its
 * readings in the devices file and checks that the dashboard rows, the hours label and the
 * oil-change alert follow. The constructor sets the static devices file and Dispose clears it.
 */
using System;
using System.IO;
using StandIn;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The dashboard shows what the connected machine reports now: its battery voltage and its hours.</summary>
    public class DashboardReadingsTests : IDisposable
    {
        readonly string _devices = Path.Combine(SignedInPhone.NewFolder(), "devices.json");

        public DashboardReadingsTests()
        {
            HostSettings.BleDevicesFile = _devices;
        }

        public void Dispose()
        {
            HostSettings.BleDevicesFile = null;
        }

        [Fact]
        public void NewReadingsOfTheConnectedMachineReachTheDashboardAndItsAlerts()
        {
            BluetoothTests.InRange(_devices, 37.5, 12.6);
            using (var phone = SignedInPhone.Start())
            {
                BluetoothTests.ScanForMachine(phone);
                phone.WaitFor("row: PT Hour Meter 4021");
                phone.Do("tap link: PT Hour Meter 4021");
                phone.WaitFor("Starting Hours");
                phone.Do("tap Add Equipment");
                // Rows spell a value digit by digit, so 12.6 V reads "012 | . | 6".
                Assert.Contains("row: BATTERY | 012 | . | 6 | V", phone.WaitFor("You have 3 maintenance items due."));
                // Cancel closes the alert about the three items that are due.
                phone.Do("answer Cancel");

                phone.Do("tap OIL CHANGE");
                phone.WaitFor("Due at 5 hrs");
                phone.Do("slide slider");
                Assert.Contains("Due at 87.5 hrs", phone.Do("answer OK"));
                // The slider moved the oil change to 87.5 hrs, and 87.5 − 37.5 leaves the 50.0 hrs
                // shown.
                Assert.Contains("row: OIL CHANGE | 050 | . | 0 | hrs | 50.0 hrs", phone.Do("back"));

                // The machine runs on while the app shows another page.
                BluetoothTests.InRange(_devices, 90, 11.9);
                // Opening the machine's page and going back returns to the dashboard, which then
                // shows the new readings.
                phone.Do("tap Front lawn");
                phone.WaitFor("Delete Equipment");
                phone.Do("back");
                var screen = phone.WaitFor("Your engine oil is due for a change.");
                // 90 hours is shown as 0090; being past 87.5, the oil change drops to 0.0 hrs and
                // raises its alert.
                Assert.Contains("label: 0090", screen);
                Assert.Contains("row: OIL CHANGE | 000 | . | 0 | hrs | 0.0 hrs", screen);
                // 11.9 V reads "011 | . | 9".
                Assert.Contains("row: BATTERY | 011 | . | 9 | V", screen);
                Assert.Empty(phone.Errors);
            }
        }
    }
}
