// Stand-in for the phone's renderers: runs a Xamarin.Forms application on one main-thread loop, draws the current
// screen as text after every change and takes typed commands (tap, type, toggle, pick, set, back, show, wait, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Xamarin.Forms.Platform
{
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
        private readonly object _screenLock = new object();
        private volatile bool _dirty = true;
        private volatile bool _running = true;
        private string _screen = "";
        private int _idleRounds;
        private Thread _thread;

        public ConsolePlatform(TextWriter output)
        {
            _output = output;
        }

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

        public static string Help =>
            "Commands: tap X | type X <text> | toggle X | pick X <item> | set X <value> | back | show | wait \"<text>\" [seconds] | quit" +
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

        /// <summary>Waits until the main thread has nothing to do and the screen is drawn.</summary>
        public void Settle(int milliseconds = 3000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end && (_context.Pending > 0 || _dirty || _idleRounds < 3))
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
                case "tap":
                case "type":
                case "toggle":
                case "pick":
                case "set":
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

        private static string CaptionOf(object element)
        {
            switch (element)
            {
                case Button button: return button.Text;
                case Picker picker: return picker.Title;
                case Entry entry: return entry.Placeholder;
                default: return null;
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
                    button.SendClicked();
                    return;
                case ("type", Entry entry):
                    entry.Text = value;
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

        private void Back()
        {
            if (Application?.ModalPages.Count > 0 && !Application.ModalPages.Last().SendBackButtonPressed())
            {
                Application.PopModal();
                return;
            }
            var page = Application?.MainPage;
            if (page != null && !page.SendBackButtonPressed())
            {
                Write("back: nothing to go back to");
            }
        }

        private void Draw(bool always)
        {
            var builder = new StringBuilder();
            _interactive.Clear();
            var page = Application?.ModalPages.LastOrDefault() ?? Application?.MainPage;
            if (page != null)
            {
                var shown = Visible(page);
                builder.AppendLine($"== {(string.IsNullOrEmpty(shown.Title) ? shown.GetType().Name : shown.Title)} ==");
                DrawElement(shown, builder);
            }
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

        private static Page Visible(Page page)
        {
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }
            return page;
        }

        private int Number(object element)
        {
            _interactive.Add(element);
            return _interactive.Count;
        }

        private void DrawElement(Element element, StringBuilder builder)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                    {
                        builder.AppendLine(label.Text);
                    }
                    return;
                case Button button:
                    builder.AppendLine($"[{Number(button)}] Button: {button.Text}{(button.IsEnabled ? "" : " (disabled)")}");
                    return;
                case Entry entry:
                    var text = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text;
                    builder.AppendLine($"[{Number(entry)}] Entry \"{entry.Placeholder}\": {text}");
                    return;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(picker.DisplayText) ?? Enumerable.Empty<string>();
                    builder.AppendLine($"[{Number(picker)}] Picker \"{picker.Title}\": {picker.DisplayText(picker.SelectedItem)} ({string.Join("|", items)})");
                    return;
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                DrawElement(child, builder);
            }
        }
    }
}
