/*
 * Builds the custom view for toast notifications. It inflates the AlertMessageBar layout, fills in
 * the title and description, and picks an icon and background colour from the notification type.
 * It then moves the bar down by the status bar height, unless the activity's direct base class is
 * FormsApplicationActivity. The status bar height is looked up once and cached for the life of the
 * renderer.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.Toasts;
using System;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using Application = Android.App.Application;
using Android.App;

[assembly: Xamarin.Forms.Dependency(typeof(AlertMessageBarRendererDroid))]
namespace VELTEVEX.PelvoTia.Mobile.Droid.Controls
{
    public class AlertMessageBarRendererDroid : Plugin.Toasts.IToastLayoutCustomRenderer
    {
        public View Render(Activity activity, ToastNotificationType type, string title, string description, object context)
        {            
            var inflater = activity.LayoutInflater;
            var layout = inflater.Inflate(Resource.Layout.AlertMessageBar, null);
            var txtTitle = layout.FindViewById<TextView>(Resource.Id.notification_title);
            var txtDescription = layout.FindViewById<TextView>(Resource.Id.notification_text);
            var image = layout.FindViewById<ImageView>(Resource.Id.notification_image);
            

            txtTitle.Text = title;
            txtDescription.Text = description;

            // Success, Info and Custom all use a black background, while Warning and Error get
            // their own colours. Any other enum value throws.
            switch (type)
            {
                case ToastNotificationType.Success:
                    image.SetImageResource(Resource.Drawable.check);
                    layout.SetBackgroundColor(Color.Black);
                    break;
                case ToastNotificationType.Info:
                    image.SetImageResource(Resource.Drawable.info);
                    layout.SetBackgroundColor(Color.Black);
                    break;
                case ToastNotificationType.Warning:
                    image.SetImageResource(Resource.Drawable.warning);
                    layout.SetBackgroundColor(new Color(180, 125, 1));
                    break;
                case ToastNotificationType.Error:                   
                    image.SetImageResource(Resource.Drawable.stop);
                    layout.SetBackgroundColor(new Color(206, 24, 24));
                    break;
                case ToastNotificationType.Custom:
                    image.SetImageResource(Resource.Drawable.check);
                    layout.SetBackgroundColor(Color.Black);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }

            // Only the name of the immediate base class is compared. An activity that derives from
            // FormsApplicationActivity through another class still gets the offset.
            if(activity.GetType().BaseType.ToString() != "Xamarin.Forms.Platform.Android.FormsApplicationActivity")
            {
                layout.SetY(GetStatusBarHeight());
            }

            return layout;
        }

        /// <summary>
        /// The value -1 means the height has not been looked up yet. Any value of 0 or more is
        /// returned from the cache, including 0 when the resource is missing.
        /// </summary>
        private int _statusBarHeight = -1;
        private int GetStatusBarHeight()
        {
            if (_statusBarHeight >= 0)
            {
                return _statusBarHeight;
            }

            var result = 0;
            // Asks the Android framework for its status_bar_height dimension. An id of 0 means it
            // was not found, and the height stays 0.
            var resourceId = Application.Context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Application.Context.Resources.GetDimensionPixelSize(resourceId);
            }
            return _statusBarHeight = result;
        }
    }
}
