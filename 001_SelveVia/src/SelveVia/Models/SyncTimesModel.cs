namespace SelveVia.Models
{
    /// <summary>
    /// Model given to the client by the server for the next sync time to use
    /// When scheduling syncs
    /// </summary>
    public class SyncTimesModel
    {
        /// <summary>
        /// The defaults are one week (60 × 24 × 7 = 10080 minutes), two days (2880 minutes) and ten
        /// minutes. They apply until the server sends its own values.
        /// </summary>
        public int FullAssetReplacementSyncIntervalInMinutes { get; set; } = 60 * 24 * 7; // 10080
        public int IncrementalAssetSyncIntervalInMinutes { get; set; } = 60 * 24 * 2; // 2880
        public int DocumentSyncIntervalInMinutes { get; set; } = 10;
    }
}
