/*
 * Groups the child view models behind a water ticket's sections: tanks, wells, BS&W values, crude
 * list, seals, tank heights and destination. They sit in plain settable properties with no
 * validation.
 */
using SelveVia;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
	public class WaterTicketViewModel : ViewModel
	{
		public TanksViewModel TanksViewModel { get; set; }
		public WellsViewModel WellsViewModel { get; set; }
		public ObsBswViewModel BswValues { get; set; }
		public CrudeListViewModel CrudeListViewModel { get; set; }
		public SealsFlowViewModel StartingSealsFlowViewModel { get; set; }
		public TankHeightViewModel OpenTankHeightViewModel { get; set; }
		public TankHeightViewModel ColorCutHeightViewModel { get; set; }
		public WaterTicketDestinationPageViewModel DestinationViewModel { get; set; }

		/// <summary>
		/// Reads through TanksViewModel, which must be assigned before Tank is used.
		/// </summary>
		protected Tank Tank { get { return TanksViewModel.SelectedTank; } }

		protected override void AddValidationRules()
		{
		}
	}
}
