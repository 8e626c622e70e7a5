/*
 * Declares the plain data shapes the UI tests read and write: 27 classes made only of
 * auto-properties, two of which also override ToString. Eleven carry Entity and mark exactly one
 * property with PrimaryKey; the other sixteen carry neither attribute. Records relate only through
 * matching id properties, such as LoadOrderComment.LoadOrderId beside LoadOrder.LoadOrderId, and
 * nothing in these classes checks or follows those links. Non-nullable members start at 0, false
 * or DateTime.MinValue, and nullable ones start at null, so a test that builds a record by hand
 * must set every non-nullable member it relies on.
 */
using System;
using SelveVia.UITests.Orm;

namespace SelveVia.UITests.Models
{
    /// <summary>
    /// The Entity and PrimaryKey attributes come from the test project's own mapper in
    /// SelveVia.UITests.Orm, so whether a class carries them decides how that mapper treats it.
    /// Classes below without Entity are plain records, even when they have an Id property.
    /// </summary>
    [Entity]
    public class GaugedData
    {
        /// <summary>
        /// The key is a plain int, so a GaugedData built in a test and not yet given a key reports
        /// 0 here rather than null.
        /// </summary>
        [PrimaryKey]
        public int GaugedDataId { get; set; }
        public int CreatedByUserId { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// SaveTime, SaveTimeLocal and the TimeOffset string are three independent values; nothing
        /// in this class derives one from another, so a test that changes one must set the others
        /// itself.
        /// </summary>
        public DateTime SaveTime { get; set; }
        public DateTime SaveTimeLocal { get; set; }
        public string TimeOffset { get; set; }
        /// <summary>
        /// SubmitTime is a non-nullable DateTime, so a record whose SubmitTime was never assigned
        /// reads DateTime.MinValue rather than null.
        /// </summary>
        public DateTime SubmitTime { get; set; }
        public decimal? OpenTotalInches { get; set; }
        public decimal? OpenTemperature { get; set; }
        public decimal? ObservedGravity { get; set; }
        public decimal? ObservedTemperature { get; set; }
        /// <summary>
        /// Bsw, BswDepth and BswDepthInInches are stored separately, and no conversion between the
        /// two depth values happens here, so each must be filled on its own.
        /// </summary>
        public decimal? Bsw { get; set; }
        public decimal? BswDepth { get; set; }
        public decimal? BswDepthInInches { get; set; }
        public int? MaterialId { get; set; }
        public int WellId { get; set; }
        public int TankId { get; set; }
        public int MarketerCompanyId { get; set; }
        public int? CrudeTypeId { get; set; }
        /// <summary>
        /// The seal strings come in Open and Close pairs per valve, plus Existing values for the
        /// production and overflow valves; all are free strings that default to null.
        /// </summary>
        public string OpenTankSalesValveSeal { get; set; }
        public string CloseTankSalesValveSeal { get; set; }
        public string OpenProductionValveSeal { get; set; }
        public string CloseProductionValveSeal { get; set; }
        public string OpenOverflowValveSeal { get; set; }
        public string CloseOverflowValveSeal { get; set; }
        public string ExistingProductionValveSeal { get; set; }
        public string ExistingOverflowValveSeal { get; set; }
        public decimal? EstimatedOpenBarrels { get; set; }
        public string Comments { get; set; }
        public string WitnessComments { get; set; }
        /// <summary>
        /// These bool? flags have three states, and null differs from false: a flag that was never
        /// set makes a comparison with false come out false, so assertions must decide how to treat
        /// null.
        /// </summary>
        public bool? IsProductionValveSealRequired { get; set; }
        public bool? IsProductionValveSealOpen { get; set; }
        public bool? IsEqualizingOverflowSealRequired { get; set; }
        public bool? IsEqualizingOverflowValveSealedOpen { get; set; }
        public int LastUpdatedByUserId { get; set; }
        public DateTime LastUpdatedDateTime { get; set; }
        public string TankDisagreementComments { get; set; }
        public string SendToWitnessEmail { get; set; }
        public bool? IsDrainValveSealRequired { get; set; }
        public string DrainValveSeal { get; set; }
    }

