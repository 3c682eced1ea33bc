/*
 * The stand-in for the phone and the Xamarin.Forms platform renderer: it starts the app, runs its
 * main thread, shows the current page as text and carries out a person's commands on it. The
 * console (Program) and the tests drive the app through this class alone.
 *
 * Commands (N is an element's number on the last screen):
 *   tap N                 a button, a tappable element (or the nearest tappable one around it),
 *                         a list row, a chart point, a switch, a search bar (presses search)
 *   type N TEXT           the text of an entry, editor or search bar (no TEXT clears it)
 *   pick N ITEM           a picker's item, by its text or its index
 *   toggle N [on|off]     a switch
 *   date N dd/MM/yyyy     a date picker
 *   search N              presses search on a search bar
 *   back                  the phone's back button
 *   answer [TEXT]         a button of the open alert or action sheet, by its text or its
 *                         number from 1 (no TEXT: the only button)
 *   open [TEXT]           taps the last notification (the last one whose title, message or
 *                         extra has TEXT); answers to concurrent requests, and so notifications,
 *                         arrive in the order the server answers
 *   wait N                lets N seconds of the app's timers pass (no real waiting: each timer
 *                         fires when it is due and the app runs until idle after each)
 *   quit                  (the console ends)
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using calronor.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace calronor.Device
{
    /// <summary>A command that can't be carried out on the current screen.</summary>
    public class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }

    /// <summary>An open alert (DisplayAlert) or action sheet (DisplayActionSheet).</summary>
    public class Alert
    {
        internal AlertArguments AlertArguments;
        internal ActionSheetArguments SheetArguments;

        public bool IsActionSheet => SheetArguments != null;
        public string Title => AlertArguments?.Title ?? SheetArguments.Title;
        public string Message => AlertArguments?.Message;

        public IReadOnlyList<string> Buttons => IsActionSheet
            ? new[] { SheetArguments.Destruction }.Concat(SheetArguments.Buttons ?? new string[0]).Concat(new[] { SheetArguments.Cancel }).Where(b => b != null).ToList()
            : new[] { AlertArguments.Accept, AlertArguments.Cancel }.Where(b => b != null).ToList();

        public override string ToString() =>
            (IsActionSheet ? "ACTION SHEET " : "ALERT ") + $"\"{Title}\"" + (Message == null ? "" : $": {Message}") + " " + string.Concat(Buttons.Select(b => $"[{b}]"));
    }

    public class Phone
    {
        public const double ScreenWidth = 360, ScreenHeight = 640;
        static readonly Rectangle screen = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly object subscriber = new object(); // MessagingCenter keeps subscribers weakly
        static bool platformReady;

        internal readonly List<SentNotification> notifications = new List<SentNotification>();
        internal readonly List<string> soundsPlayed = new List<string>();
        internal readonly List<string> urlsOpened = new List<string>();
        readonly List<Alert> alerts = new List<Alert>();
        readonly List<string> events = new List<string>();
        Page appeared;
        ExceptionDispatchInfo crash;

        /// <summary>The phone that runs the app last started.</summary>
        public static Phone Current { get; private set; }

        public App App { get; private set; }

        /// <summary>The page on top: the current page of the navigation stack.</summary>
        public Page CurrentPage => appeared;

        public IReadOnlyList<SentNotification> Notifications => notifications;
        public IReadOnlyList<string> SoundsPlayed => soundsPlayed;
        public IReadOnlyList<string> UrlsOpened => urlsOpened;

        /// <summary>Alerts and action sheets still open, the top one last.</summary>
        public IReadOnlyList<Alert> Alerts => alerts;
        public Alert Alert => alerts.LastOrDefault();

        /// <summary>
        /// Sets up the platform (once per process), stores the web service address in the app's
        /// settings, creates the app and shows its first page; returns when the app is idle.
        /// </summary>
        public static Phone Start(string webServiceAddress)
        {
            if (!platformReady)
                SetUpPlatform();
            try { Current?.WaitIdle(); } catch (Exception) { }
            MainLoop.Reset();

            var phone = Current = new Phone();
            using (phone.OnMainThread())
            {
                Settings.WebServiceAddress = webServiceAddress;
                phone.App = new App();
                if (phone.App.MainPage is NavigationPage navigation)
                {
                    navigation.Pushed += (s, e) => phone.ShowTopPage();
                    navigation.Popped += (s, e) => phone.ShowTopPage();
                    navigation.PoppedToRoot += (s, e) => phone.ShowTopPage();
                }
                phone.App.ModalPushed += (s, e) => phone.ShowTopPage();
                phone.App.ModalPopped += (s, e) => phone.ShowTopPage();
                phone.App.SendStart();
                phone.ShowTopPage();
                phone.WaitIdle();
            }
            return phone;
        }

        static void SetUpPlatform()
        {
            Xamarin.Forms.Device.PlatformServices = new PlatformServices();
            Xamarin.Forms.Device.Info = new PhoneInfo();
            Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<ISendNotification, NotificationSender>();
            DependencyService.Register<IAudio, AudioPlayer>();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, "Xamarin.SendAlert", (page, args) => Current?.alerts.Add(new Alert { AlertArguments = args }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, "Xamarin.ShowActionSheet", (page, args) => Current?.alerts.Add(new Alert { SheetArguments = args }));
            MainLoop.WatchHttp();
            platformReady = true;
        }

        internal void Record(Action<Phone> change, string text)
        {
            lock (events)
            {
                change(this);
                events.Add(text);
            }
        }

        /// <summary>Makes the calling thread the app's main thread until disposed.</summary>
        IDisposable OnMainThread()
        {
            var previous = SynchronizationContext.Current;
            var previousThread = MainLoop.MainThreadId;
            MainLoop.MainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
            return new Restore(() =>
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                MainLoop.MainThreadId = previousThread;
            });
        }

        class Restore : IDisposable
        {
            readonly Action action;
            public Restore(Action action) { this.action = action; }
            public void Dispose() => action();
        }

        /// <summary>Runs app code on the main thread; an exception in it closes the app.</summary>
        T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception e) when (!(e is CommandException))
            {
                crash = crash ?? ExceptionDispatchInfo.Capture(e);
                crash.Throw();
                throw;
            }
        }

        void Run(Action action) => Run(() => { action(); return 0; });

        /// <summary>
        /// Runs the main thread until its queue is empty and no HTTP request is in flight; rethrows
        /// an exception that the app let out (the phone would have closed the app).
        /// </summary>
        public void WaitIdle()
        {
            using (OnMainThread())
            {
                crash?.Throw();
                var deadline = DateTime.UtcNow.AddSeconds(120);
                while (true)
                {
                    while (MainLoop.TryTake(out var action))
                        Run(action);
                    Run(Render);
                    if (!MainLoop.Busy)
                        break;
                    if (DateTime.UtcNow > deadline)
                        throw new TimeoutException("the app did not become idle in 120 s");
                    MainLoop.Sleep(50);
                }
            }
        }

        /// <summary>Sends Appearing/Disappearing when the page on top changes.</summary>
        void ShowTopPage()
        {
            var modals = App.MainPage.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
            while (top is IPageContainer<Page> container && container.CurrentPage != null)
                top = container.CurrentPage;
            if (top == appeared)
                return;
            var old = appeared;
            appeared = top;
            EnablePages();
            old?.SendDisappearing();
            if (old == null)
                App.MainPage.SendAppearing(); // reaches the top page through the page containers
            else
                top.SendAppearing();
        }

        void EnablePages()
        {
            var pages = new List<Page> { App.MainPage };
            pages.AddRange(App.MainPage.Navigation.ModalStack);
            pages.AddRange(App.MainPage.Navigation.NavigationStack);
            foreach (var page in pages)
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;
        }

        /// <summary>What the renderer does after the main thread ran: enable and lay out the page.</summary>
        void Render()
        {
            ShowTopPage();
            EnablePages();
            if (App.MainPage.Bounds != screen)
                App.MainPage.Layout(screen);
            if (appeared.Bounds != screen)
                appeared.Layout(screen);
            ScreenReader.Read(appeared);
        }

        /// <summary>The current page, its visible elements numbered, and the open alerts.</summary>
        public string Screen()
        {
            using (OnMainThread())
            {
                var text = new StringBuilder();
                var stack = string.Join(" > ", App.MainPage.Navigation.NavigationStack.Concat(App.MainPage.Navigation.ModalStack).Select(p => p.GetType().Name));
                text.Append("== ").Append(appeared.GetType().Name).Append(string.IsNullOrEmpty(appeared.Title) ? "" : $" \"{appeared.Title}\"").AppendLine($" ({stack}) ==");
                text.Append(ScreenReader.Format(Run(() => ScreenReader.Read(appeared))));
                foreach (var alert in alerts)
                    text.AppendLine(alert.ToString());
                return text.ToString();
            }
        }

        /// <summary>Runs one command, waits until the app is idle and returns what happened and the screen.</summary>
        public string Execute(string command)
        {
            using (OnMainThread())
            {
                WaitIdle();
                command = (command ?? "").Trim();
                var space = command.IndexOf(' ');
                var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
                Run(() => Command(verb, rest));
                WaitIdle();
                string happened;
                lock (events)
                {
                    happened = string.Concat(events.Select(e => "-- " + e + Environment.NewLine));
                    events.Clear();
                }
                return happened + Screen();
            }
        }

        void Command(string verb, string rest)
        {
            switch (verb)
            {
                case "":
                case "quit":
                    return;
                case "back":
                    Back();
                    return;
                case "answer":
                    Answer(rest);
                    return;
                case "open":
                    OpenNotification(rest);
                    return;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                        throw new CommandException("usage: wait SECONDS");
                    AdvanceTime(TimeSpan.FromSeconds(seconds));
                    return;
            }
            if (!new[] { "tap", "type", "pick", "toggle", "date", "search" }.Contains(verb))
                throw new CommandException($"unknown command \"{verb}\": tap N, type N TEXT, pick N ITEM, toggle N, date N dd/MM/yyyy, search N, back, answer TEXT, open [TEXT], wait N, quit");
            if (alerts.Count > 0)
                throw new CommandException("an alert is open: answer it first");

            var parts = rest.Split(new[] { ' ' }, 2);
            var items = ScreenReader.Read(appeared);
            if (!int.TryParse(parts[0], out var number) || number < 1 || number > items.Count)
                throw new CommandException($"no element {parts[0]} on the screen (1..{items.Count})");
            var item = items[number - 1];
            var argument = parts.Length > 1 ? parts[1] : "";
            if (!item.Enabled)
                throw new CommandException($"element {number} is disabled");

            switch (verb)
            {
                case "tap": Tap(item); break;
                case "type":
                    if (!(item.Element is InputView input) || item.Span != null)
                        throw new CommandException($"element {number} takes no text");
                    input.Text = argument;
                    break;
                case "pick":
                    if (!(item.Element is Picker picker))
                        throw new CommandException($"element {number} is not a picker");
                    var index = picker.Items.ToList().FindIndex(i => string.Equals(i, argument, StringComparison.OrdinalIgnoreCase));
                    if (index < 0 && (!int.TryParse(argument, out index) || index < 0 || index >= picker.Items.Count))
                        throw new CommandException($"the picker has no item \"{argument}\"");
                    picker.SelectedIndex = index;
                    break;
                case "toggle":
                    if (!(item.Element is Switch toggle))
                        throw new CommandException($"element {number} is not a switch");
                    toggle.IsToggled = argument == "" ? !toggle.IsToggled : argument.Equals("on", StringComparison.OrdinalIgnoreCase);
                    break;
                case "date":
                    if (!(item.Element is DatePicker datePicker))
                        throw new CommandException($"element {number} is not a date picker");
                    if (!DateTime.TryParseExact(argument, new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        throw new CommandException("usage: date N dd/MM/yyyy");
                    datePicker.Date = date;
                    break;
                case "search":
                    if (!(item.Element is SearchBar searchBar))
                        throw new CommandException($"element {number} is not a search bar");
                    searchBar.OnSearchButtonPressed();
                    break;
            }
        }

        void Tap(ScreenItem item)
        {
            if (item.Span != null)
            {
                foreach (var gesture in item.Span.GestureRecognizers.OfType<TapGestureRecognizer>())
                    gesture.SendTapped((View)item.Element);
                return;
            }
            if (item.Series != null && item.Series.EnableDataPointSelection)
            {
                item.Series.SelectedDataPointIndex = item.Point;
                return;
            }
            switch (item.Series == null ? item.Element : null)
            {
                case Button button: button.SendClicked(); return;
                case SearchBar searchBar: searchBar.OnSearchButtonPressed(); return;
                case Switch toggle when !ScreenReader.HasTap(toggle): toggle.IsToggled = !toggle.IsToggled; return;
            }
            // Up from the element to the first one that takes the tap: a gesture or a list row.
            for (var element = item.Series == null ? item.Element : null; element != null && !(element is Page); element = element.Parent)
            {
                if (element is View view && ScreenReader.HasTap(view))
                {
                    foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        if (gesture.NumberOfTapsRequired <= 1)
                            gesture.SendTapped(view);
                    return;
                }
                if (element is Cell cell && cell.Parent is ListView list)
                {
                    var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    list.NotifyRowTapped(rows.IndexOf(cell), cell);
                    return;
                }
            }
            throw new CommandException($"element {item.Number} can't be tapped");
        }

        void Back()
        {
            if (alerts.Count > 0)
            {
                var alert = alerts[alerts.Count - 1];
                alerts.Remove(alert);
                if (alert.IsActionSheet)
                    alert.SheetArguments.SetResult(alert.SheetArguments.Cancel);
                else
                    alert.AlertArguments.SetResult(false);
                return;
            }
            if (appeared.SendBackButtonPressed())
                return;
            var navigation = appeared.Navigation;
            if (navigation.ModalStack.Count > 0)
                navigation.PopModalAsync();
            else if (navigation.NavigationStack.Count > 1)
                navigation.PopAsync();
            else
                Record(p => { }, "back on the first page: the phone leaves the app");
        }

        void Answer(string text)
        {
            var alert = Alert ?? throw new CommandException("no alert is open");
            var buttons = alert.Buttons;
            var button = text == "" && buttons.Count == 1 ? buttons[0] : buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
            if (button == null && int.TryParse(text, out var index) && index >= 1 && index <= buttons.Count)
                button = buttons[index - 1];
            if (button == null)
                throw new CommandException($"the alert has no button \"{text}\"");
            alerts.Remove(alert);
            if (alert.IsActionSheet)
                alert.SheetArguments.SetResult(button);
            else
                alert.AlertArguments.SetResult(button == alert.AlertArguments.Accept);
        }

        /// <summary>The platform's handling of a tap on the last notification (whose text has TEXT).</summary>
        void OpenNotification(string text)
        {
            var notification = notifications.LastOrDefault(n => (n.Title + " " + n.Message + " " + n.ExtraInfo).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new CommandException("no such notification has arrived");
            if (notification.ExtraInfo == App.EXTRA_IS_DISCUSSION_BOARD_NOTIFICATION)
                App.Navigation.PushAsync(new SearchDiscussionBoardPage(true));
            else if (notification.ExtraInfo == App.EXTRA_IS_RISK_APPROVAL_NOTIFICATION)
                App.Navigation.PushAsync(new Pages.RiskManagement.RiskApprovalRequestListPage(true));
        }

        /// <summary>Lets the given time pass for the app's timers, each one firing when it is due.</summary>
        public void AdvanceTime(TimeSpan time)
        {
            using (OnMainThread())
            {
                long until = MainLoop.Now + (long)time.TotalMilliseconds;
                MainLoop.AppTimer timer;
                while ((timer = MainLoop.NextDue(until)) != null)
                {
                    MainLoop.Now = Math.Max(MainLoop.Now, timer.Due);
                    Fire(timer);
                    WaitIdle();
                }
                MainLoop.Now = until;
            }
        }

        /// <summary>Runs every timer's callback once now, due or not; keeps those that return true.</summary>
        public void FireTimers()
        {
            using (OnMainThread())
            {
                foreach (var timer in MainLoop.Timers())
                    Fire(timer);
                WaitIdle();
            }
        }

        void Fire(MainLoop.AppTimer timer)
        {
            if (Run(timer.Callback))
                timer.Due = MainLoop.Now + Math.Max(1, (long)timer.Interval.TotalMilliseconds);
            else
                MainLoop.Remove(timer);
        }
    }
}
