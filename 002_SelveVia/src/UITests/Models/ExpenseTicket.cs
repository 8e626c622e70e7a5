/*
 * Mirrors an expense ticket row for SqlGenerator, keyed by ExpenseTicketId, with a separate
 * non-nullable TicketId. Besides audit fields, it stores string snapshots of lease and calculation
 * info, tank heights in inches, manual destination text, truck and trailer numbers, haul times
 * local to the well and totals. Each public property becomes a bracketed column and a same-named
 * parameter in generated SQL, so renaming a property changes the SQL.
 */
using System;
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    [Entity]
    public class ExpenseTicket
    {
        #region Properties

        /// <summary>
        /// Excluded from generated INSERT and UPDATE columns; the insert's OUTPUT clause returns
        /// the new value.
        /// </summary>
        [PrimaryKey]
        public int ExpenseTicketId { get; set; }

        public int TicketId { get; set; }

        public int ProducerCompanyId { get; set; }

        public int CreatedByUserId { get; set; }

        public DateTime CreatedDateTimeUtc { get; set; }

        public int LastUpdatedByUserId { get; set; }

        public DateTime LastUpdatedDateTimeUtc { get; set; }

        public bool IsManual { get; set; }

        public bool IsValid { get; set; }

        public int? GroupFirstTicketId { get; set; }

        public int? SourceTankId { get; set; }

        public int? SourceMeterId { get; set; }

        public string LeaseInfoSnapshot { get; set; }

        public DateTime LookupDateTimeUtc { get; set; }

        /// <summary>
        /// Save time is kept both in UTC and local to the well, with LocalTimeOffset as a separate
        /// string; nothing here derives one from another.
        /// </summary>
        public DateTime SaveDateTimeUtc { get; set; }

        public DateTime SaveDateTimeLocalToWell { get; set; }

        public string LocalTimeOffset { get; set; }

        public string ClientReferenceId { get; set; }

        public string AfeLoe { get; set; }

        public decimal? OpeningTankHeightInches { get; set; }

        public decimal? ClosingTankHeightInches { get; set; }

        public decimal? ColorCutHeightInches { get; set; }

        public string ManualDestinationDescription { get; set; }

        public string ManualFacilityOperator { get; set; }

        public string ManualForAccountOf { get; set; }

        public string SendToWitnessEmail { get; set; }

        public string TruckNumber { get; set; }

        public string TrailerNumber { get; set; }

        public int ProductTypeId { get; set; }

        public DateTime? HaulStartDateTimeLocalToWell { get; set; }

        public DateTime? HaulEndDateTimeLocalToWell { get; set; }

        public int? TotalHaulMinutes { get; set; }

        public decimal? TotalVolumeInBarrels { get; set; }

        public string CalcInfoSnapshot { get; set; }

        public int? LatestTicketPumperReviewId { get; set; }

        public int? LeasePadTimeZoneId { get; set; }

        public decimal? ClosingColorCutHeightInches { get; set; }

        public int? SourceVirtualNonLeaseFacilityId { get; set; }

        public int? DestinationVirtualNonLeaseFacilityId { get; set; }

        public int? DestinationTankId { get; set; }

        public int? CustodyCompanyId { get; set; }

        #endregion
    }
}
