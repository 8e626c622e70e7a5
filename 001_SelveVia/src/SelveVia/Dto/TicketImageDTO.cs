/*
 * One ticket photo: the image as a string, capture time as UTC ticks in text, and the ticket it
 * belongs to.
 */
namespace SelveVia.Dto {
    public class TicketImageDTO {
        public string ImageAsCompressedString { get; set; }
        public string TimeTakenUtcTicks { get; set; }
        public string AssociatedTicketNumber { get; set; }
        public int TicketImageNumber { get; set; }
        public string AssociatedTicketType { get; set; }

    }
}
