/*
 * Declares the web calls the water app makes: version posting and startup actions, login, full and
 * quick data downloads, ticket sending, load requests, and freight charge and shop arrival posts.
 */
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Dto;
using System;
using System.Threading.Tasks;
using WaterTicket.ErrorHandling;

namespace WaterTicket.Interfaces
{
    public interface IWaterTicketWebServices
    {
        void PostVersion(AppUpdateStatus appUpdateStatus);

        /// <param name="effectiveLastFullSync">Pass null will always pull all data</param>
        /// <param name="apiKey">null uses the manager's default api key</param>
        /// <param name="popup">pass a popup in if you want to update it</param>
        Task<GeneralNetworkResponse<AllDataDTO>> GetAllDataAsync(System.Threading.CancellationToken ct, DateTime? effectiveLastFullSync, string lastSyncFilters, DateTime? lastDocumentUpdateSyncDateTime, string apiKey, IPopup popup = null);

        /// <summary>
        /// Downloads document changes since the given time; SyncerWater uses it for quick syncs and
        /// passes the API key the sync started with.
        /// </summary>
        Task<GeneralNetworkResponse<DocumentSyncDtoRtm>> GetQuickDataAsync(DateTime? lastDocumentUpdateSyncDateTime, System.Threading.CancellationToken ct, string startingApiKey, IPopup popup = null);
        Task<GeneralNetworkResponse> SendTicketAsync(WaterTicketDto dto, string userKey = null);
        Task<LoadRequestDTOResponse> GetLoadRequestsAsync(System.Threading.CancellationToken ct);

        Task<LoginResponse> LogInAsync(LoginDTO loginDto);

        /// <summary>
        /// Both freight charge calls take the ticket number separately from the DTO, plus an
        /// optional user key, and differ only in their DTO type.
        /// </summary>
        Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsyncOld(AdditionalFreightChargesDtoOld dto, string SelveViaTicketNumber, string userKey = null);
        Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(SelveVia.DTOs.AdditionalFreightChargesDto dto, string SelveViaTicketNumber, string userKey = null);

        Task<GeneralNetworkResponse> SendArrivedAtShopEventAsync(SelveVia.DTOs.WaterTicketShopArrivalEventDto dto, string SelveViaTicketNumber, string userKey = null);

        ServerRequestedStartupAction GetServerRequestedStartupAction(AppUpdateStatus appUpdateStatus);
    }
}
