using System;
using System.Linq;
using System.Threading.Tasks;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
    /// <summary>
    /// A FullPagePickerStandard whose list shows the items in TCell rows and filters them with
    /// FilterPredicate while the user types in the search bar (FilterText).
    /// </summary>
    public class FullPagePicker<TCell, TItem> : FullPagePickerStandard
        where TCell : Cell, new()
        where TItem : new()
    {
        private FilterableListSelectionViewModel<TItem> listViewModel;
        private string noItemSelectedText;

        /// <summary>
        /// Decides whether an item stays in the list; it is asked only while there is filter text.
        /// </summary>
        public Predicate<TItem> FilterPredicate { get; set; }

        /// <summary>
        /// What the user typed in the search bar of the shown list.
        /// </summary>
        public string FilterText => listViewModel?.FilterText;

        /// <summary>
        /// Shown on the button while no item is selected.
        /// </summary>
        public string NoItemSelectedText
        {
            get => noItemSelectedText;
            set
            {
                noItemSelectedText = value;
                UpdateText();
            }
        }

        protected override Task ShowItemsAsync()
        {
            listViewModel = new FilterableListSelectionViewModel<TItem>();
            listViewModel.FilterPredicate = item => FilterPredicate?.Invoke(item) ?? true;
            listViewModel.AddRange((ItemsSource?.Cast<TItem>() ?? Enumerable.Empty<TItem>()).ToList());

            return ShowListAsync<TCell>(listViewModel, chosen => chosen);
        }

        protected override void UpdateText()
        {
            if (SelectedItem == null && NoItemSelectedText != null)
            {
                Text = NoItemSelectedText;
            }
            else
            {
                base.UpdateText();
            }
        }
    }
}
