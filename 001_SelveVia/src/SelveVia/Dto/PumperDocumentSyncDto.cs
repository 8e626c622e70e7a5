/*
 * Groups the ticket and request documents of a pumper sync: IxleRia, water, metered, gauger and
 * load request records, freight charges, route subscription ids and seal events. Every list starts
 * empty so an untouched section is an empty list rather than null, but the two configuration
 * objects have no default and can be null.
 */
using SelveVia.DTOs;
using System.Collections.Generic;

namespace SelveVia.Dto
{
    public class PumperDocumentSyncDto
    {
        public LoadRequestConfigurationDTO LoadRequestConfig { get; set; }

        public LoadRequestConfigurationDTO ExpenseLoadOrderConfig { get; set; }

        /// <summary>
        /// Holds the download form of the ticket, which carries more fields than the upload form.
        /// </summary>
        public List<IxleRiaDownloadDTO> IxleRias { get; set; } = new List<IxleRiaDownloadDTO>();

        public List<WaterTicketDownloadDto> WaterTickets { get; set; } = new List<WaterTicketDownloadDto>();

        public List<WaterDeliveryTicketDownloadDto> WaterDeliveryTickets { get; set; } = new List<WaterDeliveryTicketDownloadDto>();

        public List<MeteredTicketDownloadDTO> MeteredTickets { get; set; } = new List<MeteredTicketDownloadDTO>();

        public List<LoadRequestDownloadDto> LoadRequests { get; set; } = new List<LoadRequestDownloadDto>();

        public List<GaugerTicketDTO> GaugerTickets { get; set; } = new List<GaugerTicketDTO>();

        public List<AdditionalFreightChargesDownloadDto> AdditionalFreightCharges { get; set; } = new List<AdditionalFreightChargesDownloadDto>();

        public List<int> LiveRouteSubscriptions { get; set; } = new List<int>();

        public List<SealEventSealDTO> SealEvents { get; set; } = new List<SealEventSealDTO>();
    }
}
