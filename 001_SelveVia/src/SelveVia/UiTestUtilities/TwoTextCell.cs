/*
 * Holds a title and detail text pair, for UI tests.
 */
namespace SelveVia.UiTestUtilities
{
    public class TwoTextCell
    {
        public string Title;
        public string Detail;
    }
}
