/*
 * Hosts a FilterableListSelectionView of CellType cells, bound to a ListViewCustomViewModel. Above
 * the list sit a top message label, hidden until it has text, and a large label showing the view
 * model's no-items message. CreateLayout builds all three, and the other members assume it has
 * run. A selection in the list is raised again as this page's ItemSelected. The selection is
 * cleared each time the page appears. Buttons and scrolling are passed through to the main stack
 * and the list view.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class FilterableListViewPage<CellType> : FilterableListViewPage
        where CellType : Cell, new()
    {
        protected FilterableListSelectionView<CellType> listSelectionView;
        StyledLabel topMessageLabel;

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

        public event EventHandler ItemSelected;

        public FilterableListViewPage(bool callCreateLayout = true)
            : base(false, callCreateLayout)
        {
        }

        protected override void CreateLayout(bool shouldScroll)
        {
            base.CreateLayout(shouldScroll);
            AdjustPaddingForListView();

            topMessageLabel = new StyledLabel { IsVisible = false };
            TopStackLayout.Children.Add(topMessageLabel);

            // Placed in the top stack, above the list. Its text and visibility come from the view
            // model's MessageShownIfNoItems and ShowNoItemsMessage.
            View noItemsView = CreateNoItemsInListUi();
            TopStackLayout.Children.Add(noItemsView);

            listSelectionView = new FilterableListSelectionView<CellType>();
            // Raised again with this page as sender and EventArgs.Empty, so subscribers never see
            // the inner list's arguments.
            listSelectionView.OnItemSelected += (s, e) => ItemSelected?.Invoke(this, EventArgs.Empty);
            listSelectionView.AutomationId = Ids.FilterableListSelectionView;

            MainStackLayout.Children.Add(listSelectionView);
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

        public View AddBackButton()
        {
            return AddBackButton(null, null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the selection on every appearance, so returning to the page leaves no row
            // selected.
            listSelectionView.SelectedItem = null;
        }

        public override void ClearSelection()
        {
            listSelectionView.SelectedItem = null;
        }

        public void AddButton(string buttonText, EventHandler actionToTakeWhenClicked)
        {
            var button = new StyledButton
            {
                Text = buttonText,
                AutomationId = $"{buttonText}Button",
                Margin = new Thickness(
                    left: Styling.LeftRightMargin,
                    top: 0,
                    right: Styling.LeftRightMargin,
                    bottom: 10),
            };
            button.Clicked += actionToTakeWhenClicked;
            MainStackLayout.Children.Add(button);
        }

        public void ScrollTo(object objectToScrollTo)
        {
            listSelectionView.ScrollTo(objectToScrollTo);
        }
    }
}
