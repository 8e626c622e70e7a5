/*
 * Holds the state a grind-out flow shares: the ticket being gauged, the user's company type
 * (trucking unless set), its gauger data and the chosen truck meter.
 */
using SelveVia.Models;
using SelveVia.Interfaces;

namespace IxleRia.FlowModel
{
    public class GrindOutFlowModel
    {
        /// <summary>
        /// Null when GaugedTicket is null or is not a TicketBase, since the as cast returns null.
        /// </summary>
        public TicketBase CurrentTicket => GaugedTicket as TicketBase;

        public IGaugedTicket GaugedTicket { get; set; }
        public CompanyType UserCompanyType { get; set; } = CompanyType.Trucking;

        // Ticket type display
        public string TicketTypeTitleText { get; set; }

        // Grind-out data
        public GaugerTicketModelBase AssociatedGaugerData { get; set; }

        // Meter data
        public Meter SelectedTruckMeter { get; set; }
        public bool IsSplit { get; set; }
    }
}
