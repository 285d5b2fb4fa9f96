/*
 * Exercises the app's Android renderers through the phone host without signing in. It covers toast
 * icons and colours for each notification type, the menu's social icons opening a view intent, and
 * the two-state image that swaps drawables as a finger presses, moves and lifts. StartApp gives
 * each test fresh phone and backend folders under the temp directory. Assertions read screen text,
 * the host's list of started intents, or the drawable resource shown on the native image view.
 */
using System;
using System.IO;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidHost;
using Plugin.Toasts;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XLabs.Ioc;
using Xunit;

namespace VELTEVEX.Tests
{
    /// <summary>The Android part's renderers run on the Android stand-in.</summary>
    public class RendererTests
    {
        static Phone StartApp()
        {
            // A new GUID per call keeps each test's folders apart.
            var root = Path.Combine(Path.GetTempPath(), "veltevex-tests", Guid.NewGuid().ToString("N"));
            return Phone.StartApp(Path.Combine(root, "phone"), Path.Combine(root, "backend"));
        }

        [Fact]
        public void ToastBarShowsIconAndColourOfItsType()
        {
            using (var phone = StartApp())
            {
                var toasts = phone.Run(() => Resolver.Resolve<IToastNotificator>());
                // A one-minute duration keeps all five toasts on screen when the screen is read.
                foreach (var type in new[] { ToastNotificationType.Success, ToastNotificationType.Info, ToastNotificationType.Warning, ToastNotificationType.Error, ToastNotificationType.Custom })
                    toasts.Notify(type, type + " title", type + " text", TimeSpan.FromMinutes(1));

                var screen = phone.Screen();

                // Success, Info and Custom share black text, and Custom reuses the check icon;
                // only Warning and Error get their own colours.
                Assert.Contains("toast: [check] Success title Success text (#FF000000)", screen);
                Assert.Contains("toast: [info] Info title Info text (#FF000000)", screen);
                Assert.Contains("toast: [warning] Warning title Warning text (#FFB47D01)", screen);
                Assert.Contains("toast: [stop] Error title Error text (#FFCE1818)", screen);
                Assert.Contains("toast: [check] Custom title Custom text (#FF000000)", screen);
            }
        }

        [Fact]
        public void ToastOfAnUnknownTypeThrowsAndShowsNothing()
        {
            using (var phone = StartApp())
            {
                // 99 matches no enum member; the exception lands in phone.Errors instead of
                // failing the test, and no toast is drawn.
                phone.Run(() => Resolver.Resolve<IToastNotificator>()).Notify((ToastNotificationType)99, "title", "text", TimeSpan.FromMinutes(1));

                Assert.DoesNotContain("toast:", phone.Screen());
                Assert.IsType<ArgumentOutOfRangeException>(Assert.Single(phone.Errors));
            }
        }

        [Fact]
        public void TapOnSocialIconOpensItsSiteAndClosesTheMenu()
        {
            using (var phone = StartApp())
            {
                phone.Do("menu");

                var screen = phone.Do("tap icon_youtube.png");

                Assert.Contains("opened: android.intent.action.VIEW", screen);
                Assert.Contains("youtube", phone.Context.StartedIntents.Single().Data.ToString());
                // The master page no longer appears, so the menu closed after the tap.
                Assert.DoesNotContain("(MasterPage)", screen);
            }
        }

        [Fact]
        public void PressedImageFollowsTheFingerAndASlideAwayIsNoTap()
        {
            using (var phone = StartApp())
            {
                phone.Do("menu");
                var shown = phone.Run(() =>
                {
                    var image = FormsApplicationActivity.VisibleElements(phone.Activity.CurrentPage).OfType<ImageTwoStates>()
                        .First(i => ((FileImageSource)i.Source).File == "icon_facebook.png");
                    // The native ImageView is the first child of the image's renderer.
                    var control = (ImageView)((ViewGroup)Platform.GetRenderer(image)).GetChildAt(0);
                    // Dispatches one touch event at the given point and reports the drawable shown
                    // afterwards.
                    int Touch(MotionEventActions action, float x, float y)
                    {
                        control.DispatchTouchEvent(MotionEvent.Obtain(0, 0, action, x, y, 0));
                        return control.ImageResource;
                    }
                    // Down selects; a move 30 to the right drops the selection; a move back to 10
                    // away selects again; lifting 40 below shows the normal image; a fresh down
                    // then a cancel ends unselected.
                    return new[]
                    {
                        Touch(MotionEventActions.Down, 100, 100),
                        Touch(MotionEventActions.Move, 130, 100),
                        Touch(MotionEventActions.Move, 110, 100),
                        Touch(MotionEventActions.Up, 100, 140),
                        Touch(MotionEventActions.Down, 100, 100),
                        Touch(MotionEventActions.Cancel, 100, 100),
                    };
                });

                Assert.Equal(new[]
                {
                    Resource.Drawable.icon_facebook_selected, Resource.Drawable.icon_facebook, Resource.Drawable.icon_facebook_selected,
                    Resource.Drawable.icon_facebook, Resource.Drawable.icon_facebook_selected, Resource.Drawable.icon_facebook,
                }, shown);
                // Neither release counted as a tap, so no site was opened.
                Assert.Empty(phone.Context.StartedIntents);
            }
        }
    }
}
