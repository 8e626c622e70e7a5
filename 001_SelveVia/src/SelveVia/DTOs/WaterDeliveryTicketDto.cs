namespace SelveVia.DTOs
{
    /// <summary>
    /// A water delivery ticket, sent under the number of the water ticket it belongs to. Times
    /// are ISO 8601 UTC.
    /// </summary>
    public class WaterDeliveryTicketDto : WaterTicketDtoBase
    {
        public string OwningSelveViaTicketNumber { get; set; }

        public string StartUnloadingDateTimeUtc { get; set; }

        public string StopUnloadingDateTimeUtc { get; set; }

        public string SaveDateTimeUtc { get; set; }
    }
}
