/*
 * Seal kinds numbered 1 to 6; a default zero matches none.
 */
namespace SelveVia.Dto
{
    public enum SealTypes
    {
        Open = 1,
        Close = 2,
        Existing = 3,
        Starting = 4,
        OpenDevice = 5,
        CloseDevice = 6
    }
}
