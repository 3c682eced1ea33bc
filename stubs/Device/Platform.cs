/*
 * The stand-in for the phone and the Xamarin.Forms platform renderer: the platform services that
 * Xamarin.Forms asks the phone for (main-thread queue, timers, named font sizes, native sizes,
 * opening URLs) and the app's dependency services (culture, notifications, sound).
 *
 * Everything the app does runs on one thread, the one that drains MainLoop. Other threads (HTTP
 * continuations) only post into the queue, through Device.BeginInvokeOnMainThread or the
 * SynchronizationContext that the main thread runs with. HTTP requests in flight are counted
 * from the HttpClient's telemetry events, so "idle" means: the queue is empty and no request is
 * on its way.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using calronor.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace calronor.Device
{
    /// <summary>The main thread's queue, the app's timers on a virtual clock and the HTTP count.</summary>
    static class MainLoop
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly SemaphoreSlim signal = new SemaphoreSlim(0);
        static readonly object timerGate = new object();
        static readonly List<AppTimer> timers = new List<AppTimer>();
        static int activeRequests, answersAwaited;

        public static int MainThreadId = -1;
        public static long Now; // virtual milliseconds, moved only by Phone.AdvanceTime
        public static DateTime LastActivity = DateTime.UtcNow;

        public class AppTimer
        {
            public TimeSpan Interval;
            public long Due;
            public Func<bool> Callback;
        }

        public static bool OnMainThread => Environment.CurrentManagedThreadId == MainThreadId;

        public static void Post(Action action)
        {
            // An HTTP answer posts from a pool thread: once it is in the queue it is no longer awaited.
            queue.Enqueue(action);
            int seen;
            while (!OnMainThread && (seen = Volatile.Read(ref answersAwaited)) > 0 && Interlocked.CompareExchange(ref answersAwaited, seen - 1, seen) != seen) { }
            Wake();
        }

        static void Wake()
        {
            LastActivity = DateTime.UtcNow;
            signal.Release();
        }

        public static bool TryTake(out Action action) => queue.TryDequeue(out action);

        public static bool Busy => !queue.IsEmpty || Volatile.Read(ref activeRequests) > 0 || Volatile.Read(ref answersAwaited) > 0;

        /// <summary>Waits for something to happen, at most the given time.</summary>
        public static void Sleep(int milliseconds)
        {
            signal.Wait(milliseconds);
            // An answer that never came back to the queue (posted from the main thread, say) is
            // forgotten after two quiet seconds.
            if (queue.IsEmpty && Volatile.Read(ref activeRequests) == 0 && (DateTime.UtcNow - LastActivity).TotalSeconds > 2)
                Interlocked.Exchange(ref answersAwaited, 0);
        }

        public static void Reset()
        {
            while (queue.TryDequeue(out _)) { }
            lock (timerGate)
                timers.Clear();
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (timerGate)
                timers.Add(new AppTimer { Interval = interval, Due = Now + (long)interval.TotalMilliseconds, Callback = callback });
        }

        public static List<AppTimer> Timers()
        {
            lock (timerGate)
                return new List<AppTimer>(timers);
        }

        public static void Remove(AppTimer timer)
        {
            lock (timerGate)
                timers.Remove(timer);
        }

        /// <summary>The earliest timer due at or before the given time, or null.</summary>
        public static AppTimer NextDue(long until)
        {
            AppTimer next = null;
            foreach (var timer in Timers())
                if (timer.Due <= until && (next == null || timer.Due < next.Due))
                    next = timer;
            return next;
        }

        /// <summary>
        /// Counts HttpClient requests from their start (written on the calling thread) to the
        /// answer's post into the queue. HttpClient's telemetry writes RequestStop once the answer
        /// is read; its diagnostic-listener events start on a pool thread, too late to count.
        /// </summary>
        public static void WatchHttp() => httpWatcher = httpWatcher ?? new HttpWatcher();

        static HttpWatcher httpWatcher;

        class HttpWatcher : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                    EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart")
                    Interlocked.Increment(ref activeRequests);
                else if (e.EventName == "RequestStop")
                {
                    // An answer read on the main thread goes on there; one read elsewhere posts back.
                    if (!OnMainThread)
                        Interlocked.Increment(ref answersAwaited);
                    Interlocked.Decrement(ref activeRequests);
                    Wake();
                }
            }
        }
    }

    /// <summary>Awaits in the app continue on the main thread, as on the phone's UI thread.</summary>
    class MainThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainLoop.OnMainThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);
        public void OpenUriAction(Uri uri) => Phone.Current?.Record(p => p.urlsOpened.Add(uri.ToString()), "URL opened: " + uri);
        public void QuitApplication() { }
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        static readonly Dictionary<NamedSize, double> namedSizes = new Dictionary<NamedSize, double>
        {
            [NamedSize.Micro] = 10, [NamedSize.Small] = 14, [NamedSize.Medium] = 17, [NamedSize.Large] = 22,
            [NamedSize.Header] = 96, [NamedSize.Title] = 24, [NamedSize.Subtitle] = 16, [NamedSize.Caption] = 12,
        };

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => namedSizes.TryGetValue(size, out var points) ? points : 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("images come from resources");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this phone");

        /// <summary>A plausible size: text wraps at about 0.55 em a character.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width, height;
            string text = null;
            double fontSize = 14;
            switch (view)
            {
                case Label label: text = label.FormattedText?.ToString() ?? label.Text; fontSize = label.FontSize; break;
                case Button button: text = button.Text; fontSize = button.FontSize; break;
                case Entry entry: text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text; fontSize = entry.FontSize; break;
                case SearchBar searchBar: text = searchBar.Text ?? searchBar.Placeholder; break;
                case Picker picker: text = picker.SelectedItem?.ToString() ?? picker.Title; break;
            }
            if (view is Image || view is Switch)
            {
                width = 40; height = 40;
            }
            else if (view is Editor)
            {
                width = 300; height = 120;
            }
            else if (text == null && !(view is Label))
            {
                width = 200; height = view is Layout || view is ListView ? 300 : 40;
            }
            else
            {
                double textWidth = (text ?? "").Length * fontSize * 0.55;
                double available = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 360 : widthConstraint;
                width = Math.Min(textWidth, available);
                int lines = Math.Max(1, (int)Math.Ceiling(textWidth / available));
                height = lines * fontSize * 1.3 + (view is Label ? 0 : 16);
                if (!(view is Label))
                    width = Math.Min(available, width + 24);
            }
            return new SizeRequest(new Size(width, height));
        }

        class NoTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's languages are real .NET cultures.</summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo(string locale) => new CultureInfo(locale);

        public CultureInfo SetLocale(string locale)
        {
            var culture = new CultureInfo(locale);
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            return culture;
        }
    }

    /// <summary>A notification the app sent, as the phone's notification shade holds it.</summary>
    public class SentNotification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string ExtraInfo { get; set; }
        public int Id { get; set; }
        public override string ToString() => $"\"{Title}\" {Message} ({ExtraInfo}, id {Id})";
    }

    public class NotificationSender : ISendNotification
    {
        public void SendNotification(string title, string message, string extraInfo, int notificationID)
        {
            var notification = new SentNotification { Title = title, Message = message, ExtraInfo = extraInfo, Id = notificationID };
            Phone.Current?.Record(p => p.notifications.Add(notification), "notification: " + notification);
        }
    }

    public class AudioPlayer : IAudio
    {
        public bool PlayMp3File(string fileName) => Play(fileName);
        public bool PlayWavFile(string fileName) => Play(fileName);

        static bool Play(string fileName)
        {
            Phone.Current?.Record(p => p.soundsPlayed.Add(fileName), "sound played: " + fileName);
            return true;
        }
    }
}
