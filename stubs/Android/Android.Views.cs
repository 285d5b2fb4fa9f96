// Stands in for Mono.Android's Android.Content.Res, Android.Util, Android.Graphics, Android.Views,
// Android.Widget and Android.Webkit: a plain tree of views that keeps what the app sets on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;

namespace Android.Util
{
    /// <summary>The system log: written to logcat.txt in the app's data folder (standard error before the app has one).</summary>
    public static class Log
    {
        static readonly object Gate = new object();
        static int Write(string level, string tag, string msg)
        {
            var folder = Android.App.Application.Context?.FilesDir;
            var line = DateTime.Now.ToString("HH:mm:ss.fff ") + level + "/" + tag + ": " + msg + Environment.NewLine;
            lock (Gate)
            {
                if (folder == null) Console.Error.Write(line);
                else System.IO.File.AppendAllText(System.IO.Path.Combine(folder, "logcat.txt"), line);
            }
            // Always returns 0, whereas Android's Log methods return the number of bytes written.
            return 0;
        }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }
    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 480 dpi, so Density is 480 / 160 = 3, and at 1080 by 1920 pixels unless set;
        /// Android fills these from the device's display.
        /// </summary>
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
        public float Density => (int)DensityDpi / 160f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's resources: ids from its generated Resource class, layouts embedded in its assembly.</summary>
    public class Resources
    {
        readonly Assembly _assembly;
        readonly Type _resource;

