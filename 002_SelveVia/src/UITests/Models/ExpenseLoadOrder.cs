/*
 * Mirrors an expense load order row for SqlGenerator. Each public property becomes a column with
 * the property's exact name in the generated statements; the key is excluded from the INSERT and
 * UPDATE column lists. Timestamps come in pairs, one UTC and one local to the lease pad, for
 * creation, update, availability, pull, cancellation, assignment and ticket linking. The class
 * only holds values, and nothing here keeps the pairs, the status or the flags consistent with
 * each other.
 */
using System;
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    /// <summary>
    /// Required by SqlGenerator: without it, select and update generation return an empty string
    /// and insert generation throws. The table name is the attribute's Alias if set, otherwise
    /// ExpenseLoadOrder.
    /// </summary>
    [Entity]
    public class ExpenseLoadOrder
    {
        #region Properties

        /// <summary>
        /// Used as the column and parameter in every generated WHERE clause and returned by the
        /// insert's OUTPUT clause, but left out of INSERT and UPDATE column lists.
        /// </summary>
        [PrimaryKey]
        public int ExpenseLoadOrderId { get; set; }

        public int LoadOrderId { get; set; }

        public bool IsMasterLoadOrder { get; set; }

        public int? MasterLoadOrderId { get; set; }

        /// <summary>
        /// Stored as a byte; this class does not define which values are valid.
        /// </summary>
        public byte StatusId { get; set; }

        public int? CreatedFromLoadOrderId { get; set; }

        public int CreatedByUserId { get; set; }

        public DateTime CreatedDateTimeUtc { get; set; }

        public DateTime CreatedDateTimeLocalToLeasePad { get; set; }

        public int LastUpdatedByUserId { get; set; }

        public DateTime LastUpdatedDateTimeUtc { get; set; }

        public DateTime? LastUpdatedDateTimeLocalToLeasePad { get; set; }

        /// <summary>
        /// A short, so it tops out at 32767; a generated UPDATE writes it like any other column.
        /// </summary>
        public short Revision { get; set; }

        public DateTime? AvailableDateTimeUtc { get; set; }

        public DateTime? AvailableDateTimeLocalToLeasePad { get; set; }

        public bool AvailableTimeIsSpecified { get; set; }

        public DateTime? PullDateTimeUtc { get; set; }

        public DateTime? PullDateTimeLocalToLeasePad { get; set; }

        public bool PullTimeIsSpecified { get; set; }

        public bool IsFullyValidated { get; set; }

        public bool IsMinimallyValidated { get; set; }

        public int? ExpenseLoadOrderExternalSystemTagId { get; set; }

        public int? CancelledByUserId { get; set; }

        public string CancellationComments { get; set; }

        public DateTime? CancelledDateTimeUtc { get; set; }

        public DateTime? CancelledDateTimeLocalToLeasePad { get; set; }

        public int? WellId { get; set; }

        public int? TankId { get; set; }

        public int? TruckingCompanyId { get; set; }

        public DateTime? TruckingCompanyAssignedDateTimeUtc { get; set; }

        public DateTime? TruckingCompanyAssignedDateTimeLocalToLeasePad { get; set; }

        public int? HaulingCompanyId { get; set; }

        public DateTime? HaulingCompanyAssignedDateTimeUtc { get; set; }

        public DateTime? HaulingCompanyAssignedDateTimeLocalToLeasePad { get; set; }

        public int? SubContractTruckingTransactionId { get; set; }

        public int? TruckId { get; set; }

        public string TrailerNumber { get; set; }

        public int? DriverUserId { get; set; }

        public string DriverFullName { get; set; }

        public DateTime? DriverAssignedDateTimeUtc { get; set; }

        public DateTime? DriverAssignedDateTimeLocalToLeasePad { get; set; }

        public int? AssignedPumperUserId { get; set; }

        /// <summary>
        /// A byte code kept beside the separate ProductTypeName string; nothing here keeps the two
        /// in step.
        /// </summary>
        public byte ProductType { get; set; }

        public string ProductTypeName { get; set; }

        public string AfeLoe { get; set; }

        public decimal? EstimatedBarrels { get; set; }

        public decimal? BarrelsPerDay { get; set; }

        public decimal? InchesPerDay { get; set; }

        public decimal? StrapOnCallInches { get; set; }

        public int? LinkedTicketId { get; set; }

        public int? ExpenseTicketLinkedByUserId { get; set; }

        public DateTime? ExpenseTicketLinkDateTimeUtc { get; set; }

        public DateTime? ExpenseTicketLinkDateTimeLocalToLeasePad { get; set; }

        public int? CustodyCompanyId { get; set; }

        public string DestinationDescription { get; set; }

        public string FacilityOperator { get; set; }

        public int? DestinationVirtualNonLeaseFacilityId { get; set; }

        public int? DestinationTankId { get; set; }

        public string OrderNumber { get; set; }

        public byte LoadOrderSetTypeId { get; set; }

        public byte? LoadOrderSetOrdinal { get; set; }

        public int? SplitSetFirstLoadOrderId { get; set; }

        public bool IsPriorityLoad { get; set; }

        #endregion
    }
}
