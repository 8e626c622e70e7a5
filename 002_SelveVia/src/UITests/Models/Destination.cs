/*
 * Carries description, facility operator, bill of lading and account as free strings keyed by
 * DestinationId, with a nullable last-updated user and UTC time.
 */
using System;

namespace SelveVia.UITests.Models
{
    /// <summary>
    /// Destination details kept per ixleria.
    /// </summary>
    public class Destination
    {
        #region Properties

        public int DestinationId { get; set; }

        public int IxleRiaId { get; set; }

        public string DestinationDesc { get; set; }

        public string FacilityOperator { get; set; }

        public string BillOfLading { get; set; }

        public string Account { get; set; }

        public int? LastUpdatedByUserId { get; set; }

        public DateTime? LastUpdatedUTC { get; set; }

        #endregion
    }
}
