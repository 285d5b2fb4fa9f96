/*
 * Checks the dashboard of the active machine on a signed-in phone: its countdown rows, its gauges
 * and the alerts raised when items fall due. AddActiveMachine writes a machine and its completed
 * maintenance straight into the stores, makes it active and opens the dashboard, so the tests skip
 * the add-equipment screens. Rows pulls the list rows out of the phone's screen text so they can
 * be compared in order. The gauge test reaches into each cell's renderer by reflection to read the
 * ring's value and colour.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidHost;
using Badge.Plugin;
using RadialProgress;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The dashboard of the active machine, its gauges, and the maintenance alerts.</summary>
    public class DashboardTests
    {
        /// <summary>Stores a machine of the user (with maintenance done at the given hours), makes it active and opens the dashboard, as adding one does.</summary>
        internal static MyEquipment AddActiveMachine(Phone phone, string equipmentId, string nickname, double hours, params (string typeId, double hoursRecorded)[] done)
        {
            // UserProfileId comes from the signed-in user, read on the phone's thread, so the
            // stores treat the machine as that user's.
            var machine = new MyEquipment { Id = Guid.NewGuid().ToString(), EquipmentId = equipmentId, Nickname = nickname, BaseHours = hours, UserProfileId = phone.Run(() => Resolver.Resolve<IAuthenticator>().UserId) };
            // Blocks until the inserts, the change of active machine and the navigation have all
            // finished, so the wait below sees the new dashboard.
            phone.Run(async () =>
            {
                await Resolver.Resolve<IMyEquipmentStore>().InsertAsync(machine);
                foreach (var (typeId, hoursRecorded) in done)
                    await Resolver.Resolve<IMyMaintenanceRecordsStore>().InsertAsync(new MyMaintenanceRecords { Id = Guid.NewGuid().ToString(), MyEquipmentId = machine.Id, MaintenanceTypeId = typeId, HoursRecorded = hoursRecorded });
                // The machine is made active before navigating, so the dashboard loads this one; a
                // later call replaces it as the active machine.
                await Resolver.Resolve<IActiveEquipmentHelper>().Set(machine.Id);
                Resolver.Resolve<INavigationService>().NavigateMenu(MenuType.Dashboard);
            }).GetAwaiter().GetResult();
            // Returns once the dashboard, which shows "Hours Run", is on screen.
            phone.WaitFor("Hours Run");
            return machine;
        }

        /// <summary>
        /// Keeps the screen lines that contain ". row: " and returns the text after "row: ", such
        /// as "OIL CHANGE | 000 | . | 0 | hrs | 0.0 hrs".
        /// </summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(l => l.Contains(". row: ")).Select(l => l.Substring(l.IndexOf("row: ") + 5).Trim()).ToArray();

        [Fact]
        public void HoursEnteredPastAnIntervalRaiseTheAlertAndTheMenuCounts()
        {
            using (var phone = SignedInPhone.Start())
            {
                AddActiveMachine(phone, "eq-pt21", "Front lawn", 3);
                // The plus button opens the total-hours entry; the two taps of 3 enter the new
                // total and Confirm saves it.
                phone.Do("tap plus.png");
                phone.WaitFor("total hours");
                phone.Do("tap 3");
                phone.Do("tap 3");
                phone.Do("tap Confirm");

                var screen = phone.WaitFor("Your engine oil is due for a change.");
                // Once the new total passes the oil change, it shows 0.0 hrs left.
                Assert.Contains("OIL CHANGE | 000 | . | 0 | hrs | 0.0 hrs", screen);
                var menu = phone.Run(() => ((MasterPageViewModel)((MasterDetailPage)Application.Current.MainPage).Master.BindingContext).NavItems.ToDictionary(i => i.MenuType, i => i.AlertCount));
                // The one alert is counted once each on the Dashboard and Manage Equipment menu
                // items and on the app badge.
                Assert.Equal(1, menu[MenuType.Dashboard]);
                Assert.Equal(1, menu[MenuType.ManageEquipment]);
                Assert.Equal(1, CrossBadge.Current.Count);

                phone.Do("answer View");
                phone.WaitIdle();
                // Answering View on the alert opens the maintenance details page.
                Assert.Equal("MaintenanceDetailsPage", phone.CurrentPage.GetType().Name);
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void SeveralItemsDueAtOnceGiveOneAlertWhoseButtonOpensANewDashboard()
        {
            using (var phone = SignedInPhone.Start())
            {
                // 24 hours on the meter, with the oil change done at 20.
                AddActiveMachine(phone, "eq-pt21", "Front lawn", 24, ("eq-pt21-oilchange", 20));
                phone.Do("tap plus.png");
                phone.WaitFor("total hours");
                phone.Do("tap 3");
                phone.Do("tap Confirm");
                // Both items that come due together arrive in a single alert that gives their
                // count.
                phone.WaitFor("You have 2 maintenance items due.");
                // Kept so the test can check that answering Dashboard opens a new page rather than
                // staying on this one.
                var shown = phone.CurrentPage;

                phone.Do("answer Dashboard");
                phone.WaitIdle();

                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                Assert.NotSame(shown, phone.CurrentPage);
            }
        }

        [Fact]
        public void DashboardShowsTheActiveMachinesItemsInOrderWithTheirCountdown()
        {
            using (var phone = SignedInPhone.Start())
            {
                AddActiveMachine(phone, "eq-pt21", "Front lawn", 30);
                // The Tractor is added second, so it is the active machine whose rows are shown.
                AddActiveMachine(phone, "eq-rt42", "Tractor", 12, ("eq-rt42-10hour", 8), ("eq-rt42-oilchange", 0));

                var screen = phone.WaitFor("Tractor");
                // The rows come in this order, and each count is the next due hour minus the 12 on
                // the meter; for example, the 10 HOUR SERVICE done at 8 is next due at 18, which
                // is 6.0 hrs away.
                Assert.Equal(new[]
                {
                    "OIL CHANGE | 000 | . | 0 | hrs | 0.0 hrs",
                    "10 HOUR SERVICE | 006 | . | 0 | hrs | 6.0 hrs",
                    "25 HOUR SERVICE | 013 | . | 0 | hrs | 13.0 hrs",
                    "50 HOUR SERVICE | 038 | . | 0 | hrs | 38.0 hrs",
                    "100 HOUR SERVICE | 088 | . | 0 | hrs | 88.0 hrs",
                    "AIR FILTER | 013 | . | 0 | hrs | 13.0 hrs",
                    "BLADES | 013 | . | 0 | hrs | 13.0 hrs",
                }, Rows(screen));
                // 0012 is the 12 hours run, shown with four digits.
                Assert.Contains("0012", screen);
            }
        }

        [Fact]
        public void GaugeIsRedAndFullWhenDueYellowWhenNearAndGreenWhenFresh()
        {
            using (var phone = SignedInPhone.Start())
            {
                // At 40 hours with no maintenance done, each ring shows the share of its interval
                // still left.
                AddActiveMachine(phone, "eq-rt42", "Tractor", 40);

                // A list that recycles its cells makes them anew on each look, so the cells looked at here
                // get their renderers as the phone gives them to the cells it shows.
                var gauges = phone.Run(() => FormsApplicationActivity.VisibleElements(phone.Activity.CurrentPage).OfType<ViewRadialProgress>()
                    .ToDictionary(g => g.MaintenanceType.MaintenanceNameKey, g =>
                    {
                        // Uses the renderer the cell already has, or makes one with the activity's
                        // context when the recycled cell has none.
                        var renderer = Platform.GetRenderer(g) ?? Platform.CreateRendererWithContext(g, phone.Activity);
                        // The ring view is held in the renderer's private _radialProgress field,
                        // which is read by reflection.
                        var ring = (RadialProgressView)renderer.GetType().GetField("_radialProgress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(renderer);
                        return (ring.Value, ring.ProgressColor);
                    }));

                // The oil change is due, so its ring is full (0.9999) and red.
                Assert.Equal((0.9999f, Color.FromHex("#d63131").ToAndroid()), gauges["Maint_OilChange"]);
                // At 40 of 50 hours, the 10 left give 0.2, which is near enough to show yellow.
                Assert.Equal((0.2f, Color.FromHex("#FFCC00").ToAndroid()), gauges["Maint_50Hour"]);
                // At 40 of 100 hours, the 60 left give 0.6, which shows green.
                Assert.Equal((0.6f, Color.FromHex("#b3cd4d").ToAndroid()), gauges["Maint_100Hour"]);
            }
        }
    }
}
