/*
 * Builds a flat list of ticket rows to confirm a split: the parent ticket first, then each of its
 * children in their stored order.
 */
using SelveVia.Models;
using SelveVia.ViewModels;


namespace WaterTicket.ViewModels
{
	public class SplitTicketConfirmationViewModel
	{
		public ListViewCustomViewModel<WaterTicketListViewModel> WaterTicketViewModels { get; private set; } = new ListViewCustomViewModel<WaterTicketListViewModel>();

		internal void SetFrom(WaterTicketModel potentialParent)
		{
			var parentViewModel = new WaterTicketListViewModel();
			parentViewModel.SetFrom(potentialParent);
			WaterTicketViewModels.Add(parentViewModel);

			// Only one level of children is walked.
			foreach (var ticket in potentialParent.Children)
			{
				var childViewModel = new WaterTicketListViewModel();
				childViewModel.SetFrom(ticket);
				WaterTicketViewModels.Add(childViewModel);
			}
		}
	}
}
