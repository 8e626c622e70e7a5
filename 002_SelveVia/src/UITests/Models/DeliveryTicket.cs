/*
 * Holds one delivery ticket: its own ids plus a LinkedLoadTicketId, timestamps in pairs (UTC and
 * local to the destination) for start, save, submit and update, and destination, account-of and
 * meter details. Every timestamp is nullable, so any stage's pair may be unset. LocalTimeOffset is
 * a separate string, and the class does no conversion between the UTC and local values.
 */
using System;

namespace SelveVia.UITests.Models
{
    public class DeliveryTicket
    {
        public int TicketId { get; set; }

        public int DeliveryTicketId { get; set; }

        public int LinkedLoadTicketId { get; set; }

        public string TransactionNumber { get; set; }

        public DateTime? StartDateTimeUtc { get; set; }

        public DateTime? StartDateTimeLocalToDest { get; set; }

        public DateTime? SaveDateTimeUtc { get; set; }

        public DateTime? SaveDateTimeLocalToDest { get; set; }

        public DateTime? SubmitDateTimeUtc { get; set; }

        public DateTime? SubmitDateTimeLocalToDest { get; set; }

        public DateTime? LastUpdatedDateTimeUtc { get; set; }

        public int? LastUpdatedByUserId { get; set; }

        public string LocalTimeOffset { get; set; }

        public string RailCarNumber { get; set; }

        public int? DeliveryLocationAccountOfId { get; set; }

        public string DestinationDescription { get; set; }

        public string DestinationFacilityOperator { get; set; }

        public string DestinationForAccountOf { get; set; }

        public string DeliveryMeterLaneNumber { get; set; }

        public int? DeliveryLocationMeterId { get; set; }

        public int? DeliveryMeterMeasureId { get; set; }

        /// <summary>
        /// Plain bool, so it reads false when never set; DeliveryLocationAccountOf carries a field
        /// of the same name, and nothing here copies one into the other.
        /// </summary>
        public bool ShareFullTicketDetails { get; set; }

        public string Comments { get; set; }

        public string ClientReferenceId { get; set; }
    }
}
