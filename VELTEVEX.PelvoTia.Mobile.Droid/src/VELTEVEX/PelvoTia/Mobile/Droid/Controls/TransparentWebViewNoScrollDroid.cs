/*
 * Renders TransparentWebViewNoScroll with a transparent background and sizes the element to its
 * page. A WebViewClient installed on first attach waits for the content height after each page
 * load and copies it into HeightRequest. The client reads _formsWebView from the renderer each
 * time, so it follows later element changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VELTEVEX.Connect.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Droid.Controls;
using WebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(VELTEVEX.Connect.Mobile.Controls.TransparentWebViewNoScroll), typeof(TransparentWebViewNoScrollDroid))]

namespace VELTEVEX.PelvoTia.Mobile.Droid.Controls
{
    public class TransparentWebViewNoScrollDroid : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        /// <summary>
        /// The element this renderer shows; its page-finished client resizes it.
        /// </summary>
        private TransparentWebViewNoScroll _formsWebView;
        private Android.Webkit.WebView _webView;

        class ResizedWebView : Android.Webkit.WebViewClient
        {
            private readonly TransparentWebViewNoScrollDroid _renderer;

            public ResizedWebView (TransparentWebViewNoScrollDroid renderer)
            {
                _renderer = renderer;
            }

            /// <summary>
            /// Polls ContentHeight every 100 ms for up to 10 tries, about one second. If the height
            /// is still 0, HeightRequest is set to 0.
            /// </summary>
            public override async void OnPageFinished (Android.Webkit.WebView view, string url)
            {
                if (_renderer._formsWebView != null) {
                    var attempts = 10;

                    while (view.ContentHeight == 0) {
                        await System.Threading.Tasks.Task.Delay (100);
                        attempts--;

                        if (attempts <= 0) {
                            break;
                        }
                    }

                    _renderer._formsWebView.HeightRequest = view.ContentHeight;
                }

                base.OnPageFinished (view, url);
            }
        }

        protected override void OnElementChanged (Xamarin.Forms.Platform.Android.ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged (e);
            _formsWebView = e.NewElement as TransparentWebViewNoScroll;
            _webView = Control;

            // The client is installed only on first attach, so it is not replaced on later element
            // changes.
            if (e.OldElement == null) {
                _webView.SetWebViewClient (new ResizedWebView (this));
            }

            Control.SetBackgroundColor (Android.Graphics.Color.Transparent);
        }
    }
}
