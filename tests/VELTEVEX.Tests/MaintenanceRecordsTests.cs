/*
 * Drives the maintenance screens of a signed-in phone and checks both the screen text and the
 * stored records. StartWithMachine writes one machine and its records straight into the stores and
 * marks the machine active. It can also quit and restart the app on the same data and backend
 * folders. Each test then reaches the record list or a maintenance's details through the menu or a
 * dashboard alert. It covers newest-first listing with a type filter, the slide-to-reset with its
 * confirmation, refused and accepted edits, and deletion. The tests check that each cancel path
 * leaves the store unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The maintenance log, its filter, a maintenance's details and reset, editing and deleting a record.</summary>
    public class MaintenanceRecordsTests
    {
        /// <summary>Starts the phone signed in (alice) with an active PT21 at the given hours and one record per (type, hours, days ago).</summary>
        internal static (Phone phone, MyEquipment machine) StartWithMachine(double hours, params (string type, double hours, int daysAgo)[] records)
            => StartWithMachine(false, hours, records);

        /// <summary>As above; with restart, the app is then quit and started again on the same folders.</summary>
        internal static (Phone phone, MyEquipment machine) StartWithMachine(bool restart, double hours, params (string type, double hours, int daysAgo)[] records)
        {
            // Fresh folders for app data and backend, kept in locals so the restart branch can
            // start the app again on the same stored state.
            string data = SignedInPhone.NewFolder(), backend = SignedInPhone.NewFolder();
            var phone = SignedInPhone.Start("alice", data, backend);
            var machine = new MyEquipment { Id = Guid.NewGuid().ToString(), UserProfileId = "sid:alice", EquipmentId = "eq-pt21", Nickname = "Front lawn", SerialNumber = "PT21000101", ModelNumber = "PT21-4150", HoursRun = hours, CreatedAt = DateTimeOffset.Now, UpdatedAt = DateTimeOffset.Now };
            // The stores are async; Task.Run plus Wait blocks until the machine, every record and
            // the active setting are written, so the phone's idle wait and any restart see all of
            // them.
            Task.Run(async () =>
            {
                // The machine is inserted before its records, which all carry its Id as
                // MyEquipmentId.
                await Resolver.Resolve<IMyEquipmentStore>().InsertAsync(machine);
                // Each tuple becomes one record; for example ("blades", 30, 2) gives type
                // "eq-pt21-blades" at 30 hours, dated two days before now, with description
                // "blades at 30".
                foreach (var (type, at, daysAgo) in records)
                    await Resolver.Resolve<IMyMaintenanceRecordsStore>().InsertAsync(new MyMaintenanceRecords
                    {
                        Id = Guid.NewGuid().ToString(), MyEquipmentId = machine.Id, MaintenanceTypeId = "eq-pt21-" + type, HoursRecorded = at,
                        DateEntered = DateTimeOffset.Now.AddDays(-daysAgo), Description = type + " at " + at
                    });
                // The machine is made active only after its records are stored.
                await Resolver.Resolve<IActiveEquipmentHelper>().Set(machine.Id);
            }).Wait();
            // Lets the app settle on the new data before returning or restarting.
            phone.WaitIdle();
            if (restart)
            {
                // Disposing quits the first app instance; StartApp then opens the same folders, so
                // the machine and its records come back only from storage.
                phone.Dispose();
                phone = Phone.StartApp(data, backend);
            }
            return (phone, machine);
        }

        /// <summary>
        /// Goes straight to a menu destination through the navigation service inside phone.Run,
        /// instead of tapping through the side menu.
        /// </summary>
        static void Open(Phone phone, MenuType menu) => phone.Run(() => Resolver.Resolve<INavigationService>().NavigateMenu(menu));

        /// <summary>
        /// Reads the stored records for the machine directly, so assertions check persistence and
        /// not just the screen; Result blocks until the async query returns.
        /// </summary>
        static MyMaintenanceRecords[] StoredRecords(MyEquipment machine)
            => Task.Run(() => Resolver.Resolve<IMyMaintenanceRecordsStore>().GetItemsByMyEquipmentIdAsync(machine.Id)).Result.ToArray();

        [Fact]
        public void RecordsListShowsTheMachinesRecordsNewestFirstAndFiltersByType()
        {
            // Records are inserted oldest first (20, 2 and 1 days ago), so the expected order 55,
            // 30, 5 shows that the list reverses them to newest first.
            var (phone, _) = StartWithMachine(60, ("oilchange", 5, 20), ("blades", 30, 2), ("oilchange", 55, 1));
            using (phone)
            {
                // Dismisses the prompt that comes up on start before navigating.
                phone.Do("answer Cancel");
                Open(phone, MenuType.MaintenanceRecords);
                // Waiting for "Blades" ensures the list has loaded; only lines tagged "row:" are
                // list rows.
                var rows = phone.WaitFor("Blades").Split('\n').Where(l => l.Contains("row:")).ToArray();
                Assert.Equal(3, rows.Length);
                Assert.Contains("Oil Change | 55", rows[0]);
                Assert.Contains("Blades | 30", rows[1]);
                // The trailing space keeps "Oil Change | 5" from also matching the 55-hour row.
                Assert.Contains("Oil Change | 5 ", rows[2]);

                // The filter's choice panel replaces the list, so the 55-hour row must be absent
                // while it is up.
                phone.Do("tap All");
                var panel = phone.Screen();
                Assert.DoesNotContain("row: Oil Change | 55", panel);
                phone.Do("tap Blades");
                rows = phone.Screen().Split('\n').Where(l => l.Contains("row:")).ToArray();
                // Exactly one row survives the Blades filter; from "row:" onward it must read
                // type, hours, unit and the date two days ago in MM/dd/yyyy.
                Assert.Equal("row: Blades | 30 | hrs | " + DateTimeOffset.Now.AddDays(-2).ToString("MM/dd/yyyy"), rows.Single().Substring(rows.Single().IndexOf("row:")).Trim());
                // The filter link now names the chosen type.
                Assert.Contains("link: Blades", phone.Screen());
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void SlidingTheResetRecordsTheMaintenanceAtTheCurrentHoursAndClearsItsAlert()
        {
            // After a restart, as the alert service then holds no cached machine.
            var (phone, machine) = StartWithMachine(true, 30, ("oilchange", 5, 20), ("blades", 10, 5));
            using (phone)
            {
                // Only the air filter (due at 25) is due; its dashboard item opens its details.
                phone.WaitFor("AIR FILTER");
                // The air filter has no seeded record, so at 30 hours it is past its first due
                // point of 25.
                phone.Do("tap AIR FILTER");
                Assert.Contains("Due at 25 hrs", phone.WaitFor("Air Filter"));
                Assert.IsType<MaintenanceDetailsPage>(phone.CurrentPage);

                // Cast to the concrete service to read EquipmentAlertInfoMapping, which is keyed
                // by machine Id.
                var alerts = phone.Run(() => (MaintenanceAlertService)Resolver.Resolve<IMaintenanceAlertService>());
                // Before the reset, this machine's alert list holds an air filter entry.
                Assert.Contains(alerts.EquipmentAlertInfoMapping[machine.Id], a => a.CurrentRecord.MaintenanceTypeId == "eq-pt21-airfilter");

                // Sliding does not record anything yet; it first raises the confirmation that OK
                // then accepts.
                Assert.Contains("Mark this maintenance as done", phone.Do("slide slider"));
                var screen = phone.Do("answer OK");

                Assert.Contains("Maintenance recorded.", screen);
                // Done at the current 30 hours, the next due point moves from 25 to 55, which is
                // 30 plus the same 25-hour interval.
                Assert.Contains("Last done at 30 hrs", screen);
                Assert.Contains("Due at 55 hrs", screen);
                // Single proves exactly one air filter record was written, at the machine's 30
                // hours.
                var stored = StoredRecords(machine).Single(r => r.MaintenanceTypeId == "eq-pt21-airfilter");
                Assert.Equal(machine.Id, stored.MyEquipmentId);
                Assert.Equal(30, stored.HoursRecorded);
                // The reset removes the air filter entry from the alert mapping.
                Assert.DoesNotContain(alerts.EquipmentAlertInfoMapping[machine.Id], a => a.CurrentRecord.MaintenanceTypeId == "eq-pt21-airfilter");
                // The slider is back at 0 after the reset.
                Assert.Equal(0, phone.Run(() => FindSlider(phone.CurrentPage).Value));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void CancellingTheResetRecordsNothing()
        {
            // Same seed without a restart; here the start alert is answered with View, which opens
            // the air filter details.
            var (phone, machine) = StartWithMachine(30, ("oilchange", 5, 20), ("blades", 10, 5));
            using (phone)
            {
                phone.WaitFor("air filter");
                phone.Do("answer View");
                phone.WaitFor("Air Filter");
                // Sets the slider to its maximum in code instead of with a slide command; the test
                // then answers Cancel to the confirmation that follows.
                phone.Run(() => { var slider = FindSlider(phone.CurrentPage); slider.Value = slider.Maximum; });
                phone.Do("answer Cancel");

                // Still only the two seeded records, and the due point is unchanged.
                Assert.Equal(2, StoredRecords(machine).Length);
                Assert.Contains("Due at 25 hrs", phone.Screen());
            }
        }

        /// <summary>
        /// Finds the page's SliderReset among its visible elements; Single throws if there is none
        /// or more than one.
        /// </summary>
        static SliderReset FindSlider(Page page) => Xamarin.Forms.Platform.Android.FormsApplicationActivity.VisibleElements(page).OfType<SliderReset>().Single();

        [Fact]
        public void AnEmptyEditIsRefusedAndTheRecordKeepsItsText()
        {
            // Both records are at 5 hours from one day ago, so the test picks the blades record by
            // its row text.
            var (phone, machine) = StartWithMachine(10, ("blades", 5, 1), ("oilchange", 5, 1));
            using (phone)
            {
                Open(phone, MenuType.MaintenanceRecords);
                phone.WaitFor("Blades");
                phone.Do("tap row: Blades");
                Assert.IsType<EditMaintenanceRecordPage>(phone.CurrentPage);
                // The editor shows the seeded description in quotes.
                Assert.Contains("\"blades at 5\"", phone.Screen());

                // Typing with no text leaves the editor empty.
                phone.Do("type editor");
                var screen = phone.Do("tap Update Record");

                Assert.Contains("Please enter a description.", screen);
                Assert.IsType<EditMaintenanceRecordPage>(phone.CurrentPage);
                // The refused update left the stored description as seeded.
                Assert.Equal("blades at 5", StoredRecords(machine).Single(r => r.MaintenanceTypeId == "eq-pt21-blades").Description);

                phone.Do("type editor sharpened both blades");
                screen = phone.Do("tap Update Record");
                Assert.Contains("Maintenance record updated.", screen);
                Assert.Equal("sharpened both blades", StoredRecords(machine).Single(r => r.MaintenanceTypeId == "eq-pt21-blades").Description);
            }
        }

        [Fact]
        public void DeleteAfterConfirmationRemovesTheRecordFromTheStoreAndTheList()
        {
            var (phone, machine) = StartWithMachine(10, ("blades", 5, 1), ("oilchange", 2, 3));
            using (phone)
            {
                Open(phone, MenuType.MaintenanceRecords);
                phone.WaitFor("Blades");
                // Cancel on the delete confirmation must keep both records.
                phone.Do("tap row: Oil Change");
                phone.Do("tap Delete Record");
                phone.Do("answer Cancel");
                Assert.Equal(2, StoredRecords(machine).Length);

                phone.Do("tap Delete Record");
                var screen = phone.Do("answer OK");

                Assert.Contains("Maintenance record deleted.", screen);
                // After deleting, the app returns to the list, which no longer has an oil change
                // row, and the store keeps only the blades record.
                Assert.IsType<MaintenanceRecordsPage>(phone.CurrentPage);
                Assert.DoesNotContain("Oil Change |", screen);
                Assert.Equal("eq-pt21-blades", StoredRecords(machine).Single().MaintenanceTypeId);
            }
        }
    }
}
