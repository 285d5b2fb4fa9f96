/*
 * Opens a machine's profile from the dashboard on a signed-in phone and checks four behaviours:
 * nickname validation and saving, switching a machine from Bluetooth-counted hours to hours
 * entered by hand, a taken photo copied into the data folder and shown on a second phone that
 * shares the backend folder, and deletion removing machines and their records while moving the
 * active machine. Results are read back from IMyEquipmentStore as well as from the screen. The
 * photo test sets the global HostSettings.PhotoFile and clears it in finally.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The equipment profile: nickname, picture, delete.</summary>
    public class EquipmentProfileTests
    {
        /// <summary>
        /// Runs the store lookup inside phone.Run and blocks on its result. The delete test expects
        /// null once the machine is gone.
        /// </summary>
        static MyEquipment Stored(AndroidHost.Phone phone, string id) =>
            phone.Run(() => Resolver.Resolve<IMyEquipmentStore>().GetItemAsync(id)).GetAwaiter().GetResult();

        /// <summary>
        /// Finds the first line containing ". entry: " and returns the trimmed text before its
        /// first dot, so "  4. entry: Front lawn" gives "4". First throws when no entry is shown.
        /// </summary>
        static string EntryNumber(string screen) => screen.Split('\n').First(l => l.Contains(". entry: ")).Trim().Split('.')[0];

        [Fact]
        public void EmptyNicknameShowsTheErrorAndANewOneIsStored()
        {
            using (var phone = SignedInPhone.Start())
            {
                var machine = DashboardTests.AddActiveMachine(phone, "eq-pt21", "Front lawn", 3);
                var screen = phone.Do("tap Front lawn");
                Assert.IsType<EquipmentProfilePage>(phone.CurrentPage);

                // Only the separator follows the entry's number, so the nickname typed is blank.
                phone.Do("type " + EntryNumber(screen) + " ");
                screen = phone.Do("tap Update Profile");
                Assert.Contains("label: Please enter a nickname.", screen);
                // A rejected update leaves the stored nickname unchanged.
                Assert.Equal("Front lawn", Stored(phone, machine.Id).Nickname);

                // The entry number is taken from the latest screen, which shows the error, and not
                // from the first one.
                phone.Do("type " + EntryNumber(screen) + " Back lawn");
                screen = phone.Do("tap Update Profile");
                Assert.Contains("Equipment profile updated.", screen);
                Assert.DoesNotContain("Please enter a nickname.", screen);
                Assert.Equal("Back lawn", Stored(phone, machine.Id).Nickname);
            }
        }

        [Fact]
        public void MachineCountedOverBluetoothConvertsToHoursByHandKeepingItsTotal()
        {
            using (var phone = SignedInPhone.Start())
            {
                var machine = DashboardTests.AddActiveMachine(phone, "eq-pt21", "Front lawn", 2);
                // Marks the machine as counted over Bluetooth with 10 counted hours, then saves it
                // through the store before the profile is opened, so the page reads these values.
                machine.HoursRun = 10;
                machine.HasConnected = true;
                phone.Run(() => Resolver.Resolve<IMyEquipmentStore>().UpdateAsync(machine)).GetAwaiter().GetResult();

                phone.Do("tap Front lawn");
                phone.Do("tap Track hours by hand");
                phone.WaitFor("Stop using Bluetooth and enter hours by hand for this equipment?");
                phone.Do("answer Confirm");
                // WaitFor returns the screen once the text appears.
                var screen = phone.WaitFor("total hours");

                Assert.Contains("This equipment now uses hours entered by hand.", screen);
                var stored = Stored(phone, machine.Id);
                Assert.False(stored.HasConnected);
                // The total before the switch, made of the counted 10 hours on top of the
                // machine's starting hours, moves into BaseHours, and the counter restarts at 0.
                Assert.Equal(12, stored.BaseHours);
                Assert.Equal(0, stored.HoursRun);
            }
        }

        [Fact]
        public void PhotoTakenIsSyncedAndShownFromItsCopyOnAnotherPhone()
        {
            // Both phones use this backend folder, so the second phone sees the first phone's
            // machine and photo.
            var backend = SignedInPhone.NewFolder();
            var photo = Path.Combine(SignedInPhone.NewFolder(), "mower.jpg");
            File.WriteAllBytes(photo, new byte[] { 7, 8, 9 });
            // Set so that answering "Take a new photo" picks up this three-byte file.
            HostSettings.PhotoFile = photo;
            try
            {
                string taken;
                using (var phone = SignedInPhone.Start(backendFolder: backend))
                {
                    DashboardTests.AddActiveMachine(phone, "eq-pt21", "Front lawn", 3);
                    phone.Do("tap Front lawn");
                    phone.Do("tap 1");
                    phone.Do("answer Take a new photo");
                    // The pattern yields null for any other binding context, which then fails
                    // StartsWith.
                    taken = phone.Run(() => ((EquipmentProfilePage)phone.CurrentPage).BindingContext is VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment.EquipmentProfileViewModel vm ? vm.ProfileImageSource : null);
                    // The photo shown is a copy under the data folder with the same bytes, not the
                    // original file.
                    Assert.StartsWith(HostSettings.DataFolder, taken);
                    Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(taken));
                }

                using (var other = SignedInPhone.Start(backendFolder: backend))
                {
                    other.Do("tap Front lawn");
                    var screen = other.WaitFor("Hours Run");
                    // Reads the second screen line and takes the text after "image: " (7
                    // characters) as the shown path.
                    var shown = screen.Split('\n')[1].Substring(screen.Split('\n')[1].IndexOf("image: ") + 7).Trim();
                    Assert.StartsWith(HostSettings.DataFolder, shown);
                    // The copy on the second phone keeps the file name of the first phone's copy.
                    Assert.Equal(Path.GetFileName(taken), Path.GetFileName(shown));
                    Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(shown));
                }
            }
            finally
            {
                HostSettings.PhotoFile = null;
            }
        }

        [Fact]
        public void DeletingRemovesTheMachineAndItsRecordsAndMovesTheActiveMachine()
        {
            using (var phone = SignedInPhone.Start())
            {
                var first = DashboardTests.AddActiveMachine(phone, "eq-pt21", "Front lawn", 3);
                var second = DashboardTests.AddActiveMachine(phone, "eq-rt42", "Tractor", 4, ("eq-rt42-10hour", 2));

                // Deletes the second machine first, so the active machine can move to the
                // remaining one, then deletes that one too.
                foreach (var machine in new[] { second, first })
                {
                    var profile = phone.Do("tap " + machine.Nickname);
                    // Passes the screen as the failure message if the profile did not open.
                    Assert.True(phone.CurrentPage is EquipmentProfilePage, profile);
                    phone.Run(() =>
                    {
                        var slider = FormsApplicationActivity.VisibleElements(phone.CurrentPage).OfType<SliderReset>().Single();
                        // Moving the slider to its maximum is what asks for the delete
                        // confirmation.
                        slider.Value = slider.Maximum;
                    });
                    phone.WaitFor("Delete this equipment and its maintenance records?");
                    phone.Do("answer OK");
                    phone.WaitFor("Equipment deleted.");
                    Assert.Null(Stored(phone, machine.Id));
                    if (machine == second)
                    {
                        // With one machine left, it becomes active and the dashboard shows it.
                        Assert.Equal(first.Id, phone.Run(() => Settings.ActiveEquipmentId));
                        phone.WaitFor("Front lawn");
                        Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                    }
                }

                // No maintenance records of either machine remain, and with no machines the active
                // id is an empty string and the equipment list is shown.
                var records = phone.Run(() => Resolver.Resolve<IMyMaintenanceRecordsStore>().GetItemsAsync()).GetAwaiter().GetResult();
                Assert.Empty(records);
                Assert.Equal("", phone.Run(() => Settings.ActiveEquipmentId));
                Assert.IsType<MyEquipmentPage>(phone.CurrentPage);
            }
        }
    }
}
