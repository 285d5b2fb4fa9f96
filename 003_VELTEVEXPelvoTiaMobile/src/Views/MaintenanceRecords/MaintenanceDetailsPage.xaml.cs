using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.Views.OrderAssessment;
using VELTEVEX.Connect.Mobile.Models;
using System;
using System.Collections.ObjectModel;
using XLabs.Ioc;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Constants;
using VELTEVEX.Connect.Mobile;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class MaintenanceDetailsPage : BasePage
    {
        MaintenanceDetailsViewModel _viewModel;
        ObservableCollection<MyMaintenanceRecords> _allMaintenanceRecords;
        MyMaintenanceRecords _currentMaintenanceRecord;

        public MaintenanceDetailsPage(ObservableCollection<MyMaintenanceRecords> allMaintenanceRecords, MyMaintenanceRecords currentMaintenanceRecord, double activeHourCount)
        {
            Title = Globalization.Translate("PageName_Maintenance");

            InitializeComponent();

            // The view model comes from the XLabs resolver, so its lifetime and sharing follow
            // that container's registration.
            _viewModel = Resolver.Resolve<MaintenanceDetailsViewModel>();

            BindingContext = _viewModel;

            // Starts the filter panel fully transparent so it is hidden until the picker grid is
            // tapped.
            MaintFilter.FadeTo(0, 100, Easing.Linear);

            _allMaintenanceRecords = allMaintenanceRecords;
            _currentMaintenanceRecord = currentMaintenanceRecord;
            TapGestureRecognizer taps = new TapGestureRecognizer();
            taps.Tapped += MaintFilter_Clicked;
            PickerGrid.GestureRecognizers.Add(taps);

            _viewModel.Initialize(_allMaintenanceRecords, _currentMaintenanceRecord, activeHourCount);
        }

        void MaintFilter_Clicked(object sender, EventArgs e)
        {
            // FilterShowing is only read here; which way the panel animates depends on the view
            // model keeping that flag current.
            if (!_viewModel.FilterShowing)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    MaintFilter.FadeTo(0.6, 100, Easing.Linear);
                    MaintFilter.TranslateTo(250, 0, 100, Easing.Linear);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    MaintFilter.FadeTo(0, 100, Easing.Linear);
                    MaintFilter.TranslateTo(0, 250, 100, Easing.Linear);
                });
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Removing each handler before adding it keeps a single subscription when the page
            // appears again without having disappeared in between.
            _viewModel.HyperLinkTappedCallback -= WebView_ShouldStartLoadWithRequest;
            _viewModel.HyperLinkTappedCallback += WebView_ShouldStartLoadWithRequest;
            _viewModel.SliderMaxValueCallback -= ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderMaxValueCallback += ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderValueCallback -= ResetHoursSlider_ValueBeingSet;
            _viewModel.SliderValueCallback += ResetHoursSlider_ValueBeingSet;
            // Unlike the view model callbacks, ValueChanged is added without a prior removal, so
            // it relies on OnDisappearing running before the next OnAppearing.
            ResetHoursSlider.ValueChanged += ResetHoursSlider_ValueChanged;

            // Get approval mode for maintenance sign off
            try
            {
                // The sign-off approval mode is fetched on every appearance, so returning to the
                // page refreshes APIPassphrases for the current machine's serial number.
                _viewModel.APIPassphrases = await ConnectBaseDataService.GetApprovalModePassphrases(App.CurrentMachine.SerialNumber, (int)APIPasshphrase.MaintSignOffs_ApprovalModePassphrase);
            }
            catch
            {
                // A failure of the first request triggers exactly one more identical request; an
                // exception from this second attempt is not caught and leaves the async void
                // method.
                _viewModel.APIPassphrases = await ConnectBaseDataService.GetApprovalModePassphrases(App.CurrentMachine.SerialNumber, (int)APIPasshphrase.MaintSignOffs_ApprovalModePassphrase);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.HyperLinkTappedCallback -= WebView_ShouldStartLoadWithRequest;
            _viewModel.SliderMaxValueCallback -= ResetHoursSlider_ValueMaxBeingSet;
            _viewModel.SliderValueCallback -= ResetHoursSlider_ValueBeingSet;
            ResetHoursSlider.ValueChanged -= ResetHoursSlider_ValueChanged;
        }
    }
}
