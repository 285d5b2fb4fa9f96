// Stands in for RoundedBoxView.Forms.Plugin (RoundedBoxView): the round badge behind alert counts.
// Xamarin.Forms 5's BoxView already has CornerRadius, so the stand-in is a BoxView.
namespace RoundedBoxView.Forms.Plugin.Abstractions
{
    public class RoundedBoxView : Xamarin.Forms.BoxView
    {
    }
}
