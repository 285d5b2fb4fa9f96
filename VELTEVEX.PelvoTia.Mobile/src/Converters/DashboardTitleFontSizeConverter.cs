using System;
using System.Globalization;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>A maintenance name key to the font size its translated title fits the dashboard row with.</summary>
    public class DashboardTitleFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var length = Globalization.Translate(value as string).Length;
            return length <= 10 ? 20.0 : length <= 16 ? 16.0 : 13.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
