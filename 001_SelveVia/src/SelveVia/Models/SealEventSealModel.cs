using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using SelveVia.Dto;
using SelveVia.Models.Enums;

namespace SelveVia.Models
{
    /// <summary>
    /// A seal event for a Seal
    /// </summary>
    public class SealEventSealModel
    {
        /// <summary>
        /// Foreign key for the tankId
        /// </summary>
        public int? ConnectedTankId { get; set; }
        
        /// <summary>
        /// Foreign key for the tankId that was entered manually
        /// </summary>
        public int? ManuallySetTankId { get; set; }
        
        /// <summary>
        /// Id of the valve type
        /// </summary>
        public int ValveTypeId { get; set; }
        
        /// <summary>
        /// Seal status record status id to indicate the action for this seal
        /// </summary>
        public int SealRecordStatusId { get; set; }
        
        /// <summary>
        /// Id of the action reason for a seal; used for gauging reasons
        /// </summary>
        public int? ActionReasonId { get; set; }

        /// <summary>
        /// Value of the seal
        /// </summary>
        public string SealValue { get; set; }
        
        /// <summary>
        /// True if the seal was manually entered
        /// </summary>
        public bool IsHandWritten { get; set; }

        /// <summary>
        /// Time of the record/when the user recorded it
        /// Assigned and valued at the client app's time and will only be
        /// accurate within +- 15 minutes of the server's DB
        /// </summary>
        public DateTime RecordedDateTimeLocal { get; set; }
        
        /// <summary>
        /// Time of the record/when the user recorded it
        /// Valued at the client app's time of UTC time and will only be
        /// accurate within +- 15 minutes of the server's DB
        /// </summary>
        public DateTime RecordedDateTimeUtc { get; set; }
        
        /// <summary>
        /// The type if source of the ticket
        /// Used to help identify if this seal was for a IxleRia or metered ticket value when compiling the ticket number
        /// </summary>
        public TicketType? TicketType { get; set; }
        
        /// <summary>
        /// Used to help identify this seal event; is defined by BaseTicketNumber + TicketType
        /// When BaseTicketNumber has no value a given ticket type is used to fill in a default value
        /// </summary>
        public string SelveViaTicketNumber { get; set; }
        
        /// <summary>
        /// The seal comments that are used to comment on the seal
        /// </summary>
        public string SealComments { get; set; }
        
        /// <inheritdoc cref="SelveVia.Dto.ValveTypes"/>
        /// <summary>
        /// Access for <see cref="ValveTypeId"/> that casts the var in and out of an enum
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public ValveTypes ValveType
        {
            // A raw cast, so any stored id is exposed even if no valve type has that value.
            get => (ValveTypes) ValveTypeId;
            set => ValveTypeId = (int) value;
        }

        /// <inheritdoc cref="SelveVia.Dto.SealRecordStatuses"/>
        /// <summary>
        /// Access for <see cref="SealRecordStatusId"/> that casts the var in and out of an enum
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public SealRecordStatuses SealRecordStatus
        {
            // Unknown status ids come through as unnamed enum values rather than throwing.
            get => ((SealRecordStatuses) SealRecordStatusId);
            set => SealRecordStatusId = (int) value;
        }
        
        /// <inheritdoc cref="SelveVia.Dto.ActionReasons"/>
        /// <summary>
        /// Access for <see cref="ActionReasonId"/> that casts the var in and out of an enum
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public ActionReasons? ActionReason
        {
            // Null is kept as null in both directions. Only a present id is cast to the enum.
            get => ActionReasonId == null ? null : (ActionReasons?) (int) ActionReasonId;
            set => ActionReasonId = value == null ? (int?) null : (int) value;
        }

        /// <summary>
        /// Lists the valve first, then the status, then the seal value. An unset SealValue leaves
        /// the output ending in a space.
        /// </summary>
        public override string ToString() => $"{ValveType.ToString()} {SealRecordStatus.ToString()} {SealValue}";
    }
}
