/*
 * Gets its view model from the XLabs resolver, passes it the given equipment, and makes it the
 * binding context before the XAML markup is loaded.
 */
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.ViewModels.MyEquipment;
using Xamarin.Forms;
using VELTEVEX.Connect.Mobile.Models;
using XLabs.Ioc;

using VELTEVEX.PelvoTia.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    public partial class OffsetHoursPage : BasePage
    {
        private readonly OffsetHoursViewModel _viewModel;

        public OffsetHoursPage(VELTEVEX.Connect.Mobile.Models.MyEquipment equipment)
        {
           _viewModel = Resolver.Resolve<OffsetHoursViewModel>();
            _viewModel.PassThroughEquipment = equipment;

            // Set before InitializeComponent, so XAML bindings find the view model as soon as they
            // are created.
            BindingContext = _viewModel;

            InitializeComponent();
        }
    }
}
