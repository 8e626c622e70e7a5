/*
 * Holds the fields shared by the IxleRia and metered ticket DTOs: identifiers, company and
 * trucking links, void and update state, seals, timed events, driver and truck details and an
 * optional meter reading. Subclasses alias OilTicketId under their own names and may override
 * PaperTicketNumber. Most members are properties, but DisagreementComments and LocalTimeOffset are
 * public fields that start non-null.
 */
using System;
using Newtonsoft.Json;
using SelveVia.DTOs;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace SelveVia.Dto
{
    /// <summary>
    /// The debugger shows each instance by its id and ticket number.
    /// </summary>
    [DebuggerDisplay("ID:{OilTicketId} Ticket#:{SelveViaTicketNumber}")]
    public class OilTicketDtoBase
    {
        public string BOLNumber { get; set; }

        public int? CargoTankId { get; set; }

        public CommentDTO Comment { get; set; }
        public CommentDTO Witness { get; set; }

        public int CompanyId { get; set; }

        public int? CreatedFromLoadRequestId { get; set; }

        public DestinationDTONew Destination { get; set; }

        /// <summary>
        /// Excluded from XML and JSON; the value travels only as the string
        /// PrimaryTruckingCompanyNumber, which wraps it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int? PrimaryTruckingCompanyId { get; set; }
        /// <summary>
        /// This is used on systems SyncRequest model, in the future it could be better if there
        /// is a "system source only" DTO to handle the unique things related to Sync.
        /// </summary>
        public string PrimaryTruckingCompanyNumber
        {
            // Converts in both directions: an id of 7 reads as "7" and a null id reads as null,
            // while the setter parses incoming text through ToNullableInt.
            get { return PrimaryTruckingCompanyId?.ToString(); }
            set { PrimaryTruckingCompanyId = value.ToNullableInt(); }
        }

        public int? HaulingTruckingCompanyId { get; set; }

        public List<DisagreementCommentDTO> DisagreementComments = new List<DisagreementCommentDTO>();

        public bool IsValid { get; set; }

        /// <summary>
        /// If true, indicates that an entity is void
        /// </summary>
        public bool IsVoid { get; set; }

        public string VoidDateTimeUtc { get; set; }

        public string CorrectedDateTimeUtc { get; set; }

        public string LastUpdatedDateTimeUtc { get; set; }

        public int? LastUpdatedByUserId { get; set; }

        public int? MaterialId { get; set; }

        public string OtherMaterialDescription { get; set; }

        public int? CrudeTypeId { get; set; }

        public int OilTicketId { get; set; }

        public List<SealDTO> Seals { get; set; } = new List<SealDTO>();

        public List<RecordedTimedEventDto> RecordedTimedEvents { get; set; } = new List<RecordedTimedEventDto>();

        /// <summary>
        /// Excluded from JSON, so a deserialized ticket has it null.
        /// </summary>
        [JsonIgnore]
        public string SentStatus { get; set; }

        public int? ParentId { get; set; }

        public string SelveViaBOL { get; set; }

        /// <summary>
        /// Virtual so the download subclasses can block it in favour of their list of paper ticket
        /// numbers.
        /// </summary>
        public virtual string PaperTicketNumber { get; set; }

        public string SendToWitnessEmail { get; set; }

        /// <summary>
        /// Hauler
        /// </summary>
        public string DriverFirstName { get; set; }

        /// <summary>
        /// Hauler
        /// </summary>
        public string DriverLastName { get; set; }

        public MeterMeasureDTO MeterMeasure { get; set; }

        public LocalTimeOffsetDTO LocalTimeOffset = new LocalTimeOffsetDTO();

        public decimal? TruckerLatitude { get; set; }

        public decimal? TruckerLongitude { get; set; }

        public int? TruckId { get; set; }

        public string ManualTruckNumber { get; set; }

        public string TrailerNumber { get; set; }

        public string TruckMeterBarcodeDataRawJSON { get; set; }

        public string SelveViaTicketNumber { get; set; }

        public int? VoidedTicketId { get; set; }
    }
}
