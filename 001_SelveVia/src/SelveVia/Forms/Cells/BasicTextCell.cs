/*
 * Builds a list cell that shows a single line of text in a fixed-height, padded grid. The label's
 * text comes from the Description property of the cell's binding context, and the cell's own
 * Description reads back whatever the label is currently showing.
 */
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class BasicTextCell : ViewCell
    {
        private StyledLabel descriptionLabel;
        /// <summary>
        /// This reads the label's current text, so it only reflects the bound value once a binding
        /// context is set. The constructor always creates the label, so this never reads a null
        /// label.
        /// </summary>
        public string Description => descriptionLabel.Text;


        public BasicTextCell()
        {
            View = CreateInnerGrid();
        }

        private Grid CreateInnerGrid()
        {
            Grid internalGrid = new Grid
            {
                BackgroundColor = Styling.StyledListCellBackground,
                Padding = Styling.ListItemGridPadding,
                RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                HeightRequest = Styling.ListItemGridHeight,
                Margin = new Thickness(0, 1)
            };

            descriptionLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
            };
            // nameof here resolves to "Description", so the binding looks up that property on the
            // binding context, not on this cell.
            descriptionLabel.SetBinding(Label.TextProperty, nameof(Description));

            internalGrid.Children.Add(descriptionLabel, 0, 0);

            return internalGrid;
        }
    }
}
