/*
 * Ticket record tagged with the Entity attribute from SelveVia.UITests.Orm, with TicketId marked
 * as its key; nearly every other field is nullable or a string, so each can be left unset.
 */
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    [Entity]
    public class Ticket
    {
        /// <summary>
        /// TicketId is the only member carrying PrimaryKey.
        /// </summary>
        [PrimaryKey]
        public int TicketId { get; set; }
        public int? TransactionTypeId { get; set; }
        public string TicketNumber { get; set; }
        public string PaperTicketNumberComments { get; set; }
        /// <summary>
        /// Held as a string despite its name, next to separate text for the revision.
        /// </summary>
        public string TicketNumberNumeric { get; set; }
        public string TicketNumberRevision { get; set; }
        public string TruckerBoLNumber { get; set; }
        public string SelveViaBoLNumber { get; set; }
        public int? TruckingCompanyId { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }

        /// <summary>
        /// Nullable bool, so it holds true, false or no value at all.
        /// </summary>
        public bool? IsVoid { get; set; }
        public int? PreviousTicketId { get; set; }
        public int? MaterialId { get; set; }

        public int? CargoTankId { get; set; }
        public string TrailerNumber { get; set; }
        public int? TruckId { get; set; }
        public int? TicketSourceId { get; set; }
        public int? OriginalTicketContextId { get; set; }
        public string ExternalSystemTicketNumber { get; set; }
        public int? ExternalSystemId { get; set; }
        public int? HaulingTruckingCompanyId { get; set; }
        public int? SubContractTruckingTransactionId { get; set; }
        public int? FirstInSplitTicketId { get; set; }
    }
}
