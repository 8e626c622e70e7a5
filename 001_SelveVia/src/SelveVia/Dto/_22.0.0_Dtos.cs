/*
 * Defines the data shapes exchanged in sync, ticket, load-request, seal and meter payloads, plus a
 * few helpers. Extension methods test bits of AvailableRequiredFlags and map seal record statuses
 * and action reasons to display strings and back. Several classes expose one stored value under
 * two names through forwarding properties. Others pair a serialized string "number" with an
 * integer id that serializers skip, so the id only travels as text. Some collections start as
 * empty lists while others stay null until assigned, so readers must tell which is which before
 * enumerating.
 */
using System;
using System.Collections.Generic;

namespace SelveVia.Dto
{
    /// <summary>
    /// CompanyName and CompanyType start as empty strings, so a fresh instance has no null text
    /// there unless a caller or deserializer assigns null.
    /// </summary>
    public class CompanyDTO
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; } = "";
        public string CompanyType { get; set; } = "";
    }

    public class CompanyTankDataDto
    {
        public int CompanyId { get; set; }
        public int TankId { get; set; }
        /// <summary>
        /// Unlike the name fields on CompanyDTO, ReferenceValue has no initializer and stays null
        /// until set; the well variant below behaves the same.
        /// </summary>
        public string ReferenceValue { get; set; }
    }

    public class CompanyWellDataDto
    {
        public int CompanyId { get; set; }
        public int WellId { get; set; }
        public string ReferenceValue { get; set; }
    }

    public class ConfirmTicketTransferDto
    {
        public int TicketId { get; set; }
        public int TransactionTypeId { get; set; }
        /// <summary>
        /// The transfer time travels as a string, and nothing in this class checks or parses its
        /// format; LocalTimeOffset stays null unless assigned.
        /// </summary>
        public string TransferDateTimeUtc { get; set; }
        public LocalTimeOffsetDTO LocalTimeOffset { get; set; }
    }

    public class CountyDTO
    {
        public int CountyId { get; set; }
        public int StateId { get; set; }
        public string CountyName { get; set; } = "";
    }

    public class CurrentUserDto
    {
        public string Pin { get; set; } = "";

        public string AccessKey { get; set; } = "";

        /// <summary>
        /// Reads and writes go straight to AccessKey, so old code using ApiKey and new code using
        /// AccessKey see one value. The attribute only warns, so existing callers still compile. A
        /// serializer that writes every public property emits the same value under both names.
        /// </summary>
        [Obsolete("Use AccessKey")]
        public string ApiKey
        {
            get { return AccessKey; }
            set { AccessKey = value; }
        }

        public bool HasSignature { get; set; }
    }

    public class DeliveryCommentDTO
    {
        public string ClientReferenceId { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// TicketType is a plain int rather than an enum, so any integer is accepted here.
        /// </summary>
        public int EntityId { get; set; }

        public string CommentDateTimeUtc { get; set; }

        public int TicketType { get; set; }
    }

    public class DeliveryLocationDTO
    {
        public int DeliveryLocationId { get; set; }
        /// <summary>
        /// Nullable, unlike the other ids in this class, so a location can exist with no time zone
        /// id.
        /// </summary>
        public int? TimeZoneId { get; set; }
        public int MarketerCompanyId { get; set; }
        public int PrimaryTruckingCompanyId { get; set; }
        public int DeliveryLocationAccountOfId { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public string OffloadInstructions { get; set; }
        public bool RailCarNumberRequired { get; set; }
        public string DestinationName { get; set; }
        public string FacilityOperator { get; set; }
        public bool ShareFullTicketDetails { get; set; }
        public string CountyName { get; set; }
        public int StateId { get; set; }
        public string AccountOfCompanyName { get; set; }
        public string ReferenceValue { get; set; }
        public override string ToString()
        {
            // Null strings format as empty text. For DestinationName "North Yard",
            // AccountOfCompanyName "Acct A" and id 12 the result is "North Yard acct:Acct A
            // id:12".
            return string.Format("{0} acct:{1} id:{2}", DestinationName, AccountOfCompanyName, DeliveryLocationId);
        }
    }

    public class DeliveryLocationSyncDTO
    {
        /// <summary>
        /// Both sequences are null unless assigned, so consumers must check them before
        /// enumerating.
        /// </summary>
        public IEnumerable<MeterDTO> DeliveryLocationMeters { get; set; }
        public IEnumerable<DeliveryLocationDTO> DeliveryLocations { get; set; }
    }

    public class DeliveryTicketDTO
    {
        /// <summary>
        /// Starts as an empty list, so callers can add events without creating the list first.
        /// </summary>
        public List<SelveVia.DTOs.RecordedTimedEventDto> RecordedTimedEvents { get; set; } = new List<SelveVia.DTOs.RecordedTimedEventDto>();

        public int ObjectId { get; set; }
        public int TicketNumberNumeric { get; set; }
        public string SelveViaTicketNumber { get; set; }
        public DestinationDTONew destination { get; set; }
        public decimal? TruckerLatitude { get; set; }
        public decimal? TruckerLongitude { get; set; }
        public TicketDeliveryDataDTO deliveryTicket { get; set; }
        public string ClientReferenceId { get; set; }
        public CommentDTO Comments { get; set; }

        /// <summary>
        /// Forwards to the public field below, so both names refer to the same object. Setting
        /// either one replaces it for both, including setting null. A serializer that writes public
        /// fields and properties sends it twice, and on reading, whichever name comes last wins.
        /// </summary>
        public LocalTimeOffsetDTO localtime { get { return LocalTimeOffset; } set { LocalTimeOffset = value; } }
        /// <summary>
        /// Public field, not a property, initialized to a new offset so a fresh ticket never starts
        /// with a null offset.
        /// </summary>
        public LocalTimeOffsetDTO LocalTimeOffset = new LocalTimeOffsetDTO();
    }

    public class DestinationDTO
    {
        public string Account { get; set; }

        /// <summary>
        /// The true argument turns any compile-time reference into an error. The property still
        /// exists, so reflection-based serializers can still read and write it.
        /// </summary>
        [Obsolete("This is now sent as part of the ticket instead of a separate DTO", true)]
        public string BillOfLading { get; set; }

        public int? DeliveryLocationAccountOfId { get; set; }
        public int? DeliveryLocationId { get; set; }
        public string DestinationDesc { get; set; }
        /// <summary>
        /// Alias that reads and writes DestinationDesc, so both names always hold the same text.
        /// </summary>
        public string DestinationDescription { get { return DestinationDesc; } set { DestinationDesc = value; } }
        public string FacilityOperator { get; set; }
        public int TicketId { get; set; }
    }

    public class DestinationDTONew
    {
        public string ManualForAccountOf { get; set; }
        public string ManualDestinationDescription { get; set; }
        public string ManualFacilityOperator { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
    }

    public class DetailedInformationDTO
    {
        public string DetailedInformation { get; set; }
        public int ResponseCode { get; set; }
        public string ResponseCodeDescription { get; set; }
        public string ResponseCodeDetail { get; set; }
        /// <summary>
        /// Null unless the sender fills it; nothing here links it to ResponseCode.
        /// </summary>
        public ValidationResultDto ValidationResult { get; set; }
    }

    public class DisagreementCommentDTO
    {
        public string Comment { get; set; }
        public string DisagreementType { get; set; }
        public string CommentDateTimeUtc { get; set; }

        public override string ToString()
        {
            // For DisagreementType "Volume" and Comment "low" this gives "Volume:low". Null parts
            // concatenate as empty text, leaving just ":" when both are null.
            return DisagreementType + ":" + Comment;
        }
    }

    /// <summary>
    /// GaugerTickets, LoadRequests and ReservedTicketNumbers start empty. IxleRias,
    /// MeteredTickets and LastSync stay null unless they are set, so readers must check them before
    /// enumerating.
    /// </summary>
    public class DocumentSyncDtoRtm
    {
        public List<string> ReservedTicketNumbers { get; set; } = new List<string>();

        /// <summary>
        /// A public field rather than a property, as is LoadRequests below. Reflection that only
        /// scans properties (Type.GetProperties) will not see either of them.
        /// </summary>
        public List<GaugerTicketDTO> GaugerTickets = new List<GaugerTicketDTO>();

        public SelveVia.DTOs.SyncRequestDto LastSync { get; set; }

        public List<IxleRiaDownloadDTO> IxleRias { get; set; }

        public List<SelveVia.DTOs.LoadRequestDownloadDto> LoadRequests = new List<SelveVia.DTOs.LoadRequestDownloadDto>();

        public List<MeteredTicketDownloadDTO> MeteredTickets { get; set; }
    }

    public class ErrorResponseCodeDto
    {
        public int Code { get; set; }
    }

    public static class ExpenseTicketFlagExtensions
    {
        /// <summary>
        /// True only when every bit of Required is also set in flags; any other bits are ignored. A
        /// value combining Available and Required therefore answers true to both methods.
        /// </summary>
        public static bool IsRequired(this AvailableRequiredFlags flags)
        {
            return (flags & AvailableRequiredFlags.Required) == AvailableRequiredFlags.Required;
        }

        public static bool IsAvailable(this AvailableRequiredFlags flags)
        {
            // Same bit test as IsRequired, applied to the Available bit.
            return (flags & AvailableRequiredFlags.Available) == AvailableRequiredFlags.Available;
        }
    }

    public class ExpenseTicketConfigurationDto
    {
        public int ExpenseTicketConfigurationId { get; set; }
        public int? ProducerId { get; set; }

        /// <summary>
        /// Text view of TruckingCompanyId: the getter returns null when the id is null, otherwise
        /// its digits (42 gives "42"). The setter hands the text to ToNullableInt. The id below
        /// carries no ignore attributes, so both forms are serialized.
        /// </summary>
        public string TruckingCompanyNumber
        {
            get { return TruckingCompanyId?.ToString(); }
            set { TruckingCompanyId = value.ToNullableInt(); }
        }
        public int? TruckingCompanyId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Each configurable field pairs a flags value with an optional default, such as
        /// TruckNumberDefault or ProductTypeDefaultId. Callers use IsAvailable and IsRequired on
        /// the flags to decide whether to show or demand the field.
        /// </summary>
        public AvailableRequiredFlags TruckNumberFlags { get; set; }
        public string TruckNumberDefault { get; set; }

        public AvailableRequiredFlags TrailerNumberFlags { get; set; }
        public string TrailerNumberDefault { get; set; }

        public AvailableRequiredFlags AfeLoeNumberFlags { get; set; }

        public AvailableRequiredFlags SealsFlags { get; set; }

        public AvailableRequiredFlags VolumeMeasurementFlags { get; set; }
        /// <summary>
        /// Nullable, so a configuration can carry measurement flags without choosing a mode.
        /// </summary>
        public VolumeMeasurementMode? VolumeMeasurementMode { get; set; }

        public AvailableRequiredFlags TimeMeasurementFlags { get; set; }
        public TimeMeasurementMode? TimeMeasurementMode { get; set; }

        public AvailableRequiredFlags ClosingColorCutFlags { get; set; }

        public AvailableRequiredFlags ProductTypeFlags { get; set; }
        public int? ProductTypeDefaultId { get; set; }
    }

    public class FieldDTO
    {
        public int FieldId { get; set; }
        public string FieldName { get; set; } = "";
    }

    public class GaugerSyncDto
    {
        public List<CountyDTO> Counties { get; set; }

        /// <summary>
        /// Companies is a field that starts empty. Every other list here is a property that stays
        /// null until assigned.
        /// </summary>
        public List<CompanyDTO> Companies = new List<CompanyDTO>();

        public List<FieldDTO> Fields { get; set; }

        public List<TankTypeDTO> TankTypes { get; set; }

        public List<TankDTO> Tanks { get; set; }

        public List<WellDTO> Wells { get; set; }
        public List<StateDTO> States { get; set; }

        public List<SelveVia.DTOs.CrudeTypeDTO> CrudeTypes { get; set; }

        public List<SelveVia.DTOs.MaterialDTO> Materials { get; set; }

        public List<SelveVia.DTOs.UserDownloadDto> Users { get; set; }
        public List<SelveVia.DTOs.WellAccessDto> WellAccessData { get; set; }

        public List<SelveVia.DTOs.LoadRequestDownloadDto> LoadRequests { get; set; }
    }

    public class GaugerTicketDTO
    {
        public int GaugedDataId { get; set; }

        public int? MarketerCompanyId { get; set; }

        /// <summary>
        /// The setter never throws. Null clears the id, and so does text TryParse rejects. "17"
        /// gives 17, while "abc" and "99999999999" (beyond int range) both give null. TryParse uses
        /// integer number styles, so surrounding spaces and a leading sign are accepted ("-5" gives
        /// -5).
        /// </summary>
        public string FirstPurchasingMarketerCompanyNumber
        {
            get { return FirstPurchasingMarketerCompanyId?.ToString(); }
            set
            {
                if (value != null)
                {
                    int id;
                    if (int.TryParse(value, out id))
                    {
                        FirstPurchasingMarketerCompanyId = id;
                    }
                    else
                    {
                        FirstPurchasingMarketerCompanyId = null;
                    }
                }
                else
                {
                    FirstPurchasingMarketerCompanyId = null;
                }
            }
        }

        /// <summary>
        /// Both serializers skip the id, so it reaches the other side only through the string
        /// property above. Removing that property would silently drop the value from payloads.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public int? FirstPurchasingMarketerCompanyId { get; set; }

        public long SaveTime { get; set; }

        public TankMeasureDTO Measure { get; set; }

        public ValidTankDTO GrindOut { get; set; }

        public LocalTimeOffsetDTO LocalTime { get; set; }

        public int WellId { get; set; }
        public int TankId { get; set; }

        public long LookUpDateTime { get; set; }

        public string EmbeddedComment { get; set; }
        public string WitnessComment { get; set; }
        public string SendToWitnessEmail { get; set; }

        public string TankDisagreementComments { get; set; }
        public bool IsValid { get; set; }

        /// <summary>
        /// Starts empty, so a ticket with no seals serializes an empty list rather than null.
        /// </summary>
        public List<SealDTO> Seals { get; set; } = new List<SealDTO>();
        public int? CrudeTypeId { get; set; }

        public int? LoadRequestId { get; set; }

        public string GaugerFirstName { get; set; }
        public string GaugerLastName { get; set; }
    }

    public class GaugerUserSyncDto
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int CompanyId { get; set; }
    }

    public class LoadRequestCancellationDTO
    {
        /// <summary>
        /// Public fields mixed with one property. Both tick values are carried separately, and
        /// nothing here converts one into the other.
        /// </summary>
        public int LoadRequestId;
        public string Comment;
        public long CancelDateTimeLocalTicks;
        public long CancelDateTimeUtcTicks;

        public string SelveViaLoadRequestNumber { get; set; }
    }

    public class LoadRequestCommentDTO
    {
        public int LoadRequestCommentId { get; set; }
        public string Comment { get; set; }
        public int LoadRequestId { get; set; }
        public int CommentUserId { get; set; }
        /// <summary>
        /// Each timestamp is carried twice, as a string and as ticks. Nothing in this class keeps
        /// the two forms consistent.
        /// </summary>
        public string CommentDateTimeLocal { get; set; }
        public long CommentDateTimeLocalTicks { get; set; }
        public string CommentDateTimeUtc { get; set; }
        public long CommentDateTimeUtcTicks { get; set; }

        public override string ToString()
        {
            // For comment "tank full" by user 5 this gives "tank full by 5"; it shows the user id,
            // not a name.
            return string.Format("{0} by {1}", Comment, CommentUserId);
        }
    }

    public class LoadRequestConfigurationDTO
    {
        /// <summary>
        /// Most fields follow an Unavailable/Mandatory/Default pattern. No check here stops both
        /// flags being true at once, so the consumer decides which one wins.
        /// </summary>
        public int CompanyId { get; set; }

        //pull date
        public bool PullDateUnavailable { get; set; }
        public bool PullDateMandatory { get; set; }
        public int? DefaultPullDateOffset { get; set; }

        //pull time
        public bool PullTimeUnavailable { get; set; }
        public bool PullTimeMandatory { get; set; }
        public long? DefaultPullTimeTicks { get; set; }

        //available date
        public bool AvailableDateUnavailable { get; set; }
        public bool AvailableDateMandatory { get; set; }
        public int? DefaultAvailableDateOffset { get; set; }

        //available time
        public bool AvailableTimeUnavailable { get; set; }
        public bool AvailableTimeMandatory { get; set; }
        public long? DefaultAvailableTimeTicks { get; set; }

        //crude type
        public bool CrudeTypeUnavailable { get; set; }
        public bool CrudeTypeMandatory { get; set; }
        public int? DefaultCrudeTypeId { get; set; }

        //product type
        public bool ProductTypeUnavailable { get; set; }
        public bool ProductTypeMandatory { get; set; }
        public int? DefaultProductTypeId { get; set; }

        //estimated barrels
        public bool EstimatedBarrelsUnavailable { get; set; }
        public bool EstimatedBarrelsMandatory { get; set; }
        public decimal? DefaultEstimatedBarrels { get; set; }

        //strap on call
        public bool StrapOnCallUnavailable { get; set; }
        public bool StrapOnCallMandatory { get; set; }

        //inches/day
        public bool InchesPerDayUnavailable { get; set; }
        public bool InchesPerDayMandatory { get; set; }
        public decimal? DefaultInchesPerDay { get; set; }

        //barrels/day
        public bool BarrelsPerDayUnavailable { get; set; }
        public bool BarrelsPerDayMandatory { get; set; }
        public decimal? DefaultBarrelsPerDay { get; set; }

        //temperature
        public bool TemperatureUnavailable { get; set; }
        public bool TemperatureMandatory { get; set; }
        public decimal? DefaultTemperature { get; set; }

        //truck type
        public bool TruckTypeUnavailable { get; set; }
        public bool TruckTypeMandatory { get; set; }
        public int? DefaultTruckTypeId { get; set; }

        //witness load
        public bool WitnessLoadUnavailable { get; set; }
        public bool WitnessLoadMandatory { get; set; }
        public bool DefaultWitnessLoadValue { get; set; }

        //comment
        public bool CommentUnavailable { get; set; }
        public bool CommentMandatory { get; set; }
        public string DefaultCommentValue { get; set; }

        //marketer
        public bool MarketerUnavailable { get; set; }
        public bool MarketerMandatory { get; set; }

        //trucking company
        public bool TruckingCompanyUnavailable { get; set; }
        public bool TruckingCompanyMandatory { get; set; }

        //destination
        public bool DestinationUnavailable { get; set; }
        public bool DestinationMandatory { get; set; }

        //water ticket configuration
        public bool WaterTicketConfigurationUnavailable { get; set; }
        public bool WaterTicketConfigurationMandatory { get; set; }

        //default pull time is same as creation time
        public bool DefaultPullTimeToCreationTime { get; set; }

        //default available time is same as creation time
        public bool DefaultAvailableTimeToCreationTime { get; set; }
    }

    public class LoadRequestDto
    {
        public SelveVia.Models.OilOrExpense OilOrExpense { get; set; }
        public int? ExpenseProductType { get; set; }
        public int LoadRequestId { get; set; }
        public string SelveViaLoadRequestNumber { get; set; }
        public bool IsPriorityLoad { get; set; }

        //Deprecated
        [Obsolete("Use CreatedDateTimeUtc, eventually", false)]
        public long CreatedDateTime { get; set; }

        public string CreatedDateTimeUtc { get; set; }
        public string OrderNumber { get; set; }
        public decimal? EstimatedBarrels { get; set; }
        public int? MeterId { get; set; }
        public int WellId { get; set; }
        public int? TankId { get; set; }
        /// <summary>
        /// Pull and available dates each come as local and UTC ticks with an Include flag beside
        /// them. The three values are independent, and no code here derives one from another.
        /// </summary>
        public long? PullDate { get; set; }
        public long? PullDateUtc { get; set; }
        public bool IncludePullTime { get; set; }
        public long? AvailableDateTicks { get; set; }
        public long? AvailableDateUtcTicks { get; set; }
        public bool IncludeAvailableTime { get; set; }
        public int? MarketingCompanyId { get; set; }
        /// <summary>
        /// Serialized directly as an id. The hauling company below only reaches the wire through
        /// its string number.
        /// </summary>
        public int? TruckingCompanyId { get; set; }

        /// <summary>
        /// Hidden from JSON and XML, so HaulingTruckingCompanyNumber is its only serialized form.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public int? HaulingTruckingCompanyId { get; set; }

        /// <summary>
        /// The getter gives null for a null id, otherwise the digits (7 gives "7"). The setter
        /// delegates parsing to ToNullableInt.
        /// </summary>
        public string HaulingTruckingCompanyNumber
        {
            get { return HaulingTruckingCompanyId?.ToString(); }
            set { HaulingTruckingCompanyId = value.ToNullableInt(); }
        }

        public int? GaugerCompanyId { get; set; }
        public string TruckingCompanyName { get; set; }
        public string TruckingDriverFullName { get; set; }
        public long? AssignedMarketerDate { get; set; }
        public long? AssignedTruckingDate { get; set; }
        public decimal? StrapOnCallInches { get; set; }
        public decimal? InchesDay { get; set; }
        public decimal? BarrelsPerDay { get; set; }
        public int? TruckTypeId { get; set; }
        public int CreatedByUserId { get; set; }
        public string CreatedByUserDisplayName { get; set; }
        public string CreatedbyUserPhoneNumber { get; set; }
        public int? AssignedGaugerUserId { get; set; }
        public int? AssignedDriverUserId { get; set; }
        public List<LoadRequestCommentDTO> LoadRequestComments { get; set; }
        public bool IsWitnessed { get; set; }
        public bool GaugerRequired { get; set; }
        public bool GaugedByTruckingCompany { get; set; }
        public string DestinationDescription { get; set; }
        public string FacilityOperator { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
        public string AccountOf { get; set; }
        public SelveVia.Enums.ExpenseTicketLocationType DestinationLocationType { get; set; }
        public string DestinationPredefinedFacilityNumber { get; set; }
        public int? DestinationTankId { get; set; }
        public int? TicketConfigurationId { get; set; }
        public decimal? Temperature { get; set; }

        public long? CancelledDate { get; set; }
        public int? CancelledByUserId { get; set; }
        public string CancellationComments { get; set; }
        public int? CreatedFromLoadRequestId { get; set; }

        public int? CrudeTypeId { get; set; }

        /// <summary>
        /// Server populated. Client doesn't need to specify the IsProvingLoad unless they require use of this value
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IsMeterProvingLoad")]
        public bool IsProvingLoad { get; set; }

        public string EditLockToken { get; set; }
        public string AssociatedSelveViaTicketNumber { get; set; }

        public int? TruckId { get; set; }
        public string TrailerNumber { get; set; }
        public string AfeLoe { get; set; }

        /// <summary>
        /// For example, a request with id 57 and number "R-9" gives "{OilOrExpense} SelveVia#R-9
        /// Entity#57". A null number leaves an empty slot.
        /// </summary>
        public override string ToString()
        {
            // OilOrExpense is formatted by its enum name, or by its number for an undefined value.
            return string.Format("{0} SelveVia#{1} Entity#{2}", OilOrExpense, SelveViaLoadRequestNumber, LoadRequestId.ToString());
        }
    }

    public class LoadRequestSearchDto
    {
        public int LoadRequestId { get; set; }
    }

    public class LocalTimeOffsetDTO
    {
        public string Abbreviation { get; set; }
        public string Description { get; set; }
        public long Offset { get; set; }

        /// <summary>
        /// Copies the three values into this instance instead of replacing it, so every holder of
        /// this object sees the new values. A null argument throws NullReferenceException at the
        /// first read.
        /// </summary>
        public void SetFrom(LocalTimeOffsetDTO otherDto)
        {
            Abbreviation = otherDto.Abbreviation;
            Description = otherDto.Description;
            Offset = otherDto.Offset;
        }
    }

    public class LoginDTO
    {
        /// <summary>
        /// Public fields with no defaults, so both stay null unless set.
        /// </summary>
        public string Email;
        public string Password;
    }

    public class LoadRequestSearchResponseDto
    {
        public string WhyNotShared { get; set; }
    }

    public static class SealRecordStatusExtensions
    {
        /// <summary>
        /// Six statuses map to display text. Any other value, including an undefined number cast to
        /// the enum, throws NotImplementedException rather than returning a fallback.
        /// </summary>
        public static string GetFriendlyName(this SealRecordStatuses recordStatus)
        {
            switch (recordStatus)
            {
                case SealRecordStatuses.OpenProducer:
                    return "Open";
                case SealRecordStatuses.ClosedProducer:
                    return "Closed";
                case SealRecordStatuses.ReopenProducer:
                    return "Re-opened";

                case SealRecordStatuses.ExistingTrucker:
                    return "Existing";
                case SealRecordStatuses.NewTrucker:
                    return "New";
                case SealRecordStatuses.ObservedTrucker:
                    return "Observed";

                default:
                    throw new NotImplementedException("Seal record status not implemented: " + recordStatus.ToString());
            }
        }

        /// <summary>
        /// A plain static method, not an extension. Matching is exact and case-sensitive, so "open"
        /// or null throws (a null input shows as empty text in the message). Feeding it the output
        /// of GetFriendlyName returns the original status for all six.
        /// </summary>
        public static SealRecordStatuses FromFriendlyName(string recordStatus)
        {
            switch (recordStatus)
            {
                case "Open":
                    return SealRecordStatuses.OpenProducer;
                case "Closed":
                    return SealRecordStatuses.ClosedProducer;
                case "Re-opened":
                    return SealRecordStatuses.ReopenProducer;

                case "Existing":
                    return SealRecordStatuses.ExistingTrucker;
                case "New":
                    return SealRecordStatuses.NewTrucker;
                case "Observed":
                    return SealRecordStatuses.ObservedTrucker;

                default:
                    throw new NotImplementedException("Seal record status not implemented: " + recordStatus);
            }
        }

        /// <summary>
        /// ProducerValves yields the three producer statuses, and any other category yields the
        /// three trucker statuses. The trucker list is ordered Existing, Observed, New, unlike the
        /// switch above. A new list is built on each call, so callers may modify it.
        /// </summary>
        public static List<SealRecordStatuses> GetRecordStatusesFor(ValveCategory valveCategory)
        {
            if (valveCategory == ValveCategory.ProducerValves)
            {
                return new List<SealRecordStatuses>
                {
                    SealRecordStatuses.OpenProducer,
                    SealRecordStatuses.ClosedProducer,
                    SealRecordStatuses.ReopenProducer,
                };
            }
            else
            {
                return new List<SealRecordStatuses>
                {
                    SealRecordStatuses.ExistingTrucker,
                    SealRecordStatuses.ObservedTrucker,
                    SealRecordStatuses.NewTrucker,
                };
            }
        }
    }

    public static class ActionReasonExtensions
    {
        /// <summary>
        /// Maps each of the thirteen reasons to display text; any other value throws
        /// NotImplementedException.
        /// </summary>
        public static string GetFriendlyName(this ActionReasons reason)
        {
            switch (reason)
            {
                case ActionReasons.OilSales:
                    return "Oil Sales";
                case ActionReasons.SkimOil:
                    return "Skim oil";
                case ActionReasons.DrainWater:
                    return "Drain Water";
                case ActionReasons.SealOnValveSealedIncorrectly:
                    return "Seal On - Valve sealed incorrectly";
                case ActionReasons.SealOnReplaceDamaged:
                    return "Seal On - Replace damaged seal";
                case ActionReasons.SealOnCloseValve:
                    return "Seal On - Close valve (other)";
                case ActionReasons.SealOnOpenValve:
                    return "Seal On - Open valve (other)";
                case ActionReasons.IsolateTank:
                    return "Isolate Tank - Seal closed position";
                case ActionReasons.UnisolateTank:
                    return "Un-isolate tank - Seal open position";
                case ActionReasons.SealOffCloseValveOther:
                    return "Seal Off - Close valve (other)";
                case ActionReasons.SealOffOpenValveOther:
                    return "Seal Off - Open valve (other)";
                case ActionReasons.SealOffRemoveDamaged:
                    return "Seal Off - Remove damaged seal";
                case ActionReasons.SealOffValveSealedIncorrectly:
                    return "Seal Off - Valve sealed incorrectly";
                default:
                    throw new NotImplementedException("Seal type not implemented: " + reason.ToString());
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the same thirteen strings. Capitalization differs
        /// between entries ("Oil Sales" but "Skim oil"), so "Skim Oil" throws; null also throws.
        /// </summary>
        public static ActionReasons FromFriendlyName(string friendlyReasonName)
        {
            switch (friendlyReasonName)
            {
                case "Oil Sales":
                    return ActionReasons.OilSales;
                case "Skim oil":
                    return ActionReasons.SkimOil;
                case "Drain Water":
                    return ActionReasons.DrainWater;
                case "Seal On - Valve sealed incorrectly":
                    return ActionReasons.SealOnValveSealedIncorrectly;
                case "Seal On - Replace damaged seal":
                    return ActionReasons.SealOnReplaceDamaged;
                case "Seal On - Close valve (other)":
                    return ActionReasons.SealOnCloseValve;
                case "Seal On - Open valve (other)":
                    return ActionReasons.SealOnOpenValve;
                case "Isolate Tank - Seal closed position":
                    return ActionReasons.IsolateTank;
                case "Un-isolate tank - Seal open position":
                    return ActionReasons.UnisolateTank;
                case "Seal Off - Close valve (other)":
                    return ActionReasons.SealOffCloseValveOther;
                case "Seal Off - Open valve (other)":
                    return ActionReasons.SealOffOpenValveOther;
                case "Seal Off - Remove damaged seal":
                    return ActionReasons.SealOffRemoveDamaged;
                case "Seal Off - Valve sealed incorrectly":
                    return ActionReasons.SealOffValveSealedIncorrectly;
                default:
                    throw new NotImplementedException("Seal type not implemented: " + friendlyReasonName);
            }
        }
    }

    public class ManualSealEventDTO
    {
        public int TankId { get; set; }
        public string Comments { get; set; }

        /// <summary>
        /// The first seal that was recorded (the date/time associated with the event)
        /// </summary>
        public string FirstSealRecordedDateTimeLocalToWell { get; set; }

        /// <summary>
        /// A plain string like the local-time sibling above, with no parsing here; Seals stays null
        /// unless assigned.
        /// </summary>
        public string FirstSealRecordedDateTimeUtc { get; set; }
        public List<SealEventSealDTO> Seals { get; set; }
    }

    public class MessageDTO
    {
        public string Message { get; set; }
    }

    public class MeterDTO
    {
        public int MeterId { get; set; }
        public int? WellId { get; set; }
        public int? DeliveryLocationId { get; set; }
        public string MeterName { get; set; }
        /// <summary>
        /// Each Has flag marks whether the meter carries that reading. Nothing in this class ties
        /// the flags to CalculationPlanId or ProvedMeterFactor.
        /// </summary>
        public bool HasGrossVolume { get; set; }
        public bool HasNetVolume { get; set; }
        public bool HasOpenMeter { get; set; }
        public bool HasCloseMeter { get; set; }
        public bool HasBSW { get; set; }
        public bool HasMeterFactor { get; set; }
        public bool HasCompressionFactor { get; set; }
        public bool HasCorrectionFactor { get; set; }
        public bool HasObsGravity { get; set; }
        public bool HasActualGravity { get; set; }
        public bool HasSpecificGravity { get; set; }
        public bool HasObsTemp { get; set; }
        public bool HasAverageTemp { get; set; }
        public bool HasBarrels { get; set; }
        public bool HasGallons { get; set; }
        public bool GrindoutRequired { get; set; }
        public int? CalculationPlanId { get; set; }
        public bool IsDisabled { get; set; }
        public decimal? ProvedMeterFactor { get; set; }
        public bool HasMiles { get; set; }
        public bool HasTareWeight { get; set; }
        public bool HasGrossWeight { get; set; }
        public bool HasUnloadedWeight { get; set; }
        public bool HasNetWeight { get; set; }
        public bool HasBillableBarrels { get; set; }

        public string ResourceNumber { get; set; }
        public string SerialNumber { get; set; }
    }
}
