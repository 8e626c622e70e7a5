/*
 * Filters AllWells into FilteredListItems by a case-insensitive substring of each well's
 * Description, and refilters when its own FilterText change notification fires.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
	public class FilterableWellListViewModel : ViewModel
	{
		string lastFilterText;
		string filterText;
		public string FilterText
		{
			get => filterText;
			set => SetProperty(ref filterText, value);
		}

		public ObservableCollection<WellListViewModel> FilteredListItems { get; set; } = new ObservableCollection<WellListViewModel>();
		public List<WellListViewModel> AllWells { get; set; } = new List<WellListViewModel>();

		public FilterableWellListViewModel() : base()
		{
			PropertyChanged += HandlePropertyChanged;
		}

		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(FilterText))
				RefreshFilteredItems();
		}

		public void RefreshFilteredItems(bool forceRefresh = false)
		{
			// Skips work when the text equals the last one used, so pass forceRefresh after
			// changing AllWells. Because both start null, a first call without forcing does
			// nothing.
			if (forceRefresh || lastFilterText != FilterText)
			{
				lastFilterText = FilterText;

				IEnumerable<WellListViewModel> filteredItems = AllWells;
                // The same collection instance is cleared and refilled rather than replaced, so
                // bindings keep the same object.
                FilteredListItems.Clear();

				if (!string.IsNullOrEmpty(FilterText))
				{
					var filterTextLower = FilterText.ToLowerInvariant();
					filteredItems = filteredItems.Where(item => item.Description.ToLowerInvariant().Contains(filterTextLower));
				}

                foreach (var filteredItem in filteredItems)
				    FilteredListItems.Add(filteredItem);
			}
		}

		protected override void AddValidationRules()
		{
		}
	}
}
