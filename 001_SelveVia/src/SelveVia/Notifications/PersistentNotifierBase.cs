/*
 * Base notifier whose dispatch and cancel methods throw NotImplementedException unless a subclass
 * overrides them. The title/message overload builds a SelveViaNotification and routes it into the
 * virtual dispatch method.
 */
using System;
using SelveVia.Enums;
using SelveVia.Interfaces;

namespace SelveVia.Notifications
{
    public class PersistentNotifierBase : IPersistentNotifier
    {
        /// <summary>
        /// Convenience overload that wraps the fields in a SelveViaNotification and dispatches it
        /// with no delay.
        /// </summary>
        public void DispatchNotification(string title, string message,
            SelveViaNotificationChannel channel = SelveViaNotificationChannel.NotSpecified)
        {
            var notification = new SelveViaNotification();
            notification.Title = title;
            notification.Message = message;
            notification.Channel = channel;
            // This calls the virtual overload with minutesDelay 0, so a subclass override also
            // serves this overload. Without an override, this call throws too.
            DispatchNotification(notification);
        }

        public virtual void CancelDelayedNotifications(SelveViaNotificationChannel channel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// minutesDelay defaults to 0, which the convenience overload relies on to send
        /// immediately.
        /// </summary>
        public virtual void DispatchNotification(SelveViaNotification notification, double minutesDelay = 0)
        {
            throw new NotImplementedException();
        }
    }

    public class SelveViaNotification
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public SelveViaNotificationChannel Channel { get; set; }
    }
}
