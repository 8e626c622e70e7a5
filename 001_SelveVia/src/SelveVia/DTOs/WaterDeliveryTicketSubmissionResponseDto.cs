/*
 * The delivery ticket number the server issued for a submission.
 */
namespace SelveVia.DTOs
{
    public class WaterDeliveryTicketSubmissionResponseDto
    {
        public string SelveViaDeliveryTicketNumber { get; set; }
    }
}
