/*
 * Builds a list cell with an image spanning two rows on the left and four bound strings in two
 * text columns, all placed in a grid. A StackLayout wraps the grid and becomes the cell's view.
 * The constructor creates the grid and its three column definitions before filling it, so the
 * columns exist before any child is placed. Column widths, the image source and every label's text
 * come from binding paths on the bound item. Two virtual indices pick the text columns, which lets
 * a subclass shift the text right to make room for extra columns.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class FourTextImageCell : ViewCell
    {
        /// <summary>
        /// This is kept as a field so a subclass can add columns and children after the base
        /// constructor has run.
        /// </summary>
        protected Grid innerGrid;

        private StyledLabel topLeftLabel;
        private StyledLabel bottomLeftLabel;

        private StyledLabel topRightLabel;
        private StyledLabel bottomRightLabel;

        protected Image Image { get; set; }

        /// <summary>
        /// This outer wrapper holds innerGrid and is the cell's View.
        /// </summary>
        protected StackLayout StackLayout { get; private set; }

        protected ColumnDefinition imageColumn { get; private set; }
        protected ColumnDefinition firstTextColumn { get; private set; }
        protected ColumnDefinition secondTextColumn { get; private set; }

        /// <summary>
        /// These indices are read while the base constructor runs, before any subclass constructor
        /// body. An override must therefore not depend on fields that the subclass sets in its own
        /// constructor.
        /// </summary>
        protected virtual int FirstTextColumnIndex => 1;
        protected virtual int SecondTextColumnIndex => 2;

        public FourTextImageCell()
        {
            // The order matters: CreateMainUi adds children to the grid that CreateGrid returns.
            innerGrid = CreateGrid();
            CreateMainUi(innerGrid);

            StackLayout = new StackLayout();
            StackLayout.Children.Add(innerGrid);

            StackLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            View = StackLayout;
        }

        public void ApplyInnerViewToSize()
        {
        }

        private void CreateMainUi(Grid grid)
        {
            Image = new Image()
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 40,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // nameof(Image) is "Image", so the bound item supplies the source through a property
            // named Image.
            Image.SetBinding(Image.SourceProperty, nameof(Image));

            // The end indices are exclusive, so the image fills column 0 across rows 0 and 1.
            grid.Children.Add(Image, 0, 1, 0, 2);

            topLeftLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            topLeftLabel.SetBinding(Label.TextProperty, "TopLeftText");

            grid.Children.Add(topLeftLabel, FirstTextColumnIndex, 0);


            bottomLeftLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11
            };
            bottomLeftLabel.SetBinding(Label.TextProperty, "BottomLeftText");

            grid.Children.Add(bottomLeftLabel, FirstTextColumnIndex, 1);

            // Only the top-right label is wrapped in its own StackLayout. The bottom-right label
            // goes straight into the grid.
            var stackLayout = new StackLayout();

            topRightLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = 13
            };
            topRightLabel.SetBinding(Label.TextProperty, "TopRightText");

            stackLayout.Children.Add(topRightLabel);

            grid.Children.Add(stackLayout, SecondTextColumnIndex, 0);


            bottomRightLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 11
            };
            bottomRightLabel.SetBinding(Label.TextProperty, "BottomRightText");

            grid.Children.Add(bottomRightLabel, SecondTextColumnIndex, 1);
        }

        private Grid CreateGrid()
        {
            imageColumn = new ColumnDefinition();
            // No width is set here. Each column gets its width only from its binding path, so the
            // bound item decides how wide the image and text columns are.
            imageColumn.SetBinding(ColumnDefinition.WidthProperty, "ImageColumnWidth");

            firstTextColumn = new ColumnDefinition();
            firstTextColumn.SetBinding(ColumnDefinition.WidthProperty, "FirstTextColumnWidth");

            secondTextColumn = new ColumnDefinition();
            secondTextColumn.SetBinding(ColumnDefinition.WidthProperty, "SecondTextColumnWidth");

            // The two Auto rows size to their content, and Margin (0,1) adds one unit above and
            // below the grid.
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
                    imageColumn,
                    firstTextColumn,
                    secondTextColumn
                },
                Margin = new Thickness(0, 1),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            return grid;
        }
    }
}
