/*
 * Holds the string identifier constant for the well selection view's state picker.
 */
namespace SelveVia.Forms.Views
{
    public static class WellSelectionViewIds
    {
        public const string StatePicker = "StatePicker";
    }
}
