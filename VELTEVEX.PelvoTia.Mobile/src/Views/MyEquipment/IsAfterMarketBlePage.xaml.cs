/*
 * Shows a page bound to a resolved view model and passes the constructor's equipment to that view
 * model whenever the page appears.
 */
using XLabs.Ioc;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class IsAfterMarketBlePage : BasePage
    {
        readonly IsAfterMarketBleViewModel _viewModel;
        VELTEVEX.Connect.Mobile.Models.MyEquipment _passthroughEquipment;

        public IsAfterMarketBlePage(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
        {
            _viewModel = Resolver.Resolve<IsAfterMarketBleViewModel>();
            
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against this view model.
            BindingContext = _viewModel;

            _passthroughEquipment = equipment;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, not just the first.
            _viewModel.Initialize(_passthroughEquipment);

            base.OnAppearing();
        }
    }
}
