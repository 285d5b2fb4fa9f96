// Stands in for the HockeyApp Android SDK: registration is kept, nothing is sent; feedback opens
// HockeyApp's feedback screen as an intent, which the host shows.
using Android.Content;

namespace HockeyApp.Android
{
    public static class CrashManager
    {
        public static string AppId { get; private set; }
        public static void Register(Context context, string appId) => AppId = appId;
    }

    public static class FeedbackManager
    {
        public static string AppId { get; private set; }
        public static void Register(Context context, string appId) => AppId = appId;
        public static void ShowFeedbackActivity(Context context)
            => context.StartActivity(new Intent("net.hockeyapp.android.FEEDBACK").PutExtra("appId", AppId));
    }
}

namespace HockeyApp.Android.Metrics
{
    public static class MetricsManager
    {
        public static string AppId { get; private set; }
        public static void Register(Context context, global::Android.App.Application application, string appId) => AppId = appId;
        public static void TrackEvent(string eventName) => global::Android.Util.Log.Info("HockeyApp", "event " + eventName);
    }
}

namespace HockeyApp.Android.Utils
{
    public static class HockeyLog
    {
        public static int LogLevel { get; set; }
    }
}