    /// <summary>
    /// GeoLocationEvent carries no Entity attribute. Latitude and Longitude are non-nullable
    /// decimals, so an event built without them holds 0 and 0, not null.
    /// </summary>
    public class GeoLocationEvent
    {
        public int GeoLocationEventId { get; set; }
        /// <summary>
        /// TicketId and TicketEventId are bare ints; no link to any other record is checked here.
        /// </summary>
        public int TicketId { get; set; }
        public int TicketEventId { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }

    }

    [Entity]
    public class LoadOrder
    {
        /// <summary>
        /// Key of the load order; LoadOrderComment holds a LoadOrderId of the same int type, which
        /// is the only tie between the two classes.
        /// </summary>
        [PrimaryKey]
        public int LoadOrderId { get; set; }

        public int LoadOrderTypeId { get; set; }

        /// <summary>
        /// LoadOrderNumber and LoadOrderNumberNumeric are independent properties: setting the
        /// string does not update the int, so a test that seeds one has to keep the other
        /// consistent itself.
        /// </summary>
        public string LoadOrderNumber { get; set; }

        public int LoadOrderNumberNumeric { get; set; }

        public int LoadOrderSourceId { get; set; }

        public string ExternalSystemLoadOrderNumber { get; set; }

        /// <summary>
        /// ExternalSystemId is an int? and ExternalSystemLoadOrderNumber a string, so both read
        /// null when unset; nothing here requires them to be set together.
        /// </summary>
        public int? ExternalSystemId { get; set; }

    }

    [Entity]
    public class LoadOrderComment
    {
        [PrimaryKey]
        public int LoadOrderCommentId { get; set; }

        public int LoadOrderId { get; set; }

        public int CommentTypeId { get; set; }

        public string Comment { get; set; }

        public int UserId { get; set; }

        /// <summary>
        /// The UTC and local comment times are separate non-nullable DateTimes, each reading
        /// DateTime.MinValue if a test leaves it unset.
        /// </summary>
        public DateTime CommentDateTimeUtc { get; set; }

        public DateTime CommentDateTimeLocal { get; set; }
    }

    [Entity]
    public class LoadRequest
    {
        /// <summary>
        /// Key of the request; CreatedFromLoadRequestId below holds a value of the same kind.
        /// </summary>
        [PrimaryKey]
        public int LoadRequestId { get; set; }

        public int CreatedByUserId { get; set; }

        /// <summary>
        /// Audit and assignment times here are DateTimeOffset?, while PullDate, AvailableDate and
        /// LastUpdatedDriverAssignmentDateTimeUtc are DateTime?, so values from the two groups are
        /// different types and need converting before they are compared.
        /// </summary>
        public DateTimeOffset? CreatedDateTime { get; set; }

        public decimal? EstimatedBarrels { get; set; }

        public int? WellId { get; set; }

        public int? TankId { get; set; }

        /// <summary>
        /// PullDate and IncludePullTime are independent; the bool defaults to false and nothing
        /// here clears the time part of PullDate when it is false. AvailableDate and
        /// AvailableDateSpecifiesTime pair up the same way.
        /// </summary>
        public DateTime? PullDate { get; set; }

        public bool IncludePullTime { get; set; }

        public int? MarketingCompanyId { get; set; }

        public int? TruckingCompanyId { get; set; }

        public DateTimeOffset? AssignedMarketerDate { get; set; }

        public DateTimeOffset? AssignedTruckingDate { get; set; }

        public decimal? StrapOnCallInches { get; set; }

        public decimal? InchesDay { get; set; }

        public int? TruckTypeId { get; set; }

        public int? AssignedPumperUserId { get; set; }

        public int? AssignedGaugerUserId { get; set; }

        /// <summary>
        /// RevisionCount is nullable, so a new request reads null here, not zero.
        /// </summary>
        public int? RevisionCount { get; set; }

        public DateTimeOffset? LastUpdatedDateTime { get; set; }

        public int? LastUpdatedByUserId { get; set; }

        public string Comments { get; set; }

        public bool IsWitnessed { get; set; }

        public string DestinationDescription { get; set; }

        public string AccountOf { get; set; }

        public string FacilityOperator { get; set; }

        public decimal? Temperature { get; set; }

        public DateTimeOffset? AssignedPumperDate { get; set; }

        public int? AssignedDriverUserId { get; set; }

        public DateTimeOffset? CancelledDate { get; set; }

        public int? CancelledByUserId { get; set; }

        public string CancellationComments { get; set; }

