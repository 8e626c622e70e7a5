/*
 * CPCL printer font numbers; value 3 is skipped, so Arial is 4.
 */
namespace SelveVia.Printing
{
    public enum CpclFontType
    {
        Pixellated = 0,
        Cursive = 1,
        OrcA_Similar = 2,
        Arial = 4,
        TimesNewRoman = 5,
        OrcA = 6,
        Miramonte = 7
    }
}
