/*
 * Shows a captured image above a cancel button and an add-image button, which raise
 * RejectImageClicked and AcceptImageClicked. CameraImage is public, so its source can be set from
 * outside the page.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class CameraPage : FlowPageBase
	{
		public Image CameraImage { get; set; }

		public event Func<Task> AcceptImageClicked;
		public event Func<Task> RejectImageClicked;

		public CameraPage() : base(true, false, true)
		{
			CreateLayout();
		}

		private void CreateLayout()
		{
			Title = "Image";
			CreateCameraView();
		}

		private void CreateCameraView()
		{
			// Row heights of 1* and 0.1* split the grid's height about 91% to 9%: 1 / 1.1 ≈ 0.91
			// for the image and 0.1 / 1.1 ≈ 0.09 for the buttons.
			var imageGrid = new Grid
			{
				Margin = new Thickness(10),
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition {Height = new GridLength(0.1, GridUnitType.Star)}
				}
			};


			CameraImage = new Image {HorizontalOptions = LayoutOptions.Fill}; //Add image
			imageGrid.Children.Add(CameraImage, 0, 0);

			AddGap(5);

			var buttonGrid = ButtonGrid();
			imageGrid.Children.Add(buttonGrid, 0, 1);

			MainStackLayout.Children.Add(imageGrid);
		}

		private Grid ButtonGrid()
		{
			var targetGrid = new Grid();
			var leftButton = new StyledButton
			{
				Text = "Cancel"
			};
			// The handlers return a Task that is not awaited, so the click returns before the
			// handler's work finishes.
			leftButton.Clicked += (not, used) =>
			{
				RejectImageClicked();
			};
			targetGrid.Children.Add(leftButton, 0, 0);

			var rightButton = new StyledButton
			{
				Text = "Add Image to Ticket"
			};
			rightButton.Clicked += (not, used) =>
			{
				AcceptImageClicked();
			};
			targetGrid.Children.Add(rightButton, 1, 0);

			return targetGrid;
		}

	}
}
