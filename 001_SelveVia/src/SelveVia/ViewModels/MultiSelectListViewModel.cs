/*
 * Keeps an observable list of selectable items and tracks whether any item is selected. The
 * constructor subscribes to PropertyChanged on each initial item, and RefreshList subscribes each
 * item it inserts, so toggling IsSelected on an item raises AnyItemsSelected for the list.
 * RefreshList brings the list in line with ListItemsFetchFunc by matching IDs, and the
 * ItemSelected command flips an item's selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SelveVia.Interfaces;
using System;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
    public class MultiSelectListViewModel<T> : ViewModel where T : MultiSelectViewModel, IListItemViewModel
    {
        public ObservableCollection<T> ListItems
        {
            get { return Get<ObservableCollection<T>>("ListItems"); }
            set { Set(value, "ListItems"); }
        }

        private string mainText = null;
        public string MainText
        {
            get { return mainText; }
            set
            {
                this.mainText = value;
                NotifyPropertyChanged("MainText");
            }
        }

        /// <summary>
        /// Supplies the current items for RefreshList, which invokes it inside Task.Run.
        /// </summary>
        public Func<List<T>> ListItemsFetchFunc { get; set; }

        public ICommand ItemSelected { get; set; }

        /// <summary>
        /// Computed each time it is read. Bindings learn of changes through the AnyItemsSelected
        /// notifications raised in OnListPropertyChanged and RefreshList.
        /// </summary>
        public bool AnyItemsSelected => ListItems.Any(x => x.IsSelected);

        public void SelectAll()
        {
            foreach(var item in ListItems)
            {
                item.IsSelected = true;
            }
        }

        public void SelectNone()
        {
            foreach (var item in ListItems)
            {
                item.IsSelected = false;
            }
        }

        public List<T> GetSelection()
        {
            // Returns an empty list rather than null when ListItems is null.
            return ListItems?.Where(item => item.IsSelected).ToList() ?? new List<T>();
        }

        public MultiSelectListViewModel(List<T> listItems = null)
        {
            ListItems = new ObservableCollection<T>();

            if(listItems != null)
            {
                foreach(var item in listItems)
                {
                    ListItems.Add(item);
                    item.PropertyChanged += OnListPropertyChanged;
                }
            }

            // The command parameter must be a T. The item's own IsSelected change then raises
            // AnyItemsSelected through the subscription made when the item was added.
            ItemSelected = new Command((selectedItem) =>
                            {
                var item = (T)selectedItem;
                item.IsSelected = !item.IsSelected;
            });            
        }

        protected void OnListPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsSelected")
            {
                NotifyPropertyChanged("AnyItemsSelected");
            }
        }

        /// <summary>
        /// Items are compared by ID on a background thread, and removal and insertion happen after
        /// the await rather than inside Task.Run. An existing item whose ID is still fetched is
        /// kept as it is. Each new item is inserted at index 0, so fetched new items A, B, C end up
        /// at the top as C, B, A.
        /// </summary>
        public virtual async Task RefreshList()
        {                       
            List<T> newListItems = null;
            List<T> removedListItems = null;
            await Task.Run(() =>
            {
                var fetchedListItems = ListItemsFetchFunc?.Invoke();

                // These queries are deferred, so ListItems is read during the ToList calls below,
                // before any item is removed.
                var fetchedListIds = fetchedListItems.Select(x => x.ID);
                var currentListIds = ListItems.Select(x => x.ID);

                newListItems = fetchedListItems.Where(x => !currentListIds.Contains(x.ID)).ToList();
                removedListItems = ListItems.Where(x => !fetchedListIds.Contains(x.ID)).ToList();
            });

            var anyModifications = false;
            foreach(var removedItem in removedListItems)
            {
                if (!anyModifications)
                    anyModifications = true;
                ListItems.Remove(removedItem);
            }

            foreach(var newListItem in newListItems)
            {
                if (!anyModifications)
                    anyModifications = true;
                ListItems.Insert(0, newListItem);
                newListItem.PropertyChanged += OnListPropertyChanged;
            }       
            
            // Both notifications are raised once after all the edits, and only if something was
            // removed or added.
            if(anyModifications)
            {
                NotifyPropertyChanged("ListItems");
                NotifyPropertyChanged("AnyItemsSelected");
            }
        }
        protected override void AddValidationRules()
        {
        }
    }
    /// <summary>
    /// Base class for list items. It holds the IsSelected flag that MultiSelectListViewModel
    /// toggles and watches by that exact property name.
    /// </summary>
    public abstract class MultiSelectViewModel : ViewModel
    {
        public bool IsSelected
        {
            get { return Get<bool>("IsSelected"); }
            set { Set(value, "IsSelected"); }
        }

        protected override void AddValidationRules()
        {
        }
    }
}
