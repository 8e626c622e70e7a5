/*
 * Subtitle bar whose visibility, text and font size bind to ShowSubtitleBar, SubtitleText and
 * SubtitleFontSize on the BindingContext. An outer layout in the subtitle outer color wraps a
 * 5-unit padded inner layout, and that inner layout holds a centered label. InnerColor reads and
 * writes the inner layout's background.
 */
using Xamarin.Forms;

using SelveVia.Forms;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
    public class SubtitleBarView : StackLayout
    {
        const double ViewHeight = 50;

        private StackLayout innerLayout;

        /// <summary>
        /// Works only after construction, since innerLayout is created by CreateView, which the
        /// constructor calls.
        /// </summary>
        public Color InnerColor
        {
            get => innerLayout.BackgroundColor;
            set => innerLayout.BackgroundColor = value;
        }

        public SubtitleBarView()
        {
            CreateView();
        }

        private void CreateView()
        {
            this.SetBinding(IsVisibleProperty, "ShowSubtitleBar");
            BackgroundColor = Styling.SubtitleOuterColor;
            Padding = 5;
            // Asks for at least 50 units of height, even when the bound text is short.
            MinimumHeightRequest = ViewHeight;

            innerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styling.SubtitleInnerColor
            };

            var label = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Styling.SubtitleTextColor
            };
            label.SetBinding(Label.TextProperty, "SubtitleText");
            label.SetBinding(Label.FontSizeProperty, "SubtitleFontSize");

            // The label goes into the inner layout, so the outer color shows only as a 5-unit
            // border around it.
            innerLayout.Children.Add(label);
            Children.Add(innerLayout);
        }
    }
}
