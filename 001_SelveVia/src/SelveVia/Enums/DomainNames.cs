/*
 * Domain names with implicit values 0 to 4, so Test is the default.
 */
namespace SelveVia.Enums
{
    public enum DomainNames
    {
        Test,
        Staging,
        Beta,
        Production,
        Developer
    }
}
