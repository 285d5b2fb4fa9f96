// Stand-in for XLabs.Platform.Device and XLabs.Platform.Services.Geolocation: the phone as a device object (no member is called).
namespace XLabs.Platform.Device
{
    public interface IDevice
    {
    }

    public class AndroidDevice : IDevice
    {
        private static AndroidDevice _current;

        public static IDevice CurrentDevice => _current ?? (_current = new AndroidDevice());
    }
}

namespace XLabs.Platform.Services.Geolocation
{
    /// <summary>Only imported by the app; no member is used.</summary>
    public interface IGeolocator
    {
    }
}
