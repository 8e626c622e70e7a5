/*
 * Shows local notifications on Android, either at once or after a delay. An immediate one opens
 * the main activity when tapped and, from Android 8, goes to a channel created on first use. A
 * delayed one is serialized to XML and scheduled with AlarmManager as a broadcast to the receiver
 * type, whose OnReceive deserializes it and calls DispatchNotification again with no delay.
 * Subclasses supply the activity type, receiver type and icon by overriding, since the defaults
 * are null and zero.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Android;
using Android.OS;
using Android.Media;
using Android.Content;
using Android.App;
using Android.Bluetooth;
using Android.Hardware.Camera2;
using BT = Android.Bluetooth;
using AndroidX.Core.App;
using AndroidX.Core.Content;

using SelveVia.Interfaces;
using SelveVia.Enums;
using SelveVia.Notifications;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Forms.Droid.Enums;

namespace SelveVia.Forms.Droid.Notifications
{
    public class PersistentNotifierAndroid : PersistentNotifierBase
    {
        /// <summary>
        /// Read on every access, so it reflects the context AndroidApplicationStatus holds at that
        /// moment, including one the service receiver set when started without an activity.
        /// </summary>
        private static Context ApplicationContext => AndroidApplicationStatus.ApplicationContext;

        protected virtual Type MainActivityType { get { return null; } }
        protected virtual Type ServiceReciverType { get { return null; } }
        protected virtual int NotificationIconResourceId { get { return 0; } }

        public override void DispatchNotification(SelveViaNotification notification, double minutesDelay = 0)
        {
            // Zero or negative delays show at once; the receiver redelivers with the default of 0,
            // so a scheduled notification is not scheduled again.
            if (minutesDelay <= 0)
            {
                ShowNotification(notification.Title, notification.Message, MainActivityType, NotificationIconResourceId, notification.Channel);
            }
            else
            {
                ScheduleDelayedNotification(notification.Title, notification.Message, notification.Channel, minutesDelay);
            }
        }

        private void ShowNotification(string title, string message, Type mainActivityType, int icon, SelveViaNotificationChannel selveviaChannel)
        {
            var mainActivityIntent = new Intent(ApplicationContext, mainActivityType);
            // SingleTop reuses the main activity when it is already on top instead of stacking a
            // new copy.
            mainActivityIntent.SetFlags(ActivityFlags.SingleTop);
            mainActivityIntent.PutExtra("startedFromNotification", true);

            // Request code 0 with UpdateCurrent makes all notifications share one PendingIntent
            // whose extras are replaced by the latest.
            var pendingIntent = PendingIntent.GetActivity(ApplicationContext, 0, mainActivityIntent, PendingIntentFlags.UpdateCurrent);

            var bigStyle = new NotificationCompat.BigTextStyle();
            bigStyle.SetBigContentTitle(title);
            bigStyle.BigText(message);

            var builder = new NotificationCompat.Builder(ApplicationContext)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetSmallIcon(icon)
                .SetStyle(bigStyle)
                .SetCategory(Notification.CategoryService);

            var notificationManager = (NotificationManager)ApplicationContext.GetSystemService(Context.NotificationService);

            // Channels are required from Android 8 (API 26); each one is looked up by the id
            // derived from the app channel and created only once.
            if (Container.Get<IDevice>().OperatingSystemVersion.Major >= 8) // min api= 26
            {
                var androidChannelID = selveviaChannel.GetID();
                var androidChannel = notificationManager.GetNotificationChannel(androidChannelID);
                if (androidChannel == null)
                {
                    androidChannel = new NotificationChannel(androidChannelID, selveviaChannel.GetDisplay(), selveviaChannel.GetPriority().GetAndroidPriority());
                    androidChannel.EnableVibration(true);
                    androidChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationManager.CreateNotificationChannel(androidChannel);
                }
                builder.SetChannelId(androidChannelID);
            }

            // The fixed id 0 makes each new notification replace the one still shown.
            notificationManager.Notify(0, builder.Build());
        }

        private void ScheduleDelayedNotification(string notificationTitle, string notificationMessage, SelveViaNotificationChannel notificationChannel, double delayMinutes)
        {
            var notification = new SelveViaNotification()
            {
                Title = notificationTitle,
                Message = notificationMessage,
                Channel = notificationChannel
            };
            // Only title, message and channel travel in the intent, as an XML string that
            // ServiceReceiverBase reads back.
            var serializedNotification = SerializeNotification(notification);

            var pendingNotificationIntent = new Intent(ApplicationContext, ServiceReciverType);
            pendingNotificationIntent.PutExtra("SerializedNotification", serializedNotification);
            pendingNotificationIntent.PutExtra("PendingIntentAction", (int)SelveViaPendingIntentRequestCode.DelayedNotification);

            // A fixed request code with UpdateCurrent means a newer delayed notification replaces
            // the pending alarm instead of adding a second one.
            var pendingNotificationIntentWrapper = PendingIntent.GetBroadcast(ApplicationContext, (int)SelveViaPendingIntentRequestCode.DelayedNotification, pendingNotificationIntent, PendingIntentFlags.UpdateCurrent);

            var alarmManager = (AlarmManager)ApplicationContext.GetSystemService(Context.AlarmService);
            // For example, 1.5 minutes gives 1.5 * 60 * 1000 = 90000 ms, added to wall-clock time
            // because RtcWakeup expects an absolute time.
            long delay = (long)(delayMinutes * 60 * 1000);
            long alarmTime = global::Java.Lang.JavaSystem.CurrentTimeMillis() + delay;

            var osVersion = Container.Get<IDevice>().OperatingSystemVersion;
            // The plain Set path is taken only when the major is at most 4 and the minor at most
            // 3; otherwise SetExact is used.
            if (osVersion.Major <= 4 && osVersion.Minor <= 3)
                alarmManager.Set(AlarmType.RtcWakeup, alarmTime, pendingNotificationIntentWrapper);
            else
                alarmManager.SetExact(AlarmType.RtcWakeup, alarmTime, pendingNotificationIntentWrapper);
        }

        private string SerializeNotification(SelveViaNotification notification)
        {
            XmlSerializer xsSubmit = new XmlSerializer(notification.GetType());
            using (var sww = new StringWriter())
            {
                xsSubmit.Serialize(sww, notification);
                return sww.ToString();
            }
        }

        public override void CancelDelayedNotifications(SelveViaNotificationChannel channel)
        {
            var pendingNotificationIntent = new Intent(ApplicationContext, ServiceReciverType);
            // Rebuilds a PendingIntent matching the scheduled one by receiver class and request
            // code, extras being ignored in that match, so Cancel removes the pending alarm.
            var pendingNotificationIntentWrapper = PendingIntent.GetBroadcast(ApplicationContext, (int)SelveViaPendingIntentRequestCode.DelayedNotification, pendingNotificationIntent, PendingIntentFlags.UpdateCurrent);

            var alarmManager = (AlarmManager)ApplicationContext.GetSystemService(Context.AlarmService);
            alarmManager.Cancel(pendingNotificationIntentWrapper);
        }
    }
}
