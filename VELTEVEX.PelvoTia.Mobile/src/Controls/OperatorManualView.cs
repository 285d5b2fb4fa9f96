using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// Shows the operator manual's PDF from its address, in a web view.
    /// </summary>
    public class OperatorManualView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(OperatorManualView),
            propertyChanged: (bindable, oldValue, newValue) => ((OperatorManualView)bindable).Source = (string)newValue);

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
