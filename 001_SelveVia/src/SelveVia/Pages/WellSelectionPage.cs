/*
 * Lists wells to choose from. The binding context must be a
 * WellSelectionViewModel<WellListViewModel>, and setting any other non-null context throws.
 * Picking a list item raises ItemSelected, after which callers read SelectedWell from the view
 * model's selected item. Each time the page appears, it clears the list selection and, if the
 * filtered list is empty, pops up the view model's no-items message. TopMessage shows a label
 * above the list only while its text is not blank.
 */
using System;
using SelveVia.Forms.Cells;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public class WellSelectionPage : FlowGridPageBase
    {
        public WellSelectionPage() : base(false, true)
        {
            // Hooked in the constructor so that the type check runs on every binding context
            // change, including the first.
            BindingContextChanged += HandleBindingContextChangedInternal;
        }

        public WellSelectionViewModel<WellListViewModel> ViewModel
        {
            get { return BindingContext as WellSelectionViewModel<WellListViewModel>; }
        }

        public Well SelectedWell
        {
            // Throws if the view model or its selected item is null, so read this only after
            // ItemSelected has fired.
            get { return ViewModel.SelectedItem.BackingData; }
        }

        public string TopMessage
        {
            get { return topMessageLabel.Text; }
            set
            {
                topMessageLabel.Text = value;
                // Null, empty or whitespace text hides the label, while the text itself is still
                // stored.
                topMessageLabel.IsVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        protected WellSelectionView<FourTextCell> wellListSelectionView;

        private StyledLabel topMessageLabel;

        public event EventHandler ItemSelected;

        public new class Ids
        {
            public const string StatePicker = "StatePicker";
            public const string SearchBox = "SearchBar";
            public const string WellListSelectionView = "wellListSelectionView";
        }

        protected override void CreateLayout(bool shouldScroll)
        {
            base.CreateLayout(shouldScroll);

            AdjustPaddingForListView();

            topMessageLabel = new StyledLabel();
            topMessageLabel.IsVisible = false;
            TopStackLayout.Children.Add(topMessageLabel);

            wellListSelectionView = new WellSelectionView<FourTextCell>();
            wellListSelectionView.OnItemSelected += HandleItemSelected;
            wellListSelectionView.ListView.AutomationId = Ids.WellListSelectionView;

            MainStackLayout.Children.Add(wellListSelectionView);
            AddBackButton();

        }

        private void HandleBindingContextChangedInternal(object sender, EventArgs e)
        {
            if (BindingContext != null && 
                !(BindingContext is WellSelectionViewModel<WellListViewModel>))
            {
                throw new InvalidOperationException(
                    "The view model must be of type WellSelectionViewModel<WellListViewModel>");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The selection is cleared before the view-model check, so it happens even when there
            // is no binding context.
            wellListSelectionView.SelectedItem = null;

            if (ViewModel == null)
                return;

            // The popup appears only when the filtered list is empty and a message is set. This is
            // checked again on every appearance.
            if (ViewModel.FilteredListItems.Count == 0 && !string.IsNullOrEmpty(ViewModel.MessageShownIfNoItems))
            {
                Container.Get<IPopup>().ShowMessage(ViewModel.MessageShownIfNoItems);
            }
        }

        private void HandleItemSelected(object sender, EventArgs args)
        {
            // Nothing is raised while the view model has no selected item or nobody is subscribed.
            if (ViewModel.SelectedItem != null && ItemSelected != null)
            {
                ItemSelected(this, EventArgs.Empty);
            }
        }
    }
}
