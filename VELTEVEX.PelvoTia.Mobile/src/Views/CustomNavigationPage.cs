/*
 * Navigation page styled with the "mainColor" resource and black bar text; that key must exist in
 * the application resources when the page is constructed.
 */
using VELTEVEX.Connect.Mobile.Shared;

using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views
{
    public class CustomNavigationPage : NavigationPage
    {
        Color _navBarColor = (Color)Application.Current.Resources["mainColor"];
        public CustomNavigationPage(Page root) : base(root)
        {
            this.BarBackgroundColor = _navBarColor;
            this.BarTextColor = Color.Black;
        }
    }
}
