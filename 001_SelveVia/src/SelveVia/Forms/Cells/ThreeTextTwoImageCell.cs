/*
 * Builds a list cell with two images side by side on the left, a bold title and a bold date on the
 * top row, and smaller detail text under the title. All values come from binding paths on the
 * bound item: LeftImage, RightImage, Title, Date and Detail. The views are local to
 * CreateInnerGrid and the cell exposes no properties, so the bindings are the only way to reach
 * them.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class ThreeTextTwoImageCell : ViewCell
    {
        public ThreeTextTwoImageCell()
        {
            // Requests a cell height of 25 units before the view is built.
            Height = 25;

            var innerGrid = CreateInnerGrid();

            // A padding of 0.5 frames the grid on every side.
            var contentView = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0.5),
                Content = innerGrid
            };

            View = contentView;
        }

        private Grid CreateInnerGrid()
        {
            // The column weights 0.15, 0.15, 0.5 and 0.35 sum to 1.15. With 230 units available to
            // the columns, they come out 30, 30, 100 and 70 units wide. The rows split the height
            // 60 to 40, and Padding (1,3) adds one unit inside on the left and right and three on
            // the top and bottom.
            var grid = new Grid()
            {
                BackgroundColor = Styling.StyledListCellBackground,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(1, 3),
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(0.6, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.4, GridUnitType.Star) }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) }
                },
                Margin = new Thickness(0, 1)
            };

            // AspectFill fills the image's whole area and may crop the picture to keep its
            // proportions.
            var leftImage = new Image()
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            // The bound item needs a LeftImage property that the Image source can take.
            leftImage.SetBinding(Image.SourceProperty, "LeftImage");

            var rightImage = new Image()
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            rightImage.SetBinding(Image.SourceProperty, "RightImage");

            var titleLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var dateLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = 13
            };
            dateLabel.SetBinding(Label.TextProperty, "Date");

            var detailLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11
            };
            detailLabel.SetBinding(Label.TextProperty, "Detail");

            // Both images span rows 0 and 1, in columns 0 and 1. The title and detail share column
            // 2, the date sits in the top row of column 3, and the bottom row of column 3 stays
            // empty.
            grid.Children.Add(leftImage, 0, 1, 0, 2);
            grid.Children.Add(rightImage, 1, 2, 0, 2);
            grid.Children.Add(titleLabel, 2, 0);
            grid.Children.Add(detailLabel, 2, 1);
            grid.Children.Add(dateLabel, 3, 0);

            return grid;
        }
    }
}
