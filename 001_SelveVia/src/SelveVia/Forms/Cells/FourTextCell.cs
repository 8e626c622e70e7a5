/*
 * Builds a list cell that shows four bound strings in a grid of two rows and two columns. The left
 * column has a bold title over smaller text, and the right column has a bold value over smaller
 * text aligned to the end. The constructor builds the grid once and makes it the cell's view. Each
 * label takes its text from a binding path on the item bound to the cell, and the four public
 * properties read back what the labels show.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class FourTextCell : ViewCell
    {
        private StyledLabel topLeftLabel;
        private StyledLabel bottomLeftLabel;

        private StyledLabel topRightLabel;
        private StyledLabel bottomRightLabel;

        /// <summary>
        /// These getters only read back each label's current text. They do not feed the bindings,
        /// which resolve against the bound item.
        /// </summary>
        public string TopLeftText => topLeftLabel.Text;
        public string BottomLeftText => bottomLeftLabel.Text;

        public string TopRightText => topRightLabel.Text;
        public string BottomRightText => bottomRightLabel.Text;

        public FourTextCell()
        {
            var innerGrid = CreateInnerGrid();
            View = innerGrid;
        }

        private Grid CreateInnerGrid()
        {
            // The star weights 0.65 and 0.35 sum to 1, so the left column gets 65% of the width
            // and the right column 35%. On a 300-unit row that is 195 and 105.
            var leftColumn = new ColumnDefinition { Width = new GridLength(0.65, GridUnitType.Star) };
            var rightColumn = new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) };


            // Both rows are Auto, so each row is as tall as its labels. Margin (0,1) adds one unit
            // above and below the grid.
            var grid = new Grid()
            {
                BackgroundColor = Styling.StyledListCellBackground,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    leftColumn,
                    rightColumn
                },
                Margin = new Thickness(0, 1)
            };

            // Only this label truncates its tail with an ellipsis; the other three keep their
            // default line-break mode.
            topLeftLabel = new StyledLabel()
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            // nameof yields "TopLeftText", so the bound item needs a property of that name. The
            // cell's own property does not supply this value.
            topLeftLabel.SetBinding(Label.TextProperty, nameof(TopLeftText));

            bottomLeftLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11
            };
            bottomLeftLabel.SetBinding(Label.TextProperty, nameof(BottomLeftText));

            topRightLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = 13
            };
            topRightLabel.SetBinding(Label.TextProperty, nameof(TopRightText));

            bottomRightLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 11
            };
            bottomRightLabel.SetBinding(Label.TextProperty, nameof(BottomRightText));

            // Add takes the column first, then the row. Left labels go in column 0, right labels
            // in column 1, top labels in row 0 and bottom labels in row 1.
            grid.Children.Add(topLeftLabel, 0, 0);
            grid.Children.Add(bottomLeftLabel, 0, 1);
            grid.Children.Add(topRightLabel, 1, 0);
            grid.Children.Add(bottomRightLabel, 1, 1);

            return grid;
        }
    }
}
