/*
 * Sends a notification object with an optional delay in minutes, or a title and message on a
 * channel, and cancels delayed notifications for a channel.
 */
using SelveVia.Enums;
using SelveVia.Notifications;

namespace SelveVia.Interfaces
{
    public interface IPersistentNotifier
    {
        void DispatchNotification(SelveViaNotification notification, double minutesDelay = 0);
        void DispatchNotification(string title, string message, SelveViaNotificationChannel channel = SelveViaNotificationChannel.NotSpecified);
        void CancelDelayedNotifications(SelveViaNotificationChannel channel);
    }
}
