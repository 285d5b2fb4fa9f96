/*
 * Plays a video in a full-screen page by binding a resolved view model that holds the video's web
 * source. When the page is left, the source is swapped for blank HTML so the video is unloaded.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;
using Xamarin.Forms;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    public partial class YouTubeVideoPage : BasePage
    {
        private readonly YouTubeVideoViewModel _viewModel;

        public YouTubeVideoPage(string VideoUrl)
        {
            InitializeComponent();
            // Hides the navigation bar so the video page has no header.
            NavigationPage.SetHasNavigationBar(this, false);
            this._viewModel = Resolver.Resolve<YouTubeVideoViewModel>();
            // Initialize runs before the binding context is set, so the first binding already sees
            // the video's source.
            this._viewModel.Initialize(VideoUrl);
            this.BindingContext = this._viewModel;
            this.Title = Globalization.Translate("PageName_YoutubeVideo");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.AnalyticsTracker.TrackAppPage("DIY YouTube Video Page");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Replacing the source with an empty HTML document unloads the embedded player when
            // the page leaves view.
            this._viewModel.VideoSource = new HtmlWebViewSource() { Html = "<html><head></head></html>" };
        }

        protected override bool OnBackButtonPressed()
        {
            // Do this so that if we have a youtube video playing, it stops playing it
            this._viewModel.VideoSource = new HtmlWebViewSource() { Html = "<html><head></head></html>" };
            // Back handling stays with the base class; only the source was swapped.
            return base.OnBackButtonPressed();
        }
    }
}
