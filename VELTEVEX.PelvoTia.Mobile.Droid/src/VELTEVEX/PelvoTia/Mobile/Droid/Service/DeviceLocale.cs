using System.Globalization;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// The phone's language and region as a .NET culture name, e.g. "en-US".
    /// </summary>
    public class DeviceLocale : IDeviceLocale
    {
        public string GetDeviceLocale()
        {
            var name = CultureInfo.CurrentUICulture.Name;
            // A phone always has a locale; an invariant culture means none was set, so US English.
            return string.IsNullOrEmpty(name) ? "en-US" : name;
        }
    }
}
