/*
 * Shows a filterable list of CellType rows inside a popup with a Cancel button. CreateContentRow
 * builds a grid with an auto-height top stack, holding a message label and a no-items label, over
 * a star-height stack that fills the rest with the list. Picking a row first removes the popup and
 * then awaits ItemSelected. Cancel only removes the popup.
 */
using System;
using System.Threading.Tasks;
using SelveVia.Forms.Views;
using SelveVia.Managers;
using SelveVia.Popups;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class FilterableListViewPopup<CellType> : ContentAndButtonPopupBase
        where CellType : Cell, new()
    {
        protected FilterableListSelectionView<CellType> listSelectionView;
        StyledLabel topMessageLabel;
        /// <summary>
        /// An async event, so subscribers can await work after a pick. With several subscribers,
        /// invoking it returns only the last handler's Task.
        /// </summary>
        public event Func<Task> ItemSelected;

        public ListViewCustomViewModel ViewModel => BindingContext as ListViewCustomViewModel;

        public object SelectedItem
        {
            get => listSelectionView.SelectedItem;
            // The setter ignores the assigned value and always clears the selection.
            set => listSelectionView.SelectedItem = null;
        }

        public string TopMessage
        {
            get => topMessageLabel.Text;
            set
            {
                topMessageLabel.Text = value;
                // The label is shown only when the new text is not null or whitespace.
                topMessageLabel.IsVisible = !value.IsNullOrWhiteSpace();
            }
        }

        public class Ids
        {
            public const string SearchBar = "SearchBar";
            public const string FilterableListSelectionView = "FilterableListSelectionView";
        }

        protected override View CreateContentRow()
        {
            var grid = new Grid();
            var topStack = new StackLayout();
            grid.AddRow(GridLength.Auto, topStack);

            var mainStack = new StackLayout();
            grid.AddRow(GridLength.Star, mainStack);

            topMessageLabel = new StyledLabel { IsVisible = false };
            topStack.Children.Add(topMessageLabel);

            var noItemsView = CreateNoItemsInListUi();
            topStack.Children.Add(noItemsView);

            listSelectionView = new FilterableListSelectionView<CellType>();
            listSelectionView.OnItemSelected += async (@not, used) =>
            {
                // The popup is removed before ItemSelected runs, so handlers act after it has
                // closed.
                await RemoveSelf();
                // With no subscribers, a pick only closes the popup.
                if (ItemSelected != null)
                {
                    await ItemSelected();
                }
            };
            listSelectionView.AutomationId = Ids.FilterableListSelectionView;

            mainStack.Children.Add(listSelectionView);
            return grid;
        }

        protected override View CreateButtonRow()
        {
            var button = new StyledButton { Text = Strings.Get("T_Cancel") };
            // Cancel closes the popup without raising ItemSelected.
            button.ClickedAsync += RemoveSelf;
            return button;
        }

        View CreateNoItemsInListUi()
        {
            var noItemsLabel = new StyledLabel
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 28,
            };
            noItemsLabel.SetBinding(Label.TextProperty, nameof(ViewModel.MessageShownIfNoItems));
            noItemsLabel.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowNoItemsMessage));
            return noItemsLabel;
        }

        public void ClearSelection()
        {
            listSelectionView.SelectedItem = null;
        }

        public void ScrollTo(object objectToScrollTo)
        {
            listSelectionView.ScrollTo(objectToScrollTo);
        }
    }
}
