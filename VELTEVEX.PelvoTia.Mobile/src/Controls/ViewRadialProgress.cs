/*
 * Declares only bindable state: seven bindable properties, each with a CLR wrapper that reads and
 * writes through GetValue and SetValue, so a XAML binding and code that sets the wrapper reach the
 * same stored value. The control has no logic of its own. Nothing here registers a
 * property-changed callback, so whatever draws the gauge must read these values and react to their
 * changes itself.
 */
using VELTEVEX.Connect.Mobile.Models;
using Xamarin.Forms;

namespace VELTEVEX.PelvoTia.Mobile.Controls
{
    /// <summary>
    /// The gauge of a dashboard row: the ring of the interval left, or the battery's voltage needle.
    /// The platform renderer draws it from these values.
    /// </summary>
    public class ViewRadialProgress : View
    {
        /// <summary>
        /// Created without a default value, so Size is null until something sets it; it is held as
        /// text, not as a number.
        /// </summary>
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(string), typeof(ViewRadialProgress));
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly BindableProperty IsBatteryProperty = BindableProperty.Create(nameof(IsBattery), typeof(bool), typeof(ViewRadialProgress), false);
        /// <summary>
        /// The three hour values default to 0.0, so a gauge whose values were never bound gets
        /// zeros rather than nulls.
        /// </summary>
        public static readonly BindableProperty HoursRecordedProperty = BindableProperty.Create(nameof(HoursRecorded), typeof(double), typeof(ViewRadialProgress), 0.0);
        public static readonly BindableProperty ActiveHourCountProperty = BindableProperty.Create(nameof(ActiveHourCount), typeof(double), typeof(ViewRadialProgress), 0.0);
        public static readonly BindableProperty HoursIntervalProperty = BindableProperty.Create(nameof(HoursInterval), typeof(double), typeof(ViewRadialProgress), 0.0);
        /// <summary>
        /// No default is given, so MaintenanceType starts as null and whatever reads it has to
        /// allow for that.
        /// </summary>
        public static readonly BindableProperty MaintenanceTypeProperty = BindableProperty.Create(nameof(MaintenanceType), typeof(MaintenanceType), typeof(ViewRadialProgress));
        public static readonly BindableProperty CurrentVoltageProperty = BindableProperty.Create(nameof(CurrentVoltage), typeof(double), typeof(ViewRadialProgress), 0.0);

        public string Size { get { return (string)GetValue(SizeProperty); } set { SetValue(SizeProperty, value); } }
        public bool IsBattery { get { return (bool)GetValue(IsBatteryProperty); } set { SetValue(IsBatteryProperty, value); } }
        public double HoursRecorded { get { return (double)GetValue(HoursRecordedProperty); } set { SetValue(HoursRecordedProperty, value); } }
        public double ActiveHourCount { get { return (double)GetValue(ActiveHourCountProperty); } set { SetValue(ActiveHourCountProperty, value); } }
        public double HoursInterval { get { return (double)GetValue(HoursIntervalProperty); } set { SetValue(HoursIntervalProperty, value); } }
        public MaintenanceType MaintenanceType { get { return (MaintenanceType)GetValue(MaintenanceTypeProperty); } set { SetValue(MaintenanceTypeProperty, value); } }
        public double CurrentVoltage { get { return (double)GetValue(CurrentVoltageProperty); } set { SetValue(CurrentVoltageProperty, value); } }
    }
}
