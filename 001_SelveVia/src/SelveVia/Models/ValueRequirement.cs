/*
 * Whether a value is optional, required or excluded; Optional is 0 and the default.
 */
namespace SelveVia.Models
{
    public enum ValueRequirement
    {
        Optional = 0,
        Required = 1,
        Excluded = 2,
    }
}
