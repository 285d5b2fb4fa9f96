/*
 * Drives the app on a test phone to the do-it-yourself page of an oil change and checks what that
 * page shows: the step carousel, the video rows and their embedded player, the parts rows with
 * add-to-cart and the cart page, the full-screen video page, and the offline alerts. Each test
 * opens its own phone through OpenOilChangeDiy and disposes of it with using. Screen text is read
 * as lines tagged "row:", "label:", "web:" or "alert:". The offline test sets the global
 * HostSettings.Offline and resets it in finally, so the tests that follow are not left offline.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using StandIn;
using VELTEVEX.Connect.Core.Models.DIY;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;
using VELTEVEX.PelvoTia.Mobile.Views.DIY;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The do-it-yourself page of a maintenance type: steps, videos, parts and cart.</summary>
    public class DiyTests
    {
        /// <summary>A signed-in phone with an active PT21, on the DIY page of its oil change (opened from the item's details).</summary>
        static Phone OpenOilChangeDiy()
        {
            // Reuses the maintenance-records setup with one machine and keeps only the phone from
            // the returned pair.
            var (phone, _) = MaintenanceRecordsTests.StartWithMachine(1);
            phone.Run(() => XLabs.Ioc.Resolver.Resolve<VELTEVEX.Connect.Mobile.Service.INavigationService>().NavigateMenu(VELTEVEX.Connect.Mobile.Models.MenuType.Dashboard));
            // Waits for the dashboard to list the item, so the tap that follows has a target.
            phone.WaitFor("OIL CHANGE");
            phone.Do("tap OIL CHANGE");
            phone.WaitFor("Do It Yourself");
            phone.Do("tap Do It Yourself");
            Assert.IsType<DiyPage>(phone.CurrentPage);
            return phone;
        }

        /// <summary>
        /// ToList runs inside phone.Run, so the page's elements are walked there and not lazily
        /// after Run returns.
        /// </summary>
        static IEnumerable<T> OnPage<T>(Phone phone) => phone.Run(() => FormsApplicationActivity.VisibleElements(phone.CurrentPage).OfType<T>().ToList());

        /// <summary>
        /// Keeps only lines containing "row:" and takes the trimmed text after that four-character
        /// marker, so "  row: Changing the oil" becomes "Changing the oil". A screen with no rows
        /// gives an empty array.
        /// </summary>
        static string[] Rows(string screen) => screen.Split('\n').Where(l => l.Contains("row:")).Select(l => l.Substring(l.IndexOf("row:") + 4).Trim()).ToArray();

        [Fact]
        public void StepsVideosAndPartsOfTheTypeComeOutOfItsResourcesAsThePageShowsThem()
        {
            using (var phone = OpenOilChangeDiy())
            {
                // Steps: the carousel's cards, the first with the machine's own picture.
                var steps = phone.Run(() =>
                {
                    // Single throws unless the page shows exactly one carousel.
                    var carousel = FormsApplicationActivity.VisibleElements(phone.CurrentPage).OfType<CarouselView>().Single();
                    return ((IEnumerable<DiyStep>)carousel.ItemsSource).Select(step =>
                    {
                        // Each card is built from the template and bound to its step, so every
                        // step is checked and not only the card in view.
                        var card = (View)carousel.ItemTemplate.CreateContent();
                        card.BindingContext = step;
                        // Joins the card's visible label texts with " | ", then appends
                        // step.Image, which no label shows.
                        return string.Join(" | ", FormsApplicationActivity.VisibleElements(card).OfType<Label>().Select(l => l.Text)) + " | " + step.Image;
                    }).ToList();
                });
                Assert.Equal(new[]
                {
                    "Step 1 | Park on level ground, stop the engine and let it cool. | https://equipment-assets.example/equipment/Images/pt21-4150.png",
                    "Step 2 | Place a pan under the drain plug and remove the plug. | https://equipment-assets.example/equipment/Images/steps/oilchange_2.png",
                    "Step 3 | Refit the plug and fill with fresh oil to the full mark on the dipstick. | https://equipment-assets.example/equipment/Images/steps/oilchange_3.png"
                }, steps);
                // The host shows the card in view and pages through them.
                Assert.Contains("label: Step 2", phone.Do("swipe left"));

                // Videos: one row each, its player on the embed address.
                Assert.Equal(new[] { "Changing the oil" }, Rows(phone.Do("tap Video")));
                // Single requires exactly one player with DisplayInList set.
                var video = OnPage<DiyVideoWebView>(phone).Single(v => v.DisplayInList);
                Assert.Equal("https://equipment-files.example/videos/embed/oil-change", video.YouTubeVideoUrl);
                // The player's source must be HTML whose src attribute is the embed address.
                Assert.Contains("src=\"https://equipment-files.example/videos/embed/oil-change\"", phone.Run(() => ((HtmlWebViewSource)video.Source).Html));

                // Parts: id, description and price with its mark, then add to cart and the cart.
                Assert.Equal(new[] { "OIL-0532 | SAE 30 engine oil, 0.6 l | Price | 6.99* | Add to Cart", "FLT-1120 | Oil filter | Price | 9.49* | Add to Cart" }, Rows(phone.Do("tap Parts List")));
                // The button is captured before the tap so its state can be read afterwards.
                var button = OnPage<AddToCartButton>(phone).First(b => b.SelectedPart.Id == "FLT-1120");
                phone.Do("tap 17");
                // The page's hidden cart view (shown only while it loads).
                var cart = phone.Run(() => (PartsShoppingCartWebView)typeof(DiyPage).GetField("wbPartsShoppingCart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(phone.CurrentPage));
                // The hidden cart view is pointed at the shop's add address.
                Assert.Equal("https://shop.example.com/cart/add", phone.Run(() => ((UrlWebViewSource)cart.Source).Url));
                // The part is added by the script run once that page loads, with both ids in the
                // query.
                Assert.Contains("productId=111200&catEntryId=111200", cart.JavascriptToRunOnLoad);
                // After the add, the tapped part's button is expected to be disabled.
                Assert.False(button.IsEnabled);

                // View Cart shows the cart address in a web view on a ShoppingCartPage.
                Assert.Contains("web: https://shop.example.com/cart", phone.Do("tap View Cart"));
                Assert.IsType<ShoppingCartPage>(phone.CurrentPage);
                phone.Do("back");
                // Coming back shows each video once.
                Assert.Equal(new[] { "Changing the oil" }, Rows(phone.Do("tap Video")));
                // Errors collected over the whole walk through the page must be empty.
                Assert.Empty(phone.Errors);
            }
        }

        [Fact]
        public void AFullScreenRequestOpensTheVideoPage()
        {
            using (var phone = OpenOilChangeDiy())
            {
                phone.Do("tap Video");
                // Tapping the list player itself acts as the full-screen request.
                phone.Do("tap web: https://equipment-files.example/videos/embed/oil-change");

                var screen = phone.Screen();
                Assert.IsType<YouTubeVideoPage>(phone.CurrentPage);
                // The video page's view model carries its own HTML source, which must contain the
                // same embed address.
                Assert.Contains("https://equipment-files.example/videos/embed/oil-change", phone.Run(() => ((HtmlWebViewSource)((YouTubeVideoViewModel)phone.CurrentPage.BindingContext).VideoSource).Html));
            }
        }

        [Fact]
        public void OfflineTheVideosAndPartsShowTheNoConnectionAlertAndVideosFallBackToSteps()
        {
            using (var phone = OpenOilChangeDiy())
            {
                // Global flag, so it is reset in finally even when an assertion fails.
                HostSettings.Offline = true;
                try
                {
                    Assert.Contains("alert: No Internet Connection - An internet connection is needed to play videos.", phone.Do("tap Video"));
                    // The alert must be answered before the page takes further taps.
                    phone.Do("answer OK");
                    var model = phone.Run(() => (DiyViewModel)phone.CurrentPage.BindingContext);
                    // After the refused video, the page switches back to the steps and hides the
                    // videos, so no rows are shown.
                    Assert.True(model.StepByStepVisibility);
                    Assert.False(model.VideoVisibility);
                    Assert.Empty(Rows(phone.Screen()));

                    phone.Do("tap Parts List");
                    // The parts list itself opens offline; only View Cart is refused.
                    Assert.Contains("alert: No Internet Connection - An internet connection is needed to shop for parts.", phone.Do("tap View Cart"));
                    phone.Do("answer OK");
                    // Answering the alert leaves the phone on the DIY page.
                    Assert.IsType<DiyPage>(phone.CurrentPage);
                }
                finally
                {
                    HostSettings.Offline = false;
                }
            }
        }
    }
}
