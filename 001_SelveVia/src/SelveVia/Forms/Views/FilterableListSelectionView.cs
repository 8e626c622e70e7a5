/*
 * Builds a list selection view with a search and filter row above the list. The non-generic
 * abstract base exposes ListView, so callers can reach the list without knowing the cell type. The
 * generic class creates the layout from its constructor, adding the filter grid first and then the
 * list below it. All parts bind by name to its BindingContext: FilteredListItems,
 * IsSearchUiVisible, PlaceholderText, FilterText and SearchCommand. The list raises OnItemSelected
 * only when an item is actually selected.
 */
using System;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    public abstract class FilterableListSelectionView : ContentView
    {
        public abstract ListView ListView { get; }
    }

    public class FilterableListSelectionView<T> : FilterableListSelectionView where T : Cell, new()
    {
        private ListSelectionCustomView<T> listSelectionCustomView;
        private StackLayout mainStackLayout;
        private Grid filterGrid;
        private StyledSearchBar searchBar;

        /// <summary>
        /// This and the RowHeight and SelectedItem accessors pass through to the list that
        /// CreateLayout creates, so they need CreateLayout to have run.
        /// </summary>
        public override ListView ListView { get { return listSelectionCustomView; } }

        public event EventHandler OnItemSelected;

        public int RowHeight
        {
            get
            {   return listSelectionCustomView.RowHeight; }
            set
            {   listSelectionCustomView.RowHeight = value; }
        }

        public object SelectedItem
        {
            get
            {   return listSelectionCustomView.SelectedItem; }
            set
            {   listSelectionCustomView.SelectedItem = value; }
        }

        public FilterableListSelectionView()
        {
            BackgroundColor = Styling.PageBackgroundColor;
            CreateLayout();
        }

        /// <summary>
        /// This is virtual and called from the constructor, so an override runs before any derived
        /// constructor body.
        /// </summary>
        protected virtual void CreateLayout()
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            mainStackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Content = mainStackLayout;

            // Order matters because the stack adds children top to bottom. The filter row must be
            // added first to sit above the list.
            CreateFilteringUi();
            CreateListSelectionCustomView();
        }

        private void CreateListSelectionCustomView()
        {
            listSelectionCustomView = new ListSelectionCustomView<T>();
            // This binding replaces the list's own ItemsSource binding to "AllItems", so the list
            // shows the filtered items one-way.
            listSelectionCustomView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "FilteredListItems", BindingMode.OneWay);
            listSelectionCustomView.ItemSelected += HandleItemSelected;
            mainStackLayout.Children.Add(listSelectionCustomView);
        }

        private void CreateFilteringUi()
        {
            filterGrid = new Grid();
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Two columns split the row roughly 30 to 70. The search bar spans both columns until
            // a picker filter is added.
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });

            filterGrid.SetBinding(VisualElement.IsVisibleProperty, "IsSearchUiVisible");

            searchBar = new StyledSearchBar();
            searchBar.WidthRequest = 1;
            searchBar.SetBinding(SearchBar.PlaceholderProperty, "PlaceholderText");
            searchBar.SetBinding(SearchBar.TextProperty, "FilterText", BindingMode.TwoWay);
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand", BindingMode.OneWay);
            searchBar.AutomationId = "SearchBar";
            filterGrid.Children.Add(searchBar, 0, 2, 0, 1);
            mainStackLayout.Children.Add(filterGrid);
        }

        /// <summary>
        /// The search bar is removed and re-added so it moves into the 70% column. The picker then
        /// takes the 30% column on the left.
        /// </summary>
        public void AddExtendedPickerFilter(ExtendedPicker picker)
        {
            filterGrid.Children.Remove(searchBar);
            filterGrid.Children.Add(picker, 0, 1, 0, 1);
            filterGrid.Children.Add(searchBar, 1, 2, 0, 1);
        }

        protected void HandleItemSelected(object sender, EventArgs args)
        {
            // Clearing the selection, for example through DeselectItem, also raises ItemSelected.
            // This check keeps that clearing from reaching OnItemSelected subscribers.
            if (SelectedItem != null)
            {
                OnItemSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        public void DeselectItem()
        {
            listSelectionCustomView.SelectedItem = null;
        }

        public void ScrollTo(object objectToScrollTo)
        {
            // Scrolls without animation and places the item at the top of the visible area.
            listSelectionCustomView.ScrollTo(objectToScrollTo, ScrollToPosition.Start, false);
        }
    }
}
