/*
 * Decodes HTML entities for display and encodes them again on the way back, so a two-way binding
 * round-trips the text.
 */
using System;
using System.Globalization;
using System.Net;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>Shows HTML-encoded text (a service centre's name) decoded.</summary>
    public class DecodeHtmlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null through the as cast before it is decoded.
            return WebUtility.HtmlDecode(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return WebUtility.HtmlEncode(value as string);
        }
    }
}
