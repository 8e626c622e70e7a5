/*
 * Records one demurrage entry tied to a ticket. It holds a local capture time, a type id, a set of
 * Includes boolean flags, free-text comments and optional numbers such as elapsed hours, truck
 * type, coordinates and fuel surcharge percent. PreviousId and DemurrageRevisionId are nullable
 * ids on the same row, and IsActive is a plain flag.
 */
using System;

namespace SelveVia.UITests.Models
{
    public class DemurrageEntry
    {
        public int DemurrageEntryId { get; set; }

        public int TicketId { get; set; }

        /// <summary>
        /// Local time only; this row stores no UTC pair or offset for the capture.
        /// </summary>
        public DateTime CaptureDateTimeLocal { get; set; }

        public int DemurrageTypeId { get; set; }

        public bool IncludesGrindOutFee { get; set; }

        public bool IncludesChainUp { get; set; }

        public bool IncludesSplitLoadFee { get; set; }

        public bool IncludesShuttleBobtailFee { get; set; }

        public bool IncludesMinimumLoadCharge { get; set; }

        public bool IncludesLeaseLocationIssue { get; set; }

        public bool IncludesDriverAlert { get; set; }

        public string Comments { get; set; }

        public decimal? ElapsedHours { get; set; }

        public int? TruckTypeId { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public bool IsActive { get; set; }

        public int? DemurrageRevisionId { get; set; }

        public int? PreviousId { get; set; }

        public decimal? FuelSurchargePercent { get; set; }

        public bool IncludesH2S { get; set; }
    }
}
