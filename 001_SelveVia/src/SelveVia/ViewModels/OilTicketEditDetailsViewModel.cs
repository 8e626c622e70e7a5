namespace SelveVia.ViewModels
{
	/// <summary>
	/// Adds nothing to TicketEditDetailsViewModelBase; all behaviour comes from it.
	/// </summary>
	public class OilTicketEditDetailsViewModel : TicketEditDetailsViewModelBase
	{
		public OilTicketEditDetailsViewModel()
		{
		}
	}
}
