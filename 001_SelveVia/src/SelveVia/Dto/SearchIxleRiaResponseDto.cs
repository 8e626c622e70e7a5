using System.Collections.Generic;

namespace SelveVia.Dto
{
    /// <summary>
    /// Result of a ixleria search; the split lists hold the parts when a ticket was split.
    /// </summary>
    public class SearchIxleRiaResponseDto {
        public bool HasDeliveryTickets { get; set; }
        public MeteredTicketDownloadDTO MeteredTicket { get; set; }
        public IxleRiaDownloadDTO IxleRia { get; set; }
        public List<MeteredTicketDownloadDTO> SplitMeteredTickets { get; set; }
        public List<IxleRiaDownloadDTO> SplitIxleRias { get; set; }
        public LoadRequestDto LoadRequest { get; set; }
    }
}
