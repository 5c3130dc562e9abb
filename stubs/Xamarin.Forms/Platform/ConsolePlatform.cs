// Stand-in for the phone's renderers: runs a Xamarin.Forms application on one main-thread loop, draws the current
// screen as text after every change and takes typed commands (tap, type, toggle, pick, set, scan, back, show, wait, quit).
// Pages are drawn with their toolbar items, a master-detail page's menu, tabs, popups on top and a loading line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Xamarin.Forms.Platform
{
    /// <summary>A camera view that reads codes: 'scan' hands it the text of one.</summary>
    public interface IScannable
    {
        void Scan(string text);

        bool IsScanningNow { get; }
    }

    /// <summary>A view the console shows as one line of text (a map: its pins).</summary>
    public interface ITextView
    {
        string Text { get; }
    }

    /// <summary>The main thread: a queue of work that one thread runs in order.</summary>
    public sealed class MainThreadContext : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal bool TryTake(out (SendOrPostCallback Callback, object State) item, int milliseconds) => _queue.TryTake(out item, milliseconds);

        internal int Pending => _queue.Count;
    }

    public sealed class ConsolePlatform
    {
        private readonly TextWriter _output;
        private readonly MainThreadContext _context = new MainThreadContext();
        private readonly List<object> _interactive = new List<object>();
        private readonly Dictionary<object, string> _captions = new Dictionary<object, string>();
        private List<Page> _appeared = new List<Page>();
        private bool _inert;
        private string _lastText;
        private volatile string _loading;
        private readonly object _screenLock = new object();
        private volatile bool _dirty = true;
        private volatile bool _running = true;
        private string _screen = "";
        private int _idleRounds;
        private Thread _thread;

        private static readonly Dictionary<Type, Action<View, string>> TapsAt = new Dictionary<Type, Action<View, string>>();

        public ConsolePlatform(TextWriter output)
        {
            _output = output;
        }

        /// <summary>What the platform's renderer of a view type does with a tap at a place ('tap X <place>'), e.g. a map's.</summary>
        public static void RegisterTap<T>(Action<T, string> tapAt) where T : View => TapsAt[typeof(T)] = (view, place) => tapAt((T)view, place);

        /// <summary>The platform the application runs on now.</summary>
        public static ConsolePlatform Current { get; private set; }

        /// <summary>The last screen drawn.</summary>
        public string Screen
        {
            get
            {
                lock (_screenLock)
                {
                    return _screen;
                }
            }
        }

        public Application Application { get; private set; }

        /// <summary>The picture the camera takes next, named by the 'photo' command.</summary>
        public static string PhotoFile { get; private set; }

        /// <summary>The title of the open loading dialog ("" for none), null while none is open.</summary>
        public string Loading
        {
            get => _loading;
            set
            {
                _loading = value;
                _dirty = true;
            }
        }

        public static string Help =>
            "Commands: tap X | tap X <place> (a map) | type X <text> | toggle X | pick X <item> | set X <value> | scan X <text> | photo <file> | back | show | wait \"<text>\" [seconds] | quit" +
            Environment.NewLine + "X is the number of an element or its quoted text, e.g. tap 3 or tap \"Sign in\".";

        /// <summary>Starts the main-thread loop on its own thread and creates the application there.</summary>
        public void Start(Func<Application> createApplication, string dataFolder)
        {
            Current = this;
            Application.DataFolder = dataFolder;
            PlatformServices.MainThread = _context;
            BindableObject.AnyChange += () => _dirty = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "Main thread" };
            _thread.Start();
            Invoke(() =>
            {
                Application = createApplication();
                Application.SendStart();
            });
        }

        /// <summary>Runs the application until 'quit' or the end of the input, reading commands on this thread.</summary>
        public void Run(Func<Application> createApplication, string dataFolder, TextReader input)
        {
            Start(createApplication, dataFolder);
            string line;
            while (_running && (line = input.ReadLine()) != null)
            {
                Execute(line);
            }
            Stop();
        }

        public void Stop()
        {
            if (!_running)
            {
                return;
            }
            // Sleep is sent once, when the run ends, and nothing resumes the app. A phone sends
            // OnSleep and OnResume each time the app leaves and re-enters the foreground.
            Invoke(() => Application?.SendSleep());
            _running = false;
            _thread?.Join(2000);
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            while (_running)
            {
                if (_context.TryTake(out var item, 20))
                {
                    _idleRounds = 0;
                    // On a phone, an exception escaping main-thread work, such as an async void
                    // handler, ends the app. Here it is printed as an error line, and the loop
                    // goes on running the queue.
                    try
                    {
                        item.Callback(item.State);
                    }
                    catch (Exception ex)
                    {
                        Write("error: " + ex.Message);
                    }
                    continue;
                }
                _idleRounds++;
                if (_dirty && _idleRounds >= 2)
                {
                    _dirty = false;
                    Draw(false);
                }
            }
        }

        private void Invoke(Action action)
        {
            try
            {
                _context.Send(_ => action(), null);
            }
            catch (Exception ex)
            {
                Write("error: " + ex.Message);
            }
        }

        /// <summary>Waits until the main thread has nothing to do, no loading dialog blocks the screen and it is drawn.</summary>
        public void Settle(int milliseconds = 3000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end && (_context.Pending > 0 || _dirty || _idleRounds < 3 || _loading != null))
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>Prints a line under the screen, e.g. a navigation that failed.</summary>
        public void Report(string text) => Write(text);

        private void Write(string text)
        {
            lock (_output)
            {
                _output.WriteLine(text);
                _output.Flush();
            }
        }

        /// <summary>Takes one typed command.</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                return;
            }
            var (verb, rest) = Split(line);
            Settle();
            switch (verb)
            {
                case "quit":
                    Stop();
                    return;
                case "wait":
                    var (text, after) = TakeArgument(rest);
                    var seconds = double.TryParse(after, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 10;
                    if (!WaitFor(text, TimeSpan.FromSeconds(seconds)))
                    {
                        Write($"wait: \"{text}\" is not on the screen after {seconds} s");
                    }
                    return;
                case "show":
                    Settle();
                    Invoke(() => Draw(true));
                    return;
                case "back":
                    Invoke(Back);
                    break;
                case "photo":
                    PhotoFile = rest.Trim('"');
                    return;
                case "tap":
                case "type":
                case "toggle":
                case "pick":
                case "set":
                case "scan":
                    var (target, value) = TakeArgument(rest);
                    Invoke(() => Act(verb, target, value));
                    break;
                default:
                    Write(Help);
                    return;
            }
            Settle();
        }

        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Screen.Contains(text))
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return Screen.Contains(text);
        }

        private static (string, string) Split(string text)
        {
            var space = text.IndexOf(' ');
            return space < 0 ? (text.ToLowerInvariant(), "") : (text.Substring(0, space).ToLowerInvariant(), text.Substring(space + 1).Trim());
        }

        private static (string, string) TakeArgument(string text)
        {
            if (text.StartsWith("\""))
            {
                var close = text.IndexOf('"', 1);
                if (close > 0)
                {
                    return (text.Substring(1, close - 1), text.Substring(close + 1).Trim());
                }
            }
            return Split(text);
        }

        private object Find(string target)
        {
            if (int.TryParse(target, out var number))
            {
                return number >= 1 && number <= _interactive.Count ? _interactive[number - 1] : null;
            }
            return _interactive.FirstOrDefault(e => string.Equals(CaptionOf(e), target, StringComparison.OrdinalIgnoreCase))
                ?? _interactive.FirstOrDefault(e => CaptionOf(e)?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private string CaptionOf(object element)
        {
            switch (element)
            {
                case Button button: return button.Text;
                case Picker picker: return picker.Title;
                case Entry entry: return entry.Placeholder;
                default: return _captions.TryGetValue(element, out var caption) ? caption : null;
            }
        }

        private void Act(string verb, string target, string value)
        {
            var element = Find(target);
            if (element == null)
            {
                Write($"{verb}: no element {target} on this screen");
                return;
            }
            switch (verb, element)
            {
                case ("tap", Button button):
                    if (!button.IsEnabled)
                    {
                        Write("tap: the button is disabled");
                    }
                    // On a phone a disabled button takes no touches. Here the tap only adds a
                    // warning line and still calls SendClicked.
                    button.SendClicked();
                    return;
                case ("tap", View view) when TapsAt.TryGetValue(view.GetType(), out var tapAt):
                    tapAt(view, value);
                    return;
                case ("tap", View view) when view.IsTappable:
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }
                    return;
                case ("tap", Row row):
                    row.List.SendItemTapped(row.Item);
                    return;
                case ("tap", ToolbarItem item):
                    item.Activate();
                    return;
                case ("tap", MasterDetailPage master):
                    master.IsPresented = !master.IsPresented;
                    return;
                case ("tap", Page tab) when tab.Parent is TabbedPage tabbed:
                    tabbed.CurrentPage = tab;
                    return;
                case ("type", Entry entry):
                    if (!entry.IsEnabled)
                    {
                        Write("type: the entry is disabled");
                        return;
                    }
                    // The typed value replaces the entry's whole text in one assignment, cut to
                    // MaxLength. A phone keyboard instead changes the existing text one character
                    // at a time.
                    entry.Text = value.Length > entry.MaxLength ? value.Substring(0, entry.MaxLength) : value;
                    return;
                case ("toggle", Switch toggle):
                    if (!toggle.IsEnabled)
                    {
                        Write("toggle: the switch is disabled");
                        return;
                    }
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case ("set", Slider slider):
                    if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number))
                    {
                        Write($"set: {value} is not a number");
                        return;
                    }
                    slider.Value = Math.Min(slider.Maximum, Math.Max(slider.Minimum, number));
                    return;
                case ("set", TimePicker picker):
                    if (!TimeSpan.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var time))
                    {
                        Write($"set: {value} is not a time (hh:mm)");
                        return;
                    }
                    picker.Time = time;
                    return;
                case ("scan", IScannable scanner):
                    if (!scanner.IsScanningNow)
                    {
                        Write("scan: the scanner is paused");
                    }
                    scanner.Scan(value);
                    return;
                case ("pick", Picker picker):
                    var items = picker.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var index = items.FindIndex(i => string.Equals(picker.DisplayText(i), value, StringComparison.OrdinalIgnoreCase));
                    if (index < 0)
                    {
                        Write($"pick: no item {value}");
                        return;
                    }
                    picker.SelectedIndex = index;
                    return;
            }
            Write($"{verb}: not possible on {element.GetType().Name}");
        }

        /// <summary>
        /// On Android, a back press that no page handles closes the activity. Here it only prints a
        /// line, and the app keeps running.
        /// </summary>
        private void Back()
        {
            if (Application?.ModalPages.Count > 0)
            {
                if (!Application.ModalPages.Last().SendBackButtonPressed())
                {
                    Application.PopModal();
                }
                return;
            }
            var page = Application?.MainPage;
            if (page != null && !page.SendBackButtonPressed())
            {
                Write("back: nothing to go back to");
            }
        }

        /// <summary>
        /// Draws the last full page and the popups on top of it (the page under a popup takes no input), then tells
        /// the pages that came into view or went out of it.
        /// </summary>
        private void Draw(bool always)
        {
            var builder = new StringBuilder();
            _interactive.Clear();
            _captions.Clear();
            _lastText = null;
            var pages = Application == null ? new List<Page>() : new[] { Application.MainPage }.Concat(Application.ModalPages).Where(p => p != null).ToList();
            var first = Math.Max(0, pages.FindLastIndex(p => !p.IsPopup));
            var appeared = new List<Page>();
            for (var i = first; i < pages.Count; i++)
            {
                if (i == first)
                {
                    var shown = pages[i].Leaf;
                    builder.AppendLine($"== {(string.IsNullOrEmpty(shown.Title) ? shown.GetType().Name : shown.Title)} ==");
                }
                else
                {
                    builder.AppendLine("-- popup --");
                }
                _inert = i < pages.Count - 1;
                DrawPage(pages[i], builder, appeared);
            }
            _inert = false;
            if (_loading != null)
            {
                builder.AppendLine(("Loading… " + _loading).TrimEnd());
            }
            // On a phone, navigation itself raises Appearing and Disappearing. Here they are
            // posted only when a draw finds a page newly drawn or no longer drawn, so they arrive
            // after the main thread has gone idle, with disappearances first. A page pushed and
            // popped between two draws gets neither. Opening the menu also counts the detail's
            // pages as gone, since the menu is drawn in their place.
            foreach (var page in _appeared.Except(appeared).Reverse())
            {
                _context.Post(_ => page.SendDisappearing(), null);
            }
            foreach (var page in appeared.Except(_appeared))
            {
                _context.Post(_ => page.SendAppearing(), null);
            }
            _appeared = appeared;
            var text = builder.ToString();
            bool changed;
            lock (_screenLock)
            {
                changed = text != _screen;
                _screen = text;
            }
            if (changed || always)
            {
                Write(text);
            }
        }

        /// <summary>"[n] " for an element the user can reach (remembering the caption it is found by), else "".</summary>
        private string Tag(object element, string caption = null)
        {
            if (_inert)
            {
                return "";
            }
            _interactive.Add(element);
            if (caption != null)
            {
                _captions[element] = caption;
            }
            return $"[{_interactive.Count}] ";
        }

        private void DrawPage(Page page, StringBuilder builder, List<Page> appeared)
        {
            appeared.Add(page);
            foreach (var item in page.ToolbarItems)
            {
                builder.AppendLine($"{Tag(item, item.Text)}Toolbar: {item.Text}");
            }
            switch (page)
            {
                case NavigationPage navigationPage:
                    if (navigationPage.CurrentPage != null)
                    {
                        DrawPage(navigationPage.CurrentPage, builder, appeared);
                    }
                    return;
                case MasterDetailPage masterDetail:
                    // The menu button shows while the detail is at its first page (a pushed page shows a back button).
                    if (masterDetail.IsPresented || !(masterDetail.Detail is NavigationPage { Stack.Count: > 1 }))
                    {
                        builder.AppendLine($"{Tag(masterDetail, "Menu")}Menu");
                    }
                    if (masterDetail.IsPresented && masterDetail.Master != null)
                    {
                        builder.AppendLine("-- menu --");
                        DrawPage(masterDetail.Master, builder, appeared);
                    }
                    else if (masterDetail.Detail != null)
                    {
                        DrawPage(masterDetail.Detail, builder, appeared);
                    }
                    return;
                case TabbedPage tabbed:
                    foreach (var tab in tabbed.Children)
                    {
                        builder.AppendLine($"{Tag(tab, tab.Title)}Tab: {tab.Title}{(tab == tabbed.CurrentPage ? " (selected)" : "")}");
                    }
                    if (tabbed.CurrentPage != null)
                    {
                        DrawPage(tabbed.CurrentPage, builder, appeared);
                    }
                    return;
            }
            DrawElement(page, builder);
        }

        private void DrawElement(Element element, StringBuilder builder)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            string disabled = element is VisualElement { IsEnabled: false } ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                    {
                        builder.AppendLine(label.Text);
                        _lastText = label.Text;
                    }
                    return;
                case Button button:
                    builder.AppendLine($"{Tag(button)}Button: {button.Text}{disabled}");
                    return;
                case Entry entry:
                    // Any non-empty password shows as four stars whatever its length. A phone's
                    // field shows one dot per character.
                    var text = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text;
                    builder.AppendLine($"{Tag(entry)}Entry \"{entry.Placeholder}\": {text}{disabled}");
                    return;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(picker.DisplayText) ?? Enumerable.Empty<string>();
                    builder.AppendLine($"{Tag(picker)}Picker \"{picker.Title}\": {picker.DisplayText(picker.SelectedItem)} ({string.Join("|", items)})");
                    return;
                case Switch toggle:
                    var caption = LabelBeside(toggle);
                    builder.AppendLine($"{Tag(toggle, caption)}Switch \"{Short(caption)}\": {(toggle.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case Slider slider:
                    caption = LabelBeside(slider);
                    builder.AppendLine(FormattableString.Invariant($"{Tag(slider, caption)}Slider \"{Short(caption)}\": {slider.Value:0.##} ({slider.Minimum:0.##}..{slider.Maximum:0.##}){disabled}"));
                    return;
                case TimePicker picker:
                    caption = LabelBeside(picker);
                    builder.AppendLine($"{Tag(picker, caption)}Time \"{Short(caption)}\": {picker.Time:hh\\:mm}{disabled}");
                    return;
                case Image image:
                    // Images that take no tap are left out of the text screen entirely. A phone
                    // shows every visible image.
                    if (image.IsTappable)
                    {
                        builder.AppendLine($"{Tag(image, image.Source?.ToString())}Image: {image.Source}");
                    }
                    return;
                case ITextView textView:
                    builder.AppendLine((TapsAt.ContainsKey(element.GetType()) ? Tag(element, textView.Text) : "") + textView.Text);
                    return;
                case IScannable scanner:
                    builder.AppendLine($"{Tag(scanner, "Scanner")}Scanner: {(scanner.IsScanningNow ? "scanning" : "paused")}");
                    return;
                case WebView web:
                    builder.AppendLine($"Web: {WebText(web.Source)}");
                    return;
                case ListView list:
                    foreach (var (item, cell) in list.Rows)
                    {
                        if (HasInteractive(cell))
                        {
                            DrawElement(cell, builder);
                        }
                        else
                        {
                            caption = Caption(cell);
                            builder.AppendLine($"{Tag(new Row(list, item), caption)}Row: {caption}");
                        }
                    }
                    return;
                case View view when view.IsTappable && !HasInteractive(view):
                    // The whole view is one tap target: its first line carries the number.
                    var inert = _inert;
                    var inner = new StringBuilder();
                    _inert = true;
                    DrawChildren(view, inner);
                    _inert = inert;
                    if (inner.Length > 0)
                    {
                        builder.Append(Tag(view, Caption(view))).Append(inner);
                    }
                    return;
            }
            DrawChildren(element, builder);
        }

        private void DrawChildren(Element element, StringBuilder builder)
        {
            var children = element.LogicalChildren.ToList();
            if (element is Grid)
            {
                children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c)).ToList();
            }
            foreach (var child in children)
            {
                DrawElement(child, builder);
            }
        }

        /// <summary>The label beside a switch, slider or time picker (just before it, else just after it), else the text drawn last.</summary>
        private string LabelBeside(Element element)
        {
            var siblings = element.Parent?.LogicalChildren.ToList() ?? new List<Element>();
            var index = siblings.IndexOf(element);
            var label = (index > 0 ? siblings[index - 1] : null) as Label ?? siblings.ElementAtOrDefault(index + 1) as Label;
            return string.IsNullOrEmpty(label?.Text) ? _lastText : label.Text;
        }

        private static string Short(string text) => text == null || text.Length <= 40 ? text : text.Substring(0, 40) + "…";

        private static bool IsInteractive(Element element) =>
            element is Button || element is Picker || element is Switch || element is Slider || element is TimePicker || element is ListView
            || element is Entry { IsEnabled: true } || element is View { IsTappable: true };

        private static bool HasInteractive(Element element) =>
            element.LogicalChildren.Any(c => !(c is VisualElement { IsVisible: false }) && (IsInteractive(c) || HasInteractive(c)));

        /// <summary>The texts shown inside an element (labels, entries), which name it as a whole.</summary>
        private static string Caption(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement { IsVisible: false })
                {
                    return;
                }
                texts.Add((e as Label)?.Text ?? (e as Entry)?.Text);
                foreach (var child in e.LogicalChildren)
                {
                    Collect(child);
                }
            }
            Collect(element);
            return string.Join(" ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }

        /// <summary>A web page as text: its address, or its HTML without markup, shortened.</summary>
        private static string WebText(WebViewSource source)
        {
            switch (source)
            {
                case UrlWebViewSource url:
                    return url.Url;
                case HtmlWebViewSource html when html.Html != null:
                    var text = Regex.Replace(html.Html, @"<(head|style|script)\b.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " ")), @"\s+", " ").Trim();
                    return text.Length > 200 ? text.Substring(0, 200) + "…" : text;
                default:
                    return "";
            }
        }

        /// <summary>A row of a list view, as the user taps it.</summary>
        private sealed record Row(ListView List, object Item);
    }
}
