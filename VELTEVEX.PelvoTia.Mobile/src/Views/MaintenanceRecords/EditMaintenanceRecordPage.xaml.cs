/*
 * Shows a maintenance record for editing: the constructor resolves the view model from the XLabs
 * container, binds the page to it and keeps the given record, which is handed to the view model
 * when the page appears.
 */
using VELTEVEX.PelvoTia.Mobile.ViewModels.MaintenanceRecords;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.MaintenanceRecords
{
    public partial class EditMaintenanceRecordPage : BasePage
    {
        #region Fields

        EditMaintenanceRecordViewModel _viewModel;

        Connect.Mobile.Models.MyMaintenanceRecords _record;

        #endregion Fields

        #region Constructors
        public EditMaintenanceRecordPage(Connect.Mobile.Models.MyMaintenanceRecords record)
        {
            InitializeComponent();
            _viewModel = XLabs.Ioc.Resolver.Resolve<EditMaintenanceRecordViewModel>();
            this.BindingContext = _viewModel;
            _record = record;
        }
        #endregion Constructors
        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the view model is given the stored record again
            // whenever the page becomes visible once more.
            _viewModel.Initialize(_record);
        }

        #endregion Overrides
    }
}
