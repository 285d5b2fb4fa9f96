using VELTEVEX.Connect.Core.Models.DIY;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>A parts list row's add-to-cart button; it carries the row's part to the command.</summary>
    public class AddToCartButton : CustomButtonView
    {
        public static readonly BindableProperty SelectedPartProperty = BindableProperty.Create(nameof(SelectedPart), typeof(Part), typeof(AddToCartButton), null);

        public Part SelectedPart { get => (Part)GetValue(SelectedPartProperty); set => SetValue(SelectedPartProperty, value); }
    }
}
