// Stands in for Xamarin.Forms.Platform.Android (Forms.Init, ExportRenderer, FormsApplicationActivity and
// the renderer base classes): Forms runs on the stand-in phone, pages show through the activity, and
// exported renderers are made for the elements of the pages showing, on the stand-in's views.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AActivity = global::Android.App.Activity;
using AContext = global::Android.Content.Context;
using AColor = global::Android.Graphics.Color;
using ALooper = global::Android.OS.Looper;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static AContext Context { get; private set; }

        public static void Init(AContext activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // The idiom is always Phone here, whereas Xamarin.Forms picks Phone or Tablet from the
            // device's screen.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.ResourcesProvider>();
            Registrar.Registered.Register(typeof(ScrollView), typeof(Platform.Android.ScrollViewRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        static int Part(double value) => (int)Math.Max(0, Math.Min(255, Math.Round(value * 255)));
        public static AColor ToAndroid(this Color self) => new AColor(Part(self.R), Part(self.G), Part(self.B), Part(self.A));
    }

    public class ResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Always an empty dictionary here, so the keys of Device.Styles find nothing;
        /// Xamarin.Forms fills this dictionary with its built-in text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Fixed sizes here: a 1080 by 1920 pixel screen at a scaling factor of 3, which gives the 360
    /// by 640 scaled size. Xamarin.Forms reads these from the device's display.
    /// </summary>
    public class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>Forms' platform services: the main thread is the stand-in's Looper.</summary>
    public class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !ALooper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here; Xamarin.Forms follows the device's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => ALooper.MainLooper.Post(action);
        public Ticker CreateTicker() => new LooperTicker();
        public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
            => string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>
        /// Here targetElementType and useOldSizes are ignored, so a Label and a Button get the same
        /// size for the same NamedSize. Xamarin.Forms uses both to choose the size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                default: return 16;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, unlike Xamarin.Forms, which looks the name up among
        /// Android's system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>The stand-in phone fetches nothing from the network.</summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(global::Android.App.Application.Context.FilesDir);

        /// <summary>As on the phone: a view intent, which the host shows.</summary>
        public void OpenUriAction(Uri uri)
            => global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));

        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => ALooper.MainLooper.Post(() =>
            {
                if (callback()) return;
                timer.Dispose();
                lock (Timers) Timers.Remove(timer);
            }), null, Timeout.Infinite, Timeout.Infinite);
            // Kept until it stops, so that it is not collected while it runs.
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, interval);
        }

        public void QuitApplication() => (Forms.Context as AActivity)?.Finish();

        /// <summary>
        /// Here the native view is not measured: the request is the constraints capped at 100 by
        /// 20, so constraints of 300 by 50 give a 100 by 20 request. Xamarin.Forms measures the
        /// view through its renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

        class LooperTicker : Ticker
        {
            Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => ALooper.MainLooper.Post(() => SendSignals(-1)), null, 16, 16);
            protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
        }

        class FolderStorage : IIsolatedStorageFile
        {
            readonly string _root;
            public FolderStorage(string root) { _root = root; }
            string P(string path) => Path.Combine(_root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(_root);
                return Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        public VisualElementRenderer(AContext context) : base(context) { }
        public VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => this;
        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Setting an element here makes no renderers for its children and keeps no native layout
        /// or properties such as colour or visibility in step. Xamarin.Forms does all of these;
        /// here child renderers come from FormsApplicationActivity.ShowPages.
        /// </summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(AContext context) : base(context) { }
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            RemoveAllViews();
            AddView(control);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, global::Android.Views.View> { }

    /// <summary>Shows the image's file as the drawable of the same name.</summary>
    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new global::Android.Widget.ImageView(Context));
            UpdateSource();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Image.SourceProperty.PropertyName) UpdateSource();
        }

        void UpdateSource()
        {
            var file = (Element?.Source as FileImageSource)?.File;
            Control?.SetImageResource(file == null ? 0 : Resources.GetIdentifier(Path.GetFileNameWithoutExtension(file), "drawable", Context.PackageName));
        }
    }

    /// <summary>Loads the element's source into a stand-in web view; its default client reports navigation to the element.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null)
            {
                SetNativeControl(new global::Android.Webkit.WebView(Context));
                Control.SetWebViewClient(new FormsWebViewClient(this));
            }
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        void Load()
        {
            if (Element.Source is HtmlWebViewSource html) Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
            else if (Element.Source is UrlWebViewSource url) Control.LoadUrl(url.Url);
        }

        /// <summary>
        /// This client reports only finished loads. Xamarin.Forms' client also sends Navigating
        /// before a link is followed and lets the element cancel it; here only the host's go
        /// command sends Navigating.
        /// </summary>
        class FormsWebViewClient : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer _renderer;
            public FormsWebViewClient(WebViewRenderer renderer) { _renderer = renderer; }
            public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                var element = _renderer.Element;
                if (element == null) return;
                ((IWebViewController)element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, element.Source, url, WebNavigationResult.Success));
            }
        }
    }

    /// <summary>
    /// Empty here, so a navigation page gets no native views and no navigation bar; Xamarin.Forms
    /// shows its pages and bar through this renderer.
    /// </summary>
    public class NavigationRenderer : VisualElementRenderer<NavigationPage> { }

    /// <summary>Scrolls where the element asks, at once.</summary>
    public class ScrollViewRenderer : VisualElementRenderer<ScrollView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ScrollView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null) e.OldElement.ScrollToRequested -= OnScrollToRequested;
            if (e.NewElement != null) e.NewElement.ScrollToRequested += OnScrollToRequested;
        }

        void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)Element;
            var position = e.Mode == ScrollToMode.Element
                ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                : new Point(e.ScrollX, e.ScrollY);
            controller.SetScrolledPosition(position.X, position.Y);
            controller.SendScrollFinished();
        }
    }

    public static class Platform
    {
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        /// <summary>The exported renderer for the element, made and attached; null when none is exported for its type.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            // When no renderer is exported, the element is left without one and null is returned.
            // Xamarin.Forms falls back to a default renderer instead.
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) return null;
            var ctor = type.GetConstructor(new[] { typeof(AContext) });
            var renderer = (IVisualElementRenderer)(ctor != null ? ctor.Invoke(new object[] { context }) : Activator.CreateInstance(type));
            element.SetValue(RendererProperty, renderer);
            renderer.SetElement(element);
            return renderer;
        }
    }

    /// <summary>The activity that shows a Forms application: its pages, their alerts and action sheets.</summary>
    public class FormsApplicationActivity : AActivity
    {
        Xamarin.Forms.Application _application;
        readonly List<Page> _shown = new List<Page>();

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            Xamarin.Forms.Application.Current = application;
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                new global::Android.App.AlertDialog.Builder(this).SetTitle(args.Title).SetMessage(args.Message)
                    .SetPositiveButton(args.Accept, (s, e) => args.SetResult(true))
                    .SetNegativeButton(args.Cancel, (s, e) => args.SetResult(false))
                    .SetOnCancelListener((s, e) => args.SetResult(false)).Show());
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                var builder = new global::Android.App.AlertDialog.Builder(this).SetTitle(args.Title);
                foreach (var button in new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }))
                    builder.SetButton(button, (s, e) => args.SetResult(button));
                builder.SetOnCancelListener((s, e) => args.SetResult(args.Cancel)).Show();
            });
            // As on the phone, a modal page gets its renderers while it is pushed.
            application.ModalPushed += (s, e) => ShowPages();
            ShowPages();
        }

        protected override void OnStart()
        {
            base.OnStart();
            _application?.SendStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            base.OnDestroy();
        }

        /// <summary>The page the user sees: the top modal page, else the main page's current page (the flyout while presented).</summary>
        public Page CurrentPage => _application?.MainPage == null ? null : Current(_application.MainPage.Navigation.ModalStack.LastOrDefault() ?? _application.MainPage, true);

        static Page Current(Page page, bool flyoutCounts)
        {
            if (page is FlyoutPage flyout)
                return flyoutCounts && flyout.IsPresented ? flyout.Flyout : Current(flyout.Detail, flyoutCounts);
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
                return Current(container.CurrentPage, flyoutCounts);
            return page;
        }

        /// <summary>
        /// What the phone does as pages come and go: pages showing get IsPlatformEnabled and Appearing (those gone,
        /// Disappearing), and the visible elements of the pages showing get their exported renderers.
        /// </summary>
        public void ShowPages()
        {
            var main = _application?.MainPage;
            if (main == null) return;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            var showing = new List<Page>();
            var top = modal ?? main;
            for (var page = top; page != null;)
            {
                showing.Add(page);
                if (page is FlyoutPage flyout) { showing.Add(flyout.Flyout); page = flyout.Detail; }
                else page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            foreach (var gone in _shown.Except(showing).ToList()) gone.SendDisappearing();
            _shown.RemoveAll(p => !showing.Contains(p));
            foreach (var page in showing.Where(p => p != null))
            {
                page.IsPlatformEnabled = true;
                if (!_shown.Contains(page)) { _shown.Add(page); page.SendAppearing(); }
                // A carousel shows its current item, made from its template.
                foreach (var carousel in VisibleElements(page, false).OfType<CarouselView>().ToList())
                {
                    var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var item = carousel.Position >= 0 && carousel.Position < items.Count ? items[carousel.Position] : null;
                    var shown = ((IElementController)carousel).LogicalChildren.OfType<View>().FirstOrDefault();
                    if (shown != null && shown.BindingContext == item) continue;
                    if (shown != null) carousel.RemoveLogicalChild(shown);
                    var template = carousel.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, carousel) : carousel.ItemTemplate;
                    if (item == null || template == null) continue;
                    var view = (View)template.CreateContent();
                    view.BindingContext = item;
                    carousel.AddLogicalChild(view);
                }
                foreach (var element in VisibleElements(page, false).ToList())
                {
                    if (!(element is VisualElement visual)) continue;
                    visual.IsPlatformEnabled = true;
                    if (Platform.GetRenderer(visual) == null) Platform.CreateRendererWithContext(visual, this);
                }
                // Each page showing is laid out at the fixed scaled screen size of 360 by 640,
                // with no room taken by a status bar or navigation bar as on a phone.
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            }
        }

        /// <summary>The element and its visible descendants in order (list rows as their cells); pages inside pages are left to the caller.</summary>
        public static IEnumerable<Element> VisibleElements(Element element, bool intoPages = true)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            IEnumerable<Element> children;
            if (element is ListView list) children = ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Element>();
            else if (element is ViewCell cell) children = new Element[] { cell.View };
            else children = ((IElementController)element).LogicalChildren;
            foreach (var child in children.ToList())
            {
                if (child == null || (child is Page && !intoPages)) continue;
                foreach (var e in VisibleElements(child, intoPages)) yield return e;
            }
        }
    }
}
