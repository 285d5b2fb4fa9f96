/*
 * Makes each TransparentWebView's native WebView transparent by clearing its background after each
 * element change, so whatever is behind it shows through.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VELTEVEX.Connect.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using WebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(TransparentWebView), typeof(TransparentWebViewDroid))]

namespace VELTEVEX.PelvoTia.Mobile.Droid.Controls
{
    public class TransparentWebViewDroid : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        protected override void OnElementChanged (Xamarin.Forms.Platform.Android.ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged (e);
            Control.SetBackgroundColor (Android.Graphics.Color.Transparent);
        }
    }
}
