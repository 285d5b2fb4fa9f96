// Stands in for Mono.Android's Android.App, Android.Content, Android.OS and Android.Runtime:
// the activity lifecycle, the application context and dialogs, as the app's Android part calls them.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    /// <summary>
    /// Holds no values, so the saved state handed to OnCreate carries nothing, unlike Android,
    /// whose Bundle stores keyed values.
    /// </summary>
    public class Bundle { }

    /// <summary>The main thread's message loop: work posted here runs on the thread that runs Loop.</summary>
    public class Looper
    {
        readonly Queue<Action> _queue = new Queue<Action>();
        public static Looper MainLooper { get; private set; } = new Looper();
        public int ThreadId { get; private set; } = -1;
        public bool IsCurrentThread => ThreadId == Environment.CurrentManagedThreadId;
        public event Action<Exception> UnhandledException;

        /// <summary>
        /// Replaces the process-wide main looper and drops its queued work, whereas Android's
        /// Prepare makes a looper for the calling thread and leaves the main looper alone.
        /// </summary>
        public static void Prepare() => MainLooper = new Looper();
        long _executed;
        /// <summary>Number of posted items run so far.</summary>
        public long Executed => Interlocked.Read(ref _executed);

        public void Post(Action action)
        {
            lock (_queue) { _queue.Enqueue(action); Monitor.PulseAll(_queue); }
        }

        /// <summary>Number of posted items not yet run.</summary>
        public int Pending { get { lock (_queue) return _queue.Count; } }

        /// <summary>Runs posted work on the calling thread until stop returns true, waiting up to waitMs for work.</summary>
        public void Loop(Func<bool> stop, int waitMs = 50)
        {
            ThreadId = Environment.CurrentManagedThreadId;
            var previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            try
            {
                while (!stop())
                {
                    Action next = null;
                    lock (_queue)
                    {
                        if (_queue.Count == 0) Monitor.Wait(_queue, waitMs);
                        if (_queue.Count > 0) next = _queue.Dequeue();
                    }
                    if (next == null) continue;
                    try { next(); Interlocked.Increment(ref _executed); }
                    catch (Exception ex) { if (UnhandledException == null) throw; UnhandledException(ex); }
                }
            }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(previous); }
        }
    }

    public class LooperSynchronizationContext : System.Threading.SynchronizationContext
    {
        readonly Looper _looper;
        public LooperSynchronizationContext(Looper looper) { _looper = looper; }
        public override void Post(System.Threading.SendOrPostCallback d, object state) => _looper.Post(() => d(state));
        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using (var done = new System.Threading.ManualResetEventSlim())
            {
                _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }
        public override System.Threading.SynchronizationContext CreateCopy() => this;
    }
}

namespace Android.Content
{
    public class Context
    {
        public virtual string PackageName => Android.App.Application.Context?.PackageName;
        public virtual Android.Content.Res.Resources Resources => Android.App.Application.Context?.Resources;
        public virtual string FilesDir => Android.App.Application.Context?.FilesDir;

        public virtual void StartActivity(Intent intent) => Android.App.Application.Context?.StartActivity(intent);

        public const string PrintService = "print";
        /// <summary>
        /// Gives null for every name but the print service, where Android returns the matching
        /// system service for each name it defines.
        /// </summary>
        public virtual object GetSystemService(string name) => name == PrintService ? new Android.Print.PrintManager(this) : null;
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public string Type { get; private set; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent(string action) : this(action, null) { }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public override string ToString() => Action + " " + Data + (Extras.Count > 0 ? " " + string.Join(" ", Extras) : "");
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;
        Uri(string text) { _text = text; }
        public static Uri Parse(string text) => new Uri(text);
        public override string ToString() => _text;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>The application: a process-wide context. The host creates it before any activity.</summary>
    public class Application : Context
    {
        readonly string _packageName;
        readonly Android.Content.Res.Resources _resources;
        readonly string _filesDir;

        /// <param name="resourceAssembly">the app assembly holding the Resource class and its resources</param>
        public Application(string packageName, System.Reflection.Assembly resourceAssembly, string filesDir)
        {
            _packageName = packageName;
            _resources = new Android.Content.Res.Resources(resourceAssembly);
            _filesDir = filesDir;
        }

        public static Context Context { get; set; }
        public static Application Current => Context as Application;
        public override string PackageName => _packageName;
        public override Android.Content.Res.Resources Resources => _resources;
        public override string FilesDir => _filesDir;

        /// <summary>Intents the app started (a browser, mail, ...): the host shows them.</summary>
        public List<Intent> StartedIntents { get; } = new List<Intent>();
        public event Action<Intent> IntentStarted;
        public override void StartActivity(Intent intent) { StartedIntents.Add(intent); IntentStarted?.Invoke(intent); }
    }

    public class ActionBar
    {
        public Android.Graphics.Drawables.Drawable Icon { get; private set; }
        public void SetIcon(Android.Graphics.Drawables.Drawable icon) => Icon = icon;
    }

    public class Activity : Context
    {
        public Application Application => Application.Current;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public ActionBar ActionBar { get; } = new ActionBar();
        /// <summary>Views added over the content (toast bars); the host shows them.</summary>
        public List<View> ContentViews { get; } = new List<View>();
        /// <summary>Dialogs showing, oldest first.</summary>
        public List<AlertDialog> Dialogs { get; } = new List<AlertDialog>();

        public void AddContentView(View view, ViewGroup.LayoutParams layoutParams) { view.LayoutParameters = layoutParams; ContentViews.Add(view); }
        public void RemoveContentView(View view) => ContentViews.Remove(view);
        /// <summary>
        /// Always queues the action on the main looper, even when called on the looping thread, so
        /// it runs after the current work; Android runs it at once when already on the UI thread.
        /// </summary>
        public void RunOnUiThread(Action action) => Looper.MainLooper.Post(action);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public bool IsFinishing { get; private set; }
        /// <summary>
        /// Only sets IsFinishing; on Android, finishing also closes the activity and leads to its
        /// stop and destroy callbacks.
        /// </summary>
        public void Finish() => IsFinishing = true;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        /// <summary>What the system does to start an activity: the host calls these.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>A dialog with a title, message and buttons, shown on its activity until a button is clicked.</summary>
    public class AlertDialog
    {
        public Activity Owner { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public List<string> Buttons { get; } = new List<string>();
        readonly List<EventHandler<DialogClickEventArgs>> _handlers = new List<EventHandler<DialogClickEventArgs>>();
        public EventHandler CancelHandler { get; private set; }

        public void Click(int index)
        {
            Dismiss();
            _handlers[index]?.Invoke(this, new DialogClickEventArgs(index));
        }

        public void Cancel() { Dismiss(); CancelHandler?.Invoke(this, EventArgs.Empty); }
        public void Dismiss() => Owner?.Dialogs.Remove(this);

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();
            public Builder(Activity activity) { _dialog.Owner = activity; }
            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                if (text == null) return this;
                _dialog.Buttons.Add(text); _dialog._handlers.Add(handler); return this;
            }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(text, handler);
            public Builder SetOnCancelListener(EventHandler handler) { _dialog.CancelHandler = handler; return this; }
            public AlertDialog Show() { _dialog.Owner.Dialogs.Add(_dialog); return _dialog; }
        }
    }
}
