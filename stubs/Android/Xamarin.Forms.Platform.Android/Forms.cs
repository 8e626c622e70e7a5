// Stand-in for Xamarin.Forms.Forms (Android): Init installs what a phone's Forms platform gives
// Xamarin.Forms: the platform services (main thread = Android's main looper, timers, ticker, named
// sizes, text measurement, hashes, file store, opening URIs, quitting), the device info (the host's
// screen), the phone idiom and the system resources (the Device.Styles styles).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn.Device;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static AndroidPlatformServices platformServices;

        public static bool IsInitialized { get; private set; }

        /// <summary>The URIs the app asked the phone to open (Device.OpenUri), in order.</summary>
        public static IReadOnlyList<Uri> OpenedUris => platformServices?.OpenedUris.ToList() ?? new List<Uri>();

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
            {
                platformServices.Context = activity;
                Device.PlatformServices = platformServices;
                return;
            }
            platformServices = new AndroidPlatformServices(activity);
            Device.PlatformServices = platformServices;
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, while the real Init picks Tablet when the smallest
            // screen width is at least 600 dp, and TV or Watch from the UI mode.
            Device.SetIdiom(TargetIdiom.Phone);
            // Flow direction is fixed to left-to-right, where the real platform follows the
            // device's layout direction.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        private readonly Handler mainHandler = new Handler(Looper.MainLooper);

        internal readonly List<Uri> OpenedUris = new List<Uri>();

        public AndroidPlatformServices(Context context)
        {
            Context = context;
        }

        public Context Context { get; set; }

        public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, while the real service reads night mode from the context's
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            mainHandler.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var millis = (long)interval.TotalMilliseconds;
            void Tick()
            {
                if (callback())
                {
                    mainHandler.PostDelayed(Tick, millis);
                }
            }
            mainHandler.PostDelayed(Tick, millis);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker(mainHandler);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }

        /// <summary>Text sizes in scaled pixels, as Android's text appearances give them.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                response.EnsureSuccessStatusCode();
                var buffer = new MemoryStream();
                await response.Content.CopyToAsync(buffer, cancellationToken);
                buffer.Position = 0;
                return buffer;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AppIsolatedStorage(Path.Combine(HostDevice.DataFolder, "isolated-storage"));
        }

        public void OpenUriAction(Uri uri)
        {
            // Only records the URI for Forms.OpenedUris, while the real service starts an activity
            // with a view intent for it.
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }
        }

        public void QuitApplication()
        {
            (Context as Activity)?.Finish();
        }

        /// <summary>Measures a view as Android would draw its text: about 0.55 em per character and
        /// 1.2 em per line, wrapped at the width given; input controls are at least 48 high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            double minHeight = 0;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    minHeight = 48;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    minHeight = 48;
                    break;
                case Editor editor:
                    text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                    fontSize = editor.FontSize;
                    minHeight = 48;
                    break;
                case SearchBar searchBar:
                    text = searchBar.Text ?? searchBar.Placeholder;
                    fontSize = searchBar.FontSize;
                    minHeight = 48;
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title;
                    fontSize = picker.FontSize;
                    minHeight = 48;
                    break;
                case DatePicker datePicker:
                    text = datePicker.Date.ToString(datePicker.Format);
                    fontSize = datePicker.FontSize;
                    minHeight = 48;
                    break;
                case TimePicker timePicker:
                    text = DateTime.Today.Add(timePicker.Time).ToString(timePicker.Format);
                    fontSize = timePicker.FontSize;
                    minHeight = 48;
                    break;
                default:
                    // Any other view gets a fixed 40 × 40 here instead of its renderer's
                    // measurement.
                    return new SizeRequest(new Size(40, 40), new Size(40, 40));
            }
            // An estimate in place of a renderer's measurement: a 20-character Label at font size
            // 14 is 20 × 7.7 = 154 wide, so with widthConstraint 100 it takes Ceiling(1.54) = 2
            // lines, giving width 100 and height 2 × 16.8 = 33.6.
            var charWidth = fontSize * 0.55;
            var lineHeight = fontSize * 1.2;
            var width = 0.0;
            var lines = 0;
            foreach (var line in (text ?? string.Empty).Split('\n'))
            {
                var lineWidth = line.Length * charWidth + padding;
                if (!double.IsInfinity(widthConstraint) && lineWidth > widthConstraint && widthConstraint > 0)
                {
                    lines += (int)System.Math.Ceiling(lineWidth / widthConstraint);
                    width = widthConstraint;
                }
                else
                {
                    lines += 1;
                    width = System.Math.Max(width, lineWidth);
                }
            }
            var height = System.Math.Max(minHeight, lines * lineHeight);
            return new SizeRequest(new Size(width, height), new Size(System.Math.Min(width, charWidth + padding), height));
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            // Orientation is set once from the host screen here, while the real device info
            // updates it on configuration changes.
            CurrentOrientation = HostDevice.ScreenHeight >= HostDevice.ScreenWidth ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(HostDevice.ScreenWidth, HostDevice.ScreenHeight);

        public override Size ScaledScreenSize => new Size(HostDevice.ScreenWidth / HostDevice.ScreenDensity, HostDevice.ScreenHeight / HostDevice.ScreenDensity);

        public override double ScalingFactor => HostDevice.ScreenDensity;
    }

    internal class LooperTicker : Ticker
    {
        private readonly Handler handler;

        private Timer timer;

        public LooperTicker(Handler handler)
        {
            this.handler = handler;
        }

        protected override void EnableTimer()
        {
            // A 16 ms thread timer posts each signal to the main looper, where the real Android
            // ticker is driven by a ValueAnimator.
            timer = new Timer(_ => handler.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>The styles Device.Styles names, with Android's text sizes.</summary>
    internal class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }

    /// <summary>The app's private file store (Application.Properties and the like): a folder in the data folder.</summary>
    internal class AppIsolatedStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public AppIsolatedStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
