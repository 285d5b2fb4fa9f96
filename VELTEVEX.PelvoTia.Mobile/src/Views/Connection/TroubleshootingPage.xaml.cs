/*
 * Builds the troubleshooting screen: it resolves a TroubleshootingViewModel from the XLabs
 * resolver, makes it the binding context, then hands it the equipment and the after-market BLE and
 * update flags passed to the constructor.
 */
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using XLabs.Ioc;
using VELTEVEX.Connect.Mobile.Models;

namespace VELTEVEX.PelvoTia.Mobile.Views.Connection
{
    public partial class TroubleshootingPage : BasePage
    {
        private readonly TroubleshootingViewModel _viewModel;

        public TroubleshootingPage(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment, bool isAfterMarketBle, bool isUpdate)
        {
            InitializeComponent();

            // Whether this is a new or shared instance depends on how the resolver registered it.
            this._viewModel = Resolver.Resolve<TroubleshootingViewModel>();
            this.BindingContext = this._viewModel;

            this._viewModel.Equipment = equipment;
            this._viewModel.IsAfterMarketBle = isAfterMarketBle;
            this._viewModel.IsUpdate = isUpdate;
        }
    }
}
