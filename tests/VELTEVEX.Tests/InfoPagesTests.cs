/*
 * Checks the side menu, both which entries it lists and where each one goes, for a guest and for a
 * signed-in user, and checks the terms page reached from log-in. Menu reads the entry types from
 * the master page's view model and MenuOpen reads IsPresented. External links appear on screen as
 * "opened:" lines with the action and address.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.Connect.Mobile.Stores.Interfaces;
using VELTEVEX.PelvoTia.Mobile.Utility;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Views.Accessories;
using VELTEVEX.PelvoTia.Mobile.Views.FAQ;
using VELTEVEX.PelvoTia.Mobile.Views.TOU;
using Xamarin.Forms;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The menu's information pages and links.</summary>
    public class InfoPagesTests
    {
        /// <summary>
        /// The casts throw if the main page is not a MasterDetailPage whose master is a MasterPage.
        /// </summary>
        static MenuType[] Menu(Phone phone) => phone.Run(() =>
            ((MasterPageViewModel)((MasterPage)((MasterDetailPage)Application.Current.MainPage).Master).BindingContext)
                .NavItems.Select(i => i.MenuType).ToArray());

        static bool MenuOpen(Phone phone) => phone.Run(() => ((MasterDetailPage)Application.Current.MainPage).IsPresented);

        [Fact]
        public void AGuestsMenuEntriesAndLinksOpenWhatTheyName()
        {
            // Two fresh folders and no sign-in give a guest session.
            using (var phone = Phone.StartApp(SignedInPhone.NewFolder(), SignedInPhone.NewFolder()))
            {
                // Each entry closes the menu, so it is opened again before every tap.
                phone.Do("menu");
                Assert.Contains("web: How do I add equipment?", phone.Do("tap FAQs"));
                Assert.IsType<FAQPage>(phone.CurrentPage);

                phone.Do("menu");
                Assert.Contains("opened: net.hockeyapp.android.FEEDBACK", phone.Do("tap Customer Service"));
                phone.Do("menu");
                Assert.Contains("opened: android.intent.action.VIEW https://www.example.com/", phone.Do("tap View Website"));
                // Opening an outside link also closes the menu.
                Assert.False(MenuOpen(phone));
                phone.Do("menu");
                Assert.Contains("opened: android.intent.action.VIEW https://www.example.com/social/youtube", phone.Do("tap icon_youtube.png"));
                Assert.False(MenuOpen(phone));

                phone.Do("menu");
                phone.Do("tap Terms and Privacy");
                Assert.IsType<TermsAndPrivacyPage>(phone.CurrentPage);
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public async Task ASignedInUsersMenuFollowsTheActiveMachinesRegistration()
        {
            using (var phone = SignedInPhone.Start("carol"))
            {
                var store = phone.Run(() => Resolver.Resolve<IMyEquipmentStore>());
                var active = phone.Run(() => Resolver.Resolve<IActiveEquipmentHelper>());

                await store.InsertAsync(new MyEquipment { EquipmentId = "eq-pt21", Nickname = "Old mower", SerialNumber = "PT21000101", UserProfileId = "sid:carol" });
                // Setting the active machine and then waiting for idle lets the menu rebuild
                // before it is read.
                await active.Set(false);
                phone.WaitIdle();
                // With an unregistered active machine, the eleven entries include
                // ProductRegistration.
                Assert.Equal(new[] { MenuType.Dashboard, MenuType.Operator_Manual, MenuType.MaintenanceRecords, MenuType.Locate, MenuType.ManageEquipment, MenuType.Profile,
                                     MenuType.ProductRegistration, MenuType.FAQ, MenuType.Email, MenuType.Accessories, MenuType.Logout }, Menu(phone));

                await store.InsertAsync(new MyEquipment { EquipmentId = "eq-pt21", Nickname = "New mower", SerialNumber = "PT21000102", UserProfileId = "sid:carol", IsRegistered = true });
                await active.Set(false);
                phone.WaitIdle();
                // Once the registered machine is active, only ProductRegistration goes, leaving
                // ten entries.
                Assert.DoesNotContain(MenuType.ProductRegistration, Menu(phone));
                Assert.Equal(10, Menu(phone).Length);

                phone.Do("menu");
                Assert.Contains("label: This is the accessories page", phone.Do("tap Accessories"));
                Assert.IsType<AccessoriesPage>(phone.CurrentPage);
                phone.Do("menu");
                Assert.Contains("web: How do I add equipment?", phone.Do("tap FAQs"));
            }
        }

        [Fact]
        public void TheTermsPageFromTheWelcomePageSwitchesBetweenTermsAndPrivacy()
        {
            using (var phone = Phone.StartApp(SignedInPhone.NewFolder(), SignedInPhone.NewFolder()))
            {
                phone.Do("menu");
                phone.Do("tap Log In");
                // Tapping the acceptance text opens the terms page showing the terms alone.
                var terms = phone.Do("tap I accept the Terms of Use and Privacy Policy");
                Assert.IsType<TermsAndPrivacyPage>(phone.CurrentPage);
                Assert.Contains("web: Terms of Use", terms);
                Assert.DoesNotContain("web: Privacy Policy", terms);

                // Each tab shows its own document and hides the other.
                var privacy = phone.Do("tap Privacy Policy");
                Assert.Contains("web: Privacy Policy", privacy);
                Assert.DoesNotContain("web: Terms of Use", privacy);
                Assert.Contains("web: Terms of Use", phone.Do("tap Terms Of Use"));
            }
        }
    }
}
