/*
 * Builds a one-row list cell with a bold title on the left and a right-aligned detail on the
 * right, both bound to Title and Detail on the binding context. The grid is wrapped in a
 * ContentView with half-unit padding and kept in InnerGrid. Subclasses can adjust InnerGrid after
 * the base constructor runs, and the tall variant raises its height request from 45 to 65.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class TwoTextCellHorizontal : ViewCell
    {
        public TwoTextCellHorizontal()
        {
            InnerGrid = CreateInnerGrid();

            var contentView = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0.5),
                Content = InnerGrid
            };

            View = contentView;
        }

        /// <summary>
        /// The setter is private: subclasses may change the grid's properties but cannot replace
        /// the grid.
        /// </summary>
        protected Grid InnerGrid { get; private set; }

        private Grid CreateInnerGrid()
        {
            var titleLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(StyledLabel.TextProperty, "Title");

            var detailLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 11
            };
            detailLabel.SetBinding(StyledLabel.TextProperty, "Detail");

            // Columns split the width 0.7 to 0.3, so with 300 units left after padding the title
            // column gets 210 and the detail column 90.
            return new Grid
            {
                BackgroundColor = Styling.StyledListCellBackground,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(6, 3),
                
                // The two columns have relative widths
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
                    },
                HeightRequest = 45,
                Margin = new Thickness(0, 1),

                Children =
                    {
                        {titleLabel, 0, 0},
                        {detailLabel, 1, 0}
                    }
            };
        }
    }

    public class TwoTextCellHorizontalTall : TwoTextCellHorizontal
    {
        public TwoTextCellHorizontalTall()
        {
            // Runs after the base constructor, so InnerGrid already exists here.
            InnerGrid.HeightRequest = 65;
        }
    }
}
