/*
 * AvailableAndRequired is 3, the bitwise sum of Available 1 and Required 2.
 */
namespace SelveVia.Dto
{
    public enum AvailableRequiredFlags
    {
        None = 0,
        Available = 1,
        Required = 2,
        AvailableAndRequired = 3
    }
}
