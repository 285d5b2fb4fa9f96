/*
 * Exposes a fixed height for the cart web page, and Initialize shows the loading dialog and
 * schedules it to hide after LOADING_DIALOG_DELAY.
 */
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.ViewModels.DIY
{
    public class ShoppingCartViewModel : BaseViewModel
    {
        private const int VIEW_CART_HEIGHT = 3000;
        private const int LOADING_DIALOG_DELAY = 4000;

        public int ShoppingCartWebPageHeightRequest => VIEW_CART_HEIGHT;

        public void Initialize()
        {
            ShowLoadingDialog();
            HideLoadingDialogAfterSpecifiedTime(LOADING_DIALOG_DELAY);
        }
    }
}
