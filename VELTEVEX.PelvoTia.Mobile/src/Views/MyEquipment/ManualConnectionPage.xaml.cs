/*
 * Binds the manual connection page to a view model resolved from the XLabs IoC container, and
 * passes it the equipment given at construction whenever the page appears.
 */
using VELTEVEX.PelvoTia.Mobile.Resx;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
	public partial class ManualConnectionPage : BasePage
	{
        private readonly VELTEVEX.Connect.Mobile.Models.MyEquipment _passthroughEquipment;
        private readonly ManualConnectionViewModel _viewModel;
        
        public ManualConnectionPage (VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
		{
            _passthroughEquipment = equipment;
            _viewModel = XLabs.Ioc.Resolver.Resolve<ManualConnectionViewModel>();
            // Set before InitializeComponent so the XAML bindings attach to this view model as
            // they are created.
            BindingContext = _viewModel;

            InitializeComponent ();

        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning to the page initializes the view model again
            // with the same equipment.
            _viewModel.Initialize(_passthroughEquipment);
            base.OnAppearing();
        }
    }
}
