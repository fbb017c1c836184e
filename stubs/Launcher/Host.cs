// The host: gives the app its main thread (the stand-in Android looper), its data folder and its server,
// starts the activity the head marks MainLauncher as the home screen does, and between commands waits
// until the app has settled. The console program and the tests drive the app through this class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Environment = System.Environment;
using Switch = Xamarin.Forms.Switch;
using Activity = Android.App.Activity;
using Android.Widget;
using Xamarin.Forms;
using XApplication = Xamarin.Forms.Application;

namespace Launcher
{
    public sealed class Host : IDisposable
    {
        /// <summary>The environment variable that names the server (as --server does).</summary>
        public const string ServerVariable = "EVSAVIK_SERVER";

        /// <summary>The environment variable that names the data folder (as --data does).</summary>
        public const string DataVariable = "EVSAVIK_DATA";

        static readonly TimeSpan InvokeTimeout = TimeSpan.FromSeconds(60);

        static readonly object _mainLock = new object();
        static Thread _mainThread;
        static volatile Host _current;
        readonly List<string> _messages = new List<string>();
        bool _stopped;
        int _idleWorkers = int.MaxValue;
        BrowserStandIn _browser;
        List<ScreenItem> _items = new List<ScreenItem>();
        VisualElement _focused;
        VisualElement _lastTyped;

        Host()
        {
        }

