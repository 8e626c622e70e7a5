/*
 * Carries the last asset sync time and the last sync filters as strings for a sync request;
 * ToString writes each value after its label.
 */
namespace SelveVia.Dto
{
	public class SyncRequestDtoWater
    {
        public string LastAssetSyncUtc { get; set; }
        public string LastSyncFilters { get; set; }

        public override string ToString()
        {
            return "LastAssetSyncUtc:" + this.LastAssetSyncUtc + "LastSyncFilters:" + this.LastSyncFilters;
        }
    }
}
