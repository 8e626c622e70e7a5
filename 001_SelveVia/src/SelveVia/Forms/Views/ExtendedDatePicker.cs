/*
 * Date picker that starts with the app's enabled entry and picker background and text colors.
 */
using Xamarin.Forms;
using SelveVia.Models;
using ZXing.Mobile;


namespace SelveVia.Forms.Views
{
    public class ExtendedDatePicker : DatePicker
    {
        public ExtendedDatePicker()
        {
            BackgroundColor = Styling.EnabledEntryAndPickerBackgroundColor;
            TextColor = Styling.EnabledEntryAndPickerTextColor;
        }
    }
}
