/*
 * Gives the inherited Android persistent notifier the water app's main activity, broadcast
 * receiver and drawable icon.
 */
using WaterTicket.Droid;
using System;
using SelveVia.Forms.BackgroundService.Droid;
using SelveVia.Forms.Droid.Notifications;
using WaterTicket.Droid.Background;

namespace WaterTicket.Droid.Notifications
{
    public class PersistentNotifierAndroidWater : PersistentNotifierAndroid
    {
        protected override Type MainActivityType { get { return typeof(MainActivityWater); } }

        /// <summary>
        /// This is the receiver that handles the boot and start-service broadcasts.
        /// </summary>
        protected override Type ServiceReciverType { get { return typeof(ServiceReceiverWater); } }

        protected override int NotificationIconResourceId { get { return Resource.Drawable.icon_foreground_refactor; } }
    }
}
