/*
 * Holds the four corner texts of a list cell, for UI tests.
 */
namespace SelveVia.UiTestUtilities
{
    public class FourTextCell
    {
        public string TopLeftText;
        public string TopRightText;
        public string BottomLeftText;
        public string BottomRightText;
    }
}
