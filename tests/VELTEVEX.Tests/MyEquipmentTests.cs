/*
 * Walks the add-equipment flow of a signed-in phone and checks what lands in the equipment store
 * and the settings. AddMachine is the shared path: serial lookup, nickname, declining the
 * Bluetooth kit, typing the hours, and dismissing a dashboard alert if one appears. Machines reads
 * the store back so tests can check model, owner, hours and the active machine id, including after
 * a restart on the same folders. Other tests cover an unknown serial, an offline lookup and manual
 * hour entry. Dispose turns the offline switch back off.
 */
using System;
using System.Linq;
using AndroidHost;
using StandIn;
using VELTEVEX.Connect.Mobile.Helpers;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;
using MyEquipment = VELTEVEX.Connect.Mobile.Models.MyEquipment;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// A signed-in user adds machines by serial number on My Equipment and sets hours by hand.
    /// </summary>
    public class MyEquipmentTests : IDisposable
    {
        public void Dispose()
        {
            HostSettings.Offline = false;
        }

        static MyEquipment[] Machines(Phone phone)
        {
            // The store is resolved inside phone.Run but queried on the test thread, blocking on
            // Result.
            var store = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>());
            return store.GetItemsAsync().Result.ToArray();
        }

        /// <summary>From My Equipment: setup by serial number, "No" to the Bluetooth kit, the hours by hand.</summary>
        internal static void AddMachine(Phone phone, string serialNumber, string nickname, string hours)
        {
            phone.Do("tap Add Equipment");
            phone.WaitFor("entry: (Serial number)");
            // Typing into item 6 triggers the lookup; the returned screen must echo the serial as
            // typed.
            Assert.Contains("entry: \"" + serialNumber + "\"", phone.Do("type 6 " + serialNumber));
            // Item numbers follow the page's layout: the nickname is item 14 after a successful
            // lookup but 15 when the not-found label is shown.
            phone.Do("type 14 " + nickname);
            phone.Do("tap Add Equipment");
            phone.WaitFor("Bluetooth kit");
            phone.Do("tap No");
            phone.WaitFor("How many hours");
            phone.Do("type 4 " + hours);
            phone.Do("tap Add Equipment");
            // Past the oil change's break-in the dashboard's alert comes up; it is issue F's.
            if (phone.WaitFor("Equipment added.").Contains("alert: "))
                phone.Do("answer Cancel");
        }

        [Fact]
        public void AddingAMachineBySerialNumberCreatesItActiveWithItsHours()
        {
            using (var phone = SignedInPhone.Start())
            {
                AddMachine(phone, "PT21000101", "Front lawn", "12.5");

                var machine = Machines(phone).Single();
                Assert.Equal("eq-pt21", machine.EquipmentId);
                Assert.Equal("PT21-4150", machine.ModelNumber);
                Assert.Equal("Front lawn", machine.Nickname);
                Assert.Equal("sid:alice", machine.UserProfileId);
                // The typed 12.5 is stored as TotalHoursRun, and the new machine becomes the
                // active one in Settings.
                Assert.Equal(12.5, machine.TotalHoursRun);
                Assert.Equal(machine.Id, Settings.ActiveEquipmentId);
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);

                phone.Do("menu");
                // The list row pairs the model's display name with the nickname.
                Assert.Contains("row: PelvoTia 21in Push Mower | Front lawn", phone.Do("tap Manage Equipment"));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void TheMachineChosenInMyEquipmentStaysActiveAfterARestart()
        {
            // The folders are kept so the second app instance starts on the same data.
            string data = SignedInPhone.NewFolder(), backend = SignedInPhone.NewFolder(), front;
            using (var phone = SignedInPhone.Start("alice", data, backend))
            {
                AddMachine(phone, "PT21000101", "Front lawn", "3");
                phone.Do("menu");
                phone.Do("tap Manage Equipment");
                AddMachine(phone, "SP22000201", "Back yard", "3");
                phone.Do("menu");
                phone.Do("tap Manage Equipment");
                // Picking the first machine in the list moves the active setting away from the
                // machine added last.
                phone.Do("tap Front lawn");
                front = Machines(phone).Single(m => m.Nickname == "Front lawn").Id;
                Assert.Equal(front, Settings.ActiveEquipmentId);
            }
            // A new app instance must show the same machine on its dashboard and keep its id in
            // Settings.
            using (var phone = Phone.StartApp(data, backend))
            {
                Assert.Contains("link: Front lawn", phone.WaitFor("Hours Run"));
                Assert.Equal(front, Settings.ActiveEquipmentId);
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void AnUnknownSerialShowsTheErrorAndCreatesNothing()
        {
            using (var phone = SignedInPhone.Start())
            {
                phone.Do("tap Add Equipment");
                phone.WaitFor("entry: (Serial number)");
                // The lookup fails as soon as the serial is typed.
                Assert.Contains("label: Serial number not found.", phone.Do("type 6 PT2100010X"));
                // The nickname is item 15 here because the error label comes before it.
                phone.Do("type 15 Front lawn");
                phone.Do("tap Add Equipment");

                Assert.IsType<EquipmentSetupPage>(phone.CurrentPage);
                Assert.Contains("Serial number not found.", phone.Screen());
                Assert.Empty(Machines(phone));
            }
        }

        [Fact]
        public void WithoutAConnectionTheSerialIsNotLookedUp()
        {
            using (var phone = SignedInPhone.Start())
            {
                phone.Do("tap Add Equipment");
                phone.WaitFor("entry: (Serial number)");
                // Offline is switched on only after the form opens, so only the serial lookup sees
                // it.
                HostSettings.Offline = true;

                var screen = phone.Do("type 6 PT21000101");

                Assert.Contains("An internet connection is needed to look up a serial number.", screen);
                // The model field keeps its placeholder, so no lookup result filled it.
                Assert.Contains("entry: (Filled in from the serial number)", screen);
            }
        }

        [Fact]
        public void AManualHourEntryChangesTheActiveMachinesHours()
        {
            using (var phone = SignedInPhone.Start())
            {
                AddMachine(phone, "PT21000101", "Front lawn", "12.5");
                // Captures the hours carried by the manual-change message.
                double? sent = null;
                phone.Run(() =>
                {
                    // Subscribed before the page is pushed so that the message cannot be missed.
                    MessagingCenter.Subscribe<ManualHourEntryViewModel, double>(this, "Active Hour Changed Manual", (s, hours) => sent = hours);
                    Resolver.Resolve<INavigationService>().CurrentNavigation.PushAsync(new ManualHourEntryPage());
                });
                Assert.Contains("label: 12.5", phone.WaitFor("total hours"));

                // Minus stops at the hours the machine had.
                Assert.Contains("label: 12.5", phone.Do("tap minus.png"));
                phone.Do("tap plus.png");
                phone.Do("tap plus.png");
                // Two pluses and one minus from 12.5 give 13.5, so each step is one hour.
                Assert.Contains("label: 13.5", phone.Do("tap minus.png"));
                phone.Do("tap Confirm");
                phone.WaitFor("Hours updated.");

                Assert.Equal(13.5, Machines(phone).Single().TotalHoursRun);
                // Confirming both stores the new total and sends it in the message.
                Assert.Equal(13.5, sent);
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
            }
        }
    }
}
