/*
 * Holds shared constants; DaysBetweenFullReplacementSyncs limits how old the last full replacement
 * may get.
 */
namespace WaterTicket
{
    public static class GlobalConstants
    {
        public const string EmbeddedResourceIdPath = "WaterTicket.Resources.embedded.";
        public const int DaysBetweenFullReplacementSyncs = 7;
        public const int ElapsedHoursAllowedForEntryArrivedAtShopEvent = 12;
    }
}
