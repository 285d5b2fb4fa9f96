using Android.Content;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Whether the phone's platform services (maps and geocoding) can be used from the current
    /// activity; MainActivity sets that context on each resolve.
    /// </summary>
    public class PlatformServicesDroid : IPlatformServices
    {
        private static Context _context;

        public static void SetContext(Context context)
        {
            _context = context;
        }

        public bool PlatformServicesAvailable()
        {
            // Maps and the geocoder need only a context.
            return _context != null;
        }
    }
}
