// Stand-in for Android.App of Mono.Android. The OS part is real: activities run on the main
// thread in a stack (starting one pauses and stops the one below; finishing one resumes it),
// permission dialogs are answered as the phone is set (HostDevice.PermissionsGranted), pending
// intents keep their identity (kind, target, request code), and the alarm and notification
// managers record what they are given so that the host program can deliver and show it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        private static readonly object gate = new object();

        private static Application current;

        /// <summary>The app's process-wide context.</summary>
        public static Context Context
        {
            get
            {
                lock (gate)
                {
                    return current ?? (current = new Application());
                }
            }
        }

        public override Context ApplicationContext => this;
    }

    public enum ActivityState
    {
        New,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public class Activity : Context
    {
        private readonly List<WindowFeatures> windowFeatures = new List<WindowFeatures>();

        public Activity()
        {
            Application = (Application)global::Android.App.Application.Context;
            Window = new Window(this);
        }

        /// <summary>The application the activity runs in; the host may give it another.</summary>
        public Application Application { get; set; }

        public override Context ApplicationContext => Application;

        public Window Window { get; }

        /// <summary>No native view takes the focus headless.</summary>
        public View CurrentFocus => null;

        public bool IsTaskRoot => ActivityStack.Activities.FirstOrDefault() == this;

        public bool IsFinishing { get; private set; }

        public ActivityState State { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public int ThemeResId { get; private set; }

        public IReadOnlyList<WindowFeatures> WindowFeatures => windowFeatures;

        public virtual void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            windowFeatures.Add(featureId);
            return true;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Shows the permission dialog; the answer comes back to OnRequestPermissionsResult on the main thread.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                var results = permissions.Select(AskUser).ToArray();
                OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }

        public void Finish()
        {
            IsFinishing = true;
            new Handler(Looper.MainLooper).Post(() => ActivityStack.Finish(this));
        }

        // The OS's side of the lifecycle: the host (and the activity stack) call these on the main thread.

        public void DispatchCreate(Bundle savedInstanceState)
        {
            ActivityStack.Add(this);
            OnCreate(savedInstanceState);
            State = ActivityState.Created;
        }

        public void DispatchStart()
        {
            OnStart();
            State = ActivityState.Started;
        }

        public void DispatchRestart()
        {
            OnRestart();
        }

        public void DispatchResume()
        {
            OnResume();
            State = ActivityState.Resumed;
        }

        public void DispatchPause()
        {
            OnPause();
            State = ActivityState.Paused;
        }

        public void DispatchStop()
        {
            OnStop();
            State = ActivityState.Stopped;
        }

        public void DispatchDestroy()
        {
            OnDestroy();
            State = ActivityState.Destroyed;
        }
    }

    /// <summary>The task's activities, bottom first, as the OS keeps them. Used on the main thread.</summary>
    public static class ActivityStack
    {
        private static readonly List<Activity> activities = new List<Activity>();

        public static IReadOnlyList<Activity> Activities => activities.ToList();

        internal static void Start(Intent intent)
        {
            var previous = activities.LastOrDefault();
            if (previous?.State == ActivityState.Resumed)
            {
                previous.DispatchPause();
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.DispatchCreate(null);
            activity.DispatchStart();
            activity.DispatchResume();
            if (previous?.State == ActivityState.Paused)
            {
                previous.DispatchStop();
            }
        }

        internal static void Add(Activity activity)
        {
            if (!activities.Contains(activity))
            {
                activities.Add(activity);
            }
        }

        internal static void Finish(Activity activity)
        {
            if (!activities.Contains(activity))
            {
                return;
            }
            var wasOnTop = activities.Last() == activity;
            if (activity.State == ActivityState.Resumed)
            {
                activity.DispatchPause();
            }
            activities.Remove(activity);
            var next = activities.LastOrDefault();
            if (wasOnTop && next != null)
            {
                if (next.State == ActivityState.Stopped)
                {
                    next.DispatchRestart();
                    next.DispatchStart();
                }
                next.DispatchResume();
            }
            if (activity.State != ActivityState.Stopped)
            {
                activity.DispatchStop();
            }
            activity.DispatchDestroy();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }

    /// <summary>A token for sending an intent later. Asking again for the same kind, target and
    /// request code gives the same token (with the new extras under UpdateCurrent).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> all = new List<PendingIntent>();

        private readonly bool broadcast;

        private readonly Context context;

        private PendingIntent(Context context, int requestCode, Intent intent, bool broadcast)
        {
            this.context = context;
            RequestCode = requestCode;
            Intent = intent;
            this.broadcast = broadcast;
        }

        public int RequestCode { get; }

        /// <summary>The intent that Send delivers.</summary>
        public Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(context, requestCode, intent, flags, true);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(context, requestCode, intent, flags, false);
        }

        private static PendingIntent Get(Context context, int requestCode, Intent intent, PendingIntentFlags flags, bool broadcast)
        {
            lock (all)
            {
                var existing = all.FirstOrDefault(p => p.broadcast == broadcast && p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing == null)
                {
                    existing = new PendingIntent(context, requestCode, intent, broadcast);
                    all.Add(existing);
                }
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    existing.Intent = intent;
                }
                return existing;
            }
        }

        /// <summary>Delivers the intent: a broadcast to a new instance of its receiver on the main thread, or starts its activity.</summary>
        public void Send()
        {
            if (!broadcast)
            {
                context.StartActivity(Intent);
                return;
            }
            var intent = Intent;
            new Handler(Looper.MainLooper).Post(() =>
            {
                var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component);
                receiver.OnReceive(context.ApplicationContext, intent);
            });
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    /// <summary>Records the alarms set; one alarm per pending intent, as on a phone.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        private readonly List<Alarm> alarms = new List<Alarm>();

        public IReadOnlyList<Alarm> Alarms
        {
            get { lock (alarms) { return alarms.ToList(); } }
        }

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Add(new Alarm(type, triggerAtMillis, 0, false, operation));
        }

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Add(new Alarm(type, triggerAtMillis, 0, true, operation));
        }

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Add(new Alarm(type, triggerAtMillis, intervalMillis, false, operation));
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
            {
                alarms.RemoveAll(a => a.Operation == operation);
            }
        }

        private void Add(Alarm alarm)
        {
            lock (alarms)
            {
                alarms.RemoveAll(a => a.Operation == alarm.Operation);
                alarms.Add(alarm);
            }
        }

        public class Alarm
        {
            internal Alarm(AlarmType type, long triggerAtMillis, long intervalMillis, bool exact, PendingIntent operation)
            {
                Type = type;
                TriggerAtMillis = triggerAtMillis;
                IntervalMillis = intervalMillis;
                Exact = exact;
                Operation = operation;
            }

            public AlarmType Type { get; }

            /// <summary>On the wall clock (Rtc types) or the time since boot (ElapsedRealtime types).</summary>
            public long TriggerAtMillis { get; }

            /// <summary>0 for a one-time alarm.</summary>
            public long IntervalMillis { get; }

            public bool Exact { get; }

            public PendingIntent Operation { get; }

            public bool IsDue
            {
                get
                {
                    var now = Type == AlarmType.Rtc || Type == AlarmType.RtcWakeup ? Java.Lang.JavaSystem.CurrentTimeMillis() : SystemClock.ElapsedRealtime();
                    return now >= TriggerAtMillis;
                }
            }
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16
    }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryService = "service";
        public const string ExtraTitle = "android.title";
        public const string ExtraBigText = "android.bigText";
        public const string ExtraTitleBig = "android.title.big";

        public string Category { get; set; }

        public string ChannelId { get; set; }

        public int Icon { get; set; }

        public PendingIntent ContentIntent { get; set; }

        public NotificationFlags Flags { get; set; }

        public Bundle Extras { get; set; } = new Bundle();
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public NotificationVisibility LockscreenVisibility { get; set; }

        public bool Vibrates { get; private set; }

        public void EnableVibration(bool vibration)
        {
            Vibrates = vibration;
        }
    }

    /// <summary>Keeps the channels created and the notifications on show (by id) for the host to show.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        private readonly Dictionary<int, Notification> active = new Dictionary<int, Notification>();

        public IReadOnlyDictionary<int, Notification> ActiveNotifications
        {
            get { lock (active) { return new Dictionary<int, Notification>(active); } }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                if (!channels.ContainsKey(channel.Id))
                {
                    channels[channel.Id] = channel;
                }
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
            {
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (active)
            {
                active[id] = notification;
            }
        }
    }
}
