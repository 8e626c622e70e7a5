/*
 * Synchronizes local water-ticket data with the server, either as a full sync of assets and
 * documents or as a quick sync of documents only. Both paths run through PerformSyncInternalAsync,
 * which requires a loaded user and checks connectivity; full syncs also check that the client and
 * server clocks match before downloading. A full sync uses the stored last sync time, company,
 * filters and data version to decide whether to replace the server cache wholesale or merge into
 * it, and writes the cache under a process-wide semaphore. Both paths then record the document
 * sync time and save user-created data under the API key captured when the sync began.
 */
using SelveVia;
using SelveVia.Converters;
using SelveVia.DataAccess;
using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WaterTicket.Interfaces;
using WaterTicket.ErrorHandling;
using WaterTicket.Converters;
using WaterTicket.Models;

namespace WaterTicket.DataAccess
{
    public class SyncerWater
    {
        #region Public Methods
        public async Task<GeneralNetworkResponse> PerformQuickSyncAsync(System.Threading.CancellationToken ct, IPopup popup = null)
        {
            return await PerformSyncInternalAsync(SyncType.Quick, ct, popup);
        }

        public async Task<GeneralNetworkResponse> PerformFullSyncAsync(System.Threading.CancellationToken ct, IPopup popup = null)
        {
            return await PerformSyncInternalAsync(SyncType.Full, ct, popup);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// A clock mismatch is reported as a failure that is not a connectivity failure and carries
        /// a message for the user; matching clocks leave the response succeeded.
        /// </summary>
        private async Task<GeneralNetworkResponse> CheckClientServerTimes()
        {
            GeneralNetworkResponse toReturn = new GeneralNetworkResponse() { Succeeded = true };
            if (!await Container.Get<ITruckerWebServices>().DoServerAndClientTimesMatch())
            {
                toReturn.IsConnectivityFailure = false;
                toReturn.Message = Strings.Get("T_TimeMismatchMessage_Syncing");
                toReturn.Succeeded = false;
            }
            return toReturn;
        }

        private async Task<GeneralResponse> RefreshAllDataAsync(IPopup popup, CancellationToken ct)
        {
            // Starts from the last full sync time when the company is unchanged, otherwise null,
            // which makes the server send everything.
            var effectiveLastSyncTime = GetEffectiveLastFullSyncTime();
            var dataCache = Container.Get<LocalDataWater>();
            var lastFullReplacement = dataCache.LastFullReplacementSyncDateUtc;
            // If it was not a FULL replacement or the version isn't the current version force a sync
            var timeElapsedSinceLastFullReplacement = DateTime.UtcNow - lastFullReplacement;
            // Forces a full pull when no full replacement is recorded, when the last one is older
            // than DaysBetweenFullReplacementSyncs, or when the stored data version is not 5 (null
            // included). Example: a replacement 8 days ago gives 8 days > 7 days, so the time is
            // cleared.
            if (!lastFullReplacement.HasValue ||
                timeElapsedSinceLastFullReplacement > TimeSpan.FromDays(GlobalConstants.DaysBetweenFullReplacementSyncs)
                || dataCache.ServerDataVersion != 5)
            {
                effectiveLastSyncTime = null;
            }
            var lastSyncFilters = dataCache.LastFullSyncFilters;
            var lastDocumentUpdateSyncDateTime = dataCache.LastDocumentUpdateSyncDateTimeUtc;
            // If we start on a user's API key, we want to "go back" to that one at the end (in case it changed during sync)
            var startingApiKey = Container.Get<IPinLoginManager>().User.ApiKey;
            var fullSyncResponse = await Container.Get<IWaterTicketWebServices>().GetAllDataAsync(ct, effectiveLastSyncTime, lastSyncFilters, lastDocumentUpdateSyncDateTime, startingApiKey, popup);
            GeneralResponse syncAndUpdateDataResponse = GeneralResponse.UnsuccessfulResponse;
            if (popup != null)
                await popup.UpdateToast(Strings.Get("T_UpdatingDatabase_Syncing"));
            if (fullSyncResponse.Succeeded)
            {
                // The download replaces the cache outright when everything was requested, when no
                // filters were stored, or when the server's filters differ from the stored ones; a
                // null from the server counts as different when filters are stored.
                bool isFullReplacement = effectiveLastSyncTime == null 
                    || lastSyncFilters == null 
                    || lastSyncFilters != fullSyncResponse.Data?.LastSync?.LastSyncFilters;
                syncAndUpdateDataResponse = await UpdateServerData(fullSyncResponse.Data, isFullReplacement);
                // Document data is saved only after the server data was stored successfully.
                if (syncAndUpdateDataResponse.Succeeded)
                {
                    syncAndUpdateDataResponse = await UpdateLocalData(fullSyncResponse.Data, apiKey: startingApiKey);
                }
            }
            else
            {
                // On download failure, the unsuccessful response takes the failure details from
                // the network response.
                syncAndUpdateDataResponse.SetFrom(fullSyncResponse);
            }
            return syncAndUpdateDataResponse;
        }

        private async Task<GeneralResponse> RefreshDocumentSyncAsync(IPopup popup, GeneralResponse syncAndUpdateDataResponse, CancellationToken ct)
        {
            // A null incoming response counts as success, so a quick sync with no earlier step
            // still saves its documents.
            syncAndUpdateDataResponse = syncAndUpdateDataResponse ?? GeneralResponse.SuccessfulResponse;
            var lastDocumentUpdateSyncDateTime = Container.Get<LocalDataWater>().LastDocumentUpdateSyncDateTimeUtc;
            // If we start on a user's API key, we want to "go back" to that one at the end (in case it changed during sync)
            var startingApiKey = Container.Get<IPinLoginManager>().User.ApiKey;
            var quickSyncResponse = await Container.Get<IWaterTicketWebServices>().GetQuickDataAsync(lastDocumentUpdateSyncDateTime, ct, startingApiKey, popup);
            if (popup != null)
                await popup.UpdateToast(Strings.Get("T_UpdatingDatabase_Syncing"));
            if (quickSyncResponse.Succeeded)
            {
                // Local data is updated only when both the download and the incoming response
                // succeeded; otherwise the incoming response is returned as it is.
                if (syncAndUpdateDataResponse.Succeeded)
                {
                    syncAndUpdateDataResponse = await UpdateLocalData(quickSyncResponse.Data, apiKey: startingApiKey);
                }
            }
            else
            {
                syncAndUpdateDataResponse.SetFrom(quickSyncResponse);
            }
            return syncAndUpdateDataResponse;
        }

        private async Task<GeneralNetworkResponse> PerformSyncInternalAsync(SyncType syncType, CancellationToken ct, IPopup popup = null)
        {
            // Syncing without a loaded user throws instead of returning a failed response.
            if(Container.Get<IPinLoginManager>().NeedsToLoadUser)
            {
                throw new InvalidOperationException("The user must be logged in to sync");
            }
            ct.ThrowIfCancellationRequested();
            if (popup != null)
                await popup.UpdateToast(Strings.Get("T_CheckingConnection_Syncing"));
            var response = Container.Get<IConnection>().IsConnected(Strings.Get("T_CheckConnectionSync_SyncSend"));
            // Only full syncs check the clocks; a quick sync goes straight to the download after
            // the connectivity check.
            if (response.Succeeded && syncType == SyncType.Full)
            {
                if (popup != null)
                    await popup.UpdateToast(Strings.Get("T_CheckingClientSeverTime_Syncing"));
                response = await CheckClientServerTimes();
                ct.ThrowIfCancellationRequested();
            }


            if (response.Succeeded)
            {
                if (popup != null)
                    await popup.UpdateToast(Strings.Get("T_DownloadingData_Syncing"));

                // Get the orders assigned to this person
                var userId = Container.Get<IPinLoginManager>().User?.UserServerId;
                var allUserOrdersCreatedByTheUser = Container.Get<IFinder>().GetAllLoadRequests().Where(lr => userId.HasValue && lr.AssignedDriverUserId == userId).ToList();

                GeneralResponse syncAndUpdateDataResponse = null;
                if (syncType == SyncType.Full)
                {
                    syncAndUpdateDataResponse = await RefreshAllDataAsync(popup, ct);
                }
                else if (syncType == SyncType.Quick)
                {
                    // Passes null, which RefreshDocumentSyncAsync treats as an earlier success.
                    syncAndUpdateDataResponse = await RefreshDocumentSyncAsync(popup, syncAndUpdateDataResponse, ct);
                }
                else
                {
                    throw new NotSupportedException($"{syncType} is not a supported sync type");
                }
                // Copies the refresh outcome into the network response so the caller gets a single
                // result.
                response.SetFrom(syncAndUpdateDataResponse);
            }
            return response;
        }

        /// <summary>
        /// Static with one slot, so cache replacement is serialized across every SyncerWater
        /// instance; it is released in finally, so a throwing conversion or save does not leave
        /// later syncs waiting.
        /// </summary>
        static System.Threading.SemaphoreSlim updateServerDataSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        private async Task<GeneralResponse> UpdateServerData(AllDataDTO allData, bool isFullReplacement)
        {
            GeneralResponse toReturn = GeneralResponse.UnsuccessfulResponse;
            await updateServerDataSemaphore.WaitAsync();

            try
            {
                var dataCache = Container.Get<LocalDataWater>();

                (WaterTicketServerDataCache cache, Dictionary<int, List<CompanyWellData>> wells, Dictionary<int, List<CompanyTankData>> tanks) converted
                    = Container.Get<DtoToModelConverter>().ToModel<WaterTicketServerDataCache>(allData);

                dataCache.ReplaceDataPreserveNecessaryDocuments(converted.cache, converted.wells, converted.tanks, allData.ReservedTicketNumbers, isFullReplacement);
                // A full replacement stamps the cache with version 5, the value
                // RefreshAllDataAsync requires before it allows incremental syncs, and records the
                // filters and asset sync time. A partial update keeps the stored version instead.
                // Both are set before the cache is passed to LocalDataTrucker below.
                if (isFullReplacement)
                {
                    converted.cache.Version = 5;
                    dataCache.LastFullSyncFilters = allData.LastSync.LastSyncFilters;
                    dataCache.LastFullSyncDateUtc = allData.LastSync.LastAssetSyncTimeUtc.FromIso8601();
                }
                else if (dataCache.ServerDataVersion.HasValue)
                {
                    converted.cache.Version = dataCache.ServerDataVersion.Value;
                }
                Container.Get<LocalDataTrucker>().ReplaceData(converted.cache, isFullReplacement);


                if (allData?.ResourcesToRemove != null)
                {
                    dataCache.RemoveSpecifiedAssetsFromServerCache(allData.ResourcesToRemove);
                }
                // The save result becomes the return value; any exception above propagates after
                // the semaphore is released.
                toReturn = await Container.Get<ILocalDataBase>().SaveServerDataAsync(ServerDataType.All);
            }
            finally
            {
                updateServerDataSemaphore.Release();
            }
            return toReturn;
        }

        private async Task<GeneralResponse> UpdateLocalData(DocumentSyncDtoRtm alldata, string apiKey = null)
        {
            // Both overloads parse the server's ISO 8601 document sync time and forward to
            // InternalUpdateLocalData.
            DateTime serverDateTimeUtc = alldata.LastSync.LastDocumentSyncTimeUtc.FromIso8601();
            return await InternalUpdateLocalData(alldata.IxleRias, alldata.MeteredTickets, serverDateTimeUtc, apiKey);
        }

        private async Task<GeneralResponse> UpdateLocalData(AllDataDTO alldata, string apiKey = null)
        {
            DateTime serverDateTimeUtc = alldata.LastSync.LastDocumentSyncTimeUtc.FromIso8601();
            return await InternalUpdateLocalData(alldata.IxleRias, alldata.MeteredTickets, serverDateTimeUtc, apiKey);
        }

        internal async Task<GeneralResponse> InternalUpdateLocalData(List<IxleRiaDownloadDTO> ixleRias, List<MeteredTicketDownloadDTO> meteredTickets, DateTime serverDateTimeUtc, string apiKey = null)
        {
            GeneralResponse response = GeneralResponse.SuccessfulResponse;
            try
            {
                var data = Container.Get<LocalDataWater>();

                // Records the server's document sync time, which the next quick or full sync reads
                // back as its starting point.
                data.LastDocumentUpdateSyncDateTimeUtc = serverDateTimeUtc;

                // A non-empty key saves under that user's key, matching the key captured when the
                // sync began; otherwise the default save is used.
                if (!string.IsNullOrEmpty(apiKey))
                {
                    response = await data.SaveUserCreatedData(apiKey);
                }
                else
                {
                    response = await data.SaveUserCreatedData();
                }
            }
            catch (Exception e)
            {
                // Exceptions are reported to metrics and turned into a failed response carrying
                // the exception message instead of propagating.
                Container.Get<IMetricReporting>().Report(e);
                response.Succeeded = false;
                response.Message = e.Message;
            }
            return (response);
        }
        /// <summary>
        /// True only when a user with a positive company id is loaded and a full sync date in year
        /// 2000 or later is stored; a null date or DateTime's default (year 1) gives false.
        /// </summary>
        public bool HasSynced()
        {
            var siteSet = Container.Get<IPinLoginManager>().User != null
                          && Container.Get<IPinLoginManager>().User.CompanyId > 0;

            var lastSyncDateTimeSet = Container.Get<ILocalDataBase>().LastFullSyncDateUtc is DateTime lastGoodSyncDate
                ? lastGoodSyncDate.Year >= 2000
                : false;
            return siteSet && lastSyncDateTimeSet;
        }

        private static DateTime? GetEffectiveLastFullSyncTime()
        {
            // Example: a stored company 12 with a current user in company 15, or no stored company
            // or no user, leaves null and forces a full download.
            DateTime? effectiveLastSyncTime = null;
            // Sync all can only be performed if we have synced some data AND we are still in the same company as we were the last sync all data
            // otherwise we need to pull fresh data
            if (Container.Get<LocalDataTrucker>().LastFullSyncCompanyId is int companyId &&
                companyId == Container.Get<IPinLoginManager>().User?.CompanyId)
            {
                effectiveLastSyncTime = Container.Get<ILocalDataBase>().LastFullSyncDateUtc;
            }

            return effectiveLastSyncTime;
        }

        #endregion

    }
}
