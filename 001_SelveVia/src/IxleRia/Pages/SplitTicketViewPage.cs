/*
 * Asks whether a load will be split and lists a parent ticket followed by its child tickets, each
 * drawn as a three-column row. The question label is added in the constructor. The ticket rows and
 * Yes/No buttons are appended each time a SplitTicketVmListViewModel becomes the binding context,
 * so they sit below the label. Yes and No forward to the public YesClicked and NoClicked
 * delegates, which the owner must assign before the user taps.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

using SelveVia;
using SelveVia.Interfaces;
using SelveVia.Forms.Views;
using SelveVia.Forms;
using SelveVia.Pages;
using IxleRia.ViewModels;
using SelveVia.Managers;
using SelveVia.ValueConverters;
using SelveVia.Views;

namespace IxleRia.Pages
{
    public class SplitTicketViewPage : FlowPageBase
	{
		public SplitTicketVmListViewModel ViewModel => BindingContext as SplitTicketVmListViewModel;

		public Func<Task> YesClicked;
		public Func<Task> NoClicked;

		public SplitTicketViewPage() : base(true, false, true)
		{
			CreateLayout();
			BindingContextChanged += HandleBindingContextChangedInternal;
		}

		private void HandleBindingContextChangedInternal(object sender, EventArgs e)
		{
			if (ViewModel != null)
			{
				// Tickets are added before the buttons, so the buttons end up below the list.
				AddSplitTicketsToLayout();
				AddYesNoBackButtonsToLayout();
			}
		}

		protected void CreateLayout()
		{
			AdjustPaddingForListView();

			MainStackLayout.Children.Add(
				new StyledLabel()
				{
					Text = Strings.Get(ResourceKeys.T_WillLoadBeSplit_SplitTicketPage),
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				});
		}

		private void AddSplitTicketsToLayout()
		{
			// Validation runs before drawing, and a failure shows the validation message in a
			// popup.
			var validationResponse = ViewModel.Validate();
			if (validationResponse.Succeeded)
			{
				// The parent ticket comes first, then each child in the list's order.
				CreateSplitTicketView(ViewModel.ParentSplitTicketViewModel);
				foreach (var child in ViewModel.ChildSplitTicketViewModels)
				{
					CreateSplitTicketView(child);
				}
			}
			else
			{
				// On failure no ticket rows are added, but the caller still appends the buttons
				// afterwards.
				Container.Get<IPopup>().ShowMessage(validationResponse.Message);
			}
		}

		private void AddYesNoBackButtonsToLayout()
		{
			AddGap(5);
			// The cancel action is null, while the Yes, No and Back captions come from resources.
			AddAcceptRejectCancelButtons(async () => await YesClicked(), async () => await NoClicked(), null,
				Strings.Get(ResourceKeys.T_Yes), Strings.Get(ResourceKeys.T_No), Strings.Get(ResourceKeys.T_Back));
		}

		private void CreateSplitTicketView(SplitTicketViewModel splitTicket)
		{
			var innerGrid = CreateInnerGrid();
			// Setting the context on the inner grid lets its image and labels bind to this
			// ticket's RightImageSource, Title, Detail and Date.
			innerGrid.BindingContext = splitTicket;
			// The 0.5-unit padding shows the ContentView's list background color in a thin margin
			// around the inner grid.
			var grid = new ContentView
			{
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(.5),
				Content = innerGrid,
				BackgroundColor = Styling.ListLabelBackgroundColor
			};
			MainStackLayout.Children.Add(grid);
		}


		private Grid CreateInnerGrid()
		{
			// Star sizes are relative, so the two rows split the height equally and the columns
			// take 15, 50 and 35 percent of the width. Thickness(.5, 1.5) means 0.5 left and right
			// and 1.5 top and bottom.
			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(.5, 1.5),
				RowDefinitions =
				{
					new RowDefinition() { Height = new GridLength(.5, GridUnitType.Star) },
					new RowDefinition() { Height = new GridLength(.5, GridUnitType.Star) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition(){Width = new GridLength(.15, GridUnitType.Star)}, //Type
					new ColumnDefinition(){Width = new GridLength(.50, GridUnitType.Star)}, //Detail
					new ColumnDefinition(){Width = new GridLength(.35, GridUnitType.Star)}, //Date
				}
			};

			var typeImage = new Image
			{
				Aspect = Aspect.AspectFill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};
			typeImage.SetBinding(Image.SourceProperty, nameof(SplitTicketViewModel.RightImageSource));

			var numberLabel = new StyledLabel
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 13,
				FontAttributes = FontAttributes.Bold
			};
			numberLabel.SetBinding(Label.TextProperty, nameof(SplitTicketViewModel.Title));

			var dateLabel = new StyledLabel
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				FontAttributes = FontAttributes.Bold,
				FontSize = 13
			};
			dateLabel.SetBinding(Label.TextProperty, nameof(SplitTicketViewModel.Date));

			var detailLabel = new StyledLabel
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 11
			};
			detailLabel.SetBinding(Label.TextProperty, nameof(SplitTicketViewModel.Detail));


			// The image spans column 0 and both rows (left 0, right 1, top 0, bottom 2). Title and
			// detail stack in column 1, and the date takes the top of column 2, leaving its bottom
			// cell empty.
			grid.Children.Add(typeImage, 0, 1, 0, 2);

			grid.Children.Add(numberLabel, 1, 0);
			grid.Children.Add(detailLabel, 1, 1);
			grid.Children.Add(dateLabel, 2, 0);

			return grid;
		}

	}
}
