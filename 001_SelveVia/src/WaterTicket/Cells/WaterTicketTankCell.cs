/*
 * List cell that puts a bound image in an auto-width left column and a two-text grid in the
 * star-width right column, over the styled list background.
 */
using Xamarin.Forms;

namespace WaterTicket.Cells
{
	public class WaterTicketTankCell : ViewCell
	{
		public WaterTicketTankCell()
		{
			var innerGrid = SelveVia.Forms.Cells.TwoTextCell.CreateInnerGrid();
			// Made transparent so the outer grid's background shows through.
			innerGrid.BackgroundColor = Xamarin.Forms.Color.Transparent;

			var outerGrid = new Grid { BackgroundColor = SelveVia.Forms.Styling.StyledListCellBackground };
			outerGrid.ColumnDefinitions = new ColumnDefinitionCollection()
			{
				new ColumnDefinition { Width = GridLength.Auto },
				new ColumnDefinition { Width = GridLength.Star },
			};

			outerGrid.Children.Add(innerGrid, 1, 0);

			var image = new Image();
			// Image and AutomationId are bound by property name, so the binding context needs both
			// properties.
			image.SetBinding(Image.SourceProperty, "Image");
			image.HorizontalOptions = LayoutOptions.CenterAndExpand;
			image.VerticalOptions = LayoutOptions.CenterAndExpand;
			image.Margin = new Thickness(5);

			outerGrid.Children.Add(image, 0, 0);
			image.SetBinding(Element.AutomationIdProperty, "AutomationId");

			View = outerGrid;
		}
	}
}