        public Resources(Assembly assembly)
        {
            _assembly = assembly;
            _resource = assembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        IEnumerable<FieldInfo> Fields(string type)
        {
            var nested = _resource?.GetNestedType(char.ToUpperInvariant(type[0]) + type.Substring(1));
            return nested == null ? Enumerable.Empty<FieldInfo>() : nested.GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>0 when there is no such resource; the system's own ("android") resources are not present.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defPackage == "android" || name == null) return 0;
            var field = Fields(defType).FirstOrDefault(f => f.Name == name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public string GetResourceEntryName(int id) => GetEntry(id)?.Name;
        public string GetResourceTypeName(int id) => GetEntry(id)?.DeclaringType.Name.ToLowerInvariant();

        FieldInfo GetEntry(int id) => _resource?.GetNestedTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);

        public int GetDimensionPixelSize(int id)
        {
            // Any known id gives 0 pixels, where Android returns the dimension's value converted
            // to pixels.
            if (GetEntry(id) == null) throw new Exception("Resources.NotFoundException: " + id);
            return 0;
        }

        /// <summary>The layout file, embedded in the app assembly as layout.NAME.xml.</summary>
        public XDocument GetLayout(int id)
        {
            var name = GetResourceEntryName(id);
            using (var stream = name == null ? null : _assembly.GetManifestResourceStream("layout." + name + ".xml"))
            {
                if (stream == null) throw new Exception("Resources.NotFoundException: layout " + id);
                return XDocument.Load(stream);
            }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Paint
    {
        public sealed class Style
        {
            readonly string _name;
            Style(string name) { _name = name; }
            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public static Style FillAndStroke { get; } = new Style("FILL_AND_STROKE");
            public override string ToString() => _name;
        }

        public Style PaintStyle { get; private set; } = Style.Fill;
        public void SetStyle(Style style) => PaintStyle = style;
        public Color Color { get; set; } = Color.Black;
        public bool AntiAlias { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }
}

namespace Android.Views
{
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent
    {
        float _x, _y;
        public MotionEventActions Action { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float GetX() => _x;
        public float GetY() => _y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y };
    }

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context?.Resources ?? Android.App.Application.Context?.Resources;
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float Rotation { get; set; }
        public float RotationY { get; set; }
        float _y;
        public float GetY() => _y;
        public void SetY(float y) => _y = y;

        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);

        public void BringToFront()
        {
            if (Parent == null) return;
            Parent.Children.Remove(this);
            Parent.Children.Add(this);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Hands a touch to the view's Touch listeners; true when one took it.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch == null) return false;
            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        protected internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        internal List<View> Children { get; } = new List<View>();
        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => Children[index];

        public virtual void AddView(View child) => AddView(child, child.LayoutParameters);

        public virtual void AddView(View child, LayoutParams layoutParams)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("IllegalStateException: The specified child already has a parent.");
            child.LayoutParameters = layoutParams;
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveView(View child) { if (Children.Remove(child)) child.Parent = null; }

        public void RemoveAllViews()
        {
            foreach (var child in Children) child.Parent = null;
            Children.Clear();
        }

        protected internal override View FindViewTraversal(int id)
            => base.FindViewTraversal(id) ?? Children.Select(c => c.FindViewTraversal(id)).FirstOrDefault(v => v != null);

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    /// <summary>Builds a view tree from a layout resource: widget elements, android:id, android:text and android:src.</summary>
    public class LayoutInflater
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context _context;
        public LayoutInflater(Context context) { _context = context; }

        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(_context.Resources.GetLayout(resource).Root);
            root?.AddView(view);
            return root ?? view;
        }

        View Create(XElement element)
        {
            var name = element.Name.LocalName;
            var type = typeof(View).Assembly.GetType(name.Contains('.') ? name : "Android.Widget." + name)
                       ?? typeof(View).Assembly.GetType("Android.Views." + name)
                       ?? throw new InvalidOperationException("InflateException: no view class " + name);
            var view = (View)Activator.CreateInstance(type, _context);
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null) view.Id = _context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", _context.PackageName);
            var text = (string)element.Attribute(AndroidNs + "text");
            if (text != null && view is Android.Widget.TextView textView) textView.Text = text;
            var src = (string)element.Attribute(AndroidNs + "src");
            if (src != null && view is Android.Widget.ImageView imageView)
                imageView.SetImageResource(_context.Resources.GetIdentifier(src.Substring(src.IndexOf('/') + 1), "drawable", _context.PackageName));
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        /// <summary>The drawable id shown; 0 shows nothing.</summary>
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}

namespace Android.Webkit
{
    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>A web view with no engine: it keeps what it loads, and its content height follows the text of loaded HTML.</summary>
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context) { }
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public string Url { get; private set; }
        public string Data { get; private set; }
        public int ContentHeight { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        /// <summary>
        /// Nothing is fetched: Data and ContentHeight are cleared and the page-finished callback is
        /// posted at once, where Android loads the page first.
        /// </summary>
        public void LoadUrl(string url) { Url = url; Data = null; ContentHeight = 0; Finish(); }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl; Data = data;
            // One 20-pixel line per 40 characters of text in each block of the page.
            var text = System.Text.RegularExpressions.Regex.Replace(data ?? "", "<(br|/p|/div|/h\\d|/li)[^>]*>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
            // A page with a 100-character paragraph and a 30-character list item gives (139 / 40 =
            // 3) + (69 / 40 = 1) = 4 lines, so 80 pixels; Android measures the rendered page
            // instead.
            ContentHeight = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Sum(l => (l.Length + 39) / 40) * 20;
            Finish();
        }

        void Finish() => Android.OS.Looper.MainLooper.Post(() => WebViewClient?.OnPageFinished(this, Url));

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName)
            => new Android.Print.PrintDocumentAdapter(documentName, Data ?? Url);
    }

    /// <summary>The web views' cookie jar.</summary>
    public class CookieManager
    {
        readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();
        public static CookieManager Instance { get; } = new CookieManager();
        /// <summary>
        /// Keeps one value per exact URL string, so a second cookie for the same URL replaces the
        /// first; Android adds each cookie to those kept for the URL's domain and returns all that
        /// match.
        /// </summary>
        public void SetCookie(string url, string value) { lock (_cookies) _cookies[url] = value; }
        public string GetCookie(string url) { lock (_cookies) return _cookies.TryGetValue(url, out var value) ? value : null; }
        public bool HasCookies() { lock (_cookies) return _cookies.Count > 0; }
        /// <summary>
        /// Always reports true, even when the jar was already empty, where Android reports whether
        /// any cookie was removed.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) { lock (_cookies) _cookies.Clear(); callback?.OnReceiveValue(true); }
        /// <summary>
        /// Does nothing, and the cookies here live only in memory for the process, whereas
        /// Android's Flush writes them to persistent storage.
        /// </summary>
        public void Flush() { }
    }

    public interface IValueCallback { void OnReceiveValue(object value); }
}

namespace Android.Print
{
    public class PrintDocumentAdapter
    {
        public PrintDocumentAdapter(string documentName, string content) { DocumentName = documentName; Content = content; }
        public string DocumentName { get; }
        public string Content { get; }
    }

    public class PrintAttributes { }

    /// <summary>Printing hands the document to the system's print screen (an activity, which the host shows).</summary>
    public class PrintManager
    {
        readonly Context _context;
        public PrintManager(Context context) { _context = context; }
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes attributes)
            => _context.StartActivity(new Intent("android.print.PRINT").PutExtra("job", printJobName).PutExtra("document", documentAdapter.DocumentName));
    }
}
