/*
 * Builds an HTML web view source for a video by inserting the URL into a translated HTML template.
 * Setting VideoSource raises a change notification, so a bound view picks up the new HTML.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.DIY
{
    public class YouTubeVideoViewModel : BaseViewModel
    {
        private readonly string HTML_TEMPLATE = Globalization.Translate("YouTube_VideoHTML_Template");

        private HtmlWebViewSource _singleVideoSource;
        public HtmlWebViewSource VideoSource
        {
            get { return _singleVideoSource; }
            set
            {
                _singleVideoSource = value;
                OnPropertyChanged("VideoSource");
            }
        }

        public void Initialize(string url)
        {
            VideoSource = new HtmlWebViewSource
            {
                Html = CreateVideoHtml(url),
            };
        }

        private string CreateVideoHtml(string url)
        {
            // string.Format puts the URL in place of each {0} in the template, and any literal
            // braces in the template must be doubled or Format throws.
            return string.Format(HTML_TEMPLATE, url);
        }
    }
}
