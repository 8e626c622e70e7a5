/*
 * Decides when the home page syncs and whether that sync is full or quick for the water ticket
 * app, building on the shared base sync logic. An automatic sync is forced whenever the stored
 * server data version differs from 5. The full-or-quick choice also weighs the time since the last
 * full sync and the logged-in user's company. Both sync steps ignore the sync type: sending pushes
 * every unsent ticket, and the database step always runs a full sync. Afterwards the view model
 * refresh callback is invoked.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Shared.Syncing;
using WaterTicket.DataAccess;
using WaterTicket.Remote;
using Xamarin.Forms;
using SelveVia;
using SelveVia.Background;
using SelveVia.DataAccess;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.MetricReporting;

namespace WaterTicket.Syncing
{
	public class HomePageSyncLogicWater : HomePageSyncLogicBase
	{
		protected override int TotalFullSyncSteps => 7;
		protected override int TotalQuickSyncSteps => 6;
		public override int? LastFullSyncCompanyId => Container.Get<LocalDataTrucker>().LastFullSyncCompanyId;
		protected override string NeedsAutoSyncMessage => Strings.Get("T_YouMayNotHaveUpToDateData_HomePage");

		public HomePageSyncLogicWater() : base()
		{
			// DetermineAutomaticSyncType uses this as the full-sync threshold: 240 minutes, so
			// four hours.
			SyncTimesModel.IncrementalAssetSyncIntervalInMinutes = 240;
		}

		public override bool NeedsToAutoSync()
		{
			var result = true;

			// The base answer replaces the initial true, so only the base check and the version
			// check below decide.
			result = base.NeedsToAutoSync();

			var serverDataVersion = Container.Get<LocalDataTrucker>().ServerDataVersion;
			var requestListItemServerDataVersion = 5;

			// A version mismatch forces a sync even when the base says none is needed; for
			// example, a stored version of 4 gives true.
			if (serverDataVersion != requestListItemServerDataVersion)
				result = true;

			return result;
		}

		protected override bool HasSynced => Container.Get<SyncerWater>().HasSynced();

		protected override SyncType DetermineAutomaticSyncType()
		{
			var lastFullSyncUtc = Container.Get<ILocalDataBase>().LastFullSyncDateUtc;

			// A null date means no full sync has run yet; a last full sync 5 hours ago exceeds 240
			// minutes and makes one due.
			var fullSyncDue = lastFullSyncUtc == null || DateTime.UtcNow - lastFullSyncUtc > TimeSpan.FromMinutes(SyncTimesModel.IncrementalAssetSyncIntervalInMinutes);
			var serverDataVersion = Container.Get<LocalDataTrucker>().ServerDataVersion;
			var requestListItemServerDataVersion = 5;
			if (serverDataVersion != requestListItemServerDataVersion)
				fullSyncDue = true;
			var isLoggedInWithNoCompanyId = Container.Get<IPinLoginManager>().User != null && Container.Get<IPinLoginManager>().User.CompanyId <= 0;
			var isDifferentCompany = Container.Get<IPinLoginManager>().User != null && Container.Get<IPinLoginManager>().User.CompanyId != LastFullSyncCompanyId;

			if (fullSyncDue || isLoggedInWithNoCompanyId || isDifferentCompany)
				return SyncType.Full;
			else
				return SyncType.Quick;
		}

		protected override async Task<GeneralNetworkResponse> SendUnsentTicketsAsync(SyncType syncType, System.Threading.CancellationToken ct, IPopup popup)
		{
			return await Container.Get<TicketSenderWater>().TrySendAllAsync(ct, WhatToSend.All, popup);
		}

		protected override async Task<GeneralNetworkResponse> SyncDatabaseAsync(SyncType syncType, System.Threading.CancellationToken ct, IPopup popup)
		{
			// Throws rather than returning a failed response, so callers must handle the
			// exception.
			if (Container.Get<IPinLoginManager>().NeedsToLoadUser)
				throw new InvalidOperationException("The user must be logged in to sync");

			// The sync type is ignored here, so even a quick sync runs the full syncer.
			return await Container.Get<SyncerWater>().PerformFullSyncAsync(ct, popup);
		}

		protected override void AfterSendAndSync(bool wasSuccessful)
		{
			RefreshViewModel?.Invoke();
		}
	}
}
