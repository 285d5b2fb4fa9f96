/*
 * Maps the app logger onto Android's log under the single tag "VELTEVEX", and tracked events onto
 * HockeyApp metric events. Each Report overload builds one line of text from its message,
 * key=value pair and exception; Write then picks the log level from the severity.
 */
using System;
using Android.Util;
using HockeyApp.Android.Metrics;
using VELTEVEX.Connect.Mobile.Service;
using VELTEVEX.PelvoTia.Mobile.Service;

namespace VELTEVEX.PelvoTia.Mobile.Droid.Service
{
    /// <summary>
    /// Writes pages and reports to the device log and tracks events through HockeyApp's metrics.
    /// </summary>
    public class ApplicationLoggerDroid : ApplicationLogger
    {
        private const string Tag = "VELTEVEX";

        public override void TrackPage(string page, string id = null)
        {
            // An id, when given, follows after a space, e.g. TrackPage("Home", "42") logs "page
            // Home 42".
            Log.Info(Tag, "page " + page + (id == null ? "" : " " + id));
        }

        public override void Track(string trackIdentifier)
        {
            MetricsManager.TrackEvent(trackIdentifier);
        }

        public override void Track(string trackIdentifier, string key, string value)
        {
            // Key and value are folded into the event name, e.g. Track("Login", "method", "b2c")
            // sends "Login method=b2c".
            MetricsManager.TrackEvent(trackIdentifier + " " + key + "=" + value);
        }

        public override void Report(Exception exception = null, Severity warningLevel = Severity.Error)
        {
            Write(warningLevel, exception?.ToString());
        }

        public override void Report(Exception exception, string message, Severity warningLevel = Severity.Error)
        {
            // The exception's ToString, with its type, message and stack trace, follows the
            // message after ": ".
            Write(warningLevel, message + (exception == null ? "" : ": " + exception));
        }

        public override void Report(Exception exception, string key, string value, Severity warningLevel = Severity.Error)
        {
            Write(warningLevel, key + "=" + value + (exception == null ? "" : ": " + exception));
        }

        public override void Report(string message)
        {
            Log.Info(Tag, message);
        }

        private static void Write(Severity severity, string text)
        {
            // Only Warning goes to Log.Warn; every other severity is logged as an error.
            if (severity == Severity.Warning)
            {
                Log.Warn(Tag, text);
            }
            else
            {
                Log.Error(Tag, text);
            }
        }
    }
}
