using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// Non-generic base, so that views can bind to the empty-list message without knowing the item
    /// type.
    /// </summary>
    public abstract class ListViewCustomViewModel : ViewModel
    {
        private string messageShownIfNoItems;

        public string MessageShownIfNoItems { get => messageShownIfNoItems; set => SetProperty(ref messageShownIfNoItems, value); }

        /// <summary>
        /// Gets the number of items in the <see cref="AllItems"/> collection.  This Include any items that are currently filtered out.
        /// </summary>
        public abstract int AllItemCount { get; }

        /// <summary>
        /// Counts all items, including filtered ones, so the message only shows for a truly empty
        /// list.
        /// </summary>
        [DependsOn(nameof(AllItemCount))]
        public bool ShowNoItemsMessage => AllItemCount <= 0;
    }

    /// <summary>
    /// Items must have a parameterless constructor, because SelectedItem starts as a new blank item
    /// rather than null.
    /// </summary>
    public class ListViewCustomViewModel<TViewModel> : ListViewCustomViewModel where TViewModel : new()
    {
        protected readonly ObservableCollection<TViewModel> allItems
            = new ObservableCollection<TViewModel>();

        public ObservableCollection<TViewModel> AllItems => allItems;

        /// <summary>
        /// AllItems is the same collection instance throughout, so a change to its contents raises
        /// a change for this count, and through it for ShowNoItemsMessage.
        /// </summary>
        [DependsOn(nameof(AllItems))]
        public override int AllItemCount => AllItems?.Count ?? 0;

        public ListViewCustomViewModel()
        {
            allItems.CollectionChanged += (sender, args) => NotifyPropertyChanged(nameof(AllItemCount));
        }

        protected TViewModel selectedItem
            = new TViewModel();

        public TViewModel SelectedItem { get => selectedItem; set => SetProperty(ref selectedItem, value); }

        public virtual void AddRange(IEnumerable itemsToAdd)
        {
            foreach (var item in itemsToAdd)
            {
                // Each item is cast, so an element of another type throws InvalidCastException.
                // Items added before it stay in the list.
                allItems.Add((TViewModel)item);
            }
        }

        public virtual void AddRange(IEnumerable<TViewModel> itemsToAdd)
        {
            foreach (var item in itemsToAdd)
            {
                allItems.Add(item);
            }
        }

        public virtual void Add(TViewModel itemToAdd)
        {
            allItems.Add(itemToAdd);
        }

        public virtual void Clear()
        {
            allItems.Clear();
        }

        protected override void AddValidationRules()
        {
            //No Validation Rules for this base.
        }
    }
}
