using System;
using System.Collections.Generic;
using System.Linq;
using IxleRia.BusinessLogic;
using SelveVia;
using SelveVia.Enums;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Notifications;

namespace IxleRia.Notifications
{
	public class RtmNotifications
	{
		public void DispatchTicketSentNotification()
		{
			Container.Get<IMetricReporting>().TrackMethod(nameof(RtmNotifications), nameof(DispatchTicketSentNotification));
			var notification = new SelveViaNotification
			{
				Channel = SelveViaNotificationChannel.SentTickets,
				Message = Strings.Get("T_TicketSentMessage_TicketSubmission"),
				Title = Strings.Get("T_TicketSentTitle_TicketSubmission")
			};
			Container.Get<IPersistentNotifier>().DispatchNotification(notification, 0);
		}

		public void DispatchNewLoadRequestsNotification(IEnumerable<LoadRequestModel> newLoadRequests)
		{
			Container.Get<IMetricReporting>().TrackMethod(nameof(RtmNotifications), nameof(DispatchNewLoadRequestsNotification));
			var notification = new SelveViaNotification
			{
				Title = Strings.Get("T_NewLoadRequestTitle_Syncing"),
				Channel = SelveViaNotificationChannel.NewLoadRequests,
				Message = Strings.Get("T_NewLoadRequests_Syncing")
			};
			Container.Get<IPersistentNotifier>().DispatchNotification(notification, 0);
			// The sound plays after the notification is dispatched, every time, regardless of how
			// many load requests were passed.
			Container.Get<IAudioPlayer>().PlaySound("greatsuccess.mp3");
		}

		/// <summary>
		/// Only the single newest ticket across run and metered tickets is checked; older tickets
		/// lacking delivery tickets never raise a reminder.
		/// </summary>
		public void CreateOrUpdateDeliveryTicketNotification()
		{
			Container.Get<IMetricReporting>().TrackMethod(nameof(RtmNotifications), nameof(CreateOrUpdateDeliveryTicketNotification));
			var finder = Container.Get<IFinder>();
			// The lookback covers 14 days: a ticket saved 15 days ago is ignored even when it has
			// no delivery ticket, so no reminder is raised for it.
			var twoWeeksAgoUtcTicks = DateTime.UtcNow.AddDays(-14).Ticks;
			var tickets = new List<TicketBase>();

			// Find the newest recent ixleria.
			var ixleRia = finder.GetAllIxleRiasRecursively()
				.Where(x => x.SaveTime > twoWeeksAgoUtcTicks) // due to bugs we sometimes don't save the delivery ticket, so cut off the lookback at two weeks.
				.OrderByDescending(x => x.SaveTime)
				.FirstOrDefault();
			if (ixleRia != null)
				tickets.Add(ixleRia);

			// Find the newest recent metered ticket.
			var meterTicket = finder.GetAllMeteredTicketsRecursively()
				.Where(x => x.SaveTime > twoWeeksAgoUtcTicks) // due to bugs we sometimes don't save the delivery ticket, so cut off the lookback at two weeks.
				.OrderByDescending(x => x.SaveTime)
				.FirstOrDefault();
			if (meterTicket != null)
				tickets.Add(meterTicket);
			
			// Find the newest overall ticket.
			var newestTicket = tickets.OrderByDescending(x => x.SaveTime).FirstOrDefault();

			// Any of these conditions cancels the pending reminder: no recent ticket, a delivery
			// ticket already attached, or the ticket being ineligible. Calling this again after a
			// delivery ticket is added therefore clears the reminder.
			if (newestTicket == null
				|| newestTicket.DeliveryTickets.Any()
				|| !TicketAddonLogic.DetermineEligibilityForDeliveryAddons(newestTicket, finder.GetParentTicketFor(newestTicket)))
			{
				Container.Get<IPersistentNotifier>().CancelDelayedNotifications(SelveViaNotificationChannel.DeliveryTicketReminder);
				return;
			}

			var notification = new SelveViaNotification()
			{
				Channel = SelveViaNotificationChannel.DeliveryTicketReminder,
				Title = Strings.Get("T_DeliveryTicketReminder_Title"),
				Message = Strings.Get("T_DeliveryTicketReminder_Message")
			};

			// Create or update the delayed reminder for this ticket.
			Container.Get<IPersistentNotifier>().DispatchNotification(notification, 30);
		}
	}
}
