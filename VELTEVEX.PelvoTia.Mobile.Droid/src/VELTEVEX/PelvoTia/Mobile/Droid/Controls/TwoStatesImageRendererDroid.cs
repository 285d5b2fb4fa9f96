/*
 * Gives ImageTwoStates images a pressed look and social-media taps. On touch down the image
 * switches to the drawable named after the source file, without ".png", plus "_selected". Moving
 * more than 25 pixels away, or cancelling, restores the plain drawable. Lifting within 25 pixels
 * of the start calls SocialMediaImageClicked with the site found in the file name. The touch start
 * and file name are kept in fields between events.
 */
using System;
using VELTEVEX.PelvoTia.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using VELTEVEX.PelvoTia.Mobile.Models;
using Android.Views;
using Android.Runtime;

[assembly: ExportRenderer(typeof(ImageTwoStates), typeof(TwoStatesImageRendererDroid))]

namespace VELTEVEX.PelvoTia.Mobile.Droid.Controls
{
    public class TwoStatesImageRendererDroid : Xamarin.Forms.Platform.Android.ImageRenderer
    {
        private float _startX;
        private float _startY;
        private string _filename;

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);
            // The touch handler is added once, on first attach, and reads the current element.
            if (e.OldElement != null)
                return;

            Control.Touch += (object s, Android.Views.View.TouchEventArgs e2) =>
            {
                if (e2.Event.Action == MotionEventActions.Down)
                {
                    // Assumes a file image source. The stripped name is kept for the later events
                    // of the same gesture.
                    var source = (FileImageSource)Element.Source;
                    _filename = source.File.Replace(".png", string.Empty);
                    Control.SetImageResource(Resources.GetIdentifier(_filename + "_selected", "drawable", Context.PackageName));
                    _startX = e2.Event.GetX();
                    _startY = e2.Event.GetY();
                }
                else if (e2.Event.Action == MotionEventActions.Up)
                {
                    Control.SetImageResource(Resources.GetIdentifier(_filename, "drawable", Context.PackageName));
                    var distanceMoved = GetDistance(_startX, _startY, e2.Event.GetX(), e2.Event.GetY());
                    // Exactly 25 pixels does not count as a tap. A name containing none of
                    // facebook, twitter or youtube raises nothing.
                    if (distanceMoved < 25)
                    {
                        var cont = Element as ImageTwoStates;
                        if (_filename.Contains("facebook"))
                        {
                            cont.SocialMediaImageClicked(SocialMediaSite.Facebook);
                        }
                        else if (_filename.Contains("twitter"))
                        {
                            cont.SocialMediaImageClicked(SocialMediaSite.Twitter);
                        }
                        else if (_filename.Contains("youtube"))
                        {
                            cont.SocialMediaImageClicked(SocialMediaSite.Youtube);
                        }
                    }
                }
                else if (e2.Event.Action == MotionEventActions.Move)
                {
                    var distanceMoved = GetDistance(_startX, _startY, e2.Event.GetX(), e2.Event.GetY());
                    // Moving back within 25 pixels highlights the image again, so the pressed look
                    // shows whether a release would count as a tap.
                    if (distanceMoved > 25)
                    {
                        Control.SetImageResource(Resources.GetIdentifier(_filename, "drawable", Context.PackageName));
                    }
                    else
                    {
                        Control.SetImageResource(Resources.GetIdentifier(_filename + "_selected", "drawable", Context.PackageName));
                    }
                }
                else if (e2.Event.Action == MotionEventActions.Cancel)
                {
                    Control.SetImageResource(Resources.GetIdentifier(_filename, "drawable", Context.PackageName));
                }
            };
        }

        /// <summary>
        /// Straight-line distance. A move from (0,0) to (15,20) is exactly 25, so it neither taps
        /// on release nor removes the highlight during Move.
        /// </summary>
        private static double GetDistance(float startX, float startY, float curX, float curY)
        {
            var xDiff = startX - curX;
            var yDiff = startY - curY;
            return Math.Sqrt(Math.Pow(xDiff, 2) + Math.Pow(yDiff, 2));
        }
    }
}
