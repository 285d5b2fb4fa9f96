using System;
using System.Globalization;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>true for false and false for true.</summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
