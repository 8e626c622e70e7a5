namespace SelveVia.DTOs
{
    /// <summary>
    /// The sync a reply answers: its filters and the server times (ISO 8601 UTC) to sync from next.
    /// </summary>
    public class SyncRequestDto
    {
        public string LastSyncFilters { get; set; }

        public string LastAssetSyncTimeUtc { get; set; }

        public string LastDocumentSyncTimeUtc { get; set; }
    }
}
