using System;
using Xamarin.Forms;
using VELTEVEX.Connect.Core.Models.MaintenanceRecord;
using VELTEVEX.Connect.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using FFImageLoading.Forms;
using VELTEVEX.PelvoTia.Mobile.Converters;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class MaintenanceDetailsPage : BasePage
    {
        /// <summary>
        /// async void, so an exception from InitOnAppearing cannot be caught by the caller. The
        /// base call runs first.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
			await _viewModel.InitOnAppearing();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            await _viewModel.OnDisappearing();
        }

        async void Filter_Clicked(object sender, EventArgs e)
        {
			_viewModel.ArrowDirection = "arrow_black_up";
			_viewModel.FilterShowing = !_viewModel.FilterShowing;
			await MaintFilter.FadeTo(1, 100, Easing.Linear);
        }

        async void Hide_Filter(object sender, EventArgs e)
        {
			_viewModel.ArrowDirection = "arrow_black_down";
			// Fade out before flipping FilterShowing so the panel stays visible while it fades.
			// Filter_Clicked flips first so the panel is shown before it fades in.
			await MaintFilter.FadeTo(0, 100, Easing.Linear);
			_viewModel.FilterShowing = !_viewModel.FilterShowing;
        }

		DataTemplate LoadDataTemplate()
		{
			// The factory runs once for each cell created, so every cell gets its own controls.
			return new DataTemplate(() =>
			{
				// The star columns split the width left after the 1-unit divider and the 25-unit
				// right column in a 1:4 ratio. At a width of 325, 299 remains, giving about 59.8
				// for the icon and 239.2 for the label.
				var grid = new Grid
				{
					BackgroundColor = Color.FromHex("EEEEEE"),
					ColumnSpacing = 0,
					ColumnDefinitions = 
								{
									new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)},
									new ColumnDefinition { Width = new GridLength(1)},
									new ColumnDefinition { Width = new GridLength(4,GridUnitType.Star) },
									new ColumnDefinition { Width = new GridLength(25) }
								}
				};
				var icon = new CachedImage
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HeightRequest = 50,
					WidthRequest = 50,
				};
				// Binds to IconSource on each row's item.
				icon.SetBinding(CachedImage.SourceProperty, new Binding("IconSource"));
				ContentView icon_content = new ContentView
				{
					Content = icon,
				};
				grid.Children.Add(icon_content, 0, 0);
				grid.Children.Add(new BoxView { Color = Color.Black, Opacity = .3 }, 1, 0);
				var label = new Label
				{
				  HorizontalTextAlignment = TextAlignment.Start,
				  VerticalTextAlignment = TextAlignment.Center,
					TextColor = (Color)Resources["mainTextColor"],
					FontAttributes = FontAttributes.Bold,
				};
				label.SetBinding(Label.TextProperty, new Binding("MaintenanceType"));
				grid.Children.Add(new ContentView
				{
					Padding = new Thickness(20, 0, 0, 0),
					Content = label,
				}, 2, 0);
				return new ViewCell { View = grid };
			});
		}
    }
}
