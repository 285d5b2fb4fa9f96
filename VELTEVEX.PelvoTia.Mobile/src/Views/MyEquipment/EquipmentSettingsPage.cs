/*
 * Builds a plain settings page with a bold heading and a translated cancel button that closes it;
 * the background colour is read from the application's resource dictionary under the
 * secondaryColor key when the page is constructed.
 */
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Views.MyEquipment
{
    /// <summary>The dashboard's "Equipment Settings", shown modally over it until closed.</summary>
    public class EquipmentSettingsPage : BasePage
    {
        public EquipmentSettingsPage()
        {
            Title = "Equipment Settings";
            BackgroundColor = (Color)Application.Current.Resources["secondaryColor"];
            var close = new Button { Text = Globalization.Translate("Button_Cancel") };
            // PopModalAsync removes the topmost modal page, so this closes the page only while it
            // is the top page of the modal stack.
            close.Clicked += async (s, e) => await Navigation.PopModalAsync();
            Content = new StackLayout { Padding = new Thickness(20), Children = { new Label { Text = "Equipment Settings", FontAttributes = FontAttributes.Bold }, close } };
        }
    }
}
