/*
 * Draws a maintenance gauge for a ViewRadialProgress element. Most elements show a ring of the
 * hours left in the current service interval; battery elements show layered images with a needle
 * set from the voltage. Every property change reruns ConstructControl, which recomputes the ring
 * and decides which native views the RelativeLayout holds. The flags _previousTypeIsBattery and
 * _wasBreakInOil remember what was shown last, so that leaving battery or break-in oil mode puts
 * the ring back on its own. CustomRadialProgressView recolours the ring's background by replacing
 * private Paint fields through reflection.
 */
using System;
using System.ComponentModel;
using RadialProgress;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using System.Reflection;
using Android.Widget;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer (typeof(ViewRadialProgress), typeof(RadialProgressViewRendererDroid))]

namespace VELTEVEX.PelvoTia.Mobile.Droid.Controls
{
    public class RadialProgressViewRendererDroid : Xamarin.Forms.Platform.Android.ViewRenderer<ViewRadialProgress, Android.Widget.RelativeLayout>
    {
        /// <summary>
        /// The ring and the three image views are created once per renderer and reused across
        /// elements. The layout only adds and removes them.
        /// </summary>
        private CustomRadialProgressView _radialProgress = new CustomRadialProgressView(Android.App.Application.Context){ LabelHidden = true };
        private readonly ImageView _background = new ImageView(Android.App.Application.Context);
        private readonly ImageView _needle = new ImageView(Android.App.Application.Context);
        private readonly ImageView _cover = new ImageView(Android.App.Application.Context);
        private readonly Color GREEN = Xamarin.Forms.Color.FromHex("#b3cd4d").ToAndroid();
        private readonly Color YELLOW = Xamarin.Forms.Color.FromHex("#FFCC00").ToAndroid();
        private readonly Color RED = Xamarin.Forms.Color.FromHex("#d63131").ToAndroid();
        private bool _previousTypeIsBattery = false;
        private bool _wasBreakInOil = false;


        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<ViewRadialProgress> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                SetNativeControl(new Android.Widget.RelativeLayout(Context));
            }
            _radialProgress.SetBorderColor(Xamarin.Forms.Color.Gray.ToAndroid());
            _radialProgress.SetCircleColor(Xamarin.Forms.Color.FromHex("#00FFFFFF").ToAndroid());
            // Flips the ring about its vertical axis, which mirrors the direction the progress is
            // drawn.
            _radialProgress.RotationY = 180f;
            _previousTypeIsBattery = Element.IsBattery;
            _wasBreakInOil = false;
            // A new element on the same control starts from the ring alone.
            Control.RemoveAllViews();
            Control.AddView(_radialProgress);

