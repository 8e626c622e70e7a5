/*
 * A ticket number with one timed event, which the converter may leave null.
 */
namespace SelveVia.DTOs
{
    public class WaterTicketShopArrivalEventDto
    {
        public string TicketNumber { get; set; }

        public RecordedTimedEventDto RecordedTimedEvent { get; set; }
    }
}
