using VELTEVEX.Connect.Core.Constants;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// A how-to video: shows VideoHtml (the player page); a tap on it asks for the video full
    /// screen, which MasterPageViewModel answers with the YouTube page for YouTubeVideoUrl. In a
    /// list (DisplayInList) the player is shown as the small thumbnail.
    /// </summary>
    public class DiyVideoWebView : WebView
    {
        public static readonly BindableProperty VideoHtmlProperty = BindableProperty.Create(nameof(VideoHtml), typeof(string), typeof(DiyVideoWebView), null, propertyChanged: (b, o, n) => ((DiyVideoWebView)b).Source = new HtmlWebViewSource { Html = (string)n });
        public static readonly BindableProperty YouTubeVideoUrlProperty = BindableProperty.Create(nameof(YouTubeVideoUrl), typeof(string), typeof(DiyVideoWebView), null);
        public static readonly BindableProperty DisplayInListProperty = BindableProperty.Create(nameof(DisplayInList), typeof(bool), typeof(DiyVideoWebView), false);

        public string VideoHtml { get => (string)GetValue(VideoHtmlProperty); set => SetValue(VideoHtmlProperty, value); }
        public string YouTubeVideoUrl { get => (string)GetValue(YouTubeVideoUrlProperty); set => SetValue(YouTubeVideoUrlProperty, value); }
        public bool DisplayInList { get => (bool)GetValue(DisplayInListProperty); set => SetValue(DisplayInListProperty, value); }

        public DiyVideoWebView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(RequestFullScreen) });
        }

        public void RequestFullScreen()
        {
            if (!string.IsNullOrEmpty(YouTubeVideoUrl))
                MessagingCenter.Send(this, Messaging.NAVIGATE_TO_YOU_TUBE_PAGE, YouTubeVideoUrl);
        }
    }
}
