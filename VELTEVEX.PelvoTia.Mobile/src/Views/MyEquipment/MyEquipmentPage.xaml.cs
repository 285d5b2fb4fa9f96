/*
 * Shows the user's equipment by binding to a view model resolved from the container, and each time
 * the page appears it awaits an equipment refresh before logging the page view.
 */
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class MyEquipmentPage : BasePage
    {
        private readonly MyEquipmentViewModel _viewModel;

        public MyEquipmentPage()
        {
            InitializeComponent();

            // The view model is resolved rather than constructed, so it must be registered with
            // the resolver before this page is created.
            _viewModel = Resolver.Resolve<MyEquipmentViewModel>();
            BindingContext = _viewModel;
            Title = Globalization.Translate("PageName_MyEquipment");
            OverrideBackButton = true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await _viewModel.RefreshEquipment();

            AnalyticsTracker.TrackAppPage("My Equipment");
        }
    }
}
