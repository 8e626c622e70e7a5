namespace SelveVia.Models
{
    /// <summary>
    /// The time a driver arrived at the shop after hauling the ticket with this number.
    /// </summary>
    public class WaterTicketShopArrivalEvent
    {
        public string TicketNumber { get; set; }

        public RecordedTimedEvent RecordedTimedEvent { get; set; }
    }
}
