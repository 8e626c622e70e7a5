using System;

namespace SelveVia.Models
{
    /// <summary>
    /// The unloading of a water ticket's load into a destination. Belongs to the water ticket in
    /// whose DeliveryTickets it sits, and is sent once that ticket has its number.
    /// </summary>
    public class WaterDeliveryTicket : WaterTicketModelBase
    {
        public DateTime? StartUnloadingTimeUtc { get; set; }

        public DateTime? StopUnloadingTimeUtc { get; set; }

        public DateTime? SaveTimeUtc { get; set; }

        protected override int? GaugedTankId => DestinationTankId;

        public override string ToString()
        {
            return $"Water delivery ticket {SelveViaTicketNumber}";
        }
    }
}
