/*
 * Adds freight charges to a ticket through a flow whose parent can be pinned by a forced
 * reference. The overrides supply three hooks of AdditionalFreightChargesFlowBase: parent lookup,
 * ticket lookup and sending. Both lookups and the send go through services taken from Container,
 * an IFinder for tickets and an ITicketSender for the network call. Without a forced parent, the
 * parent is found by searching every IxleRia for one that lists the current ticket as a child.
 */
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.ErrorHandling;
using SelveVia.Flows;
using SelveVia.Interfaces;
using SelveVia.Models;
using IxleRia.Interfaces;

namespace IxleRia.Flows
{
    //Class for setting a specific parent and adding separate freight charges
    public class AdditionalFreightChargesFlowRtm : AdditionalFreightChargesFlowBase
    {
        /// <summary>
        /// May be null; when it is set, it overrides the child-based parent search.
        /// </summary>
        TicketReference forcedParentTicketReference;

        public AdditionalFreightChargesFlowRtm(IAddFrtChargesTicket ticket,
                                               TicketReference forcedParentTicketReference) : base(ticket)
        {
            this.forcedParentTicketReference = forcedParentTicketReference;
        }

        public AdditionalFreightChargesFlowRtm(TicketReference ticketReferenceToAddTo,
                                               TicketReference forcedParentTicketReference) : base(ticketReferenceToAddTo)
        {
            this.forcedParentTicketReference = forcedParentTicketReference;
        }

        protected override IAddFrtChargesTicket TryGetParentFor(TicketReference ticketReference)
        {
            if (forcedParentTicketReference != null)
            {
                return TryGetTicket(forcedParentTicketReference);
            }
            else
            {
                var childTicket = CurrentTicket;

                IAddFrtChargesTicket parent = null;

                if (childTicket != null)
                {
                    // Takes the first IxleRia that lists the current ticket among its children.
                    // The result is null if none matches or there is no current ticket.
                    parent = Container.Get<IFinder>().GetAllIxleRias().FirstOrDefault(
                        item => item.ChildTickets.Contains(childTicket));
                }

                return parent;
            }
        }

        protected override IAddFrtChargesTicket TryGetTicket(TicketReference ticketReference)
        {
            return Container.Get<IFinder>().GetTicketFromReference(ticketReference);
        }

        protected override async Task<GeneralNetworkResponse> SendAdditionalFreightChargesAsync(IAddFrtChargesTicket parentTicket)
        {
            // The as cast yields null for a parent that is not a TicketBase, and that null is
            // passed to the sender.
            var parentTicketAsTicketBase = parentTicket as TicketBase;

            return await Container.Get<ITicketSender>().SendAdditionalFreightChargesAsync(AdditionalFreightCharges,
                                                                                         parentTicketAsTicketBase,
                                                                                         null,
                                                                                         null);
        }
    }
}
