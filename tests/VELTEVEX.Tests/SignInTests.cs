/*
 * Drives the app's sign-in, cancel, restart and sign-out flows on an AndroidHost Phone, then
 * checks the current page, the signed-in user and the side menu. Sign-ins go through
 * SignedInPhone.Start or SignIn. App objects are reached only inside phone.Run: the menu through
 * the master page's view model, and services through Resolver. Tests that span two app starts
 * create their data and backend folders first and pass them to both starts, so the second start
 * finds what the first one left. AddMachine writes a machine straight to the equipment store and
 * does not go through the screens.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.Welcome;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// The menu expected for a signed-in user with no machine yet. Assert.Equal compares arrays
        /// element by element, so this order must match the menu's display order.
        /// </summary>
        static readonly MenuType[] SignedInMenu =
        {
            MenuType.ManageEquipment, MenuType.Profile, MenuType.Locate, MenuType.ProductRegistration,
            MenuType.FAQ, MenuType.Email, MenuType.Logout
        };

        /// <summary>
        /// The casts assume the main page is a MasterDetailPage whose Master is a MasterPage; any
        /// other page throws InvalidCastException. The result lists each nav item's MenuType in
        /// menu order.
        /// </summary>
        static MenuType[] Menu(Phone phone) => phone.Run(() =>
            ((MasterPageViewModel)((MasterPage)((MasterDetailPage)Application.Current.MainPage).Master).BindingContext)
                .NavItems.Select(i => i.MenuType).ToArray());

        /// <summary>
        /// Resolving inside phone.Run returns the authenticator registered by the running app.
        /// </summary>
        static IAuthenticator Authenticator(Phone phone) => phone.Run(() => Resolver.Resolve<IAuthenticator>());

        [Fact]
        public void GetStartedSignsInToMyEquipmentAndTheSignedInMenu()
        {
            // The name is typed with a capital letter, while the asserted id is lower case.
            using (var phone = SignedInPhone.Start("Alice"))
            {
                Assert.IsType<MyEquipmentPage>(phone.CurrentPage);
                Assert.Equal("sid:alice", Authenticator(phone).UserId);
                Assert.Equal(SignedInMenu, Menu(phone));
                // Do returns the screen text after the action, so the opened menu must show the
                // signed-in id.
                Assert.Contains("Logged in as: sid:alice", phone.Do("menu"));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void CancelShowsTheErrorToastAndStaysSignedOutOnTheWelcomePage()
        {
            // The app starts signed out, so the test walks the welcome flow itself and does not
            // use SignedInPhone.
            using (var phone = Phone.StartApp(SignedInPhone.NewFolder(), SignedInPhone.NewFolder()))
            {
                // Three left swipes move the carousel to the page that holds the terms check box
                // and Get Started.
                for (var i = 0; i < 3; i++)
                    phone.Do("swipe left");
                phone.Do("tap checkbox_off");
                phone.Do("tap Get Started");
                // Waiting for the Cancel button makes sure the sign-in form is showing before the
                // tap.
                phone.WaitFor("button: Cancel");
                phone.Do("tap Cancel");

                // WaitFor returns the screen once it contains the text, and the asserts below
                // inspect that same screen.
                var screen = phone.WaitFor("AADB2C90091");
                Assert.IsType<WelcomePage>(phone.CurrentPage);
                Assert.Contains("button: Get Started", screen);
                Assert.DoesNotContain("Get Started (disabled)", screen);
                Assert.False(Authenticator(phone).IsAuthenticated);
                // A menu that ends in Login is the guest menu.
                Assert.Equal(MenuType.Login, Menu(phone).Last());
            }
        }

        [Fact]
        public async Task RestartRestoresTheCachedSessionAndOpensTheActiveMachinesDashboard()
        {
            // Both folders are made here so the second start reuses them.
            string data = SignedInPhone.NewFolder(), backend = SignedInPhone.NewFolder();
            // The first phone is disposed before the second one starts on the same folders.
            using (var phone = SignedInPhone.Start("bob", data, backend))
                await AddMachine(phone, "Bob's mower", "sid:bob");

            // No sign-in happens here, so the user and the dashboard must come back from what the
            // first run left in the data folder.
            using (var phone = Phone.StartApp(data, backend))
            {
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                Assert.Equal("sid:bob", Authenticator(phone).UserId);
                Assert.Equal(MenuType.Dashboard, Menu(phone).First());
                Assert.Equal(MenuType.Logout, Menu(phone).Last());
            }
        }

        [Fact]
        public async Task SignOutPurgesTheUsersMachinesAndTheNextUserSeesNone()
        {
            string backend = SignedInPhone.NewFolder();
            using (var phone = SignedInPhone.Start("alice", null, backend))
            {
                var store = await AddMachine(phone, "Alice's mower", "sid:alice");
                // The backend folder's MyEquipment.json holds the inserted machine, so the insert
                // reached the backend before logout.
                Assert.Contains("Alice's mower", File.ReadAllText(Path.Combine(backend, "MyEquipment.json")));

                phone.Do("menu");
                phone.Do("tap Logout");
                phone.WaitFor("You have been logged out");
                Assert.IsType<WelcomePage>(phone.CurrentPage);
                Assert.False(Authenticator(phone).IsAuthenticated);
                Assert.Equal(MenuType.Login, Menu(phone).Last());
                // Polls up to 50 times at 100 ms, about 5 seconds, until the store is empty. The
                // purge can finish after the logout message shows.
                for (var i = 0; i < 50 && (await store.GetItemsAsync(false)).Any(); i++)
                    await Task.Delay(100);
                Assert.Empty(await store.GetItemsAsync(false));

                // The same phone and store are reused, so the second user would see any machine
                // the purge left behind.
                SignedInPhone.SignIn(phone, "bob");
                Assert.Equal("sid:bob", Authenticator(phone).UserId);
                Assert.Empty(await store.GetItemsAsync(true));
            }
        }

        /// <summary>
        /// The store is resolved inside phone.Run and awaited outside it. It is returned so callers
        /// can query it later.
        /// </summary>
        static async Task<IMyEquipmentStore> AddMachine(Phone phone, string nickname, string userId)
        {
            var store = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>());
            await store.InsertAsync(new MyEquipment { EquipmentId = "eq-pt21", Nickname = nickname, SerialNumber = "PT21000101", UserProfileId = userId });
            return store;
        }
    }
}
