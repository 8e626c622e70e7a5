// Stand-in for Android.Content (and .PM, .Res) of Mono.Android: contexts, intents, receivers and
// the package the app is. With no manifest, the package is read from the assembly that holds the
// launcher activity: its AssemblyMetadata "PackageName" and "VersionCode", product name and version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string BluetoothService = "bluetooth";
        public const string CameraService = "camera";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string PrintService = "print";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";

        private static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        private static readonly List<Intent> sentBroadcasts = new List<Intent>();

        private static readonly HashSet<string> grantedPermissions = new HashSet<string>();

        public abstract Context ApplicationContext { get; }

        public string PackageName => Manifest.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources { get; } = new Resources();

        /// <summary>The phone's system services, one of each for the process.</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = CreateService(name);
                    if (service != null)
                    {
                        services[name] = service;
                    }
                }
                return service;
            }
        }

        private static Java.Lang.Object CreateService(string name)
        {
            switch (name)
            {
                case AlarmService: return new AlarmManager();
                case BluetoothService: return new Android.Bluetooth.BluetoothManager();
                case CameraService: return new Android.Hardware.Camera2.CameraManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case NotificationService: return new NotificationManager();
                case PowerService: return new PowerManager();
                case PrintService: return new Android.Print.PrintManager();
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case WifiService: return new Android.Net.Wifi.WifiManager();
                // Any other name gives null here, while Android returns a service for each of its
                // own names, such as location or vibrator.
                default: return null;
            }
        }

        /// <summary>Starts an activity: the one named by the intent comes on top of the others.</summary>
        public void StartActivity(Intent intent)
        {
            // The intent's flags are ignored here, so SingleTop still makes another instance; on
            // Android it reuses the activity already on top instead.
            new Handler(Looper.MainLooper).Post(() => ActivityStack.Start(intent));
        }

        /// <summary>Sends a broadcast. The host program plays the OS and delivers what is recorded here.</summary>
        public void SendBroadcast(Intent intent)
        {
            lock (sentBroadcasts)
            {
                sentBroadcasts.Add(intent);
            }
        }

        /// <summary>The broadcasts sent so far, in order.</summary>
        public static IReadOnlyList<Intent> SentBroadcasts
        {
            get { lock (sentBroadcasts) { return sentBroadcasts.ToList(); } }
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (grantedPermissions)
            {
                // Only permissions granted through a dialog check as Granted here; on Android,
                // normal permissions declared in the manifest are granted at install without any
                // dialog.
                return grantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        /// <summary>The user's answer to a permission dialog: the phone's setting.</summary>
        internal static Permission AskUser(string permission)
        {
            lock (grantedPermissions)
            {
                if (StandIn.Device.HostDevice.PermissionsGranted)
                {
                    grantedPermissions.Add(permission);
                    return Permission.Granted;
                }
                grantedPermissions.Remove(permission);
                return Permission.Denied;
            }
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        /// <summary>
        /// Only these two flags are declared here; Android's ActivityFlags has many more, such as
        /// ClearTop and ClearTask.
        /// </summary>
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    /// <summary>A message to a component: the component's type, an action and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        private Bundle extras;

        public Intent(Context packageContext, Type type)
        {
            // The package context is ignored here; Android uses it for the package part of the
            // component.
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>The activity or receiver class the intent is for (null for an action only).</summary>
        public Type Component { get; }

        public string Action { get; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>The extras, or null when none were put.</summary>
        public Bundle Extras => extras;

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            extras = extras ?? new Bundle();
            extras.Values[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return extras?.Get(name) is int value ? value : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            return extras?.Get(name) as string;
        }

        /// <summary>Same target and action: the test PendingIntent uses to match intents.</summary>
        internal bool FilterEquals(Intent other)
        {
            return other != null && other.Component == Component && other.Action == Action;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    /// <summary>The app's package, read from the assembly that holds the launcher activity.</summary>
    internal static class Manifest
    {
        private static readonly Lazy<Assembly> app = new Lazy<Assembly>(FindAppAssembly);

        private static Assembly FindAppAssembly()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                if (types.Any(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true))
                {
                    return assembly;
                }
            }
            return Assembly.GetEntryAssembly() ?? typeof(Manifest).Assembly;
        }

        private static string Metadata(string key)
        {
            return app.Value.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
        }

        public static string PackageName => Metadata("PackageName") ?? app.Value.GetName().Name.ToLowerInvariant();

        public static string Label => app.Value.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? app.Value.GetName().Name;

        public static string VersionName
        {
            get
            {
                var informational = app.Value.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return informational?.Split('+')[0] ?? app.Value.GetName().Version?.ToString(3);
            }
        }

        public static int VersionCode => int.TryParse(Metadata("VersionCode"), out var code) ? code : 1;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        KeyboardHidden = 0x20,
        ScreenLayout = 0x100,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Only the app's own package is known here, and any other name throws; Android returns
            // the info of any installed package. The flags argument is ignored.
            if (packageName != Manifest.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = packageName, VersionName = Manifest.VersionName, VersionCode = Manifest.VersionCode };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string LoadLabel(PackageManager pm)
        {
            // Ignores the package manager here and gives the label taken from the app assembly;
            // Android loads the label through the package manager.
            return Manifest.Label;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's packaged assets: the files in the Assets folder beside the app.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public static string AssetsFolder => Path.Combine(AppContext.BaseDirectory, "Assets");

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(AssetsFolder, fileName);
            if (!File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset { get; }

        public long Length { get; }
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The app ships no resource table here, so no name resolves (0 = not found).</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return 0;
        }
    }
}
