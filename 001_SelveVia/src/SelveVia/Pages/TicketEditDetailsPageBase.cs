/*
 * Builds a ticket review page whose table cells can be tapped to run edit actions, with a
 * send-status row, a split selector, a printer button, ticket images and a location display. The
 * page takes its data from a TicketEditDetailsViewModelBase binding context: each time that
 * context is set, the bottom buttons are added (only the first time), the current table is shown
 * and the split selector is synced. Cell taps go through HandleCellPushed, which looks up the
 * cell's AutomationId in cellClickActions and allows one action at a time. Button and image events
 * are passed on to subscribers of the public events, and some have default handling when no
 * subscriber exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelveVia.Content;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Printing;
using SelveVia.Shared;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class TicketEditDetailsPageBase : TableViewPage
	{
		SplitSelector splitSelector;
		LatLongRefreshableDisplay latLongDisplay;
		bool hasAddedBottomUi;

		/// <summary>
		/// Created in CreateInfoBoxForEditableLinks and shown only while the view model's CanEdit
		/// is true.
		/// </summary>
		protected Forms.Views.StyledLabel tapInstructionLabel;

		TicketEditDetailsViewModelBase ViewModel => BindingContext as TicketEditDetailsViewModelBase;

		Color editableCellColor;
		public virtual Color EditableCellColor
		{
			get => editableCellColor;
			// The constructor sets this before CreateLayout, when the label is still null, so the
			// label takes its first color from this property as it is built and later changes are
			// copied across here.
			set
			{
				editableCellColor = value;
				if (tapInstructionLabel != null)
				{
					tapInstructionLabel.BackgroundColor = value;
				}
			}
		}

		public event Func<Task> NextClicked;
		public event Func<Task> BackClicked;
		public event Func<Task> FailedValidation;
		public event Func<Task> PrintClicked;
		public event Func<Task> AddImageClicked;
		public event Func<Models.TicketImageModel, Task> ViewImageClicked;
		public event Func<Models.TicketImageModel, Task> XButtonClicked;
		public event Func<Task> AddImageDebugClicked;

		/// <summary>
		/// Single slot: holds one cell action at a time, so a second tap while an action runs is
		/// dropped rather than queued.
		/// </summary>
		SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
		public TicketEditDetailsPageBase()
		{
			EditableCellColor = Forms.Styling.HighlightColor;

			CreateLayout();

			// Stops the location display's pending work when the page leaves the screen.
			Disappearing += (not, used) =>
			{
				latLongDisplay?.CancelToken.Cancel();
			};

			CellPushed += HandleCellPushed;

			// Handlers are wired in this order so the bottom buttons exist before the table is
			// shown, and the selector's default count of 10 is replaced with the real number of
			// tables in the split.
			BindingContextChanged += (sender, args) =>
			{
				if (ViewModel != null)
				{
					AddBottomUi();
					ViewModel.PropertyChanged += HandleViewModelPropertyChanged;

					if(ViewModel.CurrentTable != null)
					{
						SetTable(ViewModel.CurrentTable);
					}

					splitSelector.NumberOfTicketsInSplit = ViewModel.TablesInSplit.Count;
					splitSelector.CurrentTicketIndex = ViewModel.CurrentTableIndex;
				}
			};
		}

		async void HandleCellPushed(ProcessedCell cell)
		{
			// Runs an action only for a cell with a non-blank AutomationId that has an entry in
			// cellClickActions, and only while the view model allows editing.
			if (cell?.AutomationId?.IsNullOrWhiteSpace() == false &&
			    cellClickActions.ContainsKey(cell.AutomationId) &&
			    ViewModel?.CanEdit == true)
			{
				// A zero timeout returns false at once if another action is still running, so
				// rapid double taps run the action only once.
				if (await semaphore.WaitAsync(millisecondsTimeout: 0))
				{
					try
					{
						await cellClickActions[cell.AutomationId]();
					}
					finally
					{
						semaphore.Release(1);
					}
				}
			}
		}

		void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(ViewModel.CurrentTable))
			{
				SetTable(ViewModel?.CurrentTable);
			}
		}

		protected Dictionary<string, Func<Task>> cellClickActions;

		protected virtual void CreateLayout()
		{
			var topUi = CreateTopUi();
			// Both views are inserted at index 0, so the info box, inserted second, ends up above
			// the top row.
			MainStackLayout.Children.Insert(0, topUi);

			var infoBox = CreateInfoBoxForEditableLinks();
			MainStackLayout.Children.Insert(0, infoBox);

			AddGap(5);

			var imageView = CreateImageView();
			MainStackLayout.Children.Add(imageView);

			AddGap(10);

			latLongDisplay = new LatLongRefreshableDisplay();
			MainStackLayout.Children.Add(latLongDisplay);

			var manualLlLabel = new StyledLabel
			{
				Text = "Please review ticket information while we verify your location",
			};
			manualLlLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.IsObtainingUserLatLon));
			MainStackLayout.Children.Add(manualLlLabel);
		}

		View CreateTopUi()
		{
			var layout = new Grid();

			//A row with the send status on the left and printer on the right
			layout.AddColumn(GridLength.Star);
			layout.AddColumn(GridLength.Auto);

			var leftStatusLayout = new Grid();
			leftStatusLayout.AddColumn(GridLength.Auto);
			leftStatusLayout.AddRow(GridLength.Auto);
			leftStatusLayout.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowSentStatus));

			var arrow = new Image();
			arrow.SetBinding(Image.SourceProperty, nameof(ViewModel.SentImageSource));
			arrow.HeightRequest = 30;
			arrow.WidthRequest = 30;

			leftStatusLayout.Children.Add(arrow);

			var sentLabelView = new StyledLabel();
			sentLabelView.SetBinding(Label.TextProperty, nameof(ViewModel.SentLabelText));
			sentLabelView.AutomationId = "IsSentLabel";
			leftStatusLayout.Children.Add(sentLabelView, 0, 1);

			layout.Children.Add(leftStatusLayout);

			// 10 is only a starting count; the BindingContextChanged handler replaces it with
			// ViewModel.TablesInSplit.Count.
			splitSelector = new SplitSelector { NumberOfTicketsInSplit = 10 };
			splitSelector.HorizontalOptions = LayoutOptions.End;
			splitSelector.WidthRequest = 150;
			splitSelector.CurrentIndexChanged += HandleSplitSelectorIndex;
			splitSelector.SetBinding(IsVisibleProperty, nameof(ViewModel.IsSplitSelectorVisible));
			layout.Children.Add(splitSelector, 1, 0);

			var printerButton = new Forms.Views.ImageButton();
			printerButton.WidthRequest = 42;
			printerButton.HeightRequest = 42;
			printerButton.VerticalOptions = LayoutOptions.Start;
			printerButton.ClickedAsync += async () => await PrintClicked();
			printerButton.SetBinding(IsVisibleProperty, nameof(ViewModel.CanPrint));
			printerButton.ImageSource = Container.Get<ContentManager>().LoadGlobal("print.png");
			printerButton.AutomationId = "PrintButton_Button";
			layout.Children.Add(printerButton, 2, 0);


			return layout;
		}

		/// <summary>
		/// Returns true so the platform does not pop the page itself; BackClicked is fired without
		/// waiting, and with no subscriber the page pops itself.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (BackClicked != null)
			{
				BackClicked();
			}
			else
			{
				PopConsideringModal();
			}
			return true;
		}

		void AddBottomUi()
		{
			// The flag keeps the back/next and back-only button rows from being added again when
			// the binding context changes more than once.
			if (!hasAddedBottomUi)
			{
				hasAddedBottomUi = true;

				var regularButtonsLayout = AddBackNextButtons(
					afterSuccessfulNextValidation: () => NextClicked(),
					overrideBackClicked: async () =>
					 {
						 if (BackClicked != null)
						 {
							 await BackClicked();
						 }
						 else
						 {
							 await PopConsideringModal();
						 }
					 },
					 afterFailedNextValidation: async () =>
					 {
						 if (FailedValidation != null)
						 {
							 await FailedValidation();
						 }
					 });
				// Two button rows exist together, and the view model's ShowBackNextButton and
				// ShowOnlyBackButton decide which one is visible.
				regularButtonsLayout.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowBackNextButton));

				var onlyBackButtonLayout = AddBackButton();
				onlyBackButtonLayout.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowOnlyBackButton));
			}
		}

		void HandleSplitSelectorIndex(object sender, EventArgs e)
		{
			// Only updates the view model's index; the table on screen changes when the view model
			// raises a CurrentTable change, which calls SetTable.
			ViewModel.CurrentTableIndex = splitSelector.CurrentTicketIndex;
		}

		View CreateInfoBoxForEditableLinks()
		{
			var str = Managers.Strings.Get("T_EditableFields_InfoBox_TicketReview");
			var id = "EditableLinks_InfoBox";

			tapInstructionLabel = new StyledLabel
			{
				Text = str,
				AutomationId = id,
				BackgroundColor = EditableCellColor,
				TextColor = Forms.Styling.LabelTextColor,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				HeightRequest = 30,
				FontSize = 15,
			};
			tapInstructionLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.CanEdit));
			tapInstructionLabel.Margin = new Thickness(0, 0, 0, 10);

			return tapInstructionLabel;
		}

		View CreateImageView()
		{
			var view = new TicketImagesView();
			view.AddImageButtonClicked += () => AddImageClicked();
			// With no ViewImageClicked subscriber, the image opens in a ViewImagePage that cannot
			// delete it.
			view.ViewImageClicked += async (Models.TicketImageModel image) =>
			{
				if (ViewImageClicked != null)
				{
					await ViewImageClicked(image);
				}
				else
				{
					//default behavior is to push the view image page
					var viewModel = new ViewImagePageViewModel
					{
						CanDeleteImage = false,
					};
					viewModel.SetFrom(image);
					var page = new ViewImagePage(viewModel);
					await Container.Get<INavigation>().PushAsync(page);
				}
			};
			view.XButtonClicked += (Models.TicketImageModel image) => XButtonClicked(image);
			return view;
		}

		void CreateDebugAddImageButton()
		{
		}

		public async Task RefreshLatLong()
		{
			await latLongDisplay.Refresh();
		}

		public override void SetTable(Table table, HashSet<string> cellsToMarkAsEditable = null)
		{
			// When editing is allowed and the caller passes no set, every key of cellClickActions
			// is marked as editable.
			if (ViewModel?.CanEdit == true && cellsToMarkAsEditable == null)
			{
				cellsToMarkAsEditable = cellClickActions?.Select(item => item.Key).ToHashSet();
			}

			base.SetTable(table, cellsToMarkAsEditable);

			if (ViewModel?.CanEdit == true && ProcessedCells != null)
			{
				foreach(var cell in ProcessedCells)
				{
					// Cells the base marked as editable get EditableCellColor first, and the check
					// below can then replace that with HighlightColor.
					if(cell.IsEditable)
					{
						cell.BackingData.BackgroundColor = EditableCellColor;
					}

					if (!cell.AutomationId.IsNullOrWhiteSpace())
					{
						// The second check strips carriage returns, so a cell with AutomationId
						// "A\r\nB" matches the key "A\nB".
						if (cellsToMarkAsEditable.Contains(cell.AutomationId) ||
							cellsToMarkAsEditable.Contains(cell.AutomationId.Replace("\r\n", "\n")))
						{
							//Highlight it so user knows its editable
							cell.BackingData.BackgroundColor = Forms.Styling.HighlightColor;
						}
					}
				}
			}

			InvalidateSurface();
		}
	}
}
