#region Using Directives

using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using SelveVia.Interfaces;
using Xamarin.Forms.Platform.Android;

#endregion Using Directives

namespace SelveVia.Forms.BackgroundService.Droid
{
    /// <summary>
    /// Defines the <see cref="AndroidApplicationStatus" />
    /// </summary>
    public static class AndroidApplicationStatus
    {
        /// <summary>
        /// Defines the threadsAvailablePerCore
        /// </summary>
        private const int threadsAvailablePerCore = 250;

        /// <summary>
        /// Defines the activityVisible
        /// </summary>
        private static bool activityVisible;

        /// <summary>
        /// Gets or sets a value indicating whether OnlyUsingForms
        /// </summary>
        public static bool OnlyUsingForms { get; set; } = false;

        /// <summary>
        /// Gets the NumberOfCoresAvailable
        /// </summary>
        public static int NumberOfCoresAvailable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether ShouldContainersBeRebuilt
        /// </summary>
        public static bool ShouldContainersBeRebuilt
        {
            get
            {
                // The containers count as needing a rebuild only when the container holds nothing,
                // for example after the process restarts and static state is lost.
                return Container.IsEmpty();
            }
        }

        /// <summary>
        /// Gets or sets the ContainerBuilder
        /// </summary>
        public static IContainerBuilder ContainerBuilder { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsActivityVisible
        /// </summary>
        public static bool IsActivityVisible
        {
            get
            {
                return activityVisible;
            }
        }

        /// <summary>
        /// The ActivityCreated
        /// </summary>
        public static void ActivityCreated()
        {
            // Creation counts as visible at once, so code that runs before the first resume
            // already sees the app in the foreground.
            activityVisible = true;
        }

        /// <summary>
        /// The ActivityResumed
        /// </summary>
        public static void ActivityResumed()
        {
            activityVisible = true;
            // Has is checked before Get, so resuming before the containers are built skips the
            // foreground reaction without failing.
            if (Container.Has<IBackgroundLogic>())
            {
                Container.Get<IBackgroundLogic>().ReactToForeground();
            }
        }

        /// <summary>
        /// The ActivityPaused
        /// </summary>
        public static void ActivityPaused()
        {
            activityVisible = false;
        }

        /// <summary>
        /// Gets the Application
        /// </summary>
        public static Application Application { get; private set; }

        /// <summary>
        /// Gets or sets the ApplicationContext
        /// </summary>
        public static Context ApplicationContext { get; set; }

        /// <summary>
        /// Gets the CurrentActivity
        /// </summary>
        public static Activity CurrentActivity
        {
            get
            {
                // A fragment activity takes precedence over a Forms activity; ChangeActivity keeps
                // at most one of the two set, so null means no activity has been registered yet.
                if (FragActivity != null)
                {
                    return FragActivity;
                }
                if (FormsActivity != null)
                {
                    return FormsActivity;
                }
                return null;
            }
        }

        /// <summary>
        /// Defines the fragActivity
        /// </summary>
        private static FragmentActivity fragActivity;

        /// <summary>
        /// Gets the FragActivity
        /// </summary>
        public static FragmentActivity FragActivity
        {
            get
            {
                return fragActivity;
            }
        }

        /// <summary>
        /// Defines the formsActivity
        /// </summary>
        private static FormsApplicationActivity formsActivity;

        /// <summary>
        /// Gets the FormsActivity
        /// </summary>
        public static FormsApplicationActivity FormsActivity
        {
            get
            {
                return formsActivity;
            }
        }

        /// <summary>
        /// Initializes static members of the <see cref="AndroidApplicationStatus"/> class.
        /// </summary>
        static AndroidApplicationStatus()
        {
            // Thread pool limits are tied to the core count: with 8 cores the pool keeps at least
            // 8 worker and 8 I/O threads and allows up to 2000 of each.
            NumberOfCoresAvailable = Java.Lang.Runtime.GetRuntime().AvailableProcessors();
            System.Threading.ThreadPool.SetMinThreads(NumberOfCoresAvailable, NumberOfCoresAvailable);
            System.Threading.ThreadPool.SetMaxThreads(NumberOfCoresAvailable * threadsAvailablePerCore, NumberOfCoresAvailable * threadsAvailablePerCore);
        }

        /// <summary>
        /// The ChangeActivity
        /// </summary>
        /// <param name="activityInstance">The <see cref="Activity"/></param>
        public static void ChangeActivity(Activity activityInstance)
        {
            // The application context and the Application are captured once from the first
            // non-null activity and are never replaced afterwards.
            if (activityInstance != null && ApplicationContext == null)
            {
                ApplicationContext = activityInstance.ApplicationContext;
            }

            if (activityInstance != null && Application == null)
            {
                Application = activityInstance.Application;
            }

            // The same instance passed again changes nothing; a new fragment activity clears the
            // Forms activity so that CurrentActivity cannot return a stale one.
            if (activityInstance is FragmentActivity && activityInstance != fragActivity)
            {
                fragActivity = (FragmentActivity)activityInstance;
                formsActivity = null;
                return;
            }

            // An activity of neither type, or null, leaves both references as they were.
            if (activityInstance is FormsApplicationActivity && activityInstance != formsActivity)
            {
                formsActivity = (FormsApplicationActivity)activityInstance;
                fragActivity = null;
            }
        }// end:method

        /// <summary>
        /// The ScheduleNextBackgroundSync
        /// </summary>
        /// <param name="serviceReceiverType">The <see cref="Type"/></param>
        /// <param name="intervalInMinutes">The <see cref="long"/></param>
        public static void ScheduleNextBackgroundSync(Type serviceReceiverType, long intervalInMinutes)
        {
            // ApplicationContext must already be set by ChangeActivity, or this call and the alarm
            // service lookup below fail.
            Intent alarmIntent = new Intent(ApplicationContext, serviceReceiverType);
            alarmIntent.PutExtra("PendingIntentAction", 0);

            // Request code 0 with UpdateCurrent gives the same pending intent for the same
            // receiver, so scheduling again replaces the earlier alarm instead of adding a second
            // one.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(ApplicationContext, 0, alarmIntent, PendingIntentFlags.UpdateCurrent);

            AlarmManager manager = (AlarmManager)ApplicationContext.GetSystemService(Context.AlarmService);
            // Minutes become milliseconds: 15 minutes gives 900000 ms, and the first alarm fires
            // one interval from now.
            long intervalMillis = intervalInMinutes * 60000;
            long triggerAtMillis = SystemClock.ElapsedRealtime() + intervalMillis;
            // The elapsed-realtime clock ignores wall-clock changes and keeps counting during
            // sleep, and the wakeup type wakes the device; inexact repeating lets the system batch
            // the alarms, so the spacing is only approximate.
            manager.SetInexactRepeating(AlarmType.ElapsedRealtimeWakeup, triggerAtMillis, intervalMillis, pendingIntent);
        }
    }// end:class
}// end:namespace
