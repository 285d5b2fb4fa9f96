// Stands in for the phone around the app: the Android application context, the activity's start, the
// main-thread loop and the screen, which it shows as text and drives by typed commands (see Program.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using StandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace AndroidHost
{
    /// <summary>
    /// One run of the app on the stand-in phone: Start creates the activity on its own main thread and runs
    /// OnCreate and OnStart; Screen reads the page showing as text; Do runs a command as the user would.
    /// </summary>
    public sealed partial class Phone : IDisposable
    {
        readonly Thread _mainThread;
        volatile bool _stopping;
        long _lastActive = DateTime.UtcNow.Ticks;
        readonly List<string> _news = new List<string>();

        /// <summary>Exceptions that reached the main loop (on a phone, each would close the app).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        public FormsApplicationActivity Activity { get; private set; }
        public Android.App.Application Context { get; private set; }

        Phone(Func<FormsApplicationActivity> createActivity, string packageName)
        {
            var looper = Looper.MainLooper;
            looper.UnhandledException += ex => { lock (Errors) Errors.Add(ex); lock (_news) _news.Add("error: " + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message); };
            _mainThread = new Thread(() => looper.Loop(() => _stopping, 20)) { Name = "main", IsBackground = true };
            _mainThread.Start();
            Run(() =>
            {
                var activity = createActivity();
                Context = new Android.App.Application(packageName, activity.GetType().Assembly, HostSettings.EnsureFolder(HostSettings.DataFolder));
                Android.App.Application.Context = Context;
                Context.IntentStarted += intent => { lock (_news) _news.Add("opened: " + intent); };
                Activity = activity;
                // The activity is created with a null bundle, so every start, a restart included,
                // is a fresh launch with no saved instance state to restore.
                activity.PerformCreate(null);
                activity.PerformStart();
            });
        }

        /// <summary>
        /// Starts the app as the phone does, with its data in the given folders (null: HostSettings' own).
        /// State the process keeps from an earlier run is reset first, so a second Start is a restart.
        /// </summary>
        public static Phone Start(Func<FormsApplicationActivity> createActivity, string dataFolder = null, string backendFolder = null, string packageName = null)
        {
            if (dataFolder != null) HostSettings.DataFolder = dataFolder;
            if (backendFolder != null) HostSettings.BackendFolder = backendFolder;
            ResetProcessState();
            var phone = new Phone(createActivity, packageName ?? "com.veltevex.pelvotia.mobile");
            phone.WaitIdle();
            return phone;
        }

        /// <summary>What a new app process would not have: the IoC container, the shared backend client, the Forms application and its message subscribers.</summary>
        public static void ResetProcessState()
        {
            Looper.Prepare();
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            XLabs.Ioc.Resolver.ResetResolver();
            typeof(VELTEVEX.Connect.Mobile.Stores.Implementations.AzureClient).GetField("_client", statics).SetValue(null, null);
            typeof(MessagingCenter).GetMethod("ClearSubscribers", statics).Invoke(null, null);
            Xamarin.Forms.Application.Current = null;
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public void Run(Action action) => Run<object>(() => { action(); return null; });

        public T Run<T>(Func<T> func)
        {
            if (Looper.MainLooper.IsCurrentThread) return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Looper.MainLooper.Post(() => { try { result = func(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                if (!done.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("the main thread is busy");
            }
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        /// <summary>Waits until the main thread has had nothing to do for quietMs (at most timeoutMs), then shows the pages as the phone would.</summary>
        public void WaitIdle(int quietMs = 300, int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            // ShowPages runs after each of two quiet spells, because showing pages can post more
            // work, such as appearing handlers or new renderers, which the second pass lets
            // settle.
            for (var pass = 0; pass < 2; pass++)
            {
                var quietSince = DateTime.UtcNow;
                var seen = Looper.MainLooper.Executed;
                while (DateTime.UtcNow < end)
                {
                    Thread.Sleep(20);
                    if (Looper.MainLooper.Pending > 0 || Looper.MainLooper.Executed != seen) { seen = Looper.MainLooper.Executed; quietSince = DateTime.UtcNow; continue; }
                    if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) break;
                }
                Run(() => Activity.ShowPages());
            }
        }

        /// <summary>Waits (up to timeoutMs) until the screen shows the text, and returns the screen; throws TimeoutException with the screen otherwise.</summary>
        public string WaitFor(string text, int timeoutMs = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            string screen;
            while (!(screen = Screen()).Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("\"" + text + "\" not on the screen:\n" + screen);
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>The page showing (top modal page, else the main page's current page, the flyout while open).</summary>
        public Page CurrentPage => Run(() => Activity.CurrentPage);

        /// <summary>The screen as text: title, numbered items, dialogs, toasts, and what happened since the last look.</summary>
        public string Screen()
        {
            WaitIdle();
            return Run(() =>
            {
                var text = new StringBuilder();
                var page = Activity.CurrentPage;
                text.AppendLine("== " + (page?.Title ?? "") + " (" + page?.GetType().Name + ")");
                var number = 0;
                foreach (var item in Items())
                    text.AppendLine((++number).ToString().PadLeft(3) + ". " + item.Text);
                foreach (var view in Activity.ContentViews)
                    text.AppendLine((view.Tag ?? "view") + ": " + Describe(view));
                foreach (var dialog in Activity.Dialogs)
                    text.AppendLine("alert: " + string.Join(" - ", new[] { dialog.Title, dialog.Message }.Where(s => !string.IsNullOrEmpty(s)))
                                    + "  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
                lock (_news) { foreach (var line in _news) text.AppendLine(line); _news.Clear(); }
                return text.ToString();
            });
        }

        /// <summary>Runs one command (tap N|text, type N text, pick N item, swipe left|right, back, menu, answer text) and returns the screen after it.</summary>
        public string Do(string command)
        {
            var parts = (command ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Screen();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string message;
            try
            {
                WaitIdle();
                message = Run(() => Command(parts[0].ToLowerInvariant(), rest));
            }
            catch (Exception ex) { message = "error: " + ex.GetBaseException().Message; }
            var screen = Screen();
            return message == null ? screen : message + "\n" + screen;
        }

        string Command(string verb, string rest)
        {
            var dialog = Activity.Dialogs.LastOrDefault();
            switch (verb)
            {
                case "answer":
                    if (dialog == null) return "no dialog is open";
                    var index = dialog.Buttons.FindIndex(b => string.Equals(b, rest, StringComparison.OrdinalIgnoreCase));
                    if (index < 0) return "the dialog has no button " + rest;
                    dialog.Click(index);
                    return null;
                case "back":
                    return Back(dialog);
                case "menu":
                    var flyout = Xamarin.Forms.Application.Current?.MainPage as FlyoutPage;
                    if (flyout == null) return "this page has no menu";
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
            }
            if (dialog != null) return "a dialog is open: answer it";
            var words = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            switch (verb)
            {
                case "tap": return Tap(Find(rest));
                case "go": return Go(Find(words[0]).Element as WebView, words.Length > 1 ? words[1] : "");
                case "type":
                    var input = Find(words[0]).Element as InputView;
                    if (input == null) return "not a text field";
                    // The whole text is set in one step, so TextChanged fires once rather than
                    // once per key as on a phone. Completed, or the search, is sent straight
                    // after, as if the done key had been pressed.
                    input.Text = words.Length > 1 ? words[1] : "";
                    (input as Entry)?.SendCompleted();
                    (input as Editor)?.SendCompleted();
                    (input as SearchBar)?.OnSearchButtonPressed();
                    return null;
                case "pick":
                    var target = Find(words[0]).Element;
                    var choice = words.Length > 1 ? words[1] : "";
                    if (target is Picker picker)
                    {
                        var i = picker.Items.ToList().FindIndex(s => string.Equals(s, choice, StringComparison.OrdinalIgnoreCase));
                        if (i < 0) return "no item " + choice;
                        picker.SelectedIndex = i;
                        return null;
                    }
                    if (target is DatePicker date) { date.Date = DateTime.Parse(choice); return null; }
                    return "not a picker";
                case "slide":
                    var slider = Find(rest).Element as Slider;
                    if (slider == null) return "not a slider";
                    // A slide always moves the value to Maximum, whereas a finger could stop
                    // anywhere along the slider.
                    slider.Value = slider.Maximum;
                    return null;
                case "swipe":
                    var scroll = FormsApplicationActivity.VisibleElements(Activity.CurrentPage, false).OfType<ScrollView>().FirstOrDefault(s => s.Orientation == ScrollOrientation.Horizontal && s.Width > 0);
                    var carousel = FormsApplicationActivity.VisibleElements(Activity.CurrentPage, false).OfType<CarouselView>().FirstOrDefault();
                    if (scroll == null && carousel != null)
                    {
                        var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                        // A swipe moves the carousel by one item at once and stops at either end.
                        // With 3 items at position 2, swipe left stays at 2 and swipe right gives
                        // 1.
                        carousel.Position = Math.Max(0, Math.Min(carousel.Position + (rest == "right" ? -1 : 1), count - 1));
                        return null;
                    }
                    if (scroll == null) return "nothing to swipe";
                    // A scroll view jumps one width at once, with none of the fling a finger
                    // gives, and stays inside its content. For example, with width 360, content
                    // 1080 and ScrollX 720, swipe left gives 1080, which is cut to 720.
                    var x = scroll.ScrollX + (rest == "right" ? -scroll.Width : scroll.Width);
                    x = Math.Max(0, Math.Min(x, scroll.ContentSize.Width - scroll.Width));
                    ((IScrollViewController)scroll).SetScrolledPosition(x, scroll.ScrollY);
                    return null;
            }
            return "commands: tap N|text, type N text, pick N item, slide N, swipe left|right, back, menu, answer text, quit";
        }

        /// <summary>The web view's page navigates to the address (a link or the page's script would): Navigating, then Navigated unless cancelled.</summary>
        static string Go(WebView web, string url)
        {
            if (web == null) return "not a web view";
            var source = new UrlWebViewSource { Url = url };
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (navigating.Cancel) return null;
            ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
            return null;
        }

        string Back(AlertDialog dialog)
        {
            if (dialog != null) { dialog.Cancel(); return null; }
            var app = Xamarin.Forms.Application.Current;
            var modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) modal.Navigation.PopModalAsync();
                return null;
            }
            if (app.MainPage is FlyoutPage flyout && flyout.IsPresented) { flyout.IsPresented = false; return null; }
            // A phone would close the activity when no page takes the back press; here the app
            // stays and the command only reports it.
            if (!app.MainPage.SendBackButtonPressed()) return "back: nothing to go back to";
            return null;
        }

        class Item
        {
            public Element Element;
            public string Text;
            public ListView List;
            public int Row;
            public Xamarin.Forms.Maps.Pin Pin;
        }

        /// <summary>The items on the screen in order: the page's visible controls, then its toolbar items.</summary>
        List<Item> Items()
        {
            var items = new List<Item>();
            var page = Activity.CurrentPage;
            if (page == null) return items;
            var skip = new HashSet<Element>();
            foreach (var element in FormsApplicationActivity.VisibleElements(page, false))
            {
                if (skip.Contains(element) || skip.Contains(element.Parent)) { skip.Add(element); continue; }
                if (element is ScrollView scroll && scroll.Orientation == ScrollOrientation.Horizontal && scroll.Width > 0)
                {
                    // A pager shows only what is in its view.
                    if (scroll.Content is Layout<View> pager)
                        foreach (var child in pager.Children.Where(c => c.Bounds.Right <= scroll.ScrollX + 1 || c.Bounds.Left >= scroll.ScrollX + scroll.Width - 1))
                            skip.Add(child);
                    continue;
                }
                if (element is Cell cell && cell.Parent is ListView list)
                {
                    skip.Add(cell);
                    var row = ((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext);
                    items.Add(new Item { Element = cell, List = list, Row = row, Text = "row: " + CellText(cell) });
                    // The views in the row that take a tap of their own, each its own item.
                    foreach (var inner in FormsApplicationActivity.VisibleElements(cell).OfType<View>().Where(v => v is Button || v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                    {
                        var labels = string.Join(" | ", FormsApplicationActivity.VisibleElements(inner).Select(LabelText).Where(s => !string.IsNullOrEmpty(s)));
                        items.Add(new Item { Element = inner, Text = inner is Button || labels == "" ? Describe(inner) ?? "link: " + inner.GetType().Name : "link: " + labels + (inner.IsEnabled ? "" : " (disabled)") });
                    }
                    continue;
                }
                var text = Describe(element);
                if (text != null) items.Add(new Item { Element = element, Text = text });
                if (element is Xamarin.Forms.Maps.Map map)
                    items.AddRange(map.Pins.Select(pin => new Item { Element = map, Pin = pin, Text = "pin: " + pin.Label }));
            }
            items.RemoveAll(i => i.Text == null);
            foreach (var tool in ToolbarItems(page))
                items.Add(new Item { Element = tool, Text = "toolbar: " + (tool.Text ?? (tool.IconImageSource as FileImageSource)?.File) });
            return items;
        }

        static IEnumerable<ToolbarItem> ToolbarItems(Page page)
        {
            var pages = new List<Page>();
            for (Element e = page; e != null; e = e.Parent) if (e is Page p) pages.Add(p);
            return pages.SelectMany(p => p.ToolbarItems).Distinct();
        }

        static string CellText(Cell cell)
        {
            if (cell is TextCell textCell) return string.Join(" - ", new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s)));
            if (cell is ViewCell viewCell && viewCell.View != null)
                return string.Join(" | ", FormsApplicationActivity.VisibleElements(viewCell.View).Select(LabelText).Where(s => !string.IsNullOrEmpty(s)));
            return cell.BindingContext?.ToString();
        }

        static string LabelText(Element element) => element is Label label ? (label.Text ?? label.FormattedText?.ToString()) : null;

        static string Describe(Element element)
        {
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    return string.IsNullOrEmpty(text) ? null : (Tappable(label) ? "link: " : "label: ") + text;
                case Button button: return "button: " + (button.Text ?? (button.ImageSource as FileImageSource)?.File) + disabled;
                case Entry entry: return "entry: " + Field(entry.Text, entry.Placeholder, entry.IsPassword) + disabled;
                case Editor editor: return "editor: " + Field(editor.Text, editor.Placeholder, false) + disabled;
                case SearchBar search: return "search: " + Field(search.Text, search.Placeholder, false);
                case Picker picker: return "picker " + picker.Title + ": " + (picker.SelectedItem != null ? picker.Items[picker.SelectedIndex] : "-") + " [" + string.Join("|", picker.Items) + "]" + disabled;
                case DatePicker date: return "date: " + date.Date.ToString("yyyy-MM-dd") + disabled;
                case Switch toggle: return "switch: " + (toggle.IsToggled ? "on" : "off") + disabled;
                case CheckBox check: return "checkbox: " + (check.IsChecked ? "[x]" : "[ ]") + disabled;
                case Slider slider: return "slider: " + slider.Value + " of " + slider.Maximum + disabled;
                case WebView web:
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? "";
                    var shown = System.Text.RegularExpressions.Regex.Replace(html, "<[^>]*>|\\s+", " ").Trim();
                    // A page of only an embedded player shows the address it plays.
                    if (shown == "") shown = System.Text.RegularExpressions.Regex.Match(html, "src=\"([^\"]*)\"").Groups[1].Value;
                    return "web: " + (web.Source is UrlWebViewSource url ? url.Url : shown);
                case Image image when Tappable(image) || Platform.GetRenderer(image) != null:
                    return "image: " + ((image.Source as FileImageSource)?.File ?? "") + disabled;
            }
            return null;
        }

        static string Field(string text, string placeholder, bool password)
            => string.IsNullOrEmpty(text) ? "(" + placeholder + ")" : password ? new string('*', text.Length) : "\"" + text + "\"";

        static bool Tappable(Element element)
        {
            for (var e = element as View; e != null; e = e.Parent as View)
                if (e.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return true;
            return false;
        }

        /// <summary>A toast or other view over the content: its texts, images and colour.</summary>
        static string Describe(AView view)
        {
            var parts = new List<string>();
            void Walk(AView v)
            {
                if (v is Android.Widget.TextView tv && !string.IsNullOrEmpty(tv.Text)) parts.Add(tv.Text);
                if (v is Android.Widget.ImageView iv && iv.ImageResource != 0) parts.Add("[" + v.Resources.GetResourceEntryName(iv.ImageResource) + "]");
                if (v is AViewGroup group) for (var i = 0; i < group.ChildCount; i++) Walk(group.GetChildAt(i));
            }
            Walk(view);
            if (view.Background is Android.Graphics.Drawables.ColorDrawable color) parts.Add("(" + color.Color + ")");
            return string.Join(" ", parts);
        }

        Item Find(string what)
        {
            var items = Items();
            if (int.TryParse(what, out var n))
                return n >= 1 && n <= items.Count ? items[n - 1] : throw new ArgumentException("no item " + n);
            bool Shows(Item i) => i.Text.Substring(i.Text.IndexOf(':') + 1).Trim().Trim('"').Equals(what, StringComparison.OrdinalIgnoreCase);
            bool Contains(Item i) => i.Text.Contains(what, StringComparison.OrdinalIgnoreCase);
            bool Plain(Item i) => i.Text.StartsWith("label:");
            // What can be used goes before plain text that shows the same words.
            return items.FirstOrDefault(i => Shows(i) && !Plain(i)) ?? items.FirstOrDefault(Shows)
                   ?? items.FirstOrDefault(i => Contains(i) && !Plain(i)) ?? items.FirstOrDefault(Contains)
                   ?? throw new ArgumentException("nothing shows " + what);
        }

        string Tap(Item item)
        {
            var element = item.Element;
            if (element is VisualElement visual && !visual.IsEnabled) return "disabled";
            if (item.List != null) { item.List.NotifyRowTapped(item.Row, (Cell)element); return null; }
            if (item.Pin != null) { item.Pin.SendMarkerClick(); return null; }
            if (element is ToolbarItem tool) { ((IMenuItemController)tool).Activate(); return null; }
            // A native view that listens to touches gets them, as the finger would give them.
            if (element is VisualElement ve && Platform.GetRenderer(ve) is AViewGroup native && native.ChildCount > 0)
            {
                var control = native.GetChildAt(0);
                var downTime = Environment.TickCount64;
                // The synthetic touch lands at 10,10 inside the control and lifts 80 ms later. A
                // control that declines the down gets no up, and the tap falls through to the
                // Forms handling below.
                if (control.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(downTime, downTime, Android.Views.MotionEventActions.Down, 10, 10, 0)))
                {
                    control.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(downTime, downTime + 80, Android.Views.MotionEventActions.Up, 10, 10, 0));
                    return null;
                }
            }
            switch (element)
            {
                case Button button: button.SendClicked(); return null;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return null;
                case CheckBox check: check.IsChecked = !check.IsChecked; return null;
            }
            for (var v = element as View; v != null; v = v.Parent as View)
            {
                var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList();
                if (taps.Count == 0) continue;
                foreach (var t in taps) t.SendTapped(v);
                return null;
            }
            // A view that takes no touches lets them through to a tappable view under it (drawn before it).
            if (element is View over && over.Parent is Layout<View> layout)
                foreach (var under in layout.Children.TakeWhile(c => c != over).Reverse())
                    if (under.Bounds.Contains(over.Bounds.Center) && under.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    {
                        tap.SendTapped(under);
                        return null;
                    }
            return "nothing happens";
        }

        /// <summary>Stops the app as the phone would on leaving it, and ends the main thread.</summary>
        public void Dispose()
        {
            if (_stopping) return;
            // Stop and destroy run in that order, as when the user leaves the app for good. Errors
            // from them are dropped so that the main thread is still ended.
            try { Run(() => { Activity?.PerformStop(); Activity?.PerformDestroy(); }); } catch (Exception) { }
            _stopping = true;
            _mainThread.Join(5000);
        }
    }
}
