namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters
{
	using System;

	using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;

	using Xamarin.Forms;
	using Xamarin;
	using Xamarin.Forms.Maps;
	using XLabs.Ioc;

	using Controls;
    using VELTEVEX.PelvoTia.Mobile.Service;
	public partial class ServiceCenterPage : BasePage
	{
	    readonly ServiceCentersViewModel _viewModel;

        private readonly string _purchasedFrom;
	    private readonly string _zipCode;
	    private readonly string _mileRadius;
	    private double _parsedMiles;

        public ServiceCenterPage(string purchasedFrom, string mileRadius, string zipCode)
		{
		    InitializeComponent();

            _viewModel = Resolver.Resolve<ServiceCentersViewModel>();
		    BindingContext = _viewModel;

		    _purchasedFrom = purchasedFrom;
			_mileRadius = mileRadius;
			_zipCode = zipCode;

		    // A radius that does not parse leaves _parsedMiles at 0, so the map zoom below then
		    // uses a 0-mile radius on Android and 10 miles on iOS.
		    double.TryParse(mileRadius, out _parsedMiles);

		    InitRelativeLayouts();

			// The map publishes this message when a marker is tapped; the string must match the
			// sender's exactly or nothing happens.
			MessagingCenter.Subscribe<CustomMap>(this, "Update Service Center Details", ShowMapDetailView);
            }

		private void InitRelativeLayouts()
		{
			var halfWidthConstraint = Constraint.RelativeToParent(parent => parent.Width / 2);
			var halfHeightConstraint = Constraint.RelativeToParent(parent => parent.Height / 2);
			// Icons sit 25 units above the vertical middle so they clear the label below.
			var halfHeightMinusTextHeight = Constraint.RelativeToParent(parent => parent.Height / 2 - 25);

			var viewLabel = new Label
			{
				Opacity = 0,
				Text = VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("ServiceCenter_List"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			var outlineLabel = new Label
			{
				Text = Globalization.Translate("ServiceCenter_List"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				Margin = new Thickness(0, 5, 0, 0)
			};

			var viewIcon = new Image
			{
				Opacity = 0,
				Source = "icon_list_sel.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			var outlineIcon = new Image
			{
				Source = "icon_list_sel.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			// The binding replaces the fixed source, letting the view model switch the icon to
			// show which view is selected.
			outlineIcon.SetBinding(Image.SourceProperty, ServiceCentersViewModel.ListImageSourcePropertyName);

			ListButtonLayout.Children.Add(viewLabel, xConstraint: halfWidthConstraint, yConstraint: halfHeightConstraint);
			// Each visible label or icon is placed relative to its transparent twin at half the
			// parent width, shifted left by half its own width, so it ends up centered
			// horizontally.
			ListButtonLayout.Children.Add(outlineLabel, Constraint.RelativeToView(viewLabel, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightConstraint);
			ListButtonLayout.Children.Add(viewIcon, xConstraint: halfWidthConstraint, yConstraint: halfHeightMinusTextHeight);
			ListButtonLayout.Children.Add(outlineIcon, Constraint.RelativeToView(viewIcon, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightMinusTextHeight);

			var viewLabel2 = new Label
			{
				Opacity = 0,
				Text = VELTEVEX.PelvoTia.Mobile.Service.Globalization.Translate("ServiceCenter_Map"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			var outlineLabel2 = new Label
			{
				Text = Globalization.Translate("ServiceCenter_Map"),
				FontAttributes = FontAttributes.Bold,
				FontSize = 16,
				Margin = new Thickness(0,5,0,0)
			};

			var viewIcon2 = new Image
			{
				Opacity = 0,
				Source = "icon_map.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			var outlineIcon2 = new Image
			{
				Source = "icon_map.png",
				HeightRequest = 30,
				WidthRequest = 30,
			};

			outlineIcon2.SetBinding(Image.SourceProperty, ServiceCentersViewModel.MapImageSourcePropertyName);

			MapButtonLayout.Children.Add(viewLabel2, xConstraint: halfWidthConstraint, yConstraint: halfHeightConstraint);
			MapButtonLayout.Children.Add(outlineLabel2, Constraint.RelativeToView(viewLabel2, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightConstraint);
			MapButtonLayout.Children.Add(viewIcon2, xConstraint: halfWidthConstraint, yConstraint: halfHeightMinusTextHeight);
			MapButtonLayout.Children.Add(outlineIcon2, Constraint.RelativeToView(viewIcon2, (parent, sibling) => sibling.X - (sibling.Width / 2)), halfHeightMinusTextHeight);
        }

		private void ShowMapDetailView(CustomMap Sender)
		{
			var pin = Sender.SelectedPin;

			// A message with no selected pin, or a pin without a service center, hides the overlay
			// instead of leaving stale details on screen.
			if (pin?.ServiceCenter != null)
			{
				var distance = GetDeviceSpecificRadiusForMap(_parsedMiles);

				MapView.MoveToRegion(MapSpan.FromCenterAndRadius(pin.MapPin.Position, distance));
				// The details are set before the overlay is shown, so it never appears with the
				// previous dealer's data.
				_viewModel.CurrentMapServiceCenter = pin.ServiceCenter;
				_viewModel.IsMapOverlayVisible = true;
			}
			else
			{
				_viewModel.IsMapOverlayVisible = false;
			}
		}

		private Distance GetDeviceSpecificRadiusForMap(double Radius)
		{
			// On iOS any radius under 100 miles, including 0 from a failed parse, zooms to a fixed
			// 10 miles; for example 25 gives 10, while 150 stays 150. Other platforms use the
			// radius as given.
			if (Device.OS == TargetPlatform.iOS && Radius < 100)
			{
				return Distance.FromMiles(10);
			}

			return Distance.FromMiles(Radius);
		}
	}
}
