/*
 * Builds a list cell that shows a bold title above a smaller detail line, both bound to the Title
 * and Detail properties of the cell's binding context. The constructor keeps the two labels in
 * fields so the Title and Detail getters can read their current text. The static parameterless
 * CreateInnerGrid lets other code build the same grid without a cell.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class TwoTextCell : ViewCell
    {
        private StyledLabel titleLabel;
        private StyledLabel detailLabel;

        public TwoTextCell ()
        {
            // The out parameters fill the label fields before Title or Detail can be read.
            View = CreateInnerGrid(out titleLabel, out detailLabel);
            Height = Styling.ListItemGridHeight;
        }

        /// <summary>
        /// Builds the grid and discards the labels, for callers that only need the view.
        /// </summary>
        public static Grid CreateInnerGrid()
        {
            StyledLabel titleLabelOut;
            StyledLabel detailLabelOut;

            return CreateInnerGrid(out titleLabelOut, out detailLabelOut);
        }

        public static Grid CreateInnerGrid(out StyledLabel titleLabel, out StyledLabel detailLabel)
        {
            titleLabel = new StyledLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };

            titleLabel.SetBinding(StyledLabel.TextProperty, "Title");

            detailLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11
            };

            detailLabel.SetBinding(StyledLabel.TextProperty, "Detail");

            // Row 1 is sized to the detail text and row 0 takes the space left over, so the title
            // is centred in the remaining height.
            return new Grid
            {
                BackgroundColor = Styling.StyledListCellBackground,
                RowDefinitions = {
                    new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition{ Height = GridLength.Auto }
                },
                Margin = new Thickness(0, 1),
                Children = {
                    {titleLabel, 0, 0},
                    {detailLabel, 0, 1}
                },
                MinimumHeightRequest = Styling.ListItemGridHeight
            };
        }

        public string Title
        {
            get
            {
                return titleLabel.Text;
            }
        }

        public string Detail
        {
            get
            {
                return detailLabel.Text;
            }
        }
    }
}
