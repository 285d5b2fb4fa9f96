using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// Available Button Types
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Members take implicit values from zero, so reordering or inserting changes stored
        /// values.
        /// </summary>
        All,
        Image,
        ImageText,
        Text,
        TextArrow
    }
}
