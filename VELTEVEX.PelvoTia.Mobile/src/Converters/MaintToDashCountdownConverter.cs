using System;
using System.Globalization;
using VELTEVEX.PelvoTia.Mobile.Service;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Converters
{
    /// <summary>
    /// A maintenance type's countdown (the hours left before it is due, invariant text) to the
    /// dashboard's "12.5 hrs"; an item past due counts down to 0.
    /// </summary>
    public class MaintToDashCountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var hoursLeft))
                return string.Empty;
            return Math.Max(0, hoursLeft).ToString("0.0", culture) + " " + Globalization.Translate("EquipDashPage_HoursAbbreviation");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
