/*
 * Shows a generic list page built on a ListSelectionCustomView of the given cell type, whose
 * binding context is a new ListViewCustomViewModel created in the constructor. The constructor
 * runs CreateLayout, which puts the list in the main layout, an empty stack for extra buttons in
 * the top layout, and a back button in the bottom layout. List selection events are passed on as
 * ItemSelected only while the view model has a selected item. Each time the page appears, the list
 * selection is cleared, and a popup message may be shown when the view model has no items.
 */
using System;
using Rg.Plugins.Popup.Pages;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Views;
using SelveVia.ViewModels;
using SelveVia.Interfaces;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class ListViewPage<CellType, ViewModelType> : ListViewPage where CellType : Cell, new() where ViewModelType : new()
	{
		// Cached fields
		private ListSelectionCustomView<CellType> listSelectionView;
		/// <summary>
		/// Holds the buttons added through AddButton; it is created in CreateLayout, so AddButton
		/// works only after the constructor has run that method.
		/// </summary>
		private StackLayout aboveBackButtonStackLayout;
		
		// Properties
		public new ListViewCustomViewModel<ViewModelType> ViewModel { get { return BindingContext as ListViewCustomViewModel<ViewModelType>; } }
		/// <summary>
		/// Forwards to the list view, which the constructor creates, so this property can be read
		/// or set once construction has finished.
		/// </summary>
		public int RowHeight
		{
			get { return listSelectionView.RowHeight; }
			set { listSelectionView.RowHeight = value; }
		}

		// Events
		public event EventHandler ItemSelected;

		// Constructor
		public ListViewPage(bool isModal = false)
		{
			BindingContext = new ListViewCustomViewModel<ViewModelType>();

			MainStackLayout.Padding = new Thickness(0, Styling.TopMargin, 0, Styling.BottomMargin);

			CreateLayout(isModal);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Clears the list selection every time the page is shown, so returning to the page
			// starts with no row selected.
			listSelectionView.SelectedItem = null;

			// With no view model the null-conditional comparison is false, so nothing is shown;
			// with zero items and a non-empty message, the message is shown through the IPopup
			// taken from Container.
			if (ViewModel?.AllItems.Count == 0)
			{
				if (!string.IsNullOrEmpty(ViewModel?.MessageShownIfNoItems))
				{
                    Container.Get<IPopup>().ShowMessage(ViewModel.MessageShownIfNoItems);
				}
			}
		}

		protected virtual void CreateLayout(bool isModal = false)
		{
			// Replaces the padding set in the constructor before AdjustPaddingForListView runs.
			MainStackLayout.Padding = new Thickness(0);

			AdjustPaddingForListView();

			// Create listView
			CreateListView();
			MainStackLayout.Children.Add(listSelectionView);

			// Create button above back button
			aboveBackButtonStackLayout = new StackLayout();
			aboveBackButtonStackLayout.Padding = new Thickness(Styling.LeftRightMargin, Styling.TopMargin, Styling.LeftRightMargin, Styling.BottomMargin);
			TopStackLayout.Children.Add(aboveBackButtonStackLayout);

			// Create back button 
			Action performWhenBackButtonPressed;
			// Modal pages close through PopModalAsync and pushed pages through PopAsync;
			// INavigation is fetched from Container inside the lambda, so the lookup happens when
			// the button is pressed, not when the page is built.
			if (isModal)
			{
				performWhenBackButtonPressed = () => Container.Get<INavigation>().PopModalAsync();
			}
			else
			{
				performWhenBackButtonPressed = () => Container.Get<INavigation>().PopAsync();
			}
			var backButton = CreateBackButton(performWhenBackButtonPressed);
			backButton.Margin = new Thickness(Styling.LeftRightMargin, 10, Styling.LeftRightMargin, 10);
			BottomStackLayout.Children.Add(backButton);
		}

		// Creates listView (though it isn't necessarily a xamforms listView)
		private View CreateListView()
		{
			listSelectionView = new ListSelectionCustomView<CellType>();
			listSelectionView.AutomationId = "ListSelectionCustomView";
			listSelectionView.OnItemSelected += HandleItemSelected;
			
			return listSelectionView;
		}

		//  This method is subscribed to the OnItemSelected event of ListSelectionCustomView
		//  and propagates it when the view model has a selected item.
		private void HandleItemSelected(object sender, EventArgs args)
		{
			// A list event that arrives while SelectedItem is null reaches no ItemSelected
			// subscriber.
			if (ViewModel.SelectedItem != null)
			{
				ItemSelected?.Invoke(this, EventArgs.Empty);

			}
		}

		/// <summary>
		/// Each call adds a button wrapped in a ContentView, then a 5-unit transparent gap, so
		/// buttons appear in call order; the text "Save" gives the AutomationId "SaveButton".
		/// </summary>
		public void AddButton(string buttonText, EventHandler actionToTakeWhenClicked)
		{
            StyledButton btn = new StyledButton() { Text = buttonText };
			btn.AutomationId = buttonText + "Button";
			btn.Clicked += actionToTakeWhenClicked;
			ContentView contentView = new ContentView() { Content = btn };
			aboveBackButtonStackLayout.Children.Add(contentView);
			AddGapToListPage(5, aboveBackButtonStackLayout);
		}

		public override void Deselect()
		{
			listSelectionView.SelectedItem = null;
		}

		private void AddGapToListPage(float size, StackLayout stackLayoutToAddGap)
		{
			BoxView spacingBox = new BoxView { HeightRequest = size, Color = Color.Transparent };
			stackLayoutToAddGap.Children.Add(spacingBox);
		}

		/// <summary>
		/// Scroll to item in list view
		/// </summary>
		/// <param name="item">Item that will be used to find which item in the list to move to</param>
		public void ScrollTo(ViewModelType item)
		{
			// Moves the item to the start of the visible area with no animation.
			listSelectionView.ScrollTo(item, ScrollToPosition.Start, false);
		}

		public void ForceUpdateCells()
		{
			listSelectionView.ForceUpdateCells();

			// Setting the property to false and back to true makes the view see the property
			// change twice while the final value stays the same.
			if (listSelectionView.HasUnevenRows)
			{
				listSelectionView.HasUnevenRows = false;
				listSelectionView.HasUnevenRows = true;
			}
		}
	}
}
