/*
 * Maps each notification channel to three fixed values: a string ID, a display name and a
 * priority. In every switch, NotSpecified and any value not listed fall to the default branch,
 * which gives "GeneralAlerts", "General" and Default. So the initial value of each local is always
 * overwritten.
 */
using SelveVia.Notifications;

namespace SelveVia.Enums
{
	public static class SelveViaNotificationChannelExtensions
	{
		public static string GetID(this SelveViaNotificationChannel channel)
		{
			var channelId = string.Empty;
			switch (channel)
			{
				case SelveViaNotificationChannel.SentTickets:
					channelId = "SentTickets";
					break;
				case SelveViaNotificationChannel.NewLoadRequests:
					channelId = "NewLoadRequests";
					break;
				case SelveViaNotificationChannel.DeliveryTicketReminder:
					channelId = "DeliveryTicketReminder";
					break;
				case SelveViaNotificationChannel.NotSpecified:
				default:
					channelId = "GeneralAlerts";
					break;
			}
			return channelId;
		}
		public static string GetDisplay(this SelveViaNotificationChannel channel)
		{
			var display = string.Empty;
			switch (channel)
			{
				case SelveViaNotificationChannel.SentTickets:
					display = "Ticket Send Notifications";
					break;
				case SelveViaNotificationChannel.NewLoadRequests:
					display = "New Load Requests";
					break;
				case SelveViaNotificationChannel.DeliveryTicketReminder:
					display = "Delivery Ticket Reminders";
					break;
				case SelveViaNotificationChannel.NotSpecified:
				default:
					display = "General";
					break;
			}
			return display;
		}
		public static SelveViaNotificationPriority GetPriority(this SelveViaNotificationChannel channel)
		{
			var priority = SelveViaNotificationPriority.Unspecified;
			// NewLoadRequests gets Max and DeliveryTicketReminder gets High. SentTickets shares
			// Default with the fallback, so only the first two are raised above it.
			switch (channel)
			{
				case SelveViaNotificationChannel.SentTickets:
					priority = SelveViaNotificationPriority.Default;
					break;
				case SelveViaNotificationChannel.NewLoadRequests:
					priority = SelveViaNotificationPriority.Max;
					break;
				case SelveViaNotificationChannel.DeliveryTicketReminder:
					priority = SelveViaNotificationPriority.High;
					break;
				case SelveViaNotificationChannel.NotSpecified:
				default:
					priority = SelveViaNotificationPriority.Default;
					break;
			}
			return priority;
		}
	}
}
