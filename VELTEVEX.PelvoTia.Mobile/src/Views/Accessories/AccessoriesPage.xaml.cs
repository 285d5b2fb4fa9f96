/*
 * Xamarin.Forms page that loads its XAML layout and records an "Accessories" analytics page view
 * every time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VELTEVEX.PelvoTia.Mobile.Views.Accessories
{
	public partial class AccessoriesPage : BasePage
	{
		public AccessoriesPage ()
		{
			InitializeComponent ();
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsTracker.TrackAppPage("Accessories");
        }
    }
}
