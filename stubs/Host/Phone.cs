// Stand-in for the Android OS's part of a phone running the app: it gives the app its private data
// folder, creates the launcher activity the package declares and drives its lifecycle on the main
// thread, delivers the alarms the app set and broadcasts to the receivers that declare them, and
// presses the back key. Everything else the app does it does itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn.Device;

namespace StandIn.Host
{
    public class Phone
    {
        /// <summary>The app's assemblies: the OS finds its activities and receivers in them, as in a manifest.</summary>
        private readonly Assembly[] package;

        private readonly Handler main = new Handler(Looper.MainLooper);

        public Phone(params Assembly[] package)
        {
            this.package = package;
        }

        public Activity Activity { get; private set; }

        /// <summary>Gives the app its private storage: HostDevice.DataFolder, where the app's home
        /// (its documents folder) points, as the files folder does on a phone.</summary>
        public static void InstallDataFolder(string folder, bool clean)
        {
            if (clean && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            HostDevice.DataFolder = folder;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
        }

        /// <summary>Runs the work on the main thread and waits for it.</summary>
        public T OnMain<T>(Func<T> work)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                return work();
            }
            var done = new TaskCompletionSource<T>();
            main.Post(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void OnMain(Action work) => OnMain(() => { work(); return 0; });

        /// <summary>Launches the app: the activity marked MainLauncher is created, started and resumed.</summary>
        public void Launch()
        {
            var launcher = Types().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app declares no launcher activity (an Activity with MainLauncher = true)");
            OnMain(() =>
            {
                Activity = (Activity)Activator.CreateInstance(launcher);
                Activity.DispatchCreate(null);
                Activity.DispatchStart();
                Activity.DispatchResume();
            });
        }

        /// <summary>The user leaves the app (home key): the activity is paused and stopped.</summary>
        public void Leave() => OnMain(() =>
        {
            Activity.DispatchPause();
            Activity.DispatchStop();
        });

        /// <summary>The user comes back to the app: the activity is restarted, started and resumed.</summary>
        public void Return() => OnMain(() =>
        {
            Activity.DispatchRestart();
            Activity.DispatchStart();
            Activity.DispatchResume();
        });

        public void PressBack() => OnMain(() => Activity.OnBackPressed());

        public AlarmManager Alarms => (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);

        /// <summary>Fires every alarm now, as if its time had come; a one-time alarm is then gone.
        /// Returns how many fired.</summary>
        public int FireAlarms()
        {
            var alarms = Alarms.Alarms;
            foreach (var alarm in alarms)
            {
                if (alarm.IntervalMillis == 0)
                {
                    Alarms.Cancel(alarm.Operation);
                }
                alarm.Operation.Send();
            }
            OnMain(() => { });
            return alarms.Count;
        }

        /// <summary>Sends a broadcast with the action (and extras) to a new instance of every
        /// receiver whose intent filters name the action. Returns the receivers reached.</summary>
        public List<Type> Broadcast(string action, IDictionary<string, string> extras = null)
        {
            var receivers = Types().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action))).ToList();
            foreach (var type in receivers)
            {
                var intent = new Intent(action);
                foreach (var extra in extras ?? new Dictionary<string, string>())
                {
                    if (int.TryParse(extra.Value, out var number))
                        intent.PutExtra(extra.Key, number);
                    else
                        intent.PutExtra(extra.Key, extra.Value);
                }
                OnMain(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent));
            }
            return receivers;
        }

        private IEnumerable<Type> Types()
        {
            return package.SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
            });
        }
    }
}
