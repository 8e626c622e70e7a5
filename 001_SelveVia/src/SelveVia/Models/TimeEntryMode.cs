/*
 * How time is entered, as start and end times or as hours and minutes; Neither is 0.
 */
namespace SelveVia.Models
{
    public enum TimeEntryMode
    {
        Neither = 0,
        StartAndEndTimes = 1,
        HoursAndMinutes = 2
    }
}
