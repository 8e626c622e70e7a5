/*
 * Loading is 1, so EnRoute is 2 and Unloading 3; zero is unnamed.
 */
namespace SelveVia.Dto.Enums

{
    public enum AdditionalFreightChargesType
    {
        Loading = 1,
        EnRoute,
        Unloading
    }
}
