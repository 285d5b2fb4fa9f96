using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VELTEVEX.PelvoTia.Mobile.Controls;
using System;
using VELTEVEX.Connect.Mobile;
using VELTEVEX.PelvoTia.Mobile.Resources;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
	public partial class EquipmentDashboardPage : BasePage
		{
		
		/// <summary>Initializes a new instance of the <see cref="EquipmentDashboardPage" /> class.</summary>
		public EquipmentDashboardPage()
		{
			// InitializeComponent must run first so the page's XAML content exists before the
			// toolbar is added.
			InitializeComponent();
	
			// add settings icon
			ToolbarItem settingsToolbar = new ToolbarItem("Equipment Settings", "overflow.png", async () =>
                {
                    // Settings open modally, so this page stays underneath on the stack.
                    await Navigation.PushModalAsync(new EquipmentSettingsPage());
                }, ToolbarItemOrder.Secondary, 2);
            ToolbarItems.Add(settingsToolbar);
		}
			
		#region Override Methods

		/// <summary>When overridden, allows application developers to customize behavior immediately prior to the <see cref="T:Xamarin.Forms.Page"/> becoming visible.</summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The page is not counted as visited until the view model has finished loading.
			await _viewModel.Initialize();
				
			AnalyticsTracker.TrackAppPage("Equipment Dashboard");
		}

		/// <summary>When overridden, allows application developers to customize behavior immediately after the <see cref="T:Xamarin.Forms.Page"/> becomes invisible.</summary>
		protected override async void OnDisappearing()
		{
			base.OnDisappearing();
			// Changes are saved before events are unregistered, so the save still runs while the
			// page is listening.
			await _viewModel.UpdateEquipmentOnPageLeave();
			await _viewModel.UnregisterEvents();
		}

		#endregion
		}
}
