/*
 * Builds a list cell with three bound strings: a bold title and a bold value on the top row, and
 * smaller detail text under the title. The bottom-right cell is left empty. The constructor builds
 * the grid once and wraps it in a ContentView that adds half a unit above and below. The public
 * properties read back the labels' current text.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class ThreeTextCell : ViewCell
    {
        private StyledLabel topLeftLabel;
        private StyledLabel topRightLabel;
        private StyledLabel bottomLeftLabel;


        /// <summary>
        /// Reading these before the constructor has built the labels is not possible, since the
        /// constructor assigns all three.
        /// </summary>
        public string TopLeftText => topLeftLabel.Text;
        public string TopRightText => topRightLabel.Text;
        public string BottomLeftText => bottomLeftLabel.Text;

        public ThreeTextCell()
        {
            var innerGrid = CreateInnerGrid();

            var contentView = new ContentView { Padding = new Thickness(0, 0.5), Content = innerGrid };

            View = contentView;
        }

        private Grid CreateInnerGrid()
        {
            // Rows split the height 0.6 to 0.4; at 50 units that is 30 and 20. The first column is
            // the only star column, so it takes all the width the Auto column leaves, whatever its
            // 3.5 weight. The Auto column is as wide as the top-right label. Padding (1,3) adds
            // one unit inside on the left and right and three on the top and bottom.
            var grid = new Grid()
            {
                BackgroundColor = Styling.StyledListCellBackground,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(1, 3),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Margin = new Thickness(0, 1)
            };

            topLeftLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            // The path is resolved on the bound item, which needs a property named TopLeftText.
            topLeftLabel.SetBinding(Label.TextProperty, nameof(TopLeftText));

            // Unlike the right-column labels of the four-text cells, this label is aligned to the
            // start. It matches the title's bold size of 13.
            topRightLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            topRightLabel.SetBinding(Label.TextProperty, nameof(TopRightText));

            bottomLeftLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11
            };
            bottomLeftLabel.SetBinding(Label.TextProperty, nameof(BottomLeftText));

            grid.Children.Add(topLeftLabel, 0, 0);
            grid.Children.Add(topRightLabel, 1, 0);
            // The detail label occupies only column 0, so it never sits under the top-right value.
            grid.Children.Add(bottomLeftLabel, 0, 1);

            return grid;
        }
    }
}
