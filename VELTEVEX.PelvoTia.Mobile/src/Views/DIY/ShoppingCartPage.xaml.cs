/*
 * Shows the shopping cart: the view model comes from the XLabs resolver, is bound to the page, and
 * reloads its contents each time the page appears.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.ViewModels.DIY;
using Xamarin.Forms;
using XLabs.Ioc;

namespace VELTEVEX.PelvoTia.Mobile.Views.DIY
{
    public partial class ShoppingCartPage : BasePage
    {
        private readonly ShoppingCartViewModel _viewModel;

        public ShoppingCartPage()
        {
            InitializeComponent();

            this._viewModel = Resolver.Resolve<ShoppingCartViewModel>();
            this.BindingContext = this._viewModel;
            this.Title = Globalization.Translate("PageName_ShoppingCart");
        }

        /// <summary>
        /// Because the view model is initialized here rather than in the constructor, the cart is
        /// rebuilt every time the page comes back into view.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            //Get the current parts list
            this._viewModel.Initialize();
            this.AnalyticsTracker.TrackAppPage("View Shopping Cart");
        }
    }
}
