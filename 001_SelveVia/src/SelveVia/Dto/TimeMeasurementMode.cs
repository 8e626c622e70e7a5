/*
 * Time measurement modes numbered 1 to 3; zero matches no member.
 */
namespace SelveVia.Dto
{
    public enum TimeMeasurementMode
    {
        StartAndEndTimes = 1,
        HoursAndMinutes = 2,
        DriverChoice = 3
    }
}
