/*
 * Water-ticket version of the additional freight charges flow. It resolves a TicketReference
 * against the locally stored user-created water tickets, which are searched recursively. It finds
 * the parent whose Children contain a ticket, and hands the charges and parent to
 * TicketSenderWater for sending. LocalDataWater is fetched from the Container on every lookup
 * rather than cached.
 */
using System.Threading.Tasks;

using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Models;
using WaterTicket.DataAccess;
using WaterTicket.Remote;
using System.Linq;

namespace WaterTicket.Flows
{
	public class AdditionalFreightChargesFlowWater : AdditionalFreightChargesFlowBase
	{
		public AdditionalFreightChargesFlowWater (TicketReference ticketReferenceToAddTo)
			: base (ticketReferenceToAddTo)
		{
		}

		protected override IAddFrtChargesTicket TryGetParentFor (TicketReference ticketReference)
		{
			// The flow's CurrentTicket takes precedence, and the reference lookup runs only when
			// it is null.
			var childTicket = this.CurrentTicket ?? GetWaterTicketFromReference (ticketReference);

			WaterTicketModel parentTicket = null;
			if (childTicket != null)
			{
				var data = Container.Get<LocalDataWater> ().UserCreatedData;
				// Only the top-level WaterTickets list is searched for a parent, so a top-level
				// ticket or one no parent contains yields null.
				parentTicket = data.WaterTickets.FirstOrDefault (item => item.Children.Contains (childTicket));
			}

			return parentTicket;
		}

		protected override IAddFrtChargesTicket TryGetTicket (TicketReference ticketReference)
		{
			return GetWaterTicketFromReference (ticketReference);
		}

		protected override async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync (IAddFrtChargesTicket parentTicket)
		{
			return await Container.Get<TicketSenderWater> ().SendAdditionalFreightChargesAsync (AdditionalFreightCharges, parentTicket);
		}

		private WaterTicketModel GetWaterTicketFromReference (TicketReference ticketReference)
		{
			WaterTicketModel ticket = null;
			var allWaterTickets = Container.Get<LocalDataWater> ().UserCreatedData.GetAllWaterTicketsRecursively ();

			if (ticketReference != null)
			{
				// A null reference returns null. Otherwise the first ticket for which Matches
				// returns true wins.
				ticket = allWaterTickets.FirstOrDefault (item => ticketReference.Matches (item));
			}

			return ticket;
		}
	}
}
