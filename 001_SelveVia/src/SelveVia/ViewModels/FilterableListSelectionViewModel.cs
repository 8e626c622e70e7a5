/*
 * Keeps a second, filtered list beside the base class's AllItems and exposes it as
 * FilteredListItems. Changing FilterText or running SearchCommand calls FilterList. FilterList
 * builds a new list on a worker thread, swaps it in and raises a change notification. Add,
 * AddRange and Clear keep both lists in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
	public class FilterableListSelectionViewModel<TViewModel> : ListViewCustomViewModel<TViewModel> where TViewModel : new()
	{
		public IReadOnlyList<TViewModel> FilteredListItems => filteredListItems;

		public Predicate<TViewModel> FilterPredicate { get; set; }

		public string PlaceholderText
		{
			get => Get<string>();
			set => Set(value);
		}

		private string filterText;
		public string FilterText
		{
			get => filterText;
			set
			{
				// FilterList is not awaited here, so the setter returns before the filtered list
				// is replaced.
				if (SetProperty(ref filterText, value))
					FilterList();
			}
		}

		private ICommand searchCommand;
		public ICommand SearchCommand
		{
			get
			{
				if (searchCommand is null)
					searchCommand = new Command(async () => 
					{
						await FilterList();
						return;
					});

				return searchCommand;
			}
		}

		public bool IsSearchUiVisible
		{
			get => Get<bool>();
			set => Set(value);
		}

		private List<TViewModel> filteredListItems = new List<TViewModel>();

		public FilterableListSelectionViewModel() 
		{
			IsSearchUiVisible = true;

			PlaceholderText = Strings.Get("T_TapToSearch");
		}

		protected void ReplaceFilteredList(List<TViewModel> newFilteredItems)
		{
			filteredListItems = newFilteredItems;
			NotifyChangedFilteredItems();
		}

		public void NotifyChangedFilteredItems()
		{
			NotifyPropertyChanged(nameof(FilteredListItems));
		}

		public virtual async Task FilterList()
		{
			ReplaceFilteredList(await Task.Run(() =>
			{
				var fList = (List<TViewModel>)null;

				// With no filter text every item is copied and FilterPredicate is not called;
				// otherwise FilterPredicate decides for each item.
				if (!string.IsNullOrEmpty(FilterText))
				{
					fList = AllItems.Where(x => FilterPredicate(x)).ToList();
				}
				else
				{
					fList = AllItems.ToList();
				}

				return fList;
			}));
		}

		public override void Add(TViewModel itemToAdd)
		{
			base.Add(itemToAdd);
			// Added items join the filtered list whatever the filter text is, and no notification
			// for FilteredListItems is raised here.
			filteredListItems.Add(itemToAdd);
		}

		public override void Clear()
		{
			base.Clear();

			filteredListItems.Clear();
			NotifyChangedFilteredItems();
		}

		public override void AddRange(IEnumerable<TViewModel> itemsToAdd)
		{
			base.AddRange(itemsToAdd);
			filteredListItems.AddRange(itemsToAdd);

			NotifyChangedFilteredItems();
		}
	}
}
