/*
 * Checks the app right after a signed-out start: the welcome carousel, the guest menu, and text
 * lookup through Globalization.Translate. Each test starts on new data and backend folders, so no
 * state carries over between tests.
 */
using System;
using System.IO;
using System.Linq;
using AndroidHost;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Views;
using VELTEVEX.PelvoTia.Mobile.Views.Welcome;
using Xamarin.Forms;
using Xunit;

namespace VELTEVEX.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The "N" format GUID gives each call a new, unique folder under the temp path.
        /// </summary>
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "veltevex-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void SignedOutStartShowsTheWelcomeCarouselAndTheGuestMenu()
        {
            using (var phone = Phone.StartApp(NewFolder(), NewFolder()))
            {
                Assert.IsType<WelcomePage>(phone.CurrentPage);
                Assert.Contains("Welcome", phone.Screen());

                var menu = phone.Run(() => (MasterPage)((MasterDetailPage)Application.Current.MainPage).Master);
                var items = phone.Run(() => ((MasterPageViewModel)menu.BindingContext).NavItems.Select(i => i.MenuType).ToList());
                // The guest menu has no equipment, profile or logout items, and Login comes last.
                Assert.Equal(new[] { MenuType.Locate, MenuType.ProductRegistration, MenuType.FAQ, MenuType.Email, MenuType.Login }, items);
                // Do returns the screen text after opening the menu, which must offer Log In.
                Assert.Contains("Log In", phone.Do("menu"));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void TextsComeFromTheDataStoreForTheDeviceLanguageElseFromAppResources()
        {
            using (var phone = Phone.StartApp(NewFolder(), NewFolder()))
            {
                // The seeded LocalizedResources row wins, a screen text comes from AppResources,
                // and a key found in neither comes back as itself.
                Assert.StartsWith("[{", phone.Run(() => VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("DIY_OilChange_Steps")));
                // "Nav_Faqs" has no seeded row, so its text comes from AppResources.
                Assert.Equal("FAQs", phone.Run(() => VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("Nav_Faqs")));
                Assert.Equal("No_Such_Key", phone.Run(() => VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("No_Such_Key")));
            }
        }
    }
}
