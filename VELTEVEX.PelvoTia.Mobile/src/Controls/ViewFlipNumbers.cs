/*
 * Renders a machine counter as fixed-width digit text in one large label. Seven bindable
 * properties feed it. A change to any of them rebuilds the text through UpdateDigits from all
 * current values, so they can be set in any order. A null or unrecognised NumberLocation falls
 * through to the three-digit form.
 */
using System;
using System.Globalization;
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// Counter digits. NumberLocation picks what it shows: "4D" the machine's hours as four digits;
    /// "3D" and "1D" the whole hours and the tenth of a row's value, which is the hours left before
    /// the item is due (the same interval rule as the gauge) or, for the battery, the voltage.
    /// </summary>
    public class ViewFlipNumbers : ContentView
    {
        public static readonly BindableProperty ActiveHourCountProperty = Create(nameof(ActiveHourCount), typeof(double), 0.0);
        public static readonly BindableProperty NumberLocationProperty = Create(nameof(NumberLocation), typeof(string), null);
        public static readonly BindableProperty HoursRecordedProperty = Create(nameof(HoursRecorded), typeof(double), 0.0);
        public static readonly BindableProperty IsBatteryProperty = Create(nameof(IsBattery), typeof(bool), false);
        public static readonly BindableProperty CurrentVoltageProperty = Create(nameof(CurrentVoltage), typeof(double), 0.0);
        public static readonly BindableProperty MaintenanceTypeProperty = Create(nameof(MaintenanceType), typeof(MaintenanceType), null);
        public static readonly BindableProperty HoursIntervalProperty = Create(nameof(HoursInterval), typeof(double), 0.0);

        static BindableProperty Create(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(ViewFlipNumbers), defaultValue, propertyChanged: (b, o, n) => ((ViewFlipNumbers)b).UpdateDigits());

        readonly Label _digits = new Label { FontSize = 40, HorizontalTextAlignment = TextAlignment.End };

        public ViewFlipNumbers()
        {
            Content = _digits;
        }

        public double ActiveHourCount { get { return (double)GetValue(ActiveHourCountProperty); } set { SetValue(ActiveHourCountProperty, value); } }
        public string NumberLocation { get { return (string)GetValue(NumberLocationProperty); } set { SetValue(NumberLocationProperty, value); } }
        public double HoursRecorded { get { return (double)GetValue(HoursRecordedProperty); } set { SetValue(HoursRecordedProperty, value); } }
        public bool IsBattery { get { return (bool)GetValue(IsBatteryProperty); } set { SetValue(IsBatteryProperty, value); } }
        public double CurrentVoltage { get { return (double)GetValue(CurrentVoltageProperty); } set { SetValue(CurrentVoltageProperty, value); } }
        public MaintenanceType MaintenanceType { get { return (MaintenanceType)GetValue(MaintenanceTypeProperty); } set { SetValue(MaintenanceTypeProperty, value); } }
        public double HoursInterval { get { return (double)GetValue(HoursIntervalProperty); } set { SetValue(HoursIntervalProperty, value); } }

        void UpdateDigits()
        {
            if (NumberLocation == "4D")
            {
                // Hours are truncated and only the last four digits are kept, so 12345.8 shows as
                // 2345 and 7.2 shows as 0007.
                _digits.Text = ((long)Math.Floor(ActiveHourCount) % 10000).ToString("0000", CultureInfo.InvariantCulture);
                return;
            }
            // A row with no recorded hours uses the type's break-in interval when that interval is
            // non-zero. Otherwise, including whenever hours are recorded, HoursInterval applies.
            var interval = HoursRecorded == 0 && (MaintenanceType?.BreakInInterval ?? 0) != 0 ? MaintenanceType.BreakInInterval : HoursInterval;
            // Hours left is recorded hours plus interval minus current hours, clamped at zero when
            // the item is overdue. For example, 100 + 50 - 137.25 gives 12.75.
            var value = Math.Max(0, IsBattery ? CurrentVoltage : HoursRecorded + interval - ActiveHourCount);
            // From 12.75, "1D" shows 7, the tenths digit, and any other location shows 012. A
            // value of 1000 or more keeps only its last three whole digits.
            _digits.Text = NumberLocation == "1D"
                ? ((long)Math.Floor(value * 10) % 10).ToString(CultureInfo.InvariantCulture)
                : ((long)Math.Floor(value) % 1000).ToString("000", CultureInfo.InvariantCulture);
        }
    }
}
