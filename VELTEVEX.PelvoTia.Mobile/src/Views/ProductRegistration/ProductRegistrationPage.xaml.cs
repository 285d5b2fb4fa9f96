using System;
using VELTEVEX.PelvoTia.Mobile.Controls;
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.ProductRegistration;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.ProductRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductRegistrationPage : BasePage
    {
        private readonly ProductRegistrationViewModel _viewModel;

        public ProductRegistrationPage()
        {
            InitializeComponent();
            // Resolved from the XLabs container before binding, so BindingContext is never null.
            _viewModel = Resolver.Resolve<ProductRegistrationViewModel>();
            BindingContext = _viewModel;

            Title = Globalization.Translate("PageName_ProductRegistration");
            OverrideBackButton = true;
        }

        /// <summary>
        /// async void so the awaited Initialize can run inside the lifecycle override; an exception
        /// thrown after the await is not observed by any caller. Each appearance replaces the web
        /// view in PageGrid.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await _viewModel.Initialize();
            // Built only after Initialize so the script and URL read from the view model are
            // already set.
            var webView = new ProductRegistrationWebView
            {
                HeightRequest = 4000,
                WidthRequest = 600,

                JavascriptToRunOnLoad = _viewModel.JavascriptToRunOnLoad,
                ProductRegistrationPageUrl = _viewModel.ProductRegistrationUrl
            };

            PageGrid.Children.Clear();
            PageGrid.Children.Add(webView);
            AnalyticsTracker.TrackAppPage("Product Registration");
        }

    }
}
