/*
 * Sync kinds; Full is zero, so it is the default.
 */
namespace SelveVia
{
    public enum SyncType
    {
        Full = 0,
        Quick = 1
    }
}
