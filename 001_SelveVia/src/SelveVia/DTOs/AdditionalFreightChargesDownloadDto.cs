namespace SelveVia.DTOs
{
    /// <summary>
    /// Freight charges as the server sends them back, with the ticket they belong to.
    /// </summary>
    public class AdditionalFreightChargesDownloadDto : AdditionalFreightChargesDto
    {
        public string SelveViaTicketNumber { get; set; }
    }
}
