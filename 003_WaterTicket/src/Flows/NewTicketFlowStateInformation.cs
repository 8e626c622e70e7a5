/*
 * Holds a seals-flow view model and a current water ticket for a new-ticket flow.
 */
using SelveVia.ViewModels;
using SelveVia.Models;
using SelveVia.Flows;

namespace WaterTicket.Flows
{
    public class NewTicketFlowStateInformation
    {
        public SealsFlowViewModel startingSealsFlowViewModel { get; set; }
        public WaterTicketModel currentTicket { get; set; }
    }
}
