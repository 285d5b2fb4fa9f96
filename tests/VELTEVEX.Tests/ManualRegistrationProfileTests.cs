/*
 * Checks three menu destinations on a signed-in phone: the operator manual behind per-machine
 * terms and a connection check, product registration built from the stored profile and the active
 * machine, and profile editing with per-field validation. AddActiveMachine writes a machine
 * through the app's own store and sets it active, so the menu actions act on it. OpenMenu opens
 * the side menu and taps an entry. Dispose resets the static HostSettings.Offline after each test,
 * because the manual test switches it on partway through.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using StandIn;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Views.MyEquipment;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>
    /// The operator manual behind its terms, product registration and the user profile.
    /// </summary>
    public class ManualRegistrationProfileTests : IDisposable
    {
        public void Dispose() => HostSettings.Offline = false;

        /// <summary>Adds a machine through the app's store and makes it the active one.</summary>
        static MyEquipment AddActiveMachine(Phone phone, string equipmentId, string serial, DateTimeOffset? purchased = null)
        {
            // UserProfileId is read from the authenticator inside phone.Run, so the machine
            // belongs to whoever is signed in.
            var machine = new MyEquipment
            {
                Id = Guid.NewGuid().ToString(),
                EquipmentId = equipmentId,
                SerialNumber = serial,
                Nickname = serial,
                PurchaseDate = purchased,
                UserProfileId = phone.Run(() => Resolver.Resolve<IAuthenticator>().UserId)
            };
            // Run hands back the store's task; GetAwaiter().GetResult() blocks until the insert
            // finishes and rethrows any exception unwrapped.
            phone.Run(() => Resolver.Resolve<IMyEquipmentStore>().InsertAsync(machine)).GetAwaiter().GetResult();
            // The machine is activated after the insert, so the active id names a stored machine.
            phone.Run(() => Resolver.Resolve<IActiveEquipmentHelper>().Set(machine.Id)).GetAwaiter().GetResult();
            return machine;
        }

        static void OpenMenu(Phone phone, string entry)
        {
            phone.Do("menu");
            phone.Do("tap " + entry);
        }

        [Fact]
        public void ManualTermsAreAcceptedPerMachineThenTheManualOpens()
        {
            using (var phone = SignedInPhone.Start())
            {
                AddActiveMachine(phone, "eq-pt21", "PT21000101");
                OpenMenu(phone, "Operator's Manual");
                phone.WaitFor("Read the whole manual");
                // Declining the terms returns to the dashboard without opening the manual.
                phone.Do("tap Decline");
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);

                OpenMenu(phone, "Operator's Manual");
                phone.WaitFor("Read the whole manual");
                phone.Do("tap Accept");
                // Accepting opens the manual file for the machine's model number in the web view.
                Assert.Contains("web: https://equipment-files.example/equipment/PDFs/PT21-4150_OperatorManual.pdf", phone.WaitFor("OperatorManual.pdf"));

                // Accepted for this machine: the manual opens at once; offline, the app's alert.
                OpenMenu(phone, "Operator's Manual");
                Assert.DoesNotContain("Accept", phone.WaitFor("PT21-4150_OperatorManual.pdf"));
                // Offline, the manual does not open; the connection alert shows instead, and OK
                // returns to the dashboard.
                HostSettings.Offline = true;
                OpenMenu(phone, "Operator's Manual");
                phone.WaitFor("An internet connection is needed to open the operator's manual.");
                phone.Do("answer OK");
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                // Switched back on before the second machine so that its manual can open.
                HostSettings.Offline = false;

                // Another machine asks again.
                AddActiveMachine(phone, "eq-sp22", "SP22000201");
                OpenMenu(phone, "Operator's Manual");
                phone.WaitFor("Read the whole manual");
                phone.Do("tap Accept");
                // The second machine's manual is the file for its own model.
                phone.WaitFor("SP22-5175_OperatorManual.pdf");
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void RegistrationCarriesProfileAndMachineAndMarksTheMachineRegistered()
        {
            using (var phone = SignedInPhone.Start("bob"))
            {
                // The profile is changed through the store before registration opens, so the
                // registration address must come from stored values.
                var profiles = phone.Run(() => Resolver.Resolve<IUserProfileStore>());
                var profile = phone.Run(() => profiles.GetItemAsync("sid:bob")).GetAwaiter().GetResult();
                profile.LastName = "Stone";
                profile.Email = "bob@example.com";
                profile.PostalCode = "44101";
                profile.Phone = "5551234567";
                phone.Run(() => profiles.UpdateAsync(profile)).GetAwaiter().GetResult();
                // The purchase date is given in UTC so the date in the address does not shift with
                // the host's time zone.
                var machine = AddActiveMachine(phone, "eq-pt21", "PT21000101", new DateTimeOffset(2021, 3, 5, 0, 0, 0, TimeSpan.Zero));

                OpenMenu(phone, "Product Registration");
                var screen = phone.WaitFor("web: https://www.example.com/product-registration");
                // The phone digits come out grouped 3-3-4, the at sign and the date's slashes are
                // percent-encoded, the date is short month/day/year, and the trailing newline
                // ensures nothing follows the last parameter.
                Assert.Contains("web: https://www.example.com/product-registration?source=app&firstName=bob&lastName=Stone&zipCode=44101&phone=555-123-4567"
                                + "&email=bob%40example.com&modelNumber=PT21-4150&serialNumber=PT21000101&datePurchased=03%2F05%2F21\n", screen);

                // The site's own pages pass; its page script's done address registers.
                phone.Do("go product-registration https://www.example.com/product-registration/step-2");
                // A page on the registration site itself stays in the web view.
                Assert.IsNotType<EquipmentDashboardPage>(phone.CurrentPage);
                phone.Do("go product-registration veltevex-app://registration-complete");
                Assert.IsType<EquipmentDashboardPage>(phone.CurrentPage);
                var stored = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>().GetItemAsync(machine.Id)).GetAwaiter().GetResult();
                Assert.True(stored.IsRegistered);
                Assert.NotNull(stored.ProductRegisteredDate);
                // Reads the side menu's items from the master page's view model; registration must
                // be gone once the machine is registered.
                var menu = phone.Run(() => ((MasterPageViewModel)((MasterDetailPage)Application.Current.MainPage).Master.BindingContext).NavItems.Select(i => i.MenuType).ToList());
                Assert.DoesNotContain(MenuType.ProductRegistration, menu);
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void ProfileShowsEachFieldsErrorAndSavesWhenValid()
        {
            using (var phone = SignedInPhone.Start("carol"))
            {
                OpenMenu(phone, "My Profile");
                var screen = phone.WaitFor("\"carol\"");
                // The country picker offers exactly these two choices.
                Assert.Contains("United States|Canada", screen);

                // Entries 2 to 5 get an empty last name, an incomplete email, a four-digit zip and
                // a six-digit phone, so each shows its own message.
                Entry("2", phone, "");
                Entry("3", phone, "carol@");
                Entry("4", phone, "4410");
                Entry("5", phone, "555123");
                screen = phone.Do("tap Update Profile");
                Assert.Contains("Please enter a name.", screen);
                Assert.Contains("Please enter a valid email address.", screen);
                Assert.Contains("Please enter a valid zip code.", screen);
                Assert.Contains("Please enter a valid phone number.", screen);

                Entry("2", phone, "Reed");
                Entry("3", phone, "carol@example.com");
                // A postal code with letters and a space is accepted, and an empty phone passes
                // validation.
                Entry("4", phone, "K1A 0B1");
                Entry("5", phone, "");
                screen = phone.Do("tap Update Profile");
                Assert.Contains("Profile updated.", screen);
                Assert.DoesNotContain("Please enter", screen);
                var saved = phone.Run(() => Resolver.Resolve<IUserProfileStore>().GetItemAsync("sid:carol")).GetAwaiter().GetResult();
                // The first name kept its signed-in value, and the other fields hold what was
                // typed.
                Assert.Equal(new[] { "carol", "Reed", "carol@example.com", "K1A 0B1" }, new[] { saved.FirstName, saved.LastName, saved.Email, saved.PostalCode });
                Assert.Empty(phone.Errors);
            }
        }

        /// <summary>Types into the n-th entry of the profile page (1 first name, 2 last name, 3 email, 4 postcode, 5 phone).</summary>
        static void Entry(string n, Phone phone, string text)
        {
            // Takes the n-th screen line containing ". entry: " and the number before its first
            // dot, which is the index the type command addresses; for example, n "3" picks the
            // third entry line even if labels placed before it shift that line's number.
            var number = phone.Screen().Split('\n').Where(l => l.Contains(". entry: ")).ElementAt(int.Parse(n) - 1).Trim().Split('.')[0];
            phone.Do("type " + number + " " + text);
        }
    }
}
