using System.IO;
using System.Linq;
using AndroidHost;
using Badge.Plugin;
using SQLitePCL;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// A phone holding the legacy app's settings and database is offered the upgrade after
    /// sign-in, and imports (or abandons) the old machine's records.
    /// </summary>
    public class UpgradeTests
    {
        /// <summary>A data folder as the legacy app left it: its settings and maintenance.db (as the README makes them).</summary>
        static string LegacyDataFolder()
        {
            var folder = SignedInPhone.NewFolder();
            File.WriteAllText(Path.Combine(folder, "settings.json"),
                "{ \"deviceModel\": 1, \"deviceNick\": \"Back yard\", \"deviceSerial\": \"PT21000101\", \"deviceHours\": 42 }");
            using (var db = new SQLiteConnection(Path.Combine(folder, "maintenance.db"), SQLiteOpen.READWRITE))
            {
                foreach (var sql in new[]
                {
                    "CREATE TABLE MaintenanceItem (_id INTEGER PRIMARY KEY, Record TEXT, Time TEXT, Date TEXT, Expandable INTEGER, Editable INTEGER, MonitorId INTEGER)",
                    "INSERT INTO MaintenanceItem VALUES (1, 'Oil Change', '12 Hours', '2020-05-01', 0, 0, 1), (2, 'Air Filter', '20 Hours', '2020-06-01', 0, 0, 2),"
                    + " (3, 'Blades', '30 Hours', '2020-07-01', 0, 0, 3), (4, 'Battery', '31 Hours', '2020-07-02', 0, 0, 4),"
                    + " (5, 'Oil Change by hand', '35 Hours', '2020-08-01', 0, 1, 0), (6, '10 Hour Maintenance', '40 Hours', '2020-08-02', 0, 0, 5)"
                })
                    using (var statement = db.Prepare(sql))
                        statement.Step();
            }
            return folder;
        }

        /// <summary>From the upgrade page: the chosen button, then the machine added by hand with 50 hours, or over Bluetooth.</summary>
        static void CarryOver(Phone phone, string button, bool bluetooth = false)
        {
            phone.Do("tap " + button);
            phone.WaitFor("[Enter Manually]");
            if (bluetooth)
            {
                phone.Do("answer Connect");
                phone.WaitFor("Searching for equipment");
                phone.Do("tap Connect");
                phone.WaitFor("row: PT Hour Meter 4021");
                // The row's button is the machine: it runs the page's command with the row's item.
                phone.Run(() =>
                {
                    var viewModel = (BleConnectionViewModel)phone.CurrentPage.BindingContext;
                    viewModel.ConnectionButtonCommand.Execute(viewModel.DeviceList.First());
                });
                phone.WaitFor("Equipment added.");
                return;
            }
            phone.Do("answer Enter Manually");
            var entry = phone.WaitFor("entry: ").Split('\n').First(l => l.Contains(". entry: ")).Trim().Split('.')[0];
            phone.Do("type " + entry + " 50");
            phone.Do("tap Add Equipment");
        }

        static MyEquipment TheMachine(Phone phone)
            => phone.Run(() => Resolver.Resolve<IMyEquipmentStore>().GetItemsAsync()).GetAwaiter().GetResult().Single();

        [Fact]
        public void ImportCarriesTheMachineAndConvertsEachRecordToItsMaintenanceType()
        {
            using (var phone = SignedInPhone.Start("dave", LegacyDataFolder()))
            {
                Assert.IsType<UpgradePage>(phone.CurrentPage);
                Assert.Contains("row: Oil Change | 12 Hours", phone.WaitFor("Back yard"));

                CarryOver(phone, "Import Records");
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                // The alerts count the imported records at once: at 50 hours only the air filter is due.
                phone.WaitFor("Your air filter is due");
                Assert.Equal(1, CrossBadge.Current.Count);
                var machine = TheMachine(phone);
                Assert.Equal(new object[] { "eq-pt21", "PT21000101", "Back yard", true }, new object[] { machine.EquipmentId, machine.SerialNumber, machine.Nickname, machine.Imported });
                // The 50 hours entered are the machine's total, the legacy 42 among them.
                Assert.Equal(50, machine.TotalHoursRun);
                var records = phone.Run(() => Resolver.Resolve<IMyMaintenanceRecordsStore>().GetItemsAsync()).GetAwaiter().GetResult()
                    .Where(r => r.MyEquipmentId == machine.Id).ToDictionary(r => r.Description);
                Assert.Equal("eq-pt21-oilchange", records["Oil Change"].MaintenanceTypeId);
                Assert.Equal("eq-pt21-airfilter", records["Air Filter"].MaintenanceTypeId);
                Assert.Equal("eq-pt21-blades", records["Blades"].MaintenanceTypeId);
                Assert.Equal("eq-pt21-battery", records["Battery"].MaintenanceTypeId);
                // An editable record is the user's own; a type the model lacks falls back to custom.
                Assert.Equal("eq-pt21-custom", records["Oil Change by hand"].MaintenanceTypeId);
                Assert.Equal("eq-pt21-custom", records["10 Hour Maintenance"].MaintenanceTypeId);
                Assert.Equal(12, records["Oil Change"].HoursRecorded);
                Assert.True(records.Values.All(r => r.Imported));
                Assert.False(phone.Run(() => Resolver.Resolve<IUpgradeService>().CheckUpgradeStatus()));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void AbandonCarriesTheMachineWithoutRecordsAndCompletesTheUpgrade()
        {
            var data = LegacyDataFolder();
            var backend = SignedInPhone.NewFolder();
            using (var phone = SignedInPhone.Start("erin", data, backend))
            {
                CarryOver(phone, "Start Fresh", bluetooth: true);
                var machine = TheMachine(phone);
                Assert.Equal(new object[] { "PT21000101", true }, new object[] { machine.SerialNumber, machine.HasConnected });
                var records = phone.Run(() => Resolver.Resolve<IMyMaintenanceRecordsStore>().GetItemsAsync()).GetAwaiter().GetResult();
                Assert.DoesNotContain(records, r => r.MyEquipmentId == machine.Id);
                Assert.True(Settings.LegacyUpgradeComplete);
            }
            // The next start goes to the machine, not to the upgrade again.
            using (var phone = Phone.StartApp(data, backend))
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
        }

        [Fact]
        public void AnUpgradeThatCannotBeCarriedOutStaysPending()
        {
            // A legacy model the backend does not know: the upgrade page sends the user home, and a
            // machine added after that is no upgrade.
            var unknownModel = SignedInPhone.NewFolder();
            File.WriteAllText(Path.Combine(unknownModel, "settings.json"), "{ \"deviceModel\": 9, \"deviceNick\": \"Back yard\", \"deviceSerial\": \"PT21000101\" }");
            using (var phone = SignedInPhone.Start("gus", unknownModel))
            {
                phone.WaitFor("[Home]");
                phone.Do("answer Home");
                phone.Do("menu");
                phone.Do("tap Manage Equipment");
                MyEquipmentTests.AddMachine(phone, "PT21000102", "Shed", "20");
                Assert.True(phone.Run(() => Resolver.Resolve<IUpgradeService>().CheckUpgradeStatus()));
            }

            // The old app's database cannot be read: the machine is added without records and the
            // upgrade is offered again.
            var noDatabase = LegacyDataFolder();
            File.Delete(Path.Combine(noDatabase, "maintenance.db"));
            using (var phone = SignedInPhone.Start("hal", noDatabase))
            {
                CarryOver(phone, "Import Records");
                phone.WaitFor("Equipment added.");
                Assert.True(phone.Run(() => Resolver.Resolve<IUpgradeService>().CheckUpgradeStatus()));
            }
        }

        [Fact]
        public void WithoutLegacyDataNoUpgradeIsOffered()
        {
            var data = SignedInPhone.NewFolder();
            using (var phone = Phone.StartApp(data, SignedInPhone.NewFolder()))
            {
                Assert.DoesNotContain("Upgrade", phone.Screen());
                SignedInPhone.SignIn(phone, "fay");
                Assert.IsType<MyEquipmentPage>(phone.CurrentPage);
            }
        }
    }
}
