/*
 * Values start at 1, so a default zero matches no member.
 */
namespace SelveVia.Dto
{
    public enum OnOffOpen
    {
        On = 1,
        Off = 2,
        Reopen = 3
    }
}
