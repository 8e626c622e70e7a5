/*
 * Valve kinds numbered 1 to 8; Invalid is zero, so an unset value reads as Invalid.
 */
namespace SelveVia.Dto
{
    public enum ValveTypes
    {
        Invalid = 0,
        Sales = 1,
        Production = 2,
        EqualizationOverflowLeft = 3,
        Drain = 4,
        Drain2 = 5,
        EqualizationOverflowRight = 6,
        Recycle = 7,
        Recycle2 = 8
    }
}
