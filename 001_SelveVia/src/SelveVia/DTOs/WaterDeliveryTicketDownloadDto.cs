namespace SelveVia.DTOs
{
    /// <summary>
    /// A water delivery ticket as the server sends it, with the number it issued.
    /// </summary>
    public class WaterDeliveryTicketDownloadDto : WaterDeliveryTicketDto
    {
        public string SelveViaDeliveryTicketNumber { get; set; }
    }
}
