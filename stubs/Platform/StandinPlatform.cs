// Stand-in for the Windows platform, so that the app runs on plain net10.0 here: not the real host.
// It gives the app one UI thread with a dispatcher and timers, preferences kept in a file in its
// app-data folder, secure storage, handlers for the window and its pages, and an answer to each
// DisplayAlert (recorded, and yes unless AnswerNo is set).
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Storage;

namespace VelreLor
{
    public static partial class MauiProgram
    {
        static partial void ConfigurePlatform(MauiAppBuilder builder)
        {
            var appData = Standin.StandinPlatform.AppDataDirectory;
            builder.Services.AddSingleton<IPreferences>(new Standin.FilePreferences(Path.Combine(appData, "preferences.json")));
            builder.Services.AddSingleton<ISecureStorage>(new Standin.MemorySecureStorage());
            builder.Services.AddSingleton<IFileSystem>(new Standin.FolderFileSystem(appData));
            builder.Services.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>(
                "Microsoft.Maui.Controls.DisplayAlert", (_, _) => Standin.StandinPlatform.Answer);
        }
    }
}

namespace VelreLor.Standin
{
    public static class StandinPlatform
    {
        public static readonly UiDispatcher Ui = new();
        public static string AppDataDirectory { get; private set; } = "";
        public static ConcurrentQueue<AlertArguments> Alerts { get; } = new();
        /// <summary>Set by a caller that wants the next alerts answered no.</summary>
        public static bool AnswerNo { get; set; }

        /// <summary>Starts the app as the platform does and opens its window; runs on the UI thread.</summary>
        public static Task<Window> StartAsync(string appDataDirectory)
        {
            return Ui.InvokeAsync(() =>
            {
                AppDataDirectory = appDataDirectory;
                Directory.CreateDirectory(appDataDirectory);
                var mauiApp = MauiProgram.CreateMauiApp();
                var context = new MauiContext(mauiApp.Services);
                var app = mauiApp.Services.GetRequiredService<IApplication>();
                var window = (Window)app.CreateWindow(null);
                Attach(window, new WindowHandler(), context);
                Attach(window.Page!, new PageHandler(), context);
                return window;
            });
        }

        /// <summary>The page the window shows: the top of its navigation stack.</summary>
        public static Page Shown(Window window) => ((NavigationPage)window.Page!).CurrentPage;

        internal static void Attach(IElement element, IElementHandler handler, IMauiContext context)
        {
            handler.SetMauiContext(context);
            element.Handler = handler;
        }

        internal static Task<bool> Answer(Page page, AlertArguments alert)
        {
            Alerts.Enqueue(alert);
            Console.WriteLine($"[alert] {alert.Title}: {alert.Message}");
            return Task.FromResult(alert.Accept != null && !AnswerNo);
        }
    }

    /// <summary>One UI thread that runs queued work in order; async code resumes on it.</summary>
    public sealed class UiDispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> queue = new();
        private readonly Thread thread;

        public UiDispatcher()
        {
            thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext(this));
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
            DispatcherProvider.SetCurrent(this);
        }

        public bool IsDispatchRequired => Thread.CurrentThread != thread;

        public bool Dispatch(Action action) { queue.Add(action); return true; }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new UiTimer(this);

        /// <summary>
        /// Returns this dispatcher on any thread, whereas MAUI's provider gives null on a thread
        /// that has no dispatcher.
        /// </summary>
        public IDispatcher? GetForCurrentThread() => this;

        public Task<T> InvokeAsync<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Dispatch(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        private sealed class UiContext(UiDispatcher dispatcher) : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object? state) => dispatcher.Dispatch(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public sealed class UiTimer(UiDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer? timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            timer ??= new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (timer == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>Preferences kept as JSON in one file, so that they outlive a restart.</summary>
    public sealed class FilePreferences(string path) : IPreferences
    {
        private readonly Dictionary<string, string> values = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
            : new();

        /// <summary>
        /// sharedName is ignored by every member, so all shared names read and write one store,
        /// unlike MAUI Preferences, which keeps each shared name separate.
        /// </summary>
        public bool ContainsKey(string key, string? sharedName) => values.ContainsKey(key);

        public void Remove(string key, string? sharedName) { values.Remove(key); Save(); }

        public void Clear(string? sharedName) { values.Clear(); Save(); }

        public void Set<T>(string key, T value, string? sharedName)
        {
            values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            Save();
        }

        public T Get<T>(string key, T defaultValue, string? sharedName)
        {
            return values.TryGetValue(key, out var value)
                ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                : defaultValue;
        }

        private void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));
    }

    /// <summary>
    /// Values live only in memory and are lost when the process ends, unlike platform secure
    /// storage, which keeps them on the device across restarts.
    /// </summary>
    public sealed class MemorySecureStorage : ISecureStorage
    {
        private readonly ConcurrentDictionary<string, string> values = new();

        public Task<string?> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var value) ? value : null);

        public Task SetAsync(string key, string value) { values[key] = value; return Task.CompletedTask; }

        public bool Remove(string key) => values.TryRemove(key, out _);

        public void RemoveAll() => values.Clear();
    }

    public sealed class FolderFileSystem(string appData) : IFileSystem
    {
        public string AppDataDirectory => appData;
        /// <summary>
        /// The cache folder is a subfolder of the app-data folder here, whereas a real platform
        /// gives a separate cache location.
        /// </summary>
        public string CacheDirectory => Path.Combine(appData, "cache");
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    public sealed class WindowHandler : ElementHandler<IElement, object>
    {
        public WindowHandler() : base(ElementMapper) { }
        /// <summary>
        /// The platform element is a bare object, so nothing is drawn, whereas real handlers create
        /// native views.
        /// </summary>
        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>A page's handler; a navigation page's requests finish at once, its pages get handlers.</summary>
    public sealed class PageHandler : ViewHandler<IView, object>
    {
        private static readonly CommandMapper<IView, PageHandler> Commands = new(ViewCommandMapper)
        {
            ["RequestNavigation"] = (handler, view, request) =>
            {
                // A push or pop is reported as finished at once, with no native navigation or
                // animation.
                var stack = ((NavigationRequest)request!).NavigationStack;
                foreach (var page in stack.Where(page => page.Handler == null))
                    StandinPlatform.Attach(page, new PageHandler(), handler.MauiContext!);
                ((IStackNavigation)view).NavigationFinished(stack);
            }
        };

        public PageHandler() : base(ViewMapper, Commands) { }
        protected override object CreatePlatformView() => new object();
    }
}
