using Android.Content;
using Android.Util;
using VELTEVEX.Connect.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Sends page views, events and exceptions to analytics through one shared tracker, which
    /// MainActivity initializes with the activity. No analytics service can be reached from this
    /// checkout, so each hit is written to the device log.
    /// </summary>
    public class GoogleAnalyticsTrackerDroid : IAnalyticsTracker
    {
        private const string Tag = "GoogleAnalytics";
        private static GoogleAnalyticsTrackerDroid _instance;
        private Context _context;

        public static GoogleAnalyticsTrackerDroid GetGoogleAnalyticsInstance()
        {
            return _instance ?? (_instance = new GoogleAnalyticsTrackerDroid());
        }

        public void Initialize_NativeGAS(Context context)
        {
            _context = context;
        }

        public void TrackAppPage(string pageName)
        {
            Send("screenview", pageName);
        }

        public void TrackAppEvent(string eventCategory, string eventName)
        {
            Send("event", eventCategory + "/" + eventName);
        }

        public void TrackAppException(string exceptionMessage, bool isFatalException)
        {
            Send(isFatalException ? "fatal exception" : "exception", exceptionMessage);
        }

        private static void Send(string hitType, string value)
        {
            // Hits wait until the shared tracker has its context, as the native tracker needs one.
            if (GetGoogleAnalyticsInstance()._context == null)
            {
                return;
            }
            Log.Info(Tag, hitType + ": " + value);
        }
    }
}
