namespace SelveVia.DTOs
{
    /// <summary>
    /// The server's reply to a submitted ticket: its entity id and the ticket number it issued.
    /// </summary>
    public class TicketBaseSubmissionResponseDto
    {
        public int EntityId { get; set; }

        public string TicketNumber { get; set; }
    }
}
