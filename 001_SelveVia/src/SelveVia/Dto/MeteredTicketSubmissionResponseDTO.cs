/*
 * Reuses the shared ticket submission response unchanged for metered tickets.
 */
using SelveVia.DTOs;

namespace SelveVia.Dto
{
    public class MeteredTicketSubmissionResponseDTO : TicketBaseSubmissionResponseDto
    {
    }
}
