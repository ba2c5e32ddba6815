// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init,
// FormsAppCompatActivity.LoadApplication and the platform services, with no renderer. The UI
// thread is one thread running a SynchronizationContext loop; the pages are shown on the text
// screen (Screen.cs).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored and the idiom is always Phone, where Xamarin.Forms on Android
        /// sets up the platform from the activity and picks Tablet or Phone from the screen size.
        /// </summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<SystemResourcesProvider>();
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !UiLoop.OnUiThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here; on Android the requested theme follows the device's dark mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => UiLoop.Current.Post(_ => action(), null);

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// Every view measures a fixed 100 by 40 here, where Android asks the native control for
        /// its size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return await client.GetStreamAsync(uri);
            }
        }

        /// <summary>
        /// Throws here, where Android gives the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Screen.Event("open", uri.ToString());

        public void QuitApplication() => Environment.Exit(0);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => UiLoop.Current.Post(__ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
                else
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    class TimerTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => UiLoop.Current.Post(__ => SendSignals(), null), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => Screen.Attach(application);
    }

    // The UI thread: runs what is posted to it, one item at a time.
    class UiLoop : SynchronizationContext
    {
        public static readonly UiLoop Current = new UiLoop();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        Thread thread;
        int pending;
        DateTime lastRun = DateTime.UtcNow;

        public static bool OnUiThread => Thread.CurrentThread == Current.thread;

        public void Start()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var item in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        item();
                    }
                    catch (Exception ex)
                    {
                        Screen.Event("exception", ex.ToString());
                    }
                    lastRun = DateTime.UtcNow;
                    Interlocked.Decrement(ref pending);
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (OnUiThread)
            {
                d(state);
                return;
            }
            Run(() => d(state));
        }

        // Runs the action on the UI thread and waits for it.
        public void Run(Action action)
        {
            var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null)
            {
                throw error;
            }
        }

        // Waits until the UI thread has had nothing to do for a moment; false after maxMs.
        public bool Settle(int quietMs, int maxMs)
        {
            var start = DateTime.UtcNow;
            while ((DateTime.UtcNow - start).TotalMilliseconds < maxMs)
            {
                if (Volatile.Read(ref pending) == 0 && (DateTime.UtcNow - lastRun).TotalMilliseconds >= quietMs)
                {
                    return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }
    }
}
