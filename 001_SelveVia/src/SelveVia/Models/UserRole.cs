/*
 * User roles numbered 0 to 9; Gauger is 0, so an unset role reads as Gauger rather than
 * NotSpecified.
 */
namespace SelveVia.Models
{
    public enum UserRole
    {
        Gauger = 0,
        RtmTrucker = 1,
        Pumper = 2,
        WaterTrucker = 3,
        RecyclerTrucker = 4,
        NotSpecified = 5,
        Trucker = 6,
        Driver = 7,
        Supplier = 8,
        Tech = 9
    }
}