        /// <summary>
        /// CreatedFromLoadRequestId points at another LoadRequestId; nothing here checks that it
        /// differs from this record's own key.
        /// </summary>
        public int? CreatedFromLoadRequestId { get; set; }

        public bool GaugerRequired { get; set; }

        public int? CrudeTypeId { get; set; }

        public decimal? BarrelsPerDay { get; set; }

        public DateTime? AvailableDate { get; set; }

        public bool AvailableDateSpecifiesTime { get; set; }

        public int? DeliveryLocationAccountOfId { get; set; }

        public bool GaugedByTruckingCompany { get; set; }

        public int? DispatcherUserId { get; set; }

        public int? GaugerCompanyId { get; set; }

        public bool IsMeterProvingLoad { get; set; }

        public DateTime? LastUpdatedDriverAssignmentDateTimeUtc { get; set; }

        public string OrderNumber { get; set; }

        public bool WasImported { get; set; }

        public string TrailerNumber { get; set; }

        public int? TruckId { get; set; }

        public int? SourceId { get; set; }

        public int? HaulingTruckingCompanyId { get; set; }

        /// <summary>
        /// Nullable like the key of SubContractTruckingTransaction, so the two int? values can be
        /// compared directly.
        /// </summary>
        public int? SubContractTruckingTransactionId { get; set; }

        public override string ToString()
        {
            // string.Format writes a null TankId or CreatedDateTime as an empty string, so
            // LoadRequestId 42 with neither set gives "42 on tank  saved " with two spaces; a set
            // CreatedDateTime is written in the current culture's format.
            return string.Format("{0} on tank {1} saved {2}", LoadRequestId, TankId, CreatedDateTime);
        }

    }

    /// <summary>
    /// LoadRequestComment carries no Entity attribute; CommentDate and CommentDateUTC are both
    /// non-nullable and set independently.
    /// </summary>
    public class LoadRequestComment
    {
        public int LoadRequestCommentId { get; set; }

        public string Comment { get; set; }

        public int LoadRequestId { get; set; }

        public DateTime CommentDate { get; set; }

        public int CommentUserId { get; set; }

        public DateTime CommentDateUTC { get; set; }
    }

    [Entity]
    public class LoadRequestConfig
    {
        /// <summary>
        /// The config is keyed by CompanyId rather than an id of its own. Most fields come in
        /// groups of Unavailable, Mandatory and Default; the class itself does not relate these
        /// flags to each other, and each bool? adds null as a third state besides true and false.
        /// </summary>
        [PrimaryKey]
        public int CompanyId { get; set; }
        public bool? PullDateUnavailable { get; set; }
        public bool? PullDateMandatory { get; set; }
        public int? DefaultPullDateOffset { get; set; }
        public bool? PullTimeUnavailable { get; set; }
        public bool? PullTimeMandatory { get; set; }
        /// <summary>
        /// DefaultPullTime is held apart from DefaultPullTimeToCreationTime further down; this
        /// class stores both and does not choose between them. DefaultAvailableTime and
        /// DefaultAvailableTimeToCreationTime pair the same way.
        /// </summary>
        public TimeSpan? DefaultPullTime { get; set; }
        public bool? AvailableDateUnavailable { get; set; }
        public bool? AvailableDateMandatory { get; set; }
        public int? DefaultAvailableDateOffset { get; set; }
        public bool? AvailableTimeUnavailable { get; set; }
        public bool? AvailableTimeMandatory { get; set; }
        public TimeSpan? DefaultAvailableTime { get; set; }
        public bool? CrudeTypeUnavailable { get; set; }
        public bool? CrudeTypeMandatory { get; set; }
        public int? DefaultCrudeTypeId { get; set; }
        public bool? EstimatedBarrelsUnavailable { get; set; }
        public bool? EstimatedBarrelsMandatory { get; set; }
        public decimal? DefaultEstimatedBarrels { get; set; }
        /// <summary>
        /// StrapOnCall, like Marketer below, has Unavailable and Mandatory flags but no Default
        /// property.
        /// </summary>
        public bool? StrapOnCallUnavailable { get; set; }
        public bool? StrapOnCallMandatory { get; set; }
        public bool? InchesPerDayUnavailable { get; set; }
        public bool? InchesPerDayMandatory { get; set; }
        public decimal? DefaultInchesPerDay { get; set; }
        public bool? BarrelsPerDayUnavailable { get; set; }
        public bool? BarrelsPerDayMandatory { get; set; }
        public decimal? DefaultBarrelsPerDay { get; set; }
        public bool? TemperatureUnavailable { get; set; }
        public bool? TemperatureMandatory { get; set; }
        public decimal? DefaultTemperature { get; set; }
        public bool? TruckTypeUnavailable { get; set; }
        public bool? TruckTypeMandatory { get; set; }
        public int? DefaultTruckTypeId { get; set; }
        public bool? WitnessLoadUnavailable { get; set; }
        public bool? WitnessLoadMandatory { get; set; }
        public bool? DefaultWitnessLoadValue { get; set; }
        public bool? CommentUnavailable { get; set; }
        public bool? CommentMandatory { get; set; }
        public string DefaultCommentValue { get; set; }
        public bool? MarketerUnavailable { get; set; }
        public bool? MarketerMandatory { get; set; }
        public bool? DefaultPullTimeToCreationTime { get; set; }
        public bool? DefaultAvailableTimeToCreationTime { get; set; }
        public bool? PumpersCanPickUnassignedWells { get; set; }
    }

