/*
 * Reuses the shared load request detail view model unchanged under a water-ticket type.
 */
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.ViewModels;

namespace WaterTicket.ViewModels
{
	public class GaugerLoadRequestDetailViewModel : LoadRequestDetailViewModel
	{
	}
}
