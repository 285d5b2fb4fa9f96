/*
 * Turns one bound string into web content and runs a script after each navigation. A change to
 * HtmlSource replaces Source right away. LoadFromUrl decides whether the string is read as markup
 * or as an address. The Navigated handler evaluates the script whatever the navigation result was.
 */
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// A web view showing HtmlSource (as HTML, or as an address when LoadFromUrl) that runs
    /// JavascriptToRunOnLoad each time a page has loaded.
    /// </summary>
    public class CustomJavascriptWebView : WebView
    {
        public static readonly BindableProperty JavascriptToRunOnLoadProperty = BindableProperty.Create(nameof(JavascriptToRunOnLoad), typeof(string), typeof(CustomJavascriptWebView));
        public static readonly BindableProperty HtmlSourceProperty = BindableProperty.Create(nameof(HtmlSource), typeof(string), typeof(CustomJavascriptWebView), propertyChanged: (b, o, n) => ((CustomJavascriptWebView)b).LoadSource());

        public string JavascriptToRunOnLoad { get => (string)GetValue(JavascriptToRunOnLoadProperty); set => SetValue(JavascriptToRunOnLoadProperty, value); }
        public string HtmlSource { get => (string)GetValue(HtmlSourceProperty); set => SetValue(HtmlSourceProperty, value); }
        /// <summary>
        /// This is a plain property without change notification, and it is read only when
        /// HtmlSource changes. It must therefore be set before HtmlSource, and changing it later
        /// does not reload the page.
        /// </summary>
        public bool LoadFromUrl { get; set; }

        public CustomJavascriptWebView()
        {
            Navigated += (s, e) =>
            {
                if (!string.IsNullOrEmpty(JavascriptToRunOnLoad))
                    Eval(JavascriptToRunOnLoad);
            };
        }

        private void LoadSource()
        {
            if (LoadFromUrl)
                Source = new UrlWebViewSource { Url = HtmlSource };
            else
                Source = new HtmlWebViewSource { Html = HtmlSource };
        }
    }
}
