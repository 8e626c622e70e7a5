/*
 * Time picker that starts with the enabled entry and picker background and text colors.
 */
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class ExtendedTimePicker : TimePicker
    {
        public ExtendedTimePicker()
        {
            BackgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;
            TextColor = Styling.EnabledEntryAndPickerTextColor;
        }
    }
}
