using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

using Android.OS;
using Android.App;
using Android.Util;
using Android.Content;
using Android.Content.PM;

using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Notifications;

namespace SelveVia.Forms.Droid.BackgroundService
{
    /// <summary>
    /// Receives the alarm broadcasts for background sync and delayed notifications, and rebuilds
    /// the containers first because the process may have been restarted without an activity.
    /// </summary>
    public abstract class ServiceReceiverBase : BroadcastReceiver
    {
        protected abstract void CreateContainerBuilder();

        public override void OnReceive(Context context, Intent intent)
        {
            // Without extras the action code cannot be read, so such broadcasts are ignored.
            if (context == null || intent?.Extras == null)
            {
                return;
            }

            int? RequestActionCode = null;
            try { 
                // containers are reserved for critical and noncritical interfaces.
                // when context is destroyed or killed, and user is viewing a particular page, containers created for those pages are destroyed.
                // Due to application not fully shutting down, if service continues to run, interfaces will fail as they are not available anymore.
                // This part will cover building of all critical and non-critical containers and will make sure that containers are rebuilt.
                CheckCriticalContainers(context);

                // A missing extra gives int.MaxValue, which matches no case in the switch and so
                // does nothing.
                RequestActionCode = intent.GetIntExtra("PendingIntentAction", int.MaxValue);

                switch ((SelveViaPendingIntentRequestCode)RequestActionCode.Value)
                {
                    case SelveViaPendingIntentRequestCode.BackgroundSync:
                        HandleBackgroundSyncIntent(context);
                        break;
                    case SelveViaPendingIntentRequestCode.DelayedNotification:
                        HandleDelayedNotificationIntent(context, intent);
                        break;
                }
            }
            catch (Exception ex)
            {
                var dict = new Dictionary<string, string>()
                {
                    {"Class", "ServiceReceiverBase"}, {"Method", "OnReceive"}, {"Reason", "Failed to process intent"}, {"Intent(int)", RequestActionCode?.ToString()}
                };
                // The dictionary is built but is not passed to Report.
                Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Critical);
            }
        }

        /// <summary>
        /// Method to check for critical containers used throughout the application.
        /// </summary>
        /// <param name="context">Context.</param>
        private void CheckCriticalContainers(Context context) 
        {
            // When the process was started only for this broadcast, no activity has set the
            // context or the builder yet, so the receiver sets both here.
            if (AndroidApplicationStatus.ContainerBuilder == null)
            {
                AndroidApplicationStatus.ApplicationContext = context;
                CreateContainerBuilder();
            }

            if (AndroidApplicationStatus.ShouldContainersBeRebuilt) 
            {
                // when the container is already built but app is fully closed, containers wont build again. Build containers.
                AndroidApplicationStatus.ContainerBuilder.CreateCriticalContainers();
                AndroidApplicationStatus.ContainerBuilder.CreateNoncriticalContainers();
            }
        }

        // this method assumes that notification permission is already granted at this point. 
        private void HandleDelayedNotificationIntent(Context context, Intent intent)
        {
            try
            {
                var serializedNotification = intent.GetStringExtra("SerializedNotification");
                var notification = DeserializeNotification(serializedNotification);
                // The deserialized notification has no delay argument, so it is posted at once
                // instead of being scheduled again.
                Container.Get<IPersistentNotifier>().DispatchNotification(notification);
            }
            catch (Exception ex)
            {
                Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Error);
            }
        }

        private SelveViaNotification DeserializeNotification(string notificationString)
        {
            XmlSerializer xsSubmit = new XmlSerializer(typeof(SelveViaNotification));
            // DTDs are forbidden and no resolver is set, so the XML from the extra cannot pull in
            // outside entities.
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (StringReader sww = new StringReader(notificationString))
            using (XmlReader xmlReader = XmlReader.Create(sww, readerSettings))
            {
                return (SelveViaNotification)xsSubmit.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// One permit per receiver instance; Wait(0) does not block, so a sync broadcast that comes
        /// while another is still running is dropped rather than queued.
        /// </summary>
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private async void HandleBackgroundSyncIntent(Context context)
        {
            bool lockTaken = false;
            try
            {
                lockTaken = semaphoreSlim.Wait(0);
                if (lockTaken)
                {
                    PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
                    PowerManager.WakeLock wl = pm.NewWakeLock(WakeLockFlags.Partial, "ServiceReceiver");
                    // A partial wake lock keeps the CPU on while the sync starts after the alarm
                    // has woken the device.
                    wl.Acquire();
                    try
                    {
                        // do the work!
                        await PerformBackgroundAction(context);
                    }
                    finally
                    {
                        // The wake lock is released once the sync has finished, even when it throws.
                        wl.Release();
                    }
                }

            }
            catch (Exception ex)
            {
                // Reporting can fail when the containers are not usable, so the fallback writes to
                // the debug log.
                try
                {
                    Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Critical);
                }
                catch
                {
                    Log.Debug("HandleBackgroundSyncIntent", ex.Message);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    semaphoreSlim.Release();
                }
            }
        }

        private async Task PerformBackgroundAction(Context context)
        {
            try
            {
                // Background sync runs only while no activity is visible and a user is signed in,
                // through the PIN login if it is registered, otherwise the password login.
                if (!AndroidApplicationStatus.IsActivityVisible)
                {
                    bool isUserLoggedIn = false;
                    if (Container.Has<IPinLoginManager>())
                    {
                        isUserLoggedIn = Container.Get<IPinLoginManager>().IsRegisteredWithCompany || Container.Get<IPinLoginManager>().IsRegisteredAsIndividual;
                    }
                    else if (Container.Has<IPasswordLoginManager>())
                    {
                        isUserLoggedIn = Container.Get<IPasswordLoginManager>().IsAnyUserLoggedIn;
                    }

                    if (isUserLoggedIn)
                    {
                        Container.Get<IMetricReporting>().Track(
                            nameof(ServiceReceiverBase),
                            new Dictionary<string, string>
                                {
                                    // if activity was resumed right at this moment, when background action started.
                                    { "Method:", nameof(PerformBackgroundAction) },
                                    { "Activity visible:", AndroidApplicationStatus.IsActivityVisible.ToString() }
                                }
                        );

                        var backgroundLogic = Container.Get<IBackgroundLogic>();
                        if (!backgroundLogic.SyncInProgress)
                        {
                            Container.Get<IMetricReporting>().TrackMethod();
                            // Awaited, so the semaphore and wake lock are held until the sync finishes.
                            await backgroundLogic.PerformBackgroundLogicAsync(nameof(PerformBackgroundAction));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Container.Get<IMetricReporting>().Report(ex, SelveViaSeverity.Error);
            }
        }
    }
}
