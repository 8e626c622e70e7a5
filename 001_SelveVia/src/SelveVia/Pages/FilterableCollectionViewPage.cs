/*
 * Hosts a FilterableCollectionView of ViewType items below a top message that stays hidden until
 * it has text, bound to a ListViewCustomViewModel. CreateLayout creates the message label and the
 * collection view, and the other members assume it has already run. A selection in the inner view
 * is raised again as this page's ItemSelected. The selection is cleared each time the page
 * appears. Whenever the binding context changes or the page appears while the list has no items
 * and the no-items message is non-empty, that message is shown in a popup.
 */
using System;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class FilterableCollectionViewPage<ViewType> : FilterableCollectionViewPage
        where ViewType : Xamarin.Forms.View, new()
    {
        protected FilterableCollectionView<ViewType> collectionSelectionView;
        StyledLabel topMessageLabel;

        public ListViewCustomViewModel ViewModel => BindingContext as ListViewCustomViewModel;
        public object SelectedItem
        {
            get => collectionSelectionView.SelectedItem;
            // The setter ignores the assigned value and always clears the selection.
            set => collectionSelectionView.SelectedItem = null;
        }

        public string TopMessage
        {
            get => topMessageLabel.Text;
            set
            {
                topMessageLabel.Text = value;
                // The label is shown only when the new text is not null or whitespace, so setting
                // an empty message hides it.
                topMessageLabel.IsVisible = !value.IsNullOrWhiteSpace();
            }
        }

        public event EventHandler ItemSelected;

        public FilterableCollectionViewPage(bool callCreateLayout = true)
            : base(false, callCreateLayout)
        {
            // Subscribed so that a view model assigned after construction also gets the empty-list
            // check.
            BindingContextChanged += HandleBindingContextChanged;
        }

        public void AddBackButton()
        {
            AddBackButton(null, null);
        }

        void HandleBindingContextChanged(object sender, EventArgs e)
        {
            TryShowPopupForEmptyList();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the selection on every appearance, so returning to the page leaves no item
            // selected.
            collectionSelectionView.SelectedItem = null;
            TryShowPopupForEmptyList();
        }

        void TryShowPopupForEmptyList()
        {
            // If ViewModel is null, null == 0 is false, so no popup is shown. With AllItemCount 0
            // and a non-empty message, the popup appears. Both the binding-context change and
            // OnAppearing call this, so each can show it.
            if (ViewModel?.AllItemCount == 0 && !string.IsNullOrEmpty(ViewModel.MessageShownIfNoItems))
            {
                Container
                    .Get<IPopup>()
                    .ShowMessage(ViewModel.MessageShownIfNoItems, null);
            }
        }

        public override void ClearSelection()
        {
            collectionSelectionView.SelectedItem = null;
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

        protected override void CreateLayout(bool shouldScroll)
        {
            base.CreateLayout(shouldScroll);
            AdjustPaddingForListView();

            topMessageLabel = new StyledLabel { IsVisible = false };
            TopStackLayout.Children.Add(topMessageLabel);

            collectionSelectionView = new FilterableCollectionView<ViewType>();
            // Raised again with this page as sender and EventArgs.Empty, so subscribers never see
            // the inner view's arguments.
            collectionSelectionView.OnItemSelected += (s, e) => ItemSelected?.Invoke(this, EventArgs.Empty);
            MainStackLayout.Children.Add(collectionSelectionView);
        }
    }
}
