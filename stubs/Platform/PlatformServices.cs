// Stand-in for the platform services that a phone gives Xamarin.Forms (its Android platform, which
// is not served for this machine): one main thread that runs posted work in order, timers, named
// font sizes, and the system resources that an Application asks for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhonePlatform
{
    /// <summary>
    /// The phone's UI thread: work posted to it runs in order on the thread that runs the phone.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Thread Thread { get; set; }

        public void Post(Action action) => _queue.Add(action);

        public override void Post(SendOrPostCallback callback, object state) => _queue.Add(() => callback(state));

        public bool TryTake(out Action action, int milliseconds) => _queue.TryTake(out action, milliseconds);
    }

    class PhoneServices : IPlatformServices
    {
        readonly MainThread _main;

        public PhoneServices(MainThread main)
        {
            _main = main;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != _main.Thread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(_main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: return 16;
                case NamedSize.Large: case NamedSize.Subtitle: return 20;
                case NamedSize.Header: case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws for every caller, where the Android platform hands out the app's isolated
        /// storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the stand-in phone");

        /// <summary>
        /// Only prints the address, where Android opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("OPEN " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(() => {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication() => _main.Post(() => Phone.Quit());

        // Nothing is drawn: a view asks for the width it is given and one line of height.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 20));
        }
    }

    class PhoneTicker : Ticker
    {
        readonly MainThread _main;
        Timer _timer;

        public PhoneTicker(MainThread main)
        {
            _main = main;
        }

        protected override void EnableTimer() => _timer = new Timer(_ => _main.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }

    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth * 2, Phone.ScreenHeight * 2);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);

        public override double ScalingFactor => 2;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
