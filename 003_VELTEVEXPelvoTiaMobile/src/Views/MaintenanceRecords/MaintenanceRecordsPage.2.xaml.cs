using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.ViewModels.Pages;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
	public partial class MaintenanceRecordsPage : BasePage
    {
        [Xamarin.Forms.Internals.Preserve(Conditional = true)]
        public MaintenanceRecordsPage ()
		{
			InitializeComponent ();
		}

		protected async override void OnAppearing()
		{
		    base.OnAppearing();

			// Records load before the page-view event is logged.
			await _viewModel.Initialize();
			AnalyticsTracker.TrackAppPage("Maintenance Records Page");
		}

		public async void ArrowTapped(object sender, EventArgs args)
		{
			_viewModel.ArrowDirection = "arrow_black_up";
            _viewModel.FilterShowing = !_viewModel.FilterShowing;
			// Filter visibility is set before fading in so the panel is present while its opacity
			// rises; the toggle assumes it was hidden.
			await MaintFilter.FadeTo(1, 100, easing: Easing.Linear);
		}

		public async void TextTapped(object sender, EventArgs args)
		{
			_viewModel.ArrowDirection = "arrow_black_down";
			// Fading out runs before the toggle so the panel stays visible until opacity reaches
			// 0.
			await MaintFilter.FadeTo(0, 100, easing: Easing.Linear);
			_viewModel.FilterShowing = !_viewModel.FilterShowing;
		}
	}
}
