/*
 * Shows one ticket image at full size with its capture time, plus an unsent marker when it has not
 * been sent, above a back button and an optional delete button. The constructor sets
 * BindingContext and copies the view model's TicketImage into a field before building the layout,
 * because the image stream reads that field. The sent and unsent detail grids share one cell. Both
 * are toggled by the same IsSent binding, one of them through an inverter, so one of the two shows
 * at a time. Delete is raised through the DeleteImageClicked delegate for the owner to handle.
 */
namespace SelveVia.Pages {
	using System;
	using System.IO;
	using System.Threading.Tasks;

	using Forms.Views;

	using Managers;
	using Content;
	using ViewModels;

	using SelveVia.Models;

	using Xamarin.Forms;

	public class ViewImagePage : FlowGridPageBase {
		private TicketImageModel ticketImageModel;

		private ViewImagePageViewModel ViewModel => BindingContext as ViewImagePageViewModel;

		public ViewImagePage( ViewImagePageViewModel viewModel ) : base(false, true ) {
			BindingContext = viewModel;

			ticketImageModel = ViewModel.TicketImage;

			CreateLayout();
		}

		private void CreateLayout() {
			Title = Strings.Get("T_ImageTitle_TicketImages");

			var imageDataGrid = CreateImageAndDetailsUi();
			MainStackLayout.Children.Add( imageDataGrid );

			var deleteGrid = CreateBackAndDeleteButtons();
			BottomStackLayout.Children.Add( deleteGrid );

		}

		public Func<Task> DeleteImageClicked;

		#region Image UI

		private View CreateImageAndDetailsUi() {
			// The star row gives the image all the height left after the auto-sized details row
			// below it.
			var outterGrid = new Grid { RowDefinitions = { new RowDefinition { Height = GridLength.Star }, new RowDefinition { Height = GridLength.Auto } } };
			outterGrid.VerticalOptions = LayoutOptions.FillAndExpand;

			// CreateLayout adds the grid again; the children collection ignores a child it already
			// holds, so the grid stands once in MainStackLayout.
			MainStackLayout.Children.Add( outterGrid );

			// The factory builds a new MemoryStream over the byte array on each call, so the
			// source can be reloaded without reusing a consumed stream.
			var image = new Image { Source = ImageSource.FromStream( () => new MemoryStream( this.ticketImageModel.ImageAsByteArray ) ), VerticalOptions = LayoutOptions.Fill, Aspect = Aspect.AspectFit, Margin = 5};
			outterGrid.Children.Add( image, 0, 0 );

			// Both detail grids are added without a position, so they overlap in row 0, column 0
			// and rely on visibility to show only one.
			var detailsGrid = new Grid { Margin = 5, RowDefinitions = { new RowDefinition() { Height = GridLength.Auto }, } }; 

			var unsentDataGrid = CreateUnsentDataGrid();
			detailsGrid.Children.Add( unsentDataGrid );
			
			var sentDataGrid = CreateSentDataGrid();
			detailsGrid.Children.Add(sentDataGrid);

			outterGrid.Children.Add( detailsGrid, 0, 1);

			return outterGrid;
		}

		private Grid CreateSentDataGrid() {
			var timeTakenLocal = ticketImageModel.TimeTakenUtc.ToLocalTime();

			var label = new StyledLabel { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
			label.SetBinding( Label.TextProperty, nameof( ViewModel.LocalPictureTimeDisplay ) );

			var mainGrid = new Grid { Children = { label } };
			mainGrid.SetBinding( VisualElement.IsVisibleProperty, nameof( ticketImageModel.IsSent ) );

			return mainGrid;
		}

		private Grid CreateUnsentDataGrid() {
			var timeTakenLocal = ticketImageModel.TimeTakenUtc.ToLocalTime();

			var dateTimeTakenLabel = new StyledLabel { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center };
			dateTimeTakenLabel.SetBinding( Label.TextProperty, nameof( ViewModel.LocalPictureTimeDisplay ) );

			var mainGrid = new Grid { Children = { { dateTimeTakenLabel, 0, 0 } } };

			var stateStack = new Grid{ Children = { { new Image { Source = Container.Get<ContentManager>().LoadGlobal( "icon_failure.png" ) }, 0, 0 }, { new StyledLabel { Text = Strings.Get( "T_Unsent_Common" ), HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center }, 1, 0 } } };

			mainGrid.Children.Add( stateStack, 1, 0 );
			
			// InverterConverter flips the IsSent value, so this grid shows while the image is
			// unsent, which is when the sent grid hides.
			mainGrid.SetBinding( IsVisibleProperty, nameof( ticketImageModel.IsSent ), converter: new Forms.ValueConverters.InverterConverter() );

			return mainGrid;
		}

		#endregion

		private Grid CreateBackAndDeleteButtons() {
			var grid = new Grid();

			var backButton = CreateBackButton();
			backButton.VerticalOptions = LayoutOptions.Fill;
			backButton.HeightRequest = 60;
			backButton.Margin = new Thickness( 0 );
			grid.Children.Add( backButton, 0, 0 );

			// Without delete permission only the back button is added, alone in column 0.
			if( ViewModel.CanDeleteImage ) {
				var deleteButton = new StyledButton { Text = Strings.Get( "T_DeleteImage_TicketImages" ), HeightRequest = 60, VerticalOptions = LayoutOptions.Fill };
				deleteButton.ClickedAsync += async () => await DeleteImageClicked.Invoke();
				grid.Children.Add( deleteButton, 1, 0 );
			}

			return grid;
		}
	}
}
