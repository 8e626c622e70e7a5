using System;

namespace SelveVia.Models
{
    /// <summary>
    /// Model given to the server app during sync to save
    /// info about the current sync time and to get any needed data on
    /// the syncs history
    /// Is a sql container
    /// </summary>
    public class SyncRecord
    {
        /// <summary>
        /// The company that had sync completed in the last full sync
        /// </summary>
        public int? LastFullSyncCompanyId { get; set; }

        /// <summary>
        /// Will be non null when a client has dl'ed their binaries
        /// since their last full replacement sync
        /// </summary>
        public DateTime? FullReplacementSyncDate { get; set; }
        
        /// <summary>
        /// The faux time that our db will set for us since the
        /// overall app's time could fluxuate
        /// Used when querying against our changesets to get what is new
        /// for the client, and when saving the new sync value for the user
        /// </summary>
        public DateTime? FullSyncDate { get; set; }
        
        /// <summary>
        /// The sync date for a quick sync
        /// At this point only a Seals sync is a quick sync
        /// </summary>
        public DateTime QuickSyncDate { get; set; }
        
        /// <summary>
        /// The last filter state that was synced.
        /// If the current filter state is different from the saved value the user did synced using different filters
        /// so they need to be updated.
        /// </summary>
        public string FullSyncFilters { get; set; }

        /// <summary>
        /// The last user that was synced.
        /// </summary>
        public string LastUserSynced { get; set; }
    }
}
