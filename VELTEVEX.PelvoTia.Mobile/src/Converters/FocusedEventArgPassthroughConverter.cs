using System;
using System.Globalization;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>Hands a focus event's arguments on unchanged (as a command parameter).</summary>
    public class FocusedEventArgPassthroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
