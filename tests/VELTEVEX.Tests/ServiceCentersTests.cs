/*
 * Drives the service-centre search from the menu and checks the list, the map and the form. Search
 * picks a radius, types a zip code, taps Locate and returns the screen. The tests cover list order
 * by distance, the radius cut-off, map pins and calling a centre. They also cover zip validation,
 * the alert when no centre is near, and pin positions under a culture with a decimal comma.
 * AssertInOrder checks that the given texts appear in the screen at strictly rising positions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AndroidHost;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;
using VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>Find service centres near a zip code, list and map, call.</summary>
    public class ServiceCentersTests
    {
        static Phone StartApp()
        {
            var root = Path.Combine(Path.GetTempPath(), "veltevex-tests", Guid.NewGuid().ToString("N"));
            return Phone.StartApp(Path.Combine(root, "phone"), Path.Combine(root, "backend"));
        }

        /// <summary>Menu, Service Centers, radius and zip code typed into the form (item 6: radius, item 8: zip), Locate.</summary>
        static string Search(Phone phone, string miles, string zipCode)
        {
            phone.Do("menu");
            phone.Do("tap Service Centers");
            Assert.IsType<ServiceCenterFormPage>(phone.CurrentPage);
            phone.Do("pick 6 " + miles);
            phone.Do("type 8 " + zipCode);
            return phone.Do("tap Locate");
        }

        static void AssertInOrder(string screen, params string[] texts)
        {
            // Starts below 0 so the first text may sit at index 0; a missing text yields -1 and
            // fails as out of order.
            var at = -1;
            foreach (var text in texts)
            {
                var next = screen.IndexOf(text, StringComparison.Ordinal);
                Assert.True(next > at, text + " out of order in:\n" + screen);
                at = next;
            }
        }

        [Fact]
        public void NearbyCentresAreListedNearestFirstAndATappedPinShowsItsCentreToCall()
        {
            using (var phone = StartApp())
            {
                var list = Search(phone, "25", "44101");
                Assert.IsType<ServiceCenterPage>(phone.CurrentPage);
                // Distances 0.89, 8.07 and 13.47 must rise down the list, and a centre beyond 25
                // miles must not appear.
                AssertInOrder(list, "row: Lakeside Mower Service | 0.89", "row: Parma Small Engine & Repair | 8.07", "row: Westshore Outdoor Power | 13.47");
                Assert.DoesNotContain("Capital City", list);

                var map = phone.Do("tap MAP VIEW");
                Assert.Contains("pin: Westshore Outdoor Power", map);
                var details = phone.Do("tap Parma Small Engine & Repair");
                Assert.Contains("link: 5800 Ridge Rd", details);
                // Call first asks, showing the number.
                Assert.Contains("alert: 4405550103  [Call] [Cancel]", phone.Do("tap Call"));
                // Answering Call starts a view intent with a tel: address for that number.
                Assert.Contains("opened: android.intent.action.VIEW tel:4405550103", phone.Do("answer Call"));
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void OnlyCentresWithinTheRadiusAreListedAndPinned()
        {
            using (var phone = StartApp())
            {
                // A 10-mile radius keeps the two nearer centres and drops the one at 13.47 miles.
                var list = Search(phone, "10", "44101");
                AssertInOrder(list, "row: Lakeside Mower Service", "row: Parma Small Engine & Repair");
                Assert.DoesNotContain("Westshore", list);
                var map = phone.Do("tap MAP VIEW");
                Assert.Contains("pin: Parma Small Engine & Repair", map);
                Assert.DoesNotContain("pin: Westshore", map);
            }
        }

        [Fact]
        public void OnAPhoneWithADecimalCommaThePinsStandAtTheCentres()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under German culture 41.5 is written 41,5; setting the default thread culture as
            // well lets work on other threads see the decimal comma, and the pin must still land
            // on the exact coordinates.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var phone = StartApp())
                {
                    Search(phone, "10", "44101");
                    var pins = phone.Run(() => ((ServiceCentersViewModel)phone.CurrentPage.BindingContext).ServiceCenterPins.ToList());
                    var lakeside = pins.Single(p => p.ServiceCenter.Name == "Lakeside Mower Service").MapPin.Position;
                    Assert.Equal((41.5034, -81.6780), (lakeside.Latitude, lakeside.Longitude));
                }
            }
            finally
            {
                // Restores the test thread's culture and clears the default so later tests are
                // unaffected.
                CultureInfo.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void AZipCodeOfOtherThanFiveDigitsShowsTheErrorAndDoesNotSearch()
        {
            using (var phone = StartApp())
            {
                // A letter inside the zip code must fail validation.
                var screen = Search(phone, "25", "441a1");
                Assert.Contains("label: Please enter a valid zip code.", screen);
                Assert.IsType<ServiceCenterFormPage>(phone.CurrentPage);
                // The error label now stands above the fields, so the zip code is item 9.
                Assert.DoesNotContain("valid zip code", phone.Do("type 9 44101"));
            }
        }

        [Fact]
        public void AZipCodeWithNoCentreNearGivesTheNoCentreAlertAndReturnsToTheForm()
        {
            using (var phone = StartApp())
            {
                // No centre lies within 100 miles of this zip code.
                Assert.Contains("alert: No Service Centers", Search(phone, "100", "10001"));
                // OK dismisses the alert and leaves the form showing.
                phone.Do("answer OK");
                Assert.IsType<ServiceCenterFormPage>(phone.CurrentPage);
            }
        }
    }
}