            ConstructControl();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            ConstructControl();
        }

        private void ConstructControl()
        {
            if(Element == null || Control == null)
            {
                return;
            }
            if(Element.MaintenanceType == null)
            {
                return;
            }
            double? interval;
            // While no hours are recorded and the type has a nonzero break-in interval, the gauge
            // measures the break-in interval. Otherwise it measures the regular hours interval.
            if (Element?.HoursRecorded == 0 && Element?.MaintenanceType?.BreakInInterval != 0)
            {
                interval = Element?.MaintenanceType?.BreakInInterval;
            }
            else
            {
                interval = Element?.MaintenanceType?.HoursInterval;
            }

            //set value
            _radialProgress.Value = interval == null ? (float)((Element.HoursRecorded + interval.GetValueOrDefault()) - Element.ActiveHourCount) / (float)Element.MaintenanceType.HoursInterval : (float)((Element.HoursRecorded + interval.GetValueOrDefault()) - Element.ActiveHourCount) / (float)interval;

            //add fail safe for if the active hours go over
            if (_radialProgress.Value <= 0)
            {
                // The value is the fraction of the interval still left: (HoursRecorded + interval
                // − ActiveHourCount) / interval. For example, 100 recorded hours, an interval of
                // 50 and 130 active hours leave 20 hours, so the value is 0.4. Once the due point
                // is reached the value is 0 or less, so the ring turns red and is set just under
                // 1.
                _radialProgress.ProgressColor = RED;
                _radialProgress.Value = .9999f;
            }

            //set color
            if (((Element.HoursRecorded + interval.GetValueOrDefault()) - Element.ActiveHourCount) <= 5)
            {
                // Hours left are checked first: 5 or fewer is red whatever the fraction. So 3 of
                // 50 left is red, as is any overdue gauge.
                _radialProgress.ProgressColor = RED;
            }
            else
            {
                // Otherwise, more than a quarter left is green and anything else is yellow. For
                // example, 20 of 50 (0.4) is green and 10 of 50 (0.2) is yellow.
                if (_radialProgress.Value > .25)
                {
                    _radialProgress.ProgressColor = GREEN;
                }
                else
                {
                    _radialProgress.ProgressColor = YELLOW;
                }
            }

            //for battery gauge
            if (Element.IsBattery)
            {
                ConstructBatteryGauge();
            }

            if (Element.MaintenanceType.MaintenanceNameKey.Equals("Maint_OilChange"))
            {
                if (Element?.HoursRecorded == 0 && Element?.MaintenanceType?.BreakInInterval != 0)
                {
                    // A break-in oil change shows only the ring and returns before
                    // _previousTypeIsBattery is updated. The flag makes the next ordinary pass
                    // rebuild the views.
                    Control.RemoveAllViews();
                    Control.AddView(_radialProgress);
                    _wasBreakInOil = true;
                    return;
                }
            }

            // Views are rebuilt only after break-in oil mode or a switch away from battery; in
            // every other case the existing views stay.
            if (_wasBreakInOil)
            {
                Control.RemoveAllViews();
                Control.AddView(_radialProgress);
                _wasBreakInOil = false;
            }
            else if (_previousTypeIsBattery && !Element.IsBattery)
            {
                Control.RemoveAllViews();
                Control.AddView(_radialProgress);
            }
            _previousTypeIsBattery = Element.IsBattery;
        }

        /// <summary>
        /// Clears Control and lays out the background, needle and cover, each sized from
        /// WidthRequest and HeightRequest and scaled by screen density. It then rotates the needle
        /// to match the clamped voltage.
        /// </summary>
        private void ConstructBatteryGauge()
        {
            _background.SetImageResource(Resources.GetIdentifier("cover", "drawable", Context.PackageName));
            _needle.SetImageResource(Resources.GetIdentifier("needle", "drawable", Context.PackageName));
            _cover.SetImageResource(Resources.GetIdentifier("needle_cover", "drawable", Context.PackageName));
            var backgroundLayoutParams = new RelativeLayout.LayoutParams((int)Element.WidthRequest, (int)Element.HeightRequest);
            var needleLayoutParams = new RelativeLayout.LayoutParams((int)Element.WidthRequest, (int)Element.HeightRequest);
            var coverLayoutParams = new RelativeLayout.LayoutParams((int)Element.WidthRequest, (int)Element.HeightRequest);
            var density = Resources.DisplayMetrics.DensityDpi;

            //margins and scales adjusted to accommodate background image increase
            if (density == Android.Util.DisplayMetricsDensity.Xhigh)
            {
                // At Xhigh the background is twice the requested size and moves up by an eighth of
                // the height. The needle and cover subtract that negative margin. For example,
                // with HeightRequest 80 the background margin is −10 and the needle top margin is
                // 80×0.4+10 = 42.
                backgroundLayoutParams = new RelativeLayout.LayoutParams((int)(Element.WidthRequest * 2), (int)(Element.HeightRequest * 2));
                backgroundLayoutParams.TopMargin = -(int)(Element.HeightRequest / 8);
                _needle.ScaleX = _needle.ScaleY = 0.8f;
                needleLayoutParams.LeftMargin = (int)(Element.WidthRequest / 2);
                needleLayoutParams.TopMargin = (int)(Element.HeightRequest * 0.4 - backgroundLayoutParams.TopMargin);
                _cover.ScaleX = _cover.ScaleY = 0.55f;
                coverLayoutParams.LeftMargin = (int)(Element.WidthRequest / 2);
                coverLayoutParams.TopMargin = (int)(Element.HeightRequest * 0.8 - backgroundLayoutParams.TopMargin);
            }
            else if (density == Android.Util.DisplayMetricsDensity.Xxhigh)
            {
                // Xxhigh uses three times the size, shifts up by a quarter of the height, and uses
                // larger needle and cover scales.
                backgroundLayoutParams = new RelativeLayout.LayoutParams((int)(Element.WidthRequest * 3), (int)(Element.HeightRequest * 3));
                backgroundLayoutParams.TopMargin = -(int)(Element.HeightRequest / 4);
                _needle.ScaleX = _needle.ScaleY = 1.3f;
                needleLayoutParams.LeftMargin = (int)(Element.WidthRequest);
                needleLayoutParams.TopMargin = (int)(Element.HeightRequest - backgroundLayoutParams.TopMargin);
                _cover.ScaleX = _cover.ScaleY = 0.85f;
                coverLayoutParams.LeftMargin = (int)(Element.WidthRequest);
                coverLayoutParams.TopMargin = (int)(Element.HeightRequest * 1.4 - backgroundLayoutParams.TopMargin);
            }
            else
            {
                // Every other density, including lower ones, uses four times the size and a
                // half-height shift.
                backgroundLayoutParams = new RelativeLayout.LayoutParams((int)(Element.WidthRequest * 4), (int)(Element.HeightRequest * 4));
                backgroundLayoutParams.TopMargin = -(int)(Element.HeightRequest / 2);
                _needle.ScaleX = _needle.ScaleY = 1.7f;
                needleLayoutParams.LeftMargin = (int)(Element.WidthRequest * 1.5);
                needleLayoutParams.TopMargin = (int)(Element.HeightRequest * 1.35 - backgroundLayoutParams.TopMargin);
                _cover.ScaleX = _cover.ScaleY = 1.1f;
                coverLayoutParams.LeftMargin = (int)(Element.WidthRequest * 1.5);
                coverLayoutParams.TopMargin = (int)(Element.HeightRequest * 1.7 - backgroundLayoutParams.TopMargin);
            }
            // The needle turns about the bottom centre of its box.
            _needle.PivotX = (int)(Element.WidthRequest / 2);
            _needle.PivotY = (int)Element.HeightRequest;

            //adjust to set min and max voltages
            if (Element.CurrentVoltage > 15)
            {
                // Clamps the voltage to 0–15 and writes it back to the element.
                Element.CurrentVoltage = 15;
            }
            else if (Element.CurrentVoltage < 0)
            {
                Element.CurrentVoltage = 0;
            }

            //Calculate the subtracted degrees between 7.5 (no charging or discharging) and the current reading
            var voltChange = 7.5 - Element.CurrentVoltage;
            // The angle is −55 × (7.5 − voltage) / 7.5. So 7.5 V gives 0 and 15 V gives 55. Below
            // 7.5 V, 360 is added to the result, so 0 V gives 305, which is the same as −55.
            var rotate = voltChange > 0 ? 360 + ((-55 * voltChange) / 7.5) : ((-55 * voltChange) / 7.5);
            _needle.Rotation = (float)rotate; 
            // Removes the ring or the previous gauge before adding background, needle and cover in
            // that order.
            Control.RemoveAllViews();
            Control.AddView(_background, backgroundLayoutParams);
            Control.AddView(_needle, needleLayoutParams);
            Control.AddView(_cover, coverLayoutParams);
            _cover.BringToFront();
        }
    }

    /// <summary>
    /// The ring's two setters replace background paints that the base class keeps private.
    /// </summary>
    public class CustomRadialProgressView : RadialProgressView
    {
        public CustomRadialProgressView(Android.Content.Context context) : base(context, 0, 1, RadialProgressViewStyle.Tiny, null)
        {
        }

        /// <summary>
        /// The field name must match RadialProgressView's private field; otherwise GetField returns
        /// null and SetValue throws.
        /// </summary>
        public void SetBorderColor(Android.Graphics.Color color)
        {
            var newRadialProgressBgBorderPaint = new Paint();
            newRadialProgressBgBorderPaint.SetStyle(Paint.Style.Stroke);
            newRadialProgressBgBorderPaint.Color = color;
            newRadialProgressBgBorderPaint.AntiAlias = true;

            typeof(RadialProgressView).GetField("bgBorderPaint", BindingFlags.Instance | BindingFlags.NonPublic)
                   .SetValue(this, newRadialProgressBgBorderPaint);
        }

        /// <summary>
        /// Does the same as SetBorderColor for the filled circle, using a fill paint.
        /// </summary>
        public void SetCircleColor(Android.Graphics.Color color)
        {
            var newRadialProgressBgCirclePaint = new Paint();
            newRadialProgressBgCirclePaint.SetStyle(Paint.Style.Fill);
            newRadialProgressBgCirclePaint.Color = color;
            newRadialProgressBgCirclePaint.AntiAlias = true;

            typeof(RadialProgressView).GetField("bgCirclePaint", BindingFlags.Instance | BindingFlags.NonPublic)
                   .SetValue(this, newRadialProgressBgCirclePaint);
        }
    }
}
