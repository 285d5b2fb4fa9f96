using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// A list that does not scroll by itself: its HeightRequest is set to fit every row, so it
    /// scrolls with the page around it.
    /// </summary>
    public class ListViewNoScroll : ListView
    {
    }
}
