using System;
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    /// <summary>
    /// Marked as an entity, so SqlGenerator can build statements for it, keyed on Id.
    /// </summary>
    [Entity]
    public class DispatchAssociations
    {
        #region Properties

        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Every link is nullable, so a row can tie together any subset of ixleria, load
        /// request, gauged data and metered ticket.
        /// </summary>
        public int? IxleRiaId { get; set; }

        public int? LoadRequestId { get; set; }

        public int? GaugedDataId { get; set; }

        /// <summary>
        /// Each flag records whether the matching link was made automatically rather than by hand.
        /// </summary>
        public bool LoadRequestAutomaticallyLinkedToGaugedData { get; set; }

        public bool GaugedDataAutomaticallyLinkedToIxleRia { get; set; }

        public bool LoadRequestAutomaticallyLinkedToIxleRia { get; set; }

        public int? MeteredTicketId { get; set; }

        public DateTime? CreatedDateTimeUtc { get; set; }

        #endregion
    }
}
