/*
 * Screen that shows a Bluetooth connection for one piece of equipment: the constructor gets a view
 * model from the container, binds it and sets its equipment and flags, then each appearance awaits
 * its initialization and each disappearance unregisters its events.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using VELTEVEX.Connect.Mobile.Models;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
	public partial class BleConnectionPage : BasePage
	{
		BleConnectionViewModel _viewModel;

		public BleConnectionPage (VELTEVEX.Connect.Mobile.Models.MyEquipment equipment, bool isAfterMarketBle, bool isUpdate)
		{
			InitializeComponent ();

			_viewModel = Resolver.Resolve<BleConnectionViewModel> ();
			this.BindingContext = _viewModel;
			_viewModel.Equipment = equipment;
			_viewModel.IsAfterMarketBle = isAfterMarketBle;
			_viewModel.IsUpdate = isUpdate;

		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			// Runs on every appearance, so it repeats after a disappearance has unregistered
			// events.
			await _viewModel.Initialize ();
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			_viewModel.UnregisterEvents ();
		}
	}
}
