// Stands in for Acr.UserDialogs: confirmations are dialogs on the activity that the user answers,
// and the loading indicator is a line over the activity's content.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public interface IUserDialogs
    {
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
        public static void Init(Activity activity) => Instance = new UserDialogsImpl(activity);
    }

    public class UserDialogsImpl : IUserDialogs
    {
        readonly Activity _activity;
        TextView _loading;

        public UserDialogsImpl(Activity activity) { _activity = activity; }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            var result = new TaskCompletionSource<bool>();
            _activity.RunOnUiThread(() =>
            {
                var dialog = new AlertDialog.Builder(_activity).SetTitle(config.Title).SetMessage(config.Message)
                    .SetPositiveButton(config.OkText, (s, e) => result.TrySetResult(true))
                    .SetNegativeButton(config.CancelText, (s, e) => result.TrySetResult(false))
                    .SetOnCancelListener((s, e) => result.TrySetResult(false)).Show();
                cancelToken?.Register(() => _activity.RunOnUiThread(() => { dialog.Dismiss(); result.TrySetCanceled(); }));
            });
            return result.Task;
        }

        /// <summary>
        /// The maskType argument is ignored here, and the indicator is a full-size text view rather
        /// than the library's progress display drawn with the chosen mask.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _activity.RunOnUiThread(() =>
            {
                if (_loading != null) { _loading.Text = title ?? "Loading..."; return; }
                _loading = new TextView(_activity) { Text = title ?? "Loading...", Tag = "loading" };
                _activity.AddContentView(_loading, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            });
        }

        public void HideLoading()
        {
            _activity.RunOnUiThread(() =>
            {
                if (_loading != null) _activity.RemoveContentView(_loading);
                _loading = null;
            });
        }
    }
}
