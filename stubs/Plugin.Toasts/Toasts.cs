// Stands in for Toasts.Forms.Plugin (Plugin.Toasts): a toast is the view that the custom layout renderer
// builds, added over the activity's content for its duration.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Plugin.Toasts
{
    public enum ToastNotificationType { Info, Success, Error, Warning, Custom }

    public interface IToastNotificator
    {
        /// <summary>Shows a toast; true when the user tapped it, false when it timed out.</summary>
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null);
    }

    public interface IToastLayoutCustomRenderer
    {
        View Render(Activity activity, ToastNotificationType type, string title, string description, object context);
    }

    public class ToastNotificatorImplementation : IToastNotificator
    {
        static Activity _activity;
        static IToastLayoutCustomRenderer _customRenderer;

        public static void Init(Activity activity, IToastLayoutCustomRenderer customRenderer = null)
        {
            _activity = activity;
            _customRenderer = customRenderer;
        }

        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null)
        {
            var result = new TaskCompletionSource<bool>();
            var activity = _activity;
            activity.RunOnUiThread(() =>
            {
                var view = _customRenderer != null
                    ? _customRenderer.Render(activity, type, title, description, context)
                    : new TextView(activity) { Text = title + ": " + description };
                view.Tag = "toast";
                activity.AddContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                view.Touch += (s, e) =>
                {
                    if (e.Event.Action != MotionEventActions.Up) return;
                    activity.RemoveContentView(view);
                    result.TrySetResult(true);
                };
                // The task holds the timer until the toast times out.
                var timer = new Timer(_ => activity.RunOnUiThread(() =>
                {
                    activity.RemoveContentView(view);
                    result.TrySetResult(false);
                }), null, duration, Timeout.InfiniteTimeSpan);
                result.Task.ContinueWith(t => timer.Dispose());
            });
            return result.Task;
        }
    }
}
