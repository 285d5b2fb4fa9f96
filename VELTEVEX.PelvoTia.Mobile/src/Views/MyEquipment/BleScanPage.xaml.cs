/*
 * Hosts a BLE scan screen whose view model is resolved from the container and bound as the binding
 * context; only the parameterless constructor marks it as an update, which makes the page
 * initialize the view model when it appears.
 */
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.PelvoTia.Mobile.Views.MyWork;
using VELTEVEX.Connect.Mobile.Models;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using VELTEVEX.PelvoTia.Mobile.Services.UserDialogsService;
using Acr.UserDialogs;
using Plugin.BLE;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleScanPage : BasePage
    {
        private readonly BleScanPageViewModel _viewModel;

        /// <summary>
        /// Used when equipment is supplied; IsUpdate is set to false, so OnAppearing never calls
        /// Initialize for this page.
        /// </summary>
        public BleScanPage(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment, bool isAfterMarketBle)
        {
            InitializeComponent();

            _viewModel = Resolver.Resolve<BleScanPageViewModel>();
            BindingContext = _viewModel;

            _viewModel.Equipment = equipment;
            _viewModel.IsAfterMarketBle = isAfterMarketBle;
            _viewModel.IsUpdate = false;
        }

        /// <summary>
        /// Leaves Equipment unset and forces aftermarket mode with IsUpdate true, so Initialize
        /// runs once the page appears.
        /// </summary>
        public BleScanPage()
        {
            InitializeComponent();

            _viewModel = Resolver.Resolve<BleScanPageViewModel>();
            BindingContext = _viewModel;
            _viewModel.IsAfterMarketBle = true;
            _viewModel.IsUpdate = true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing fires on each appearance, so returning to an update page initializes the
            // view model again.
            if (_viewModel.IsUpdate)
            {
                await _viewModel.Initialize();
            }
        }
    }
}
