using VELTEVEX.Connect.Core.Constants;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The parts shop's cart: loads CartUrl and, once a page has loaded, runs JavascriptToRunOnLoad
    /// on it. A page that fails to load sends "Pop Navigation", which takes the user back.
    /// </summary>
    public class PartsShoppingCartWebView : WebView
    {
        public static readonly BindableProperty CartUrlProperty = BindableProperty.Create(nameof(CartUrl), typeof(string), typeof(PartsShoppingCartWebView), null, propertyChanged: (b, o, n) =>
        {
            if (!string.IsNullOrEmpty((string)n))
                ((PartsShoppingCartWebView)b).Source = new UrlWebViewSource { Url = (string)n };
        });
        public static readonly BindableProperty JavascriptToRunOnLoadProperty = BindableProperty.Create(nameof(JavascriptToRunOnLoad), typeof(string), typeof(PartsShoppingCartWebView), null);

        public string CartUrl { get => (string)GetValue(CartUrlProperty); set => SetValue(CartUrlProperty, value); }
        public string JavascriptToRunOnLoad { get => (string)GetValue(JavascriptToRunOnLoadProperty); set => SetValue(JavascriptToRunOnLoadProperty, value); }

        public PartsShoppingCartWebView()
        {
            Navigated += (s, e) =>
            {
                if (e.Result != WebNavigationResult.Success)
                    MessagingCenter.Send(this, Messaging.POP_NAVIGATION);
                else if (!string.IsNullOrEmpty(JavascriptToRunOnLoad))
                    Eval(JavascriptToRunOnLoad);
            };
        }
    }
}
