/*
 * Frame with no shadow, a transparent background, full-width fill, a themed group-box border and 4
 * units of padding.
 */
using SelveVia.Forms;

using Xamarin.Forms;

namespace SelveVia.Views
{
    public class StyledFrame : Frame
    {
        public StyledFrame()
        {
            HasShadow = false;
            HorizontalOptions = LayoutOptions.Fill;
            BackgroundColor = Color.Transparent;

            BorderColor = Styling.GroupBoxBorder;

            Padding = 4;
        }
    }
}
