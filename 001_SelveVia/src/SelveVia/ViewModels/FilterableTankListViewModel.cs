/*
 * Supplies a case-insensitive substring filter for tank rows, matching the text against Title or
 * Detail. A null Detail counts as no match, and empty filter text accepts every row. Example: "tk"
 * matches "TK-101".
 */
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using System;
using System.Linq;

namespace SelveVia.ViewModels
{
	public class FilterableTankListViewModel : FilterableListSelectionViewModel<TankListViewModel>
	{
		public FilterableTankListViewModel() : base()
		{
			FilterPredicate = new Predicate<TankListViewModel>(tankListViewModel =>
			{
				if (!string.IsNullOrEmpty(FilterText))
				{
					var filterTextLower = FilterText.ToLowerInvariant();

					return tankListViewModel.Title.ToLowerInvariant().Contains(filterTextLower)
						|| (tankListViewModel.Detail?.ToLowerInvariant().Contains(filterTextLower) ?? false);
				}

				return true;
			});
		}
	}
}
