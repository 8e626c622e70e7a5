/*
 * Resource kinds with spaced values, from Basin 10 to Trailer 410; Unspecified is zero and the
 * default.
 */
namespace SelveVia.Enums
{
    public enum CompanyDefinedResourceType
    {
        Unspecified = 0,
        Basin = 10,
        Field = 20,
        Route = 30,
        LeasePad = 100,
        Tank = 150,
        LeasePadMeter = 200,
        TruckMeter = 250,
        Truck = 400,
        Trailer = 410,
    }
}
