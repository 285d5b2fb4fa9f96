/*
 * Shows a page whose view model comes from the container and serves as its binding context; the
 * view model is initialized whenever the page appears.
 */
using System;
using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Controls;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class ManualHourEntryPage : BasePage
    {
        readonly ManualHourEntryViewModel _viewModel;
        public ManualHourEntryPage()
		{
			InitializeComponent();
			_viewModel = XLabs.Ioc.Resolver.Resolve<ManualHourEntryViewModel>();
            this.BindingContext = _viewModel;  
            
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on each appearance, not only the first.
			await _viewModel.Initialize();
		}
	}
}