        /// <summary>Time without any change on the screen after which the app counts as settled.</summary>
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>The longest wait for the app to settle after a command.</summary>
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>The longest wait while a busy indicator runs and nothing else is pending.</summary>
        public TimeSpan BusyWait { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The longest wait for timers that the command started (a Task.Delay before the next page ...).
        /// </summary>
        public TimeSpan TimerWait { get; set; } = TimeSpan.FromSeconds(3);

        public string DataDirectory { get; private set; }

        public string Server { get; private set; }

        /// <summary>No activity of the app is left (back from the first page, or quit).</summary>
        public bool IsClosed => _stopped || Invoke(() => ActivityStack.Top == null && ActivityStack.ExternalActivities.Count == 0);

        #region Start and stop

        /// <summary>
        /// Starts the app: dataDir becomes the app's private folder (HOME, with Environment.SpecialFolder.Personal
        /// in dataDir/Documents, where the SQLite file lives; Application.Properties are kept in dataDir), server
        /// (when given) the address of every fixed host of the app. head is the assembly of the Android head
        /// (Evsavik.Droid by default). One app runs at a time in a process; Stop it before starting another.
        /// </summary>
        public static Host Start(string dataDir, string server, Assembly head = null)
        {
            if (_current != null)
            {
                throw new InvalidOperationException("An app is running in this process already; Stop it first.");
            }

            dataDir = Path.GetFullPath(string.IsNullOrWhiteSpace(dataDir) ? "data" : dataDir);
            Directory.CreateDirectory(dataDir);

            // The app's private folder is its home. .NET on Linux reads Environment.SpecialFolder.Personal
            // (where SqLiteAndroid keeps the database) from the XDG user dirs: $HOME/Documents, and "" when
            // that folder is missing; so it is made, and no XDG config from outside the folder is read.
            Directory.CreateDirectory(Path.Combine(dataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Android.App.Application.DataDirectory = dataDir;

            server = NormalizeServer(server);
            Evsavik.Common.AppConstants.ServerOverride = server;

            head = head ?? Assembly.Load("Evsavik.Droid");
            if (!head.GetTypes().Any(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true))
            {
                throw new InvalidOperationException(head.GetName().Name + " has no activity marked [Activity(MainLauncher = true)].");
            }

            var host = new Host { DataDirectory = dataDir, Server = server };
            try
            {
                host.Run(head);
            }
            catch
            {
                host.Stop();
                throw;
            }

            return host;
        }

        static string NormalizeServer(string server)
        {
            if (string.IsNullOrWhiteSpace(server))
            {
                return null;
            }

            server = server.Trim();
            return server.EndsWith("/") ? server : server + "/";
        }

        void Run(Assembly head)
        {
            _ = HttpWatch.Instance;
            _browser = new BrowserStandIn(AddMessage);
            Toast.Shown += OnToast;
            ActivityStack.ExternalActivityStarted += OnExternalActivityStarted;

            _current = this;
            for (int i = 0; i < 10; i++)
            {
                _idleWorkers = Math.Min(_idleWorkers, BusyWorkers());
                Thread.Sleep(10);
            }

            StartMainThread();

            var timers = Timer.ActiveCount;
            Invoke(() => ActivityStack.LaunchMain(head));
            Settle(timers);
        }

        /// <summary>
        /// The process's main thread, started once (as the app's process keeps its main thread when an
        /// activity closes): runs what is posted to the main looper. What the app throws there is printed
        /// and the app goes on (on a device it would close).
        /// </summary>
        static void StartMainThread()
        {
            lock (_mainLock)
            {
                if (_mainThread != null)
                {
                    return;
                }

                var ready = new ManualResetEventSlim();
                _mainThread = new Thread(() =>
                {
                    Looper.MainLooper.Prepare();
                    ready.Set();
                    while (true)
                    {
                        try
                        {
                            Looper.MainLooper.RunPending();
                        }
                        catch (Exception ex)
                        {
                            _current?.AddMessage("!! the app threw on the main thread: " + ex.GetType().Name + ": " + ex.Message);
                            Console.Error.WriteLine(ex);
                        }

                        // Android's looper blocks until a message arrives, but this loop polls
                        // instead, so a posted action can wait a couple of milliseconds before it
                        // runs.
                        Thread.Sleep(2);
                    }
                }) { Name = "main", IsBackground = true };
                _mainThread.Start();
                ready.Wait();
            }
        }

        /// <summary>
        /// Closes the app as Android does when its task is removed: the activities finish (pause, so the
        /// application sleeps and saves its Properties), then the main thread stops.
        /// </summary>
        public void Stop()
        {
            if (_stopped)
            {
                return;
            }

            try
            {
                Invoke(() =>
                {
                    Unfocus();
                    foreach (var dialog in AlertDialog.Showing)
                    {
                        dialog.Dismiss();
                    }

                    foreach (var external in ActivityStack.ExternalActivities.Reverse())
                    {
                        _browser.Close(external);
                    }

                    foreach (var activity in ActivityStack.Activities.Reverse())
                    {
                        activity.Finish();
                    }
                });
                Settle();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }

            _stopped = true;
            if (_current == this)
            {
                _current = null;
            }

            Toast.Shown -= OnToast;
            ActivityStack.ExternalActivityStarted -= OnExternalActivityStarted;
        }

        public void Dispose()
        {
            Stop();
        }

        #endregion

        #region Main thread

        /// <summary>
        /// Runs func on the app's main thread and waits for it.
        /// </summary>
        public T Invoke<T>(Func<T> func)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                return func();
            }

            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            // On a device, a main thread that stays blocked brings up the system's not-responding
            // dialog after a few seconds. Here the caller waits up to InvokeTimeout (60 s) and
            // then gets a TimeoutException, which Settle turns into a "!!" note on the screen.
            if (!done.Wait(InvokeTimeout))
            {
                throw new TimeoutException("The app's main thread does not answer (it is busy or blocked).");
            }

            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }

            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Waits until the app has settled: the main-thread queue has run, no HTTP request is open, no work
        /// waits in the thread pool nor keeps a pool thread busy, the timers started since timersBefore (System.Threading.Timer.ActiveCount
        /// then) have run (for up to TimerWait), and the screen has not changed for QuietTime (all bounded by
        /// MaxWait).
        /// </summary>
        public void Settle(long timersBefore = long.MaxValue, TimeSpan? atLeast = null)
        {
            var watch = Stopwatch.StartNew();
            string last = null;
            var lastChange = TimeSpan.Zero;
            var lastFree = TimeSpan.Zero;
            while (watch.Elapsed < MaxWait)
            {
                List<string> lines;
                try
                {
                    lines = Invoke(() => BuildLines());
                }
                catch (TimeoutException ex)
                {
                    AddMessage("!! " + ex.Message);
                    return;
                }

                var text = string.Join("\n", lines);
                if (text != last)
                {
                    last = text;
                    lastChange = watch.Elapsed;
                }

                var workers = BusyWorkers();
                if (workers <= _idleWorkers)
                {
                    _idleWorkers = workers;
                    lastFree = watch.Elapsed;
                }

                var quiet = watch.Elapsed - lastChange >= QuietTime
                    && (watch.Elapsed - lastFree < QuietTime || watch.Elapsed >= BusyWait)
                    && HttpWatch.Instance.InFlight == 0
                    && ThreadPool.PendingWorkItemCount == 0
                    && (Timer.ActiveCount <= timersBefore || watch.Elapsed >= TimerWait)
                    && (atLeast == null || watch.Elapsed >= atLeast.Value);
                var busy = lines.Any(l => l.Trim() == "(busy)") && watch.Elapsed < BusyWait;
                if (quiet && !busy)
                {
                    return;
                }

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Thread-pool threads running work now (this one aside). The host's own busy threads (a test
        /// runner's) are counted before the app starts and before each command (_idleWorkers); one more
        /// for all of QuietTime means the app is still working (a database call, a continuation).
        /// </summary>
        static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        #endregion

        #region Screen

        /// <summary>
        /// The screen as text: the page that shows (or the outside app that covers it), an open alert, and
        /// the toasts and notes since the last command.
        /// </summary>
        public string Screen()
        {
            var lines = Invoke(() => BuildLines());
            lock (_messages)
            {
                lines.AddRange(_messages);
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// The items of the screen (for tests that look at a control).
        /// </summary>
        public IReadOnlyList<ScreenItem> Items()
        {
            return Invoke(() =>
            {
                BuildLines();
                return _items.ToList();
            });
        }

        List<string> BuildLines()
        {
            _items = new List<ScreenItem>();
            var external = _browser.Current;
            if (external != null)
            {
                return _browser.Screen(external);
            }

            if (ActivityStack.Top == null)
            {
                return new List<string> { "(the app is closed)" };
            }

            _items = ScreenReader.Read(RootPage());
            var dialog = AlertDialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                _items.Add(new ScreenItem { Kind = ScreenItemKind.Text, Line = "*** Alert: " + dialog.Title });
                if (!string.IsNullOrWhiteSpace(dialog.Message))
                {
                    foreach (var line in dialog.Message.Split('\n'))
                    {
                        _items.Add(new ScreenItem { Kind = ScreenItemKind.Text, Line = "    " + line.TrimEnd('\r') });
                    }
                }

                for (var i = 0; i < dialog.Items.Count; i++)
                {
                    AddChoice(dialog.Items[i], i);
                }

                foreach (var which in new[] { Android.Content.DialogButtonType.Positive, Android.Content.DialogButtonType.Neutral, Android.Content.DialogButtonType.Negative })
                {
                    var text = dialog.GetButtonText(which);
                    if (text != null)
                    {
                        AddChoice(text, (int)which);
                    }
                }
            }

            return _items.Select(ScreenReader.Render).ToList();
        }

        void AddChoice(string text, int which)
        {
            var item = new ScreenItem { Kind = ScreenItemKind.Choice, Indent = 2, Which = which };
            item.Texts.Add(text);
            _items.Add(item);
        }

        static Page RootPage()
        {
            var application = XApplication.Current;
            if (application == null)
            {
                return null;
            }

            return application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
        }

        void AddMessage(string message)
        {
            lock (_messages)
            {
                _messages.Add(message);
            }
        }

        void OnToast(Toast toast)
        {
            AddMessage("toast: " + toast.Text?.Replace("\n", " / "));
        }

        void OnExternalActivityStarted(ExternalActivity external)
        {
            _browser.OnStarted(external);
        }

        #endregion

        #region Commands

        public const string Help = @"Commands:
  tap TEXT            tap a button, a tappable text or icon, a list row, a toolbar item or a tab
  type FIELD TEXT     type into an entry/editor/search box (FIELD: placeholder, x:Name or the label
                      before it; quote it when it has spaces: type ""User name"" anna)
                      TEXT#N / FIELD#N: the Nth of several that show the same text (rows)
  clear FIELD         empty a field
  done [FIELD]        press Enter/Done in a field (the last one typed into by default)
  pick FIELD ITEM     choose in a picker (ITEM: its text), or set a date (yyyy-MM-dd) / time (HH:mm)
  toggle FIELD        flip a switch or check box
  hold ROW ACTION     long-press a list row and choose one of its actions (shown as ""(actions: ...)"")
  menu                open or close the menu (the master page)
  back                the back button (closes an alert, the browser, or goes back a page)
  file PATH           choose a file in an open file chooser, or take it as the camera's picture
  wait [SECONDS]      let the app run, then show the screen
  pause               the app goes to the background (home button): OnPause, OnStop
  resume              the app comes back to the front (after pause; else it goes to the background
                      and back): OnStart, OnResume
  offline / online    switch the device's network off / on (ANDROID_OFFLINE for this process)
  look                show the screen again
  quit                close the app
When an alert is open, type one of its choices (or yes / no).";

        /// <summary>
        /// Runs one typed command, waits for the app to settle and returns the screen (with a note
        /// first when the command could not be done).
        /// </summary>
        public string Do(string command)
        {
            lock (_messages)
            {
                _messages.Clear();
            }

            command = (command ?? "").Trim();
            var verb = command.Split(' ')[0].ToLowerInvariant();
            var rest = command.Length > verb.Length ? command.Substring(verb.Length).Trim() : "";
            string note = null;
            TimeSpan? atLeast = null;
            if (verb == "quit" || verb == "exit")
            {
                Stop();
                return "(quit)";
            }

            if (verb == "help" || verb == "?")
            {
                return Help;
            }

            var timers = Timer.ActiveCount;
            _idleWorkers = BusyWorkers();
            if (verb == "wait")
            {
                atLeast = TimeSpan.FromSeconds(double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? seconds : 1);
            }
            else
            {
                try
                {
                    note = Invoke(() => Execute(command, verb, rest));
                }
                catch (Exception ex)
                {
                    note = "!! " + ex.GetType().Name + ": " + ex.Message;
                }
            }

            Settle(timers, atLeast);
            var screen = Screen();
            return note == null ? screen : note + Environment.NewLine + screen;
        }

        string Execute(string command, string verb, string rest)
        {
            BuildLines();
            var dialog = AlertDialog.Showing.LastOrDefault();
            var external = _browser.Current;
            if (verb == "look" || verb == "screen" || verb == "")
            {
                return null;
            }

            // The device's own switches work whatever the app shows (an alert, the browser).
            switch (verb)
            {
                case "pause":
                    ActivityStack.MoveTaskToBack();
                    return null;
                case "resume":
                    ActivityStack.MoveTaskToBack();
                    ActivityStack.MoveTaskToFront();
                    return null;
                case "offline":
                case "online":
                    Environment.SetEnvironmentVariable(Android.Net.ConnectivityManager.OfflineVariable, verb == "offline" ? "1" : null);
                    return "(the network is " + (verb == "offline" ? "off" : "on") + ")";
            }

            if (dialog != null && verb != "back")
            {
                return Answer(dialog, verb == "tap" ? rest : command);
            }

            if (external != null && verb != "back" && verb != "file")
            {
                return "An app outside this one is open; type back to return.";
            }

            switch (verb)
            {
                case "back":
                    return Back(dialog, external);
                case "menu":
                    return Menu();
                case "tap":
                    return Tap(rest);
                case "type":
                    return Type(rest, false);
                case "clear":
                    return Type(rest, true);
                case "done":
                case "enter":
                    return Done(rest);
                case "pick":
                    return Pick(rest);
                case "toggle":
                    return Toggle(rest);
                case "hold":
                    return Hold(rest);
                case "file":
                    // The chosen file comes back as a file: URI of its full path, where Android's
                    // chooser gives a content: URI. For IMAGE_CAPTURE, a device camera returns a
                    // thumbnail in the extras, or writes to the URI the app passed in, rather than
                    // returning the picture's address as the result data.
                    return external == null ? "No file chooser or camera is open." : _browser.ChooseFile(external, rest.Trim('"'));
                default:
                    return "Unknown command: " + command + " (type help)";
            }
        }

        string Back(AlertDialog dialog, ExternalActivity external)
        {
            if (dialog != null)
            {
                dialog.Cancel();
                return null;
            }

            if (external != null)
            {
                _browser.Close(external);
                return null;
            }

            Unfocus();
            var top = ActivityStack.Top;
            if (top == null)
            {
                return "The app is closed.";
            }

            top.OnBackPressed();
            return null;
        }

        string Menu()
        {
            for (var page = RootPage(); page != null;)
            {
                switch (page)
                {
                    case MasterDetailPage masterDetailPage:
                        Unfocus();
                        masterDetailPage.IsPresented = !masterDetailPage.IsPresented;
                        return null;
                    case FlyoutPage flyoutPage:
                        Unfocus();
                        flyoutPage.IsPresented = !flyoutPage.IsPresented;
                        return null;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }

            return "This page has no menu.";
        }

        string Answer(AlertDialog dialog, string answer)
        {
            var choices = _items.Where(i => i.Kind == ScreenItemKind.Choice).ToList();
            var choice = Best(choices, answer, i => i.Texts);
            if (choice == null)
            {
                var word = answer.Trim().ToLowerInvariant();
                var which = word == "yes" || word == "y" || word == "ok" ? (int)Android.Content.DialogButtonType.Positive
                    : word == "no" || word == "n" || word == "cancel" ? (int)Android.Content.DialogButtonType.Negative
                    : 0;
                var buttons = choices.Where(c => c.Which < 0).ToList();
                choice = which == 0 ? null : buttons.FirstOrDefault(c => c.Which == which) ?? (buttons.Count == 1 ? buttons[0] : null);
            }

            if (choice == null)
            {
                return "Answer the alert with one of: " + string.Join(" | ", choices.Select(c => c.Texts[0]));
            }

            dialog.Click(choice.Which);
            return null;
        }

        string Tap(string text)
        {
            var kinds = new[] { ScreenItemKind.Toolbar, ScreenItemKind.Tab, ScreenItemKind.Button, ScreenItemKind.Tappable, ScreenItemKind.Row };
            var item = Best(_items.Where(i => kinds.Contains(i.Kind)), text, i => i.Texts.Concat(i.Names));
            if (item == null)
            {
                var label = Best(_items.Where(i => i.Kind == ScreenItemKind.Label), text, i => i.Texts);
                return label != null ? "\"" + label.Texts[0] + "\" is a text, nothing happens when it is tapped." : "Nothing to tap shows \"" + text + "\".";
            }

            if (!item.Enabled)
            {
                return "\"" + item.Texts[0] + "\" is disabled.";
            }

            Unfocus();
            switch (item.Kind)
            {
                case ScreenItemKind.Toolbar:
                    ((IMenuItemController)item.Element).Activate();
                    break;
                case ScreenItemKind.Tab:
                    var tab = (Page)item.Element;
                    ((MultiPage<Page>)tab.Parent).CurrentPage = tab;
                    break;
                case ScreenItemKind.Button:
                    var button = (IButtonController)item.Element;
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case ScreenItemKind.Tappable:
                    var view = (View)item.Element;
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(view);
                    }

                    break;
                case ScreenItemKind.Row:
                    return TapRow(item);
            }

            return null;
        }

        static string TapRow(ScreenItem row)
        {
            switch (row.List)
            {
                case ListView listView:
                    if (row.Group >= 0)
                    {
                        listView.NotifyRowTapped(row.Group, row.Index, row.Cell);
                    }
                    else
                    {
                        listView.NotifyRowTapped(row.Index, row.Cell);
                    }

                    return null;
                case SelectableItemsView itemsView:
                    switch (itemsView.SelectionMode)
                    {
                        case SelectionMode.Single:
                            itemsView.SelectedItem = row.Item;
                            return null;
                        case SelectionMode.Multiple:
                            if (itemsView.SelectedItems.Contains(row.Item))
                            {
                                itemsView.SelectedItems.Remove(row.Item);
                            }
                            else
                            {
                                itemsView.SelectedItems.Add(row.Item);
                            }

                            return null;
                        default:
                            return "The rows of this list cannot be selected.";
                    }

                case null when row.Cell != null:
                    // A TableView row: the cell's own tap.
                    typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(row.Cell, null);
                    return null;
                default:
                    return "The rows of this list cannot be tapped.";
            }
        }

        string Type(string rest, bool clear)
        {
            var (item, text) = Field(rest, new[] { ScreenItemKind.Entry, ScreenItemKind.Editor, ScreenItemKind.Search }, !clear);
            if (item == null)
            {
                return text;
            }

            if (!item.Enabled)
            {
                return "That field is read-only.";
            }

            var input = (InputView)item.Element;
            text = clear ? "" : text;
            if (input.MaxLength >= 0 && text.Length > input.MaxLength)
            {
                text = text.Substring(0, input.MaxLength);
            }

            Focus(input);
            // The whole text is set in one step, where typing on a device changes it once per key.
            // So TextChanged fires once here, or not at all when the text is unchanged, and the
            // MaxLength cut above stands in for Android's length filter.
            input.SetValueFromRenderer(InputView.TextProperty, text);
            _lastTyped = input;
            return null;
        }

        string Done(string rest)
        {
            VisualElement target;
            if (string.IsNullOrWhiteSpace(rest))
            {
                target = _focused ?? _lastTyped;
                if (target == null)
                {
                    return "Type into a field first (or name it: done FIELD).";
                }
            }
            else
            {
                var (item, error) = Field(rest, new[] { ScreenItemKind.Entry, ScreenItemKind.Editor, ScreenItemKind.Search }, false);
                if (item == null)
                {
                    return error;
                }

                target = (VisualElement)item.Element;
            }

            switch (target)
            {
                case Entry entry:
                    if (_focused == entry)
                    {
                        Unfocus();
                    }

                    ((IEntryController)entry).SendCompleted();
                    break;
                case Editor editor:
                    if (_focused == editor)
                    {
                        Unfocus();
                    }
                    else
                    {
                        ((IEditorController)editor).SendCompleted();
                    }

                    break;
                case SearchBar searchBar:
                    ((ISearchBarController)searchBar).OnSearchButtonPressed();
                    break;
            }

            return null;
        }

        string Pick(string rest)
        {
            var (item, value) = Field(rest, new[] { ScreenItemKind.Picker, ScreenItemKind.Date, ScreenItemKind.Time }, true);
            if (item == null)
            {
                return value;
            }

            if (!item.Enabled)
            {
                return "That field is disabled.";
            }

            switch (item.Element)
            {
                case Picker picker:
                    var index = BestIndex(picker.Items, value);
                    if (index < 0)
                    {
                        return "\"" + value + "\" is not one of: " + string.Join(" | ", picker.Items);
                    }

                    if (PickInRendererDialog(picker, index))
                    {
                        return null;
                    }

                    // Without a renderer dialog, the index is set directly, with the picker
                    // focused and unfocused around it. A device would instead open Xamarin.Forms'
                    // picker dialog and change the index only when its positive button is pressed.
                    Focus(picker);
                    picker.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                    Unfocus();
                    return null;
                case DatePicker datePicker:
                    DateTime date;
                    if (value.Equals("today", StringComparison.OrdinalIgnoreCase))
                    {
                        date = DateTime.Today;
                    }
                    else if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && !DateTime.TryParse(value, out date))
                    {
                        return "Not a date: " + value + " (yyyy-MM-dd)";
                    }

                    Focus(datePicker);
                    datePicker.SetValueFromRenderer(DatePicker.DateProperty, date.Date);
                    Unfocus();
                    return null;
                case TimePicker timePicker:
                    if (!TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var time))
                    {
                        return "Not a time: " + value + " (HH:mm)";
                    }

                    Focus(timePicker);
                    timePicker.SetValueFromRenderer(TimePicker.TimeProperty, time);
                    Unfocus();
                    return null;
            }

            return null;
        }

        /// <summary>
        /// A picker whose renderer the head exports (ExportRenderer) opens that renderer's own dialog when
        /// tapped, as on the device: the tap goes to the renderer's control, the dialog's wheel is turned to
        /// the item and its positive button pressed. False when there is no such renderer or dialog.
        /// </summary>
        bool PickInRendererDialog(Picker picker, int index)
        {
            var renderer = (Xamarin.Forms.Platform.Android.Platform.GetRenderer(picker)
                ?? Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(picker, Xamarin.Forms.Platform.Android.Forms.Context))
                as Xamarin.Forms.Platform.Android.PickerRenderer;
            if (renderer?.Control == null)
            {
                return false;
            }

            Unfocus();
            renderer.Control.PerformClick();
            var dialog = AlertDialog.Showing.LastOrDefault();
            var wheel = dialog == null ? null : FindWheel(dialog.View);
            if (wheel == null)
            {
                return false;
            }

            wheel.Value = index;
            dialog.Click((int)Android.Content.DialogButtonType.Positive);
            return true;
        }

        static NumberPicker FindWheel(Android.Views.View view)
        {
            if (view is NumberPicker wheel)
            {
                return wheel;
            }

            var group = view as Android.Views.ViewGroup;
            for (var i = 0; group != null && i < group.ChildCount; i++)
            {
                var found = FindWheel(group.GetChildAt(i));
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        string Toggle(string rest)
        {
            var kinds = new[] { ScreenItemKind.Switch, ScreenItemKind.CheckBox };
            ScreenItem item;
            if (string.IsNullOrWhiteSpace(rest) && _items.Count(i => kinds.Contains(i.Kind)) == 1)
            {
                item = _items.First(i => kinds.Contains(i.Kind));
            }
            else
            {
                string error;
                (item, error) = Field(rest, kinds, false);
                if (item == null)
                {
                    return error;
                }
            }

            if (!item.Enabled)
            {
                return "That switch is disabled.";
            }

            Unfocus();
            switch (item.Element)
            {
                case Switch toggle:
                    toggle.SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case CheckBox checkBox:
                    checkBox.SetValueFromRenderer(CheckBox.IsCheckedProperty, !checkBox.IsChecked);
                    break;
            }

            return null;
        }

        /// <summary>A long press on a list row, then the choice of one of its context actions (the last word).</summary>
        string Hold(string rest)
        {
            var words = rest.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var text = string.Join(" ", words.Take(words.Length - 1)).Trim('"');
            var nth = Nth(ref text);
            var row = _items.Where(i => i.Kind == ScreenItemKind.Row && i.Cell != null && i.Texts.Any(t => Score(t, text) == 3)).Skip(nth - 1).FirstOrDefault();
            var action = row?.Cell.ContextActions.FirstOrDefault(a => words.Length > 0 && Score(a.Text, words.Last()) == 3);
            if (action == null)
            {
                return "No row \"" + text + "\" with that action.";
            }

            Unfocus();
            ((IMenuItemController)action).Activate();
            return null;
        }

        void Focus(VisualElement element)
        {
            if (_focused == element)
            {
                return;
            }

            Unfocus();
            element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            _focused = element;
        }

        /// <summary>
        /// The focused field loses focus when something else is touched, as on the device; an Editor then
        /// completes, as Android's does.
        /// </summary>
        void Unfocus()
        {
            var focused = _focused;
            if (focused == null)
            {
                return;
            }

            _focused = null;
            focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            if (focused is Editor editor)
            {
                ((IEditorController)editor).SendCompleted();
            }
        }

        #endregion

        #region Matching

        /// <summary>
        /// Splits "FIELD VALUE" into the field (by its names; the longest run of leading words that names
        /// one, or a quoted name) and the value.
        /// </summary>
        (ScreenItem, string) Field(string rest, ScreenItemKind[] kinds, bool withValue)
        {
            var fields = _items.Where(i => kinds.Contains(i.Kind)).ToList();
            if (fields.Count == 0)
            {
                return (null, "No " + string.Join("/", kinds.Select(k => k.ToString().ToLowerInvariant())) + " on this screen.");
            }

            rest = rest.Trim();
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0)
                {
                    var name = rest.Substring(1, end - 1);
                    var field = Best(fields, name, i => i.Names);
                    return field == null ? (null, "No field named \"" + name + "\".") : (field, rest.Substring(end + 1).Trim());
                }
            }

            var words = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (var n = words.Length; n >= 1; n--)
            {
                var name = string.Join(" ", words.Take(n));
                var nth = Nth(ref name);
                var field = fields.Where(i => i.Names.Any(x => Score(x, name) == 3)).Skip(nth - 1).FirstOrDefault();
                if (field != null)
                {
                    return (field, string.Join(" ", words.Skip(n)));
                }
            }

            if (words.Length > 0)
            {
                var field = Best(fields, withValue ? words[0] : rest, i => i.Names);
                if (field != null)
                {
                    return (field, withValue ? string.Join(" ", words.Skip(1)) : "");
                }
            }

            return (null, "No field named \"" + (words.FirstOrDefault() ?? "") + "\". Fields: " + string.Join(", ", fields.Select(f => f.Names.FirstOrDefault() ?? "(unnamed)")));
        }

        /// <summary>
        /// The item whose text matches best: whole text, then its start, then a part of it; among equals,
        /// the innermost, then the first on the screen.
        /// </summary>
        static ScreenItem Best(IEnumerable<ScreenItem> items, string query, Func<ScreenItem, IEnumerable<string>> texts)
        {
            var nth = Nth(ref query);
            var ranked = items.Select((item, index) => new { item, index, score = texts(item).Select(t => Score(t, query)).DefaultIfEmpty(0).Max() })
                .Where(x => x.score > 0)
                .OrderByDescending(x => x.score)
                .ThenByDescending(x => x.item.Depth)
                .ThenBy(x => x.index)
                .ToList();
            if (ranked.Count == 0)
            {
                return null;
            }

            // TEXT#N: the Nth of the best matches, in screen order (rows that show the same text).
            var best = ranked.Where(x => x.score == ranked[0].score && x.item.Depth == ranked[0].item.Depth).ToList();
            return nth <= best.Count ? best[nth - 1].item : null;
        }

        /// <summary>
        /// Takes a trailing "#N" off the query and returns N (1 without one).
        /// </summary>
        static int Nth(ref string query)
        {
            var hash = query.LastIndexOf('#');
            if (hash > 0 && int.TryParse(query.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n >= 1)
            {
                query = query.Substring(0, hash);
                return n;
            }

            return 1;
        }

        static int BestIndex(IList<string> items, string query)
        {
            var best = -1;
            var bestScore = 0;
            for (var i = 0; i < items.Count; i++)
            {
                var score = Score(items[i], query);
                if (score > bestScore)
                {
                    best = i;
                    bestScore = score;
                }
            }

            return best;
        }

        static int Score(string text, string query)
        {
            var a = Normalize(text);
            var b = Normalize(query);
            if (a.Length == 0 || b.Length == 0)
            {
                return 0;
            }

            if (a == b)
            {
                return 3;
            }

            if (a.StartsWith(b))
            {
                return 2;
            }

            return a.Contains(b) ? 1 : 0;
        }

        static string Normalize(string text)
        {
            var builder = new StringBuilder();
            foreach (var part in (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                builder.Append(builder.Length > 0 ? " " : "").Append(part);
            }

            return builder.ToString().Trim().TrimEnd(':', '*').Trim().ToLowerInvariant();
        }

        #endregion
    }
}
