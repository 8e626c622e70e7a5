/*
 * Exposes the local time zone as an ITimeZoneInfo.
 */
namespace SelveVia.Interfaces
{
    public interface IDateAndTime
    {
        ITimeZoneInfo LocalTimeZone { get; }
    }
}
