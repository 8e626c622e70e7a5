/*
 * Validation rules for a color cut value, numbered 0 to 7; AllowNull is 0, so an unset field reads
 * as AllowNull.
 */
namespace SelveVia.Models
{
    public enum ColorCutRequirement
    {
        AllowNull = 0,
        AnyNonNullValueAllowed = 1,
        MustBeGreaterThan0 = 2,
        Exclude = 3,
        Possible = 4,
        Required = 5,
        Disable = 6,
        MustBeGreaterThanWater = 7,
    }
}
