using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SelveVia;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.IO;
using SelveVia.Managers;
using SelveVia.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The app keeps process-wide state (the Container, the popup stack), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WaterTicket.Tests.Helpers
{
    /// <summary>
    /// The app's pages and popups without a phone: Forms runs with a main thread of its own, and
    /// the Container holds the string table, a light theme and the app's popup manager.
    /// </summary>
    public static class TestApp
    {
        private static readonly MainThreadPlatform platform = new MainThreadPlatform();

        public static IPopup Popup { get; } = new Popups();

        /// <summary>Readies the app and closes any popup an earlier test left open.</summary>
        public static async Task Start()
        {
            Device.PlatformServices = platform;
            Container.Set<IFileOperations>(new FileOperations());
            Container.Set<StringsManagerBase>(new StringsManagerBase());
            Container.Get<StringsManagerBase>().AddStringsFromCsv("SelveVia.Resources.embedded.SharedStrings.csv", typeof(Container));
            Container.Set<IAppOptionsManager>(new LightThemeOptions());
            Container.Set<IPopup>(Popup);
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>Waits up to five seconds for the condition (work posted to the main thread).</summary>
        public static async Task WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition(), "timed out");
        }

        private class Popups : PopupManagerBase
        {
        }

        private class LightThemeOptions : IAppOptionsManager
        {
            public AppTheme CurrentAppTheme { get; set; } = AppTheme.Light;
            public bool UseDeviceLocation { get; set; }
            public GeneralResponse LoadAppOptionsData() => GeneralResponse.SuccessfulResponse;
            public Task<GeneralResponse> SaveAppOptionsData() => Task.FromResult(GeneralResponse.SuccessfulResponse);
        }

        /// <summary>Forms' platform services with a thread that runs what is posted to it.</summary>
        private class MainThreadPlatform : IPlatformServices
        {
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
            private readonly Thread mainThread;

            public MainThreadPlatform()
            {
                mainThread = new Thread(() => { foreach (var action in posted.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                mainThread.Start();
            }

            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public void BeginInvokeOnMainThread(Action action) => posted.Add(action);
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
            public Ticker CreateTicker() => throw new NotSupportedException();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => input;
            public string GetMD5Hash(string input) => input;
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(widthConstraint, 40));
        }
    }
}
