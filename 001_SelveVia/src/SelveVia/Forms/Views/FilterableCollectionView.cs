/*
 * Stacks a search bar over a single-selection CollectionView, both bound by path to whatever
 * BindingContext the view inherits, so it works with any view model that has those properties. The
 * view does no filtering itself: it writes the typed text back through FilterText and shows
 * whatever FilteredListItems holds. A chosen item reaches callers through OnItemSelected and
 * SelectedItem.
 */
using System;
using Xamarin.Forms;

namespace SelveVia.Forms.Views
{
    /// <summary>
    /// Search bar above a CollectionView whose items each show as a T, the CollectionView
    /// counterpart of FilterableListSelectionView. Binds to IsSearchUiVisible, PlaceholderText,
    /// FilterText, SearchCommand and FilteredListItems on the BindingContext.
    /// </summary>
    public class FilterableCollectionView<T> : ContentView where T : View, new()
    {
        private CollectionView collectionView;

        public event EventHandler OnItemSelected;

        public object SelectedItem
        {
            get { return collectionView.SelectedItem; }
            // Setting a different non-null item here raises SelectionChanged, so code that selects
            // an item also fires OnItemSelected.
            set { collectionView.SelectedItem = value; }
        }

        public FilterableCollectionView()
        {
            BackgroundColor = Styling.PageBackgroundColor;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            var mainStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Content = mainStackLayout;

            var searchBar = new StyledSearchBar { AutomationId = FilterableListSelectionViewIds.SearchBar };
            searchBar.SetBinding(VisualElement.IsVisibleProperty, "IsSearchUiVisible");
            searchBar.SetBinding(SearchBar.PlaceholderProperty, "PlaceholderText");
            // TwoWay, so typing updates FilterText, and a FilterText set by the view model shows
            // in the bar.
            searchBar.SetBinding(SearchBar.TextProperty, "FilterText", BindingMode.TwoWay);
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand", BindingMode.OneWay);
            mainStackLayout.Children.Add(searchBar);

            collectionView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(() => new T()),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            collectionView.SetBinding(ItemsView.ItemsSourceProperty, "FilteredListItems", BindingMode.OneWay);
            collectionView.SelectionChanged += HandleSelectionChanged;
            mainStackLayout.Children.Add(collectionView);
        }

        /// <summary>
        /// Fires only for a non-null selection, so clearing the selection does not raise
        /// OnItemSelected.
        /// </summary>
        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (SelectedItem != null)
            {
                OnItemSelected?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
