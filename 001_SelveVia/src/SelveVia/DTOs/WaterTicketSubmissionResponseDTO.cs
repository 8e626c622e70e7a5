/*
 * A water ticket reply: just the base entity id and number.
 */
namespace SelveVia.DTOs
{
    public class WaterTicketSubmissionResponseDTO : TicketBaseSubmissionResponseDto
    {
    }
}