    [Entity]
    public class ManualSealEvent
    {
        /// <summary>
        /// Seal.ManualSealEventId holds values of this key's type.
        /// </summary>
        [PrimaryKey]
        public int ManualSealEventId { get; set; }
        public int TankId { get; set; }
        public int RecordedByUserId { get; set; }
        /// <summary>
        /// First-seal times are kept both in UTC and local to the well, as separate non-nullable
        /// DateTimes.
        /// </summary>
        public DateTime FirstSealRecordedDateTimeUtc { get; set; }
        public DateTime FirstSealRecordedDateTimeLocalToWell { get; set; }
        public int LastUpdatedByUserId { get; set; }
        public DateTime LastUpdatedDateTimeUtc { get; set; }
        public string Comments { get; set; }
    }
    /// <summary>
    /// Material has no access modifier, so it is internal and usable only inside this test
    /// assembly; MeteredDeliveryTicket and ProductType below are internal the same way.
    /// </summary>
    class Material
    {
        public int MaterialId { get; set; }
        public string MaterialDesc { get; set; }
        public string UNNum { get; set; }
        public bool IsActive { get; set; }
        public int Ordering { get; set; }
    }
    /// <summary>
    /// MeteredDeliveryTicket has the same members as RunDeliveryTicket, with MeteredDestinationId,
    /// MeteredDeliveryTicketDataId and MeteredTicketId in place of DestinationId,
    /// RunDeliveryTicketDataId and IxleRiaId.
    /// </summary>
    class MeteredDeliveryTicket
    {
        public int MeteredDeliveryTicketId { get; set; }
        public int MeteredDestinationId { get; set; }
        public int MeteredDeliveryTicketDataId { get; set; }
        public DateTime? SaveDate { get; set; }
        public DateTime? SubmitDate { get; set; }
        /// <summary>
        /// MeteredTicketId is nullable here although it is the non-nullable key of MeteredTicket,
        /// so a delivery ticket can be built with no ticket id set.
        /// </summary>
        public int? MeteredTicketId { get; set; }
        public DateTime? StartTime { get; set; }
        public string TimeOffset { get; set; }
        public DateTime? SaveTimeLocal { get; set; }
        public DateTime? StartTimeLocal { get; set; }
        public DateTime? SubmitTimeLocal { get; set; }
        public int? DeliveryLocationId { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
        public bool ShareFullTicketDetails { get; set; }
        public string ClientReferenceId { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
        public string Comments { get; set; }
        public int? DeliveryLocationMeterId { get; set; }
        public int? DeliveryTicketId { get; set; }
    }
    /// <summary>
    /// MeteredPaperNumber has no id of its own, unlike RunPaperNumber; it only pairs a
    /// MeteredTicketId with a paper ticket number string.
    /// </summary>
    public class MeteredPaperNumber
    {
        public int MeteredTicketId { get; set; }
        public string PaperTicketNumber { get; set; }
    }
    [Entity]
    public class MeteredTicket
    {
        [PrimaryKey]
        public int MeteredTicketId { get; set; }
        public int? UserId { get; set; }
        public int CompanyId { get; set; }
        public string TicketNumber { get; set; }
        /// <summary>
        /// Submitted and LookupDateTime are nullable here, but non-nullable on IxleRia, so the
        /// same check differs between the two ticket kinds.
        /// </summary>
        public DateTime? Submitted { get; set; }
        public int MeterId { get; set; }
        public DateTime? LookupDateTime { get; set; }
        /// <summary>
        /// IsVoid, VoidedTicketId, VoidUserId and VoidDate are separate values; nothing here keeps
        /// them in step, so a test checking a void must look at each one it needs.
        /// </summary>
        public bool? IsVoid { get; set; }
        public int? VoidedTicketId { get; set; }
        public DateTime? CorrectedDate { get; set; }
        public int? VoidUserId { get; set; }
        public bool? IsPaper { get; set; }
        public int? ParentId { get; set; }
        public bool? HasDownload { get; set; }
        public string MeteredLeaseInfoCache { get; set; }
        public DateTime? SaveTime { get; set; }
        public DateTime? VoidDate { get; set; }
        public DateTime? SaveTimeLocal { get; set; }
        public DateTime? StartTimeLocal { get; set; }
        public DateTime? SubmitTimeLocal { get; set; }
        /// <summary>
        /// IsValid and WasImported are non-nullable and read false until set.
        /// </summary>
        public bool IsValid { get; set; }
        public bool WasImported { get; set; }
        public int? VoidSourceTypeId { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTimeOffset? LastUpdatedDateTimeUTC { get; set; }
        public string SendToWitnessEmail { get; set; }
        public int? PreviousTicketId { get; set; }
        public int? PumperId { get; set; }
        public bool? PumperApproved { get; set; }
        public DateTime? PumperReviewDateTimeUtc { get; set; }
        public DateTime? PumperReviewDateTimeLocal { get; set; }
        public int? TicketId { get; set; }
        /// <summary>
        /// MeteredTicket has no ToString override, unlike IxleRia and LoadRequest, so printing one
        /// shows only its type name.
        /// </summary>
        public int? RunLoadTicketId { get; set; }
    }
    /// <summary>
    /// MeteredTicketComments has no id property, unlike IxleRiaComments, so two comments with equal
    /// values cannot be told apart by any member.
    /// </summary>
    public class MeteredTicketComments
    {
        public int MeteredTicketId { get; set; }
        public int UserId { get; set; }
        public int CommentTypeId { get; set; }
        public string Comments { get; set; }
        public DateTime CommentDateTime { get; set; }
        public string ClientReferenceId { get; set; }
    }
    /// <summary>
    /// Same members as IxleRiaDeliveryData apart from the ticket id name; NetBarrels and
    /// GrossBarrels are stored as given and neither is computed from the other.
    /// </summary>
    public class MeteredTicketDeliveryData
    {
        public int MeteredTicketDeliveryDataId { get; set; }
        public int MeteredTicketId { get; set; }
        public string DeliveryTicketNumber { get; set; }
        public string DeliveryMeterNumber { get; set; }
        public decimal? NetBarrels { get; set; }
        public decimal? GrossBarrels { get; set; }
        public string RailCarNumber { get; set; }
        public int? MeterMeasureId { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
    }
    public class MeterMeasure
    {
        public int MeterMeasureId { get; set; }
        public int MeterMeasureTypeId { get; set; }
        /// <summary>
        /// MeteredTicketId is optional here, while IxleRia, IxleRiaDeliveryData and
        /// MeteredTicketDeliveryData each hold a MeterMeasureId, so a link to a measure can be
        /// stored on either side.
        /// </summary>
        public int? MeteredTicketId { get; set; }
        public decimal? ObsTemperature { get; set; }
        public decimal? ObsGravity { get; set; }
        public decimal? NetVolume { get; set; }
        public decimal? GrossVolume { get; set; }
        public decimal? ActualGravity { get; set; }
        public decimal? AverageTemp { get; set; }
        public decimal? MeterFactor { get; set; }
        public decimal? CompressionFactor { get; set; }
        /// <summary>
        /// OpenMeter and CloseMeter, the volumes and the weights are all decimal? stored as given;
        /// nothing here derives one from the others, and an unset value reads null rather than 0.
        /// </summary>
        public decimal? OpenMeter { get; set; }
        public decimal? CloseMeter { get; set; }
        public decimal? BSW { get; set; }
        public decimal? CorrectionFactor { get; set; }
        public decimal? SpecificGravity { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
        public decimal? Miles { get; set; }
        public decimal? TareWeight { get; set; }
        public decimal? GrossWeight { get; set; }
        public decimal? UnloadedWeight { get; set; }
        public decimal? NetWeight { get; set; }
        public decimal? BillableBarrels { get; set; }
    }
    class ProductType
    {
        public int ProductTypeId { get; set; }
        public string Description { get; set; }
    }
    [Entity]
    public class PumperNumber
    {
        /// <summary>
        /// Each phone number row has its own key beside UserId, so one user can appear in several
        /// rows.
        /// </summary>
        [PrimaryKey]
        public int PumperNumberId { get; set; }
        public int UserId { get; set; }
        public string PhoneNumber { get; set; }
    }
    [Entity]
    public class PumperView
    {
        /// <summary>
        /// Each row pairs one UserId with one WellId under its own key, so a user with many wells
        /// has many rows.
        /// </summary>
        [PrimaryKey]
        public int PumperViewId { get; set; }
        public int UserId { get; set; }
        public int WellId { get; set; }
    }
    public class Route
    {
        /// <summary>
        /// Route carries no Entity attribute; CompanyId and BasinId are non-nullable ints that
        /// default to 0.
        /// </summary>
        public int RouteId { get; set; }
        public string Description { get; set; }
        public int CompanyId { get; set; }
        public int BasinId { get; set; }
    }
    public class RunDeliveryTicket
    {
        public int RunDeliveryTicketId { get; set; }
        /// <summary>
        /// DestinationId is non-nullable while DeliveryLocationId is int?, so an unset destination
        /// reads 0 but an unset delivery location reads null.
        /// </summary>
        public int DestinationId { get; set; }
        public int RunDeliveryTicketDataId { get; set; }
        public DateTime? SaveDate { get; set; }
        public DateTime? SubmitDate { get; set; }
        public int? IxleRiaId { get; set; }
        public DateTime? StartTime { get; set; }
        public string TimeOffset { get; set; }
        public DateTime? SaveTimeLocal { get; set; }
        public DateTime? SubmitTimeLocal { get; set; }
        public DateTime? StartTimeLocal { get; set; }
        public int? DeliveryLocationId { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
        public bool ShareFullTicketDetails { get; set; }
        public string ClientReferenceId { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
        public string Comments { get; set; }
        public int? DeliveryLocationMeterId { get; set; }
        public int? DeliveryTicketId { get; set; }
    }
    public class RunPaperNumber
    {
        public int RunPaperNumberId { get; set; }
        /// <summary>
        /// IxleRiaId is non-nullable here, while RunDeliveryTicket and Seal hold it as int?.
        /// </summary>
        public int IxleRiaId { get; set; }
        public string PaperTicketNumber { get; set; }
    }
    [Entity]
    public class IxleRia
    {
        [PrimaryKey]
        public int IxleRiaId { get; set; }
        /// <summary>
        /// TankId is required here, and IsPaper below is a plain bool, so a default IxleRia reads
        /// IsPaper false where a default MeteredTicket reads null.
        /// </summary>
        public int TankId { get; set; }
        public int? UserId { get; set; }
        public bool IsValid { get; set; }
        public DateTime Submitted { get; set; }
        public int? CompanyId { get; set; }
        public int? ParentId { get; set; }
        public bool? PumperApproved { get; set; }
        /// <summary>
        /// PumperDate and PumperDateSpecifiesTime are independent; the flag is bool?, so null is a
        /// third state beside true and false.
        /// </summary>
        public DateTime? PumperDate { get; set; }
        public int? PumperId { get; set; }
        public bool? ManualLease { get; set; }
        public DateTime LookupDateTime { get; set; }
        public bool? IsVoid { get; set; }
        public int? VoidedTicketId { get; set; }
        public int? VoidUserId { get; set; }
        public DateTime? CorrectedDate { get; set; }
        public bool IsPaper { get; set; }
        public string LeaseInfoCache { get; set; }
        public string CalcInfoCache { get; set; }
        public DateTime? SaveTime { get; set; }
        public string TimeOffset { get; set; }
        public DateTime? VoidDate { get; set; }
        public DateTime? SaveTimeLocal { get; set; }
        public DateTime? StartTimeLocal { get; set; }
        public DateTime? SubmitTimeLocal { get; set; }
        public int? VoidSourceTypeId { get; set; }
        public string Fmp { get; set; }
        public DateTimeOffset? PumperReviewSubmitDate { get; set; }
        public bool? PumperDateSpecifiesTime { get; set; }
        public bool WasImported { get; set; }
        public int? CrudeTypeId { get; set; }
        public int? DeliveryLocationAccountOfId { get; set; }
        public DateTimeOffset? LastUpdatedDateTimeUTC { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public string ManualGaugerName { get; set; }
        public int? ManualGaugerId { get; set; }
        public string SendToWitnessEmail { get; set; }
        public int? TicketId { get; set; }
        public int? MeterMeasureId { get; set; }
        public string TransactionNumber { get; set; }
        public int? LeasePadTimeZoneId { get; set; }

        public override string ToString()
        {
            // TankId is non-nullable and always printed, while a null SaveTimeLocal prints as
            // empty: IxleRiaId 7 on TankId 3 with no save time gives "7 on tank 3 saved ".
            return string.Format("{0} on tank {1} saved {2}", IxleRiaId, TankId, SaveTimeLocal);
        }

    }
    public class IxleRiaComments
    {
        public int IxleRiaCommentsId { get; set; }
        public int IxleRiaId { get; set; }
        public string Comments { get; set; }
        public int UserId { get; set; }
        public int CommentTypeId { get; set; }
        public DateTime CommentDateTime { get; set; }
        /// <summary>
        /// DisagreementCategory and the own IxleRiaCommentsId key are the two members
        /// MeteredTicketComments lacks.
        /// </summary>
        public string DisagreementCategory { get; set; }
        public string ClientReferenceId { get; set; }
    }
    public class IxleRiaDeliveryData
    {
        public int IxleRiaDeliveryDataId { get; set; }
        public int IxleRiaId { get; set; }
        public string DeliveryTicketNumber { get; set; }
        public string DeliveryMeterNumber { get; set; }
        public decimal? NetBarrels { get; set; }
        public decimal? GrossBarrels { get; set; }
        public string RailCarNumber { get; set; }
        public int? MeterMeasureId { get; set; }
        public int? LastUpdatedByUserId { get; set; }
        public DateTime? LastUpdatedUTC { get; set; }
    }
    public class Seal
    {
        public int SealId { get; set; }
        public string SealValue { get; set; }
        public int SealTypeId { get; set; }
        /// <summary>
        /// IxleRiaId, ConnectedTankId, ExpenseTicketId and ManualSealEventId are all optional, so a
        /// seal may carry any mix of them; only TankId is required.
        /// </summary>
        public int? IxleRiaId { get; set; }
        public int ValveTypeId { get; set; }
        /// <summary>
        /// IsHandWritten is a plain bool and reads false unless set.
        /// </summary>
        public bool IsHandWritten { get; set; }
        public int TankId { get; set; }
        public int? ConnectedTankId { get; set; }
        public int? ExpenseTicketId { get; set; }
        public int? RecordedByUserId { get; set; }
        public string Comments { get; set; }
        public DateTime? RecordedDateTimeUtc { get; set; }
        public DateTime? RecordedDateTimeLocalToWell { get; set; }
        public int? SealActionReasonId { get; set; }
        public int? ManualSealEventId { get; set; }
    }
    public class State
    {
        public int StateId { get; set; }
        public string StateDesc { get; set; }
        public string StateAbbreviation { get; set; }
        /// <summary>
        /// Offset is nullable, so code reading it must handle null.
        /// </summary>
        public int? Offset { get; set; }
    }
    [Entity]
    public class SubContractTruckingTransaction
    {
        [PrimaryKey]
        public int? SubContractTruckingTransactionId { get; set; }
        /// <summary>
        /// ParentSubContractTruckingTransactionId holds a key of this same type; nothing here
        /// checks that it differs from the record's own key.
        /// </summary>
        public int? ParentSubContractTruckingTransactionId { get; set; }
        public int? OriginatingTruckingCompanyId { get; set; }
        public int? TargetTruckingCompanyId { get; set; }
        public DateTime? CreatedDateTimeUtc { get; set; }
        public int? CreatedByUserId { get; set; }   
    }
}
