/*
 * Sets up a service-center form page: it resolves its view model from the XLabs container, binds
 * to it, and fills the purchased-from and mile-radius pickers from the view model's lists. Each
 * time the page appears, the view model is initialized before the page view is tracked.
 */
using System;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ServiceCenters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.ServiceCenters
{
    public partial class ServiceCenterFormPage : BasePage
    {
        readonly ServiceCenterFormViewModel _viewModel;
        public ServiceCenterFormPage()
        {
            InitializeComponent();

            // This must be assigned before the populate calls below, because they read the view
            // model's picker lists.
            _viewModel = XLabs.Ioc.Resolver.Resolve<ServiceCenterFormViewModel>();
            BindingContext = _viewModel;
            OverrideBackButton = true;
            PopulatePurchasedFromPicker(PurchasedFromPicker);
            PopulateMilesPicker(MileRadiusPicker);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The page view is tracked only after initialization completes.
            await _viewModel.Initialize();
            AnalyticsTracker.TrackAppPage("Service Center Form");
        }

        public void PopulatePurchasedFromPicker(Picker picker)
        {
            foreach (var stringItem in _viewModel.PurchasedFromPickerItems)
            {
                picker.Items.Add(stringItem);
            }

            // Defaults the picker to the first entry.
            picker.SelectedIndex = 0;
        }

        public void PopulateMilesPicker(Picker picker)
        {
            foreach (var stringItem in _viewModel.MilesPickerItems)
            {
                picker.Items.Add(stringItem);
            }

            // Defaults the radius to the first entry.
            picker.SelectedIndex = 0;
        }
    }
}
