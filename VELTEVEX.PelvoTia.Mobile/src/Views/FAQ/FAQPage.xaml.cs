/*
 * Shows the FAQ screen by binding a container-resolved view model, setting a translated title and
 * overriding the back button; each appearance re-initializes the view model before base handling
 * and records an analytics page view.
 */
using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.ViewModels.TOU;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Resources;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.FAQ
{
    public partial class FAQPage : BasePage
    {
        private readonly FAQViewModel _viewModel;
        public FAQPage()
        {
            InitializeComponent();
            _viewModel = Resolver.Resolve<FAQViewModel>();
            this.BindingContext = _viewModel;
            this.Title = Globalization.Translate("Nav_Faqs");
            OverrideBackButton = true;
        }

		protected override void OnAppearing ()
		{
			_viewModel.Initialize ();
			base.OnAppearing ();
            AnalyticsTracker.TrackAppPage("FAQ");
		}
    }
}
