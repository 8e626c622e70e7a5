/*
 * Turns a WaterTicketModel into display-ready values for a water ticket details screen. SetFrom is
 * the entry point: it copies the ticket's fields, resolves names by preferring the ticket's asset
 * snapshot and falling back to IFinder lookups, works out the volume removed, chooses how the
 * destination is shown, and rebuilds the comment, paper ticket and freight charge lists. The
 * computed properties then derive their text from those stored values, and several of them read
 * WaterTicket or TimeZoneModel directly, so SetFrom must run before they are read. The optional
 * configuration controls whether the AFE/LOE, truck and trailer fields are visible, and without it
 * each of those fields shows only when it has a value. The previous-ticket properties are not
 * filled by SetFrom.
 */
using SelveVia.Models;
using SelveVia.Dto.Enums;
using SelveVia.Managers;
using SelveVia.Interfaces;
using SelveVia.Dto;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace SelveVia.ViewModels
{
    /// <summary>
    /// Holds the screen state for one water ticket. Most values are copied in by SetFrom rather
    /// than read from the model each time, so later changes to the model only show up after SetFrom
    /// is called again.
    /// </summary>
    public class WaterTicketDetailsViewModel : ViewModel
    {

        #region Properties
        

        /// <summary>
        /// The model last passed to SetFrom. WellName and SourceTankName read its snapshot
        /// directly, so it must be set before either of them is read.
        /// </summary>
        public WaterTicketModel WaterTicket { get; set; }

        public bool HasParentTicket { get; set; }

        public bool HasBeenSent { get; set; }
        
        

        /// <summary>
        /// Picks the localized label from HasBeenSent each time it is read.
        /// </summary>
        public string SentUnsent
        {
            get
            {
                if (!HasBeenSent) return Strings.Get("T_Unsent_Common");
                return Strings.Get("T_Sent_Common");
            }
        }

        public bool IsSentStatusVisible { get; set; } = true;

        public string DisplayName { get; set; }

        

        

        public string SelveViaTicketNumber { get; set; }
        public bool CanPickPrimaryTruckingCompany { get; set; }

        public string PrimaryTruckingCompanyName { get; set; }
        public string HaulingTruckingCompanyName { get; set; }

        /// <summary>
        /// Shows a localized placeholder while no server ticket number has been assigned (null or
        /// empty), and otherwise shows the number itself.
        /// </summary>
        [DependsOn("SelveViaTicketNumber")]
        public string SelveViaTicketNumberDisplay
        {
            get
            {
                string returnValue = null;

                if (string.IsNullOrEmpty(SelveViaTicketNumber))
                {
                    returnValue = Strings.Get("T_DeterminedAfterSubmit_Common");
                }
                else
                {
                    returnValue = SelveViaTicketNumber;
                }

                return returnValue;
            }
        }

        public int? ServerKey { get; set; }

        public bool IsRejected { get; set; }

        public int? WellId { get; set; }

        /// <summary>
        /// Prefers the lease pad name stored in the ticket's snapshot. If that is blank, it looks
        /// the well up by WellId and returns an empty string when there is no id. A lookup that
        /// finds no well yields null, which ShowWellName also treats as absent.
        /// </summary>
        public string WellName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(WaterTicket.AssetSnapShot?.SourceLeasePadName))
                {
                    return WaterTicket.AssetSnapShot.SourceLeasePadName;
                }

                return WellId.HasValue ? Container.Get<IFinder>().GetWellByKey(WellId.Value)?.Name : "";
            }
        }

        [DependsOn("WellName")]
        public bool ShowWellName => !string.IsNullOrEmpty(WellName);

        /// <summary>
        /// Exactly one of ShowWellName and ShowWellId is true, so the view shows the raw id only
        /// when no name could be resolved.
        /// </summary>
        [DependsOn("WellName")]
        public bool ShowWellId => !ShowWellName;

        public int? SourceTankId { get; set; }

        /// <summary>
        /// Uses the same snapshot-first order as WellName and returns the tank's ProducerId. The
        /// finder is called even when SourceTankId is null.
        /// </summary>
        public string SourceTankName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(WaterTicket.AssetSnapShot?.SourceTankProducerTankNumber))
                {
                    return WaterTicket.AssetSnapShot.SourceTankProducerTankNumber;
                }

                return Container.Get<IFinder>().GetTankByKey(SourceTankId)?.ProducerId;
            }
        }

        [DependsOn("SourceTankName")]
        public bool ShowTankName => !string.IsNullOrEmpty(SourceTankName);

        [DependsOn("SourceTankName")]
        public bool ShowTankId => !ShowTankName;

        /// <summary>
        /// Null whenever a tank name is available; otherwise a localized message formatted with the
        /// raw SourceTankId, which may itself be null.
        /// </summary>
        [DependsOn("SourceTankName")]
        public string UnknownTankMessage => string.IsNullOrEmpty(SourceTankName)
            ? Strings.Format("T_MissingTankMessage_WaterDetails", SourceTankId)
            : null;

        public long TicketLookupTimeUtcTicks { get; set; }

        public long TicketSaveTimeUtcTicks { get; set; }

        public TimeZoneModel TimeZoneModel { get; set; }

        /// <summary>
        /// Adds TimeZoneModel.Offset to the UTC tick count and uses the sum directly as a tick
        /// count, so Offset is added in ticks. The result is formatted with the current culture's
        /// general short date and time pattern. TimeZoneModel must be set before this is read.
        /// </summary>
        public string LocalTicketSaveTimeDisplay
        {
            get
            {
                var localTimeAtWell = TicketSaveTimeUtcTicks  + TimeZoneModel.Offset;

                return new DateTime(localTimeAtWell, DateTimeKind.Local).ToString("g");
            }
        }

        public string AfeLoe { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Without configuration, the field shows only when AfeLoe has text. With configuration, it
        /// shows whenever the AFE/LOE flags are anything but None, even if the value is empty.
        /// </summary>
        [DependsOn("AfeLoe")]
        public bool ShowAfeLoe
        {
            get
            {
                if (configuration == null) return !string.IsNullOrEmpty(AfeLoe);

                return configuration.AfeLoeNumberFlags != AvailableRequiredFlags.None;
            }
        }
        
        public int? ProductTypeId { get => Get<int?>(); set => Set(value); }

        /// <summary>
        /// Finds the product type whose id matches ProductTypeId and translates its StringId. It
        /// returns null when nothing matches or the StringId is empty, and every read enumerates
        /// all product types.
        /// </summary>
        [DependsOn("ProductTypeId")]
        public string ProductTypeDisplay
        {
            get
            {
                var productType = Container.Get<IFinder>().GetAllProductTypes().FirstOrDefault(item => item.ProductTypeId == ProductTypeId)
                    ?.StringId;
                return !string.IsNullOrEmpty(productType) ? Strings.Get(productType) : null;
            }
        }

        public string MaterialDisplay { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// SetFrom fills this with a copy of the model's seals, and each valve property below picks
        /// one seal from it through GetSeal.
        /// </summary>
        public List<Seal> Seals { get => Get<List<Seal>>(); set => Set(value); }

        [DependsOn("Seals")]
        public string OpeningLoadLineSalesValve => GetSeal(Seals, ValveTypes.Sales, SealTypes.Open);

        [DependsOn("Seals")]
        public string OpeningDrainValve => GetSeal(Seals, ValveTypes.Drain, SealTypes.Open);

        [DependsOn("Seals")]
        public string OpeningDrain2Valve => GetSeal(Seals, ValveTypes.Drain2, SealTypes.Open);

        /// <summary>
        /// The opening production valve uses the Existing seal type, while ReopenProductionValve
        /// below uses Open for the same valve.
        /// </summary>
        [DependsOn("Seals")]
        public string OpeningProductionValve => GetSeal(Seals, ValveTypes.Production, SealTypes.Existing);

        [DependsOn("Seals")]
        public string ClosingProductionValve => GetSeal(Seals, ValveTypes.Production, SealTypes.Close);

        [DependsOn("Seals")]
        public string ClosingLoadLineSalesValve => GetSeal(Seals, ValveTypes.Sales, SealTypes.Close);

        [DependsOn("Seals")]
        public string ClosingDrainValve => GetSeal(Seals, ValveTypes.Drain, SealTypes.Close);

        [DependsOn("Seals")]
        public string ClosingDrain2Valve => GetSeal(Seals, ValveTypes.Drain2, SealTypes.Close);

        [DependsOn("Seals")]
        public string ReopenProductionValve => GetSeal(Seals, ValveTypes.Production, SealTypes.Open);


        public string TruckNumber { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Follows the same rule as ShowAfeLoe: visibility depends on the value when there is no
        /// configuration, and on the flags when there is.
        /// </summary>
        [DependsOn("TruckNumber")]
        public bool IsTruckNumberVisible => (configuration == null) ? !string.IsNullOrEmpty(TruckNumber) : configuration.TruckNumberFlags != AvailableRequiredFlags.None;

        /// <summary>
        /// Truck and trailer numbers cannot be edited on a ticket that has a parent ticket, even
        /// when CanEdit is true.
        /// </summary>
        [DependsOn("CanEdit"), DependsOn("HasParentTicket")]
        public bool IsTruckNumberEditable => CanEdit && !HasParentTicket;
        
        public string TrailerNumber { get => Get<string>(); set => Set(value); }

        [DependsOn("TrailerNumber")]
        public bool IsTrailerNumberVisible => (configuration == null) ? !string.IsNullOrEmpty(TrailerNumber) : configuration.TrailerNumberFlags != AvailableRequiredFlags.None;

        public string ManualBillOfLadingNumber { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// The bill of lading is hidden for rejected tickets.
        /// </summary>
        [DependsOn("IsRejected")]
        public bool ShowBillOfLading => !IsRejected;

        [DependsOn("CanEdit"), DependsOn("HasParentTicket")]
        public bool IsTrailerNumberEditable => CanEdit && !HasParentTicket;
        
        public bool ShowDestinationDescription { get; set; }
        
        public bool ShowDestinationTank { get; set; }

        /// <summary>
        /// SetFrom sets this from whether the destination type is NoDestination. When it is true,
        /// it overrides both destination display strings below.
        /// </summary>
        public bool ExplicitlySelectedNoDestination { get => Get<bool>(); set => Set(value); }

        public string DestinationDescription { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// The checks run in order: an explicit no-destination choice wins, then an empty
        /// description shows the not-entered text, and otherwise the description itself is shown.
        /// </summary>
        [DependsOn("DestinationDescription"), DependsOn("ExplicitlySelectedNoDestination")]
        public string DestinationDescriptionDisplay =>
    ExplicitlySelectedNoDestination ? Strings.Get("T_NoDestinationSelected_WaterDetails") : string.IsNullOrEmpty(DestinationDescription) ? Strings.Get("T_NotEntered_Common") : DestinationDescription;
        
        public string DeliveryLocationFacilityOperator { get => Get<string>(); set => Set(value); }

        [DependsOn("DeliveryLocationFacilityOperator"), DependsOn("ExplicitlySelectedNoDestination")]
        public string DeliveryLocationFacilityOperatorDisplay =>
    ExplicitlySelectedNoDestination ? Strings.Get("T_NoDestinationSelected_WaterDetails") : string.IsNullOrEmpty(DeliveryLocationFacilityOperator) ? Strings.Get("T_NotEntered_Common") : DeliveryLocationFacilityOperator;

        public string DestinationWellName { get; set; }

        public string DestinationTankName { get; set; }

        /// <summary>
        /// Editing the delivery location needs CanEdit and is blocked both by a parent ticket and
        /// by rejection.
        /// </summary>
        [DependsOn("CanEdit"), DependsOn("HasParentTicket"), DependsOn("IsRejected")]
        public bool IsDeliveryLocationEditable => CanEdit && !HasParentTicket && !IsRejected;

        public decimal? OpeningTankHeightInches { get => Get<decimal?>(); set => Set(value); }
        
        /// <summary>
        /// Heights are stored in inches and formatted by
        /// LoadRequestDetailViewModel.FullInchesToDisplayString with 2 as its second argument. A
        /// missing value shows the not-entered text, and the three height displays below follow the
        /// same pattern.
        /// </summary>
        [DependsOn("OpeningTankHeightInches")]
        public string OpeningTankHeightDisplay => OpeningTankHeightInches.HasValue
            ? LoadRequestDetailViewModel.FullInchesToDisplayString(OpeningTankHeightInches.Value, 2)
            : Strings.Get("T_NotEntered_Common");

        public decimal? ClosingTankHeightInches { get => Get<decimal?>(); set => Set(value); }

        [DependsOn("ClosingTankHeightInches")]
        public string ClosingTankHeightDisplay => ClosingTankHeightInches.HasValue
            ? LoadRequestDetailViewModel.FullInchesToDisplayString(ClosingTankHeightInches.Value, 2)
            : Strings.Get("T_NotEntered_Common");

        public decimal? OpeningColorCutHeightInches { get => Get<decimal?>(); set => Set(value); }

        [DependsOn("OpeningColorCutHeightInches")]
        public string OpeningColorCutHeightDisplay => OpeningColorCutHeightInches.HasValue
            ? LoadRequestDetailViewModel.FullInchesToDisplayString(OpeningColorCutHeightInches.Value, 2)
            : Strings.Get("T_NotEntered_Common");

        public decimal? ClosingColorCutHeightInches { get => Get<decimal?>(); set => Set(value); }

        [DependsOn("ClosingColorCutHeightInches")]
        public string ClosingColorCutHeightDisplay => ClosingColorCutHeightInches.HasValue
            ? LoadRequestDetailViewModel.FullInchesToDisplayString(ClosingColorCutHeightInches.Value, 2)
            : Strings.Get("T_NotEntered_Common");

        /// <summary>
        /// Either computed from the gauge heights and the tank type, or copied from the truck meter
        /// volume, depending on which data SetFrom finds. It stays unset when heights exist but no
        /// tank type is found.
        /// </summary>
        public decimal? VolumeRemoved { get => Get<decimal?>(); set => Set(value); }

        [DependsOn("VolumeRemoved")]
        public bool IsVolumeRemovedVisible => VolumeRemoved.HasValue;

        [DependsOn("CanEdit"), DependsOn("IsRejected")]
        public bool AreTankHeightsEditable => CanEdit && !IsRejected;

        public EnterVolumeOrGaugeHeight EnterVolumeOrGaugeHeight { get => Get<EnterVolumeOrGaugeHeight>(); set => Set(value); }

        /// <summary>
        /// Gauged heights show only in GaugeHeight mode; the closing color cut also needs a value
        /// before it shows.
        /// </summary>
        [DependsOn("EnterVolumeOrGaugeHeight")]
        public bool ShowGaugedHeights => EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight;

        [DependsOn("EnterVolumeOrGaugeHeight"), DependsOn("ClosingColorCutHeightInches")]
        public bool ShowClosingColorCutHeight => EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight && ClosingColorCutHeightInches.HasValue;

        /// <summary>
        /// SetFrom rebuilds this in place with Clear and Add, so the same collection instance stays
        /// in use; the setter is private.
        /// </summary>
        public ObservableCollection<CommentDetailViewModel> DownloadedComments { get; private set; } = new ObservableCollection<CommentDetailViewModel>();

        public string Comments { get => Get<string>(); set => Set(value); }

        public string WitnessComments { get => Get<string>(); set => Set(value); }

        public string SendToWitnessEmail { get => Get<string>(); set => Set(value); }

        [DependsOn("SendToWitnessEmail")]
        public string WitnessEmailDisplay => string.IsNullOrEmpty(SendToWitnessEmail)
            ? Strings.Get("T_NoneGiven_Common")
            : SendToWitnessEmail;

        public List<string> PaperTicketNumbers { get; private set; } = new List<string>();

        public List<AdditionalFreightChargesDetailsViewModel> AddFrtChargesDetailsViewModels { get; private set; } =
          new List<AdditionalFreightChargesDetailsViewModel>();

        public TimeEntryMode TimeEntryMode { get => Get<TimeEntryMode>(); set => Set(value); }

        /// <summary>
        /// Each flag matches one TimeEntryMode value, so at most one of the two time sections
        /// shows.
        /// </summary>
        [DependsOn("TimeEntryMode")]
        public bool ShowStartEndTime => TimeEntryMode == TimeEntryMode.StartAndEndTimes;

        [DependsOn("TimeEntryMode")]
        public bool ShowHoursAndMinutes => TimeEntryMode == TimeEntryMode.HoursAndMinutes;

        public bool CanEdit { get; set; }

        public string StartDateTimeDisplay { get; set; }
        public string EndDateTimeDisplay { get; set; }

        /// <summary>
        /// Hours-and-minutes text that SetTimeDisplay builds from EnteredMinutes, for example
        /// 25:30.
        /// </summary>
        public string RecordedTime { get; set; }

        public bool ShowPumperReviewValues { get => Get<bool>(); set => Set(value); }

        public bool HasBeenReviewed { get; set; }

        public string PumperFullName { get => Get<string>(); set => Set(value); }
        
        public string PumperReviewStatusDisplay { get => Get<string>(); set => Set(value); }

        public string PumperReviewComments { get => Get<string>(); set => Set(value); }

        public string DriverFullName { get => Get<string>(); set => Set(value); }

        public string DriverPhoneNumber { get => Get<string>(); set => Set(value); }

        public DateTime? PumperReviewDateLocalToWell { get; set; }

        /// <summary>
        /// Uses DateTime's default ToString, so the format follows the current culture; the value
        /// is null when no review date is set.
        /// </summary>
        public string PumperReviewString => PumperReviewDateLocalToWell?.ToString();

        /// <summary>
        /// True when a previous ticket number is present.
        /// </summary>
        public bool HasPreviousTicket => !string.IsNullOrEmpty(PreviousTicketSelveViaTicketNumber);

        public string PreviousTicketSelveViaTicketNumber { get; set; }

        public bool PreviousTicketIsRejected { get; set; }

        public DateTime? PreviousTicketDateLocalToWell { get; set; }

        public decimal? PreviousTicketColorCutInches { get; set; }

        public string PreviousTicketColorCutDisplay => PreviousTicketColorCutInches.HasValue
            ? LoadRequestDetailViewModel.FullInchesToDisplayString(PreviousTicketColorCutInches.Value, 2)
            : null;

        /// <summary>
        /// Starts as an empty list, so the previous-valve properties return null rather than
        /// failing when nothing has been loaded.
        /// </summary>
        public List<Seal> PreviousTicketSeals { get; protected set; } = new List<Seal>();

        public decimal? PreviousTicketVolumeRemoved { get; set; }

        public string PreviousOpeningLoadLineSalesValve => GetSeal(PreviousTicketSeals, ValveTypes.Sales, SealTypes.Open);

        public string PreviousOpeningDrainValve => GetSeal(PreviousTicketSeals, ValveTypes.Drain, SealTypes.Open);

        public string PreviousOpeningDrain2Valve => GetSeal(PreviousTicketSeals, ValveTypes.Drain2, SealTypes.Open);

        public string PreviousOpeningProductionValve => GetSeal(PreviousTicketSeals, ValveTypes.Production, SealTypes.Existing);

        public string PreviousClosingProductionValve => GetSeal(PreviousTicketSeals, ValveTypes.Production, SealTypes.Close);

        public string PreviousClosingLoadLineSalesValve => GetSeal(PreviousTicketSeals, ValveTypes.Sales, SealTypes.Close);

        public string PreviousClosingDrainValve => GetSeal(PreviousTicketSeals, ValveTypes.Drain, SealTypes.Close);

        public string PreviousClosingDrain2Valve => GetSeal(PreviousTicketSeals, ValveTypes.Drain2, SealTypes.Close);

        public string PreviousReopenProductionValve => GetSeal(PreviousTicketSeals, ValveTypes.Production, SealTypes.Open);

        public bool IsPreviousTicketSectionExpanded { get => Get<bool>(); set => Set(value); }

        /// <summary>
        /// Builds a heading of "WT# " followed by the previous ticket number, adding " on " and the
        /// date in its default format when a date is known. Without a number, the text still starts
        /// with "WT# ".
        /// </summary>
        public string PreviousTicketSubsectionText
        {
            get
            {
                string result = "WT# " + this.PreviousTicketSelveViaTicketNumber;

                if (PreviousTicketDateLocalToWell.HasValue)
                {
                    result += " on " + PreviousTicketDateLocalToWell.Value;
                }

                return result;
            }
        }

        /// <summary>
        /// Assigned on every SetFrom call, including to null, and read by the visibility properties
        /// for AFE/LOE, truck number and trailer number.
        /// </summary>
        private ExpenseTicketConfiguration configuration;

        #endregion
        #region Public methods

        /// <summary>
        /// The configuration class holds whether or not fields are visible
        /// and is only supplied for accepted tickets. If visibility is not 
        /// provided, treat all fields as visible.
        /// </summary>
        public void SetFrom(WaterTicketModel model, ExpenseTicketConfiguration configuration = null)
        {
            // Fetched once and reused for every lookup below.
            var finder = Container.Get<IFinder>();

            // Stored first, so calling SetFrom again with no configuration returns these fields to
            // value-based visibility.
            this.configuration = configuration;

            WaterTicket = model;
            HasBeenSent = model.HasBeenSent;

            SelveViaTicketNumber = model.ServerTicketNumber;
            ServerKey = model.ServerKey;

            IsRejected = model.IsRejected;

            WellId = model.SourceWellId;
            SourceTankId = model.SourceTankId;

            Tank sourceTank;

            // When the creator is itself the primary trucking company, only the primary name is
            // set and HaulingTruckingCompanyName keeps whatever it held before. Otherwise the
            // primary name and the hauling (creator) name are resolved separately. Each name
            // prefers the snapshot and falls back to a company lookup.
            if (model.PrimaryTruckingCompanyId == model.CreatorCompanyId)
            {
                PrimaryTruckingCompanyName = this.WaterTicket.AssetSnapShot?.CreatorCompanyName
                                             ?? finder.GetCompanyByKey(model.CreatorCompanyId)?.CompanyName;
            }
            else
            {
                PrimaryTruckingCompanyName = this.WaterTicket.AssetSnapShot?.PrimaryTruckingCompanyName
                    ?? finder.GetCompanyByKey(model.PrimaryTruckingCompanyId)?.CompanyName;
                HaulingTruckingCompanyName = this.WaterTicket.AssetSnapShot?.CreatorCompanyName
                    ?? finder.GetCompanyByKey(model.CreatorCompanyId)?.CompanyName;
            }

            // DriverFullName is replaced only when the snapshot has a non-blank driver name;
            // otherwise its previous value stays.
            if (!string.IsNullOrWhiteSpace(model.AssetSnapShot?.TruckDriverName))
            {
                DriverFullName = model.AssetSnapShot?.TruckDriverName;
            }


            // sourceTank is cached here so the volume calculation below can reuse a tank already
            // looked up for the well fallback.
            sourceTank = null;

            //fall back to the Tank's well for water transfer. Odd but true.
            WellId = model.SourceWellId;
            // When the ticket has no source well but does have a source tank, the tank's WellId
            // becomes WellId. WellName then uses it whenever the snapshot has no lease pad name.
            if (WellId == null && model.SourceTankId != null)
            {
                sourceTank = finder.GetTankByKey(model.SourceTankId);
                WellId = sourceTank?.WellId;
            }

            TicketLookupTimeUtcTicks = model.TicketLookupTimeUtcTicks;
            TicketSaveTimeUtcTicks = model.TicketSaveTimeUtcTicks;
            TimeZoneModel = model.TimeZoneModel;

            AfeLoe = model.AfeLoe;
            ProductTypeId = model.ProductTypeId;

            // Tries the snapshot description first, then a material lookup by MaterialId, then the
            // fixed text. Only a null value falls through to the next option, because ?? checks
            // for null only, so an empty snapshot description is kept.
            MaterialDisplay = this.WaterTicket.AssetSnapShot?.MaterialDesc ?? finder.GetMaterialByKey(model.MaterialId)?.MaterialDesc ?? "Unknown Material";

            // ToList copies the seals into a new list, so later changes to the model's collection
            // do not change this list. model.Seals must not be null.
            Seals = model.Seals.ToList();

            EnterVolumeOrGaugeHeight = model.VolumeOrHeightEntered;

            // If any one of the four gauge heights is present, the height path is used; the truck
            // meter volume is used only when all four are null.
            if (model.OpeningTankHeightInches != null || model.ClosingTankHeightInches != null ||
                model.OpeningColorCutHeightInches != null || model.ClosingColorCutHeightInches != null)
            {
                OpeningTankHeightInches = model.OpeningTankHeightInches;
                ClosingTankHeightInches = model.ClosingTankHeightInches;
                OpeningColorCutHeightInches = model.OpeningColorCutHeightInches;
                ClosingColorCutHeightInches = model.ClosingColorCutHeightInches;

                // The volume needs both tank heights and a source tank id. For example, an opening
                // height of 60 and a closing height of 24 give 36 inches, which the tank type
                // converts to barrels. The result is rounded to 2 decimals by Math.Round, whose
                // default rule sends midpoints to the even digit.
                if (model.OpeningTankHeightInches.HasValue && model.ClosingTankHeightInches.HasValue &&
                    SourceTankId.HasValue)
                {
                    sourceTank = sourceTank ?? finder.GetTankByKey(SourceTankId.Value);
                    var tankType = finder.GetAssociatedTankType(sourceTank);

                    // When no tank type is found, VolumeRemoved is left as it was.
                    if (tankType != null)
                    {
                        var height = model.OpeningTankHeightInches.Value - model.ClosingTankHeightInches.Value;
                        var barrels = tankType.HeightToBarrelsVolume(height);
                        VolumeRemoved = System.Math.Round(barrels, 2);
                    }
                }
            }
            else
            {
                VolumeRemoved = model.TruckMeterVolume;
            }


            // TruckNumber is cleared first, so the last branch below runs whenever there is
            // neither a snapshot truck number nor a TruckId. A TruckId whose lookup finds no truck
            // leaves TruckNumber null rather than falling back to model.TruckNumber.
            TruckNumber = null;
            //Prefer the snap shot
            if (!string.IsNullOrWhiteSpace(model.AssetSnapShot?.TruckingCoTruckNumber))
            {
                TruckNumber = model.AssetSnapShot.TruckingCoTruckNumber;
            }
            else if (model.TruckId != null)
            {
                TruckNumber = finder.GetTruckByKey(model.TruckId)?.TruckNumber;
            }
            else if (string.IsNullOrEmpty(TruckNumber))
            {
                TruckNumber = model.TruckNumber;
            }

            TrailerNumber = model.TrailerNumber;

            // Each branch fills either the destination well and tank names or the description and
            // operator pair, and sets the two Show flags to match. A location type not listed here
            // leaves both flags as they were.
            switch (model.DestinationLocationType)
            {
                // The snapshot is used only when both its tank number and its lease pad name are
                // non-blank. Otherwise both names come from a tank lookup by DestinationTankId and
                // that tank's associated well.
                case Enums.ExpenseTicketLocationType.Tank:
                    //Prefer the snap shot
                    if(!string.IsNullOrWhiteSpace(model.AssetSnapShot?.DestinationTankProducerTankNumber)
                        && !string.IsNullOrWhiteSpace(model.AssetSnapShot?.DestinationLeasePadName))
                    {
                        DestinationWellName = model.AssetSnapShot?.DestinationLeasePadName;
                        DestinationTankName = model.AssetSnapShot?.DestinationTankProducerTankNumber;
                    }
                    else
                    {
                        var tank = finder.GetTankByKey(model.DestinationTankId);

                        DestinationWellName = finder.GetAssociatedWell(tank)?.Name;

                        DestinationTankName = tank?.ProducerId;
                    }

                    ShowDestinationDescription = false;
                    ShowDestinationTank = true;

                    break;
                // As with tanks, both snapshot fields must be non-blank. Otherwise the name and
                // operator come from the delivery location found by DeliveryLocationNumber, and
                // both become null if none is found.
                case Enums.ExpenseTicketLocationType.PredefinedFacility:
                    //Prefer the snap shot
                    if (!string.IsNullOrWhiteSpace(model.AssetSnapShot?.DestinationFacilityName)
                        && !string.IsNullOrWhiteSpace(model.AssetSnapShot?.DestinationFacilityOperator))
                    {
                        DestinationDescription = model.AssetSnapShot?.DestinationFacilityName;
                        DeliveryLocationFacilityOperator = model.AssetSnapShot?.DestinationFacilityOperator;
                    }
                    else
                    {
                        WaterTicketDeliveryLocation fac = finder.GetWaterTicketDeliveryLocation(model.DeliveryLocationNumber);
                        DestinationDescription = fac?.FacilityName;
                        DeliveryLocationFacilityOperator = fac?.FacilityOperator;
                    }
                    
                    ShowDestinationTank = false;
                    ShowDestinationDescription = true;
                    break;
                // Manually entered and unspecified locations take their text from the ticket's own
                // destination record.
                case Enums.ExpenseTicketLocationType.ManuallyEnteredFacility:
                case Enums.ExpenseTicketLocationType.Unspecified:
                    DestinationDescription = model.Destination?.DestinationDesc;
                    DeliveryLocationFacilityOperator = model.Destination?.FacilityOperator;
                    ShowDestinationTank = false;
                    ShowDestinationDescription = true;
                    break;
                // No destination fields are written here; the description displays show the
                // no-destination text through ExplicitlySelectedNoDestination instead.
                case Enums.ExpenseTicketLocationType.NoDestination:
                    ShowDestinationDescription = true;
                    ShowDestinationTank = false;
                    break;
            }

            ExplicitlySelectedNoDestination = model.DestinationLocationType == Enums.ExpenseTicketLocationType.NoDestination;

            Comments = model.Comments;

            // Cleared before refilling so repeated SetFrom calls do not duplicate entries. Pumper
            // comments are left out, and each other comment becomes a view model titled with its
            // type's friendly name.
            DownloadedComments.Clear();
            foreach (var comment in model.DownloadedComments)
            {
                if (comment.CommentType == ServerCommentType.Pumper)
                {
                    continue;
                }

                var viewModel = new CommentDetailViewModel();

                viewModel.Title = comment.CommentType.GetFriendlyName();
                viewModel.Comments = comment.Comments;

                DownloadedComments.Add(viewModel);
            }

            WitnessComments = model.WitnessComment;
            SendToWitnessEmail = model.SendToWitnessEmail;

            ManualBillOfLadingNumber = model.ManualBillOfLadingNumber;

            // Cleared before refilling, and only each paper ticket's Number is kept.
            PaperTicketNumbers.Clear();
            foreach (var number in model.PaperTicketNumbers)
            {
                PaperTicketNumbers.Add(number.Number);
            }

            AddFrtChargesDetailsViewModels.Clear();
            // Charges are listed in order of their Type, each wrapped in its own details view
            // model.
            foreach (var charge in model.AdditionalFreightCharges.OrderBy(x => x.Type))
            {
                var viewModel = new AdditionalFreightChargesDetailsViewModel();
                viewModel.SetFrom(charge);

                AddFrtChargesDetailsViewModels.Add(viewModel);
            }

            // The time display is set last, from the same model.
            SetTimeDisplay(model);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Chooses between start/end text and recorded hours-and-minutes text. All three values are
        /// reset first, so text from an earlier ticket does not remain.
        /// </summary>
        private void SetTimeDisplay(WaterTicketModel model)
        {
            TimeEntryMode = model.TimeEntryMode;

            StartDateTimeDisplay = null;
            EndDateTimeDisplay = null;
            RecordedTime = null;

            // A start date takes precedence over EnteredMinutes. When it is present, the start
            // time, end date and end time are read with .Value, so they must be present too. Each
            // date and time are added together and formatted with the short general pattern.
            if (model.StartDateLocal.HasValue)
            {
                DateTime dt = model.StartDateLocal.Value + model.StartTimeLocal.Value;
                StartDateTimeDisplay = dt.ToString("g");
                dt = model.EndDateLocal.Value + model.EndTimeLocal.Value;
                EndDateTimeDisplay = dt.ToString("g");
            }
            else if (model.EnteredMinutes.HasValue)
            {
                // Hours are total hours, including whole days, and are not wrapped at 24. For
                // example, 1530 minutes is 1 day, 1 hour and 30 minutes, shown as 25:30, while 90
                // minutes shows as 1:30 with no leading zero on the hours.
                var span = TimeSpan.FromMinutes(model.EnteredMinutes.Value);
                //I hate this but I don't want to change the old way
                RecordedTime = $"{span.Days * 24 + span.Hours}:{span.ToString("mm")}";
            }
        }

        /// <summary>
        /// Returns the value of the first seal with the given valve type and seal type, or null
        /// when none matches. The list itself must not be null.
        /// </summary>
        private string GetSeal(List<Seal> openingOrClosing, ValveTypes valveType, SealTypes sealType)
        {
            return openingOrClosing.FirstOrDefault(item => item.ValveType == valveType && item.SealType == sealType)?.SealValue;
        }

        #endregion

        #region Validations

        /// <summary>
        /// Registers no validation rules for this view model.
        /// </summary>
        protected override void AddValidationRules()
        {
        }

        #endregion
    }
}
