/*
 * Label preset with the shared text colour and margin from Styling.
 */
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public class StyledLabel : Label
    {
        public StyledLabel()
        {
            TextColor = Styling.LabelTextColor;
            Margin = Styling.LabelAndEntryMarginSize;
        }
    }
}
