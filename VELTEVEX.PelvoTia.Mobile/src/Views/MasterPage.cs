/*
 * Loads the page's XAML layout, takes a view model and an authenticator from the XLabs IoC
 * resolver, and binds the page to that view model.
 */
using VELTEVEX.Connect.Mobile.Security;
using VELTEVEX.PelvoTia.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using XLabs.Platform.Services.Geolocation;

namespace VELTEVEX.PelvoTia.Mobile.Views
{
    public partial class MasterPage : BasePage
    {
        private readonly MasterPageViewModel _viewModel;
        private readonly IAuthenticator _authenticator;

        public MasterPage()
        {
            InitializeComponent();

            _viewModel = Resolver.Resolve<MasterPageViewModel>();
            _authenticator = Resolver.Resolve<IAuthenticator>();
            // Bindings declared in the XAML resolve against this view model once it becomes the
            // BindingContext.
            BindingContext = _viewModel;
        }
    }
}
