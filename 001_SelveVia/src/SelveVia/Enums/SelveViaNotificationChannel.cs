/*
 * NotSpecified is zero; the others follow implicitly as 1, 2 and 3.
 */
namespace SelveVia.Enums
{
    public enum SelveViaNotificationChannel
    {
        NotSpecified = 0,
        SentTickets,
        NewLoadRequests,
        DeliveryTicketReminder
    }
}
