/*
 * Keeps UnfilteredItems as the full set and ListItems as the subset that passes IsShown.
 * UpdateListByFilter rebuilds ListItems from scratch, while RefreshList merges a fresh fetch into
 * both lists by ID without rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
	public class FilterableMultiSelectListViewModel<T> : MultiSelectListViewModel<T> where T : MultiSelectViewModel, SelveVia.Interfaces.IListItemViewModel
	{
		public List<T> UnfilteredItems { get; set; }

		public Func<T, bool> IsShown { get; set; }

		public FilterableMultiSelectListViewModel(List<T> listItems = null)
			: base(listItems)
		{
			// Copies the passed list, so UnfilteredItems is a separate list from the one handed to
			// the base.
			UnfilteredItems = new List<T>(listItems ?? new List<T>());
		}

		protected void UpdateListByFilter()
		{
			var passedItems = new ObservableCollection<T>();

			foreach (var item in UnfilteredItems)
			{
				if (IsShown(item))
					passedItems.Add(item);
			}

			ListItems = passedItems;
		}

		public override async Task RefreshList()
		{
			bool hasBeenChanged = false;
			var removedListItems = (List<T>)null;
			var newListItems = (List<T>)null;

			await Task.Run(() =>
			{
				var refreshList = ListItemsFetchFunc?.Invoke();

				// Items are matched by ID only, so an item whose ID is kept stays as it is even if
				// the fetched copy differs. Example: current IDs 1,2,3 and fetched 2,3,4 remove 1
				// and add 4.
				var fetchedListIds = refreshList.Select(x => x.ID).ToList();
				var currentListIds = UnfilteredItems.Select(x => x.ID).ToList();

				newListItems = refreshList.Where(x => currentListIds.Contains(x.ID) == false).ToList();
				removedListItems = UnfilteredItems.Where(x => fetchedListIds.Contains(x.ID) == false).ToList();
			});

			foreach (var item in removedListItems)
			{
				if (!hasBeenChanged)
					hasBeenChanged = true;

				ListItems.Remove(item);
				UnfilteredItems.Remove(item);
			}

			// Each new item is inserted at index 0, so several new items end up in reverse fetch
			// order.
			foreach (var item in newListItems)
			{
				if (!hasBeenChanged)
					hasBeenChanged = true;

				// New items go to the top of both lists and get the change handler so selection
				// changes are seen.
				//Apply filtration
				if (IsShown == null || IsShown(item))
					ListItems.Insert(0, item);

				//Add to both lists.
				UnfilteredItems.Insert(0, item);

				item.PropertyChanged += OnListPropertyChanged;
			}

			// Only update ListItems in UI if there is a change found in the fetched ListItems.
			if (hasBeenChanged)
			{
				NotifyPropertyChanged(nameof(ListItems));
				NotifyPropertyChanged(nameof(AnyItemsSelected));
			}
		}
	}
}
