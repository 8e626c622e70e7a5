/*
 * Decides whether a water ticket may still receive an ArrivedAtShop timed event. The ticket
 * itself, or its latest delivery ticket, must have been saved within the hours set by
 * GlobalConstants.ElapsedHoursAllowedForEntryArrivedAtShopEvent, and no ArrivedAtShop event may
 * already be recorded.
 */
using System;
using System.Linq;

namespace WaterTicket.Extensions
{
    public static class WaterTicketModelExtensions
    {
        public static bool IsEligibleForArrivedAtShopEvent(this SelveVia.Models.WaterTicketModel waterTicket)
        {
            long twelveHourTicks = new TimeSpan(GlobalConstants.ElapsedHoursAllowedForEntryArrivedAtShopEvent, 0, 0).Ticks;
            long timeSinceTicketTicks = (DateTime.UtcNow.Ticks - waterTicket.TicketSaveTimeUtcTicks);
            long? timeSinceRelevantDeliveryDocumentTicks = null;
            if (waterTicket.DeliveryTickets.Count > 0)
            {
                // Nullable dates sort null as lowest, so a ticket without a save time is picked
                // only when no delivery ticket has one.
                SelveVia.Models.WaterDeliveryTicket relevantTicket = waterTicket.DeliveryTickets
                    .OrderByDescending(item => item.SaveTimeUtc)
                    .FirstOrDefault();
                if (relevantTicket.SaveTimeUtc.HasValue)
                {
                    timeSinceRelevantDeliveryDocumentTicks = DateTime.UtcNow.Ticks - relevantTicket.SaveTimeUtc.Value.Ticks;
                }
            }
            // A null delivery age compares false, so only the ticket's own age counts then. With a
            // 12-hour limit, a ticket saved 13 hours ago whose latest delivery ticket was saved 2
            // hours ago is eligible. The `!= true` test treats a null event list as having no
            // event.
            if ((timeSinceTicketTicks < twelveHourTicks || timeSinceRelevantDeliveryDocumentTicks < twelveHourTicks) &&
                waterTicket.RecordedTimedEvents?.Any(rte => rte.EventType == SelveVia.Models.TimedEventType.ArrivedAtShop) != true)
            {
                return true;
            }
            return false;
        }
    }
}
