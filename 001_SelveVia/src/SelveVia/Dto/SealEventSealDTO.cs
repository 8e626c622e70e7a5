/*
 * Describes one seal as recorded for a seal event, with well-local and UTC timestamps kept as
 * strings, its status and reason ids, and the ticket it belongs to.
 */
using SelveVia.Dto;
using SelveVia.Models.Enums;

namespace SelveVia.Dto
{
    public class SealEventSealDTO
    {
        public int ValveTypeId { get; set; }

        public string SealValue { get; set; }

        public bool IsHandWritten { get; set; }

        public int? ConnectedTankId { get; set; }
        public int? ManuallySetTankId { get; set; }
        public string RecordedDateTimeLocalToWell { get; set; }
        public string RecordedDateTimeUtc { get; set; }
        public string Comments { get; set; }
        public int SealActionReasonId { get; set; }
        public int SealRecordStatusId { get; set; }

        public TicketType? TicketType { get;  set; }
        public string SelveViaTicketNumber { get;  set; }

        public override string ToString()
        {
            // A null tank id or ticket type interpolates as empty text, e.g. "A123 on Tank  for
            // ticket type ".
            return $"{SealValue} on Tank {ConnectedTankId} for ticket type {TicketType}";
        }
    }
}
