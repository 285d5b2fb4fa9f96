using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Utilities;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;

using VELTEVEX.PelvoTia.Core.Utilities;
using XLabs.Ioc;
using Xamarin.Forms.Maps;

using VELTEVEX.PelvoTia.Mobile.Controls;
using System.Net.Http;
using MoreLinq;

using ZXing.Net.Mobile.Forms;
using ZXing;

namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceCenterPage : BasePage {
		
		/// <summary>
		/// async void so the page lifecycle can await loading; an exception thrown after the await
		/// is not observed by the caller.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await _viewModel.Initialize(_purchasedFrom, _mileRadius, _zipCode);

			if (_viewModel.ServiceCenters != null)
			{
				// The map only moves to the searched area when a positive radius was parsed and
				// both centre coordinates are known; otherwise it keeps its current region, but
				// pins are still added.
				if (_parsedMiles > 0)
				{
					if (_viewModel.MapCenterLongitude != null)
					{
						if (_viewModel.MapCenterLatitude != null)
						{
							var distance = GetDeviceSpecificRadiusForMap(_parsedMiles);

							MapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_viewModel.MapCenterLatitude.Value, _viewModel.MapCenterLongitude.Value), distance));

						}
					}

				}

				
				// Each pin is added to both collections so the custom renderer and the standard
				// map show the same set.
				foreach (CustomMapPin pin in _viewModel.ServiceCenterPins)
				{
					MapView.CustomPins.Add(pin);
					MapView.Pins.Add(pin.MapPin);					
				}
			}

			this.AnalyticsTracker.TrackAppPage("Service Center");
		}
	}
}
