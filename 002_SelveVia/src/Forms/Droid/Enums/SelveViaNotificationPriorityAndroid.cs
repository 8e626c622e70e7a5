/*
 * Maps the app's notification priority onto Android's NotificationImportance as an extension
 * method, which the notifier calls when it creates a notification channel.
 */
using Android.App;
using SelveVia.Notifications;

namespace SelveVia.Forms.Droid.Enums
{
    public static class SelveViaNotificationPriorityAndroid
    {
        public static NotificationImportance GetAndroidPriority(this SelveViaNotificationPriority selveviaPriority)
        {
            switch (selveviaPriority)
            {
                case SelveViaNotificationPriority.Max:
                    return NotificationImportance.Max;
                case SelveViaNotificationPriority.High:
                    return NotificationImportance.High;
                case SelveViaNotificationPriority.Low:
                    return NotificationImportance.Low;
                case SelveViaNotificationPriority.Min:
                    return NotificationImportance.Min;
                case SelveViaNotificationPriority.None:
                    return NotificationImportance.None;
                case SelveViaNotificationPriority.Default:
                // Default and any value not named above, such as an integer cast to the enum, fall
                // back to NotificationImportance.Default.
                default:
                    return NotificationImportance.Default;
            }
        }
    }
}
