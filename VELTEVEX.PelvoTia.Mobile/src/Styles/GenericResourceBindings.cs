/*
 * Supplies a fixed set of named app resources: colors built from hex constants or named
 * Xamarin.Forms colors, and icon image file names as plain strings. The constructor copies them
 * into a dictionary once, and GetCustomStyles returns that same instance, so callers look values
 * up by the keys written in GenerateStyles.
 */
using System.Collections.Generic;
using VELTEVEX.Connect.Mobile.Styles;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Styles
{
    public class GenericResourceBindings : ICustomStyle
    {
        /// <summary>
        /// This value has no leading '#', but Color.FromHex accepts hex with or without it, so it
        /// parses like the other constants.
        /// </summary>
        public const string MAIN_COLOR_HEX = "FFC52B";
        public const string MAIN_COLOR_SELECTED_HEX = "#BB9707";
        public const string SECONDARY_COLOR_HEX_CODE = "#EFEFEF";
        public const string IMMUTABLE_ENTRY_BACKGROUND_HEX_CODE = "#f2f2f2";

        private IDictionary<string, object> _styleDictionary = new Dictionary<string, object>();

        public GenericResourceBindings()
        {
            GenerateStyles();
        }

        public IDictionary<string, object> GetCustomStyles()
        {
            return _styleDictionary;
        }

        private void GenerateStyles()
        {
            var mainColor = Color.FromHex(MAIN_COLOR_HEX);
            var mainColorSelected = Color.FromHex(MAIN_COLOR_SELECTED_HEX);
            var secondaryColor = Color.FromHex(SECONDARY_COLOR_HEX_CODE);
            var mainTextColor = Color.Black;
            var secondaryTextColor = Color.White;
            var entryBackgroundColor = Color.White;
            var immutableEntryBackgroundColor = Color.FromHex(IMMUTABLE_ENTRY_BACKGROUND_HEX_CODE);
            var errorTextColor = Color.Red;
            var darkHeaderColor = Color.FromHex("#3A3838");
            
            const string plusIcon = "plus.png";
            const string mailIcon = "mail_icon.png";
            const string printIcon = "print_icon.png";
            const string callIcon = "call_button_icon.png";
            const string profileIcon = "profile_button_icon.png";
            const string pinIcon = "locate_button_icon.png";
            const string bluetoothIcon = "ble_indicator_off.png";
            const string partsIcon = "parts_icon_sel.png";
            const string serviceIcon = "service_button_icon.png";

            // These keys become the resource names that consumers ask for. The first nine values
            // are Color and the icon values are string file names, so a caller must cast according
            // to the key.
            var styles = new Dictionary<string, object>
            {
                {"mainColor", mainColor},
                {"mainColorSelected", mainColorSelected},
                {"secondaryColor", secondaryColor},
                {"mainTextColor", mainTextColor},
                {"secondaryTextColor", secondaryTextColor},
                {"entryBackgroundColor", entryBackgroundColor},
                {"immutableEntryBackgroundColor", immutableEntryBackgroundColor},
                {"errorTextColor", errorTextColor},
                {"darkHeaderColor", darkHeaderColor},

                //Icon Styles
                {"plusIcon", plusIcon},
                {"mailIcon", mailIcon},
                {"printIcon", printIcon},
                {"callIcon", callIcon},
                {"profileIcon", profileIcon},
                {"pinIcon", pinIcon},
                {"bluetoothIcon", bluetoothIcon},
                {"partsIcon", partsIcon},
                {"serviceIcon", serviceIcon}
            };

            // Dictionary.Add throws on a duplicate key. This method runs once, from the
            // constructor, on a fresh dictionary, so each key is added once.
            foreach (var style in styles)
            {
                _styleDictionary.Add(style.Key, style.Value);
            }
        }
    }
}
