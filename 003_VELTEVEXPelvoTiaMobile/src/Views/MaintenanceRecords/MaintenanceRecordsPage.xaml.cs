using System;
using VELTEVEX.PelvoTia.Core;
using VELTEVEX.PelvoTia.Mobile.Helpers;
using VELTEVEX.Connect.Core;
using Xamarin.Forms;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.Controls;
using System.Diagnostics;
using XLabs.Forms.Controls;
using System.Threading.Tasks;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    /// <summary>
    /// Page for the maintenance records
    /// </summary>
    public partial class MaintenanceRecordsPage : BasePage
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly MaintenanceRecordsViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceRecordsPage"/> class.
        /// </summary>
        public MaintenanceRecordsPage()
            : base()
        {
            this.InitializeComponent();
            _viewModel = Resolver.Resolve<MaintenanceRecordsViewModel>();
            BindingContext = _viewModel;

            // Set before any navigation so back-button handling is overridden from the first
            // appearance.
            OverrideBackButton = true;

            var maintFilter = new TapGestureRecognizer();
            maintFilter.Tapped += MaintFilter_Clicked;
            PickerGrid.GestureRecognizers.Add(maintFilter);
        }

        /// <summary>
        /// Handles the Appearing event of the page.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Returns true when the page is coming back from suspension; in that case the records
            // are not reloaded here, and the LoadRecords callback is handed to SuspensionManager
            // instead.
            if (!SuspensionManager.OnAppearing(typeof(MaintenanceRecordsPage), () => FleetLocationViewModel.Instance, () => { this.LoadRecords(); }))
            {
                // The true argument is passed on every normal appearance, so records are fetched
                // each time the page is shown.
                await _viewModel.LoadData(true);
            }
            else
            {
                Debug.WriteLine("Maintenance Records skipping refresh");
            }
        }

        private void MaintFilter_Clicked(object sender, EventArgs e)
        {
            // FilterShowing is only read here, never set, so the panel direction follows whatever
            // the view model holds at tap time.
            if (!_viewModel.FilterShowing)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // maintAg is hidden before the panel slides in, but shown again only after the
                    // slide-out finishes, so the two never appear together.
                    maintAg.IsVisible = false;

                    await Task.WhenAll(
                        MaintFilter.TranslateTo(0, 0, 750, Easing.CubicInOut),
                        MaintFilter.FadeTo(1, 750, Easing.CubicIn));
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Slides the panel down by device.HEIGHT while fading it out over the same 750
                    // ms.
                    await Task.WhenAll(
                        MaintFilter.TranslateTo(0, device.HEIGHT, 750, Easing.CubicInOut),
                        MaintFilter.FadeTo(0, 750, Easing.CubicIn));
                    maintAg.IsVisible = true;
                });
            }
        }
    }
}
