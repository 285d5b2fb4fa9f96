/*
 * Translates the bound key and puts the result in capitals using the binding's culture; the
 * conversion is one way only.
 */
using System;
using System.Globalization;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>A resource key to its translated text in capitals.</summary>
    public class LocalizeUppercaseCombinedConverter : IValueConverter
    {
        /// <summary>
        /// A non-string value becomes null, which Translate turns into an empty string, so ToUpper
        /// is never called on null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Globalization.Translate(value as string).ToUpper(culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
