/*
 * Volume measurement modes numbered 1 to 3; zero matches no member.
 */
namespace SelveVia.Dto
{
    public enum VolumeMeasurementMode
    {
        HeightMeasurements = 1,
        TruckVolume = 2,
        DriverChoice = 3
    }
}
