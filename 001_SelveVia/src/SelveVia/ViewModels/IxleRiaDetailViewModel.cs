/*
 * Builds a read-only detail view of one IxleRiaModel ticket. It copies the ticket's values into
 * bindable properties, looks up the related tank, tank type, well, field, company, gauger, truck
 * and meter through IFinder, and turns tank heights and barrel figures into display strings.
 * SetFrom is the entry point: it stores the ticket, fills this view model through SetDataFrom,
 * calls the base SetFrom, picks a display name, and then builds a nested view model for each
 * related parent or child ticket in FamilyTicketDetailViewModels. UserRoleForSealSorting must be
 * set before SetFrom, because each nested view model copies it at creation. Values from a previous
 * ticket are copied only when one is passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class IxleRiaDetailViewModel : TicketDetailViewModel
    {
        /// <summary>
        /// Resolved from Container on every access rather than cached, so each property read that
        /// uses it asks the container again.
        /// </summary>
        private IFinder finder => Container.Get<IFinder>();

        /// <summary>
        /// Returns an empty string when there is no measure or it has no TotalInches. Otherwise it
        /// formats the inches using the tank's IncrementDenominator, or 4 when there is no tank or
        /// the denominator is zero.
        /// </summary>
        private string GetTankMeasureString(TankMeasure tankMeasure, Tank tank)
        {
            if (tankMeasure != null && tankMeasure.TotalInches != null)
            {
                var increment = 4; // default to 1/4"
                if (tank != null && tank.IncrementDenominator != 0) increment = tank.IncrementDenominator;
                return LoadRequestDetailViewModel.FullInchesToDisplayString(tankMeasure.TotalInches.Value, increment);
            }

            return "";
        }

        /// <summary>
        /// Returns 0 when either measure or its TotalInches is missing. It also yields 0 when
        /// tankType is null, because increment then stays 0; the only caller in this class passes a
        /// non-null TankType.
        /// </summary>
        private decimal GetEstimatedBarrelsBy(TankType tankType, TankMeasure open, TankMeasure close)
        {
            if (open?.TotalInches == null || close?.TotalInches == null)
                return 0;

            decimal increment = 0;
            if (tankType != null) increment = tankType.Increment;

            // Example: open 120, close 100, Increment 0.25 gives (120 - 100) * 4 * 0.25 = 20. A
            // close height above the open height gives a negative result.
            return ((open.TotalInches.Value - close.TotalInches.Value) * 4) * increment;
        }

        #region "public properties"

        public bool CanEditOpenGauger { get; set; }

        /// <summary>
        /// The constructor sets this to false, so the previous-ticket section starts collapsed.
        /// </summary>
        public bool IsPreivousTicketSectionExpanded
        {
            get => Get<bool>();
            set => Set(value);
        }

        public List<Seal> Seals { get; protected set; }

        public string PreviousTicketStatus { get; set; }

        public string PreviousTicketSelveViaTicketNumber { get; set; }

        public DateTime? PreviousTicketDateLocalToWell { get; set; }

        public decimal? PreviousTicketObsGravity { get; set; }

        public decimal? PreviousTicketObsTemp { get; set; }

        public decimal? PreviousTicketBswPercentage { get; set; }

        public decimal? PreviousTicketClosingHeight { get; set; }

        /// <summary>
        /// Formats with the current Tank's denominator, not the previous ticket's tank, falling
        /// back to 4 when Tank is null or its denominator is 0.
        /// </summary>
        public string PreviousTicketClosingHeightDisplay => PreviousTicketClosingHeight == null ? null : LoadRequestDetailViewModel.FullInchesToDisplayString(PreviousTicketClosingHeight.Value,
            Tank == null || Tank.IncrementDenominator == 0 ? 4 : Tank.IncrementDenominator);

        public decimal? PreviousTicketClosingTemperature { get; set; }

        /// <summary>
        /// Starts as an empty list and SetFrom appends to it with AddRange, so it is never null. A
        /// second SetFrom call with a previous ticket would add that ticket's seals after the ones
        /// already there.
        /// </summary>
        public List<Seal> PreviousTicketSeals { get; protected set; } = new List<Seal>();

        /// <summary>
        /// Assigned only inside this class, from the tank lookup in SetDataFrom. It stays null when
        /// the ticket's TankId matches no tank.
        /// </summary>
        public Tank Tank
        {
            get => Get<Tank>();
            private set => Set(value);
        }

        public TankType TankType { get; protected set; }

        public IxleRiaModel IxleRia { get; protected set; }

        public override TicketBase BackingData => IxleRia;

        public UserRole UserRoleForSealSorting { get; set; }

        /// <summary>
        /// Only an IsValid value of exactly true shows the accepted text; every other value shows
        /// the rejected text.
        /// </summary>
        public string Status => IxleRia.IsValid == true ? Strings.Get("T_Accepted_Common") : Strings.Get("T_Rejected_Common");

        public string TankId { get; set; }

        /// <summary>
        /// True when there is no Tank, or when the finder reports no well for the Tank. A tank
        /// linked to a well hides the raw id. The finder is queried on every read.
        /// </summary>
        public bool ShouldShowTankId
        {
            get
            {
                var shouldShow = true;
                if (Tank != null)
                {
                    var well = finder.GetAssociatedWell(Tank);
                    shouldShow = well == null;
                }
                return shouldShow;
            }
        }

        public string TankProducerId { get; set; }

        /// <summary>
        /// A MasterId of zero or below shows the N_A placeholder instead of the number.
        /// </summary>
        public string IxleRiaId => IxleRia.MasterId <= 0 ? BarcodeViewModel.N_A : IxleRia.MasterId.ToString();

        public decimal? CalculatedNetBarrels
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        /// <summary>
        /// When the tank lookup failed, this shows the "no longer shared" text instead of a
        /// barcode.
        /// </summary>
        public string TankBarcode => Tank != null? Tank.Barcode : Strings.Get("T_NoLongerShared_SharedTicketDetails");

        public decimal? ObservedGravityValue
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        [DependsOn(nameof(ObservedGravityValue))]
        public string ObservedGravity => ObservedGravityValue?.ToString();
        
        public decimal? ObservedTemperatureValue
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        [DependsOn(nameof(ObservedTemperatureValue))]
        public string ObservedTemperature => ObservedTemperatureValue?.ToString();

        public decimal? BswDepthInches
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        [DependsOn(nameof(BswDepthInches))]
        [DependsOn(nameof(Tank))]
        public string BswDepth
        {
            get
            {
                string BswDepthString = null;
                if (BswDepthInches != null)
                {
                    var measure = BswDepthInches.Value;
                    var incrementDenominator = 4; // default to 1/4"
                    if (Tank != null && Tank.IncrementDenominator > 0) incrementDenominator = Tank.IncrementDenominator;
                    BswDepthString = LoadRequestDetailViewModel.FullInchesToDisplayString(measure, incrementDenominator);
                }

                return BswDepthString;
            }
        }

        public decimal? BswPercentageValue
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        [DependsOn(nameof(BswPercentageValue))]
        public string BswPercentage => BswPercentageValue?.ToString();

        public UserDownload GaugerUser
        {
            get => Get<UserDownload>();
            set => Set(value);
        }

        public string ManualOrCachedGaugerName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string GaugerNameFromGaugerTicket
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(GaugerUser))]
        [DependsOn(nameof(ManualOrCachedGaugerName))]
        public string OpeningGaugerLabel => (GaugerUser != null) 
            ? Strings.Get("T_OpeningGauger_SharedTicketDetails") 
            : ManualOrCachedGaugerName != null
                ? Strings.Get("T_ManualOpeningGauger_SharedTicketDetails")
                : Strings.Get("T_OpeningGauger_SharedTicketDetails");

        [DependsOn(nameof(GaugerUser))]
        [DependsOn(nameof(ManualOrCachedGaugerName))]
        [DependsOn(nameof(HasOriginalDownloadedTicketCreatorName))]
        [DependsOn(nameof(DriverFullName))]
        [DependsOn(nameof(GaugerNameFromGaugerTicket))]
        public string OpeningGauger
        {
            get
            {
                if (!string.IsNullOrEmpty(GaugerNameFromGaugerTicket))
                {
                    return GaugerNameFromGaugerTicket;
                }

                if (GaugerUser != null)
                {
                    return GaugerUser.ToString();
                }

                if (!string.IsNullOrEmpty(ManualOrCachedGaugerName))
                {
                    return ManualOrCachedGaugerName;
                }

                if (HasOriginalDownloadedTicketCreatorName)
                {
                    return OriginalDownloadedTicketCreatorFullName;
                }

                return DriverFullName;
            }
        }

        public string OpenTankDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string OpenTankTemperature
        {
            get => Get<string>();
            set => Set(value);
        }

        public string CloseTankDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public string CloseTankTemperature
        {
            get => Get<string>();
            set => Set(value);
        }

        public string StrappedGrossBarrels
        {
            get => Get<string>();
            set => Set(value);
        }

        public string StandardGrossBarrels
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(CalculatedNetBarrels))]
        public string CalculatedNetBarrelsDisplay =>
            CalculatedNetBarrels?.ToString();

        /// <summary>
        /// Falls back to the "no longer shared" text when there is no Tank or the finder returns no
        /// tank type for it. Each read performs a lookup.
        /// </summary>
        public string TankSize
        {
            get
            {
                var tankDisc = Strings.Get("T_NoLongerShared_SharedTicketDetails");
                if (Tank != null)
                {
                    var tankType = finder.GetAssociatedTankType(Tank);
                    if (tankType != null)
                    {
                        tankDisc = tankType.TankDescription;
                    }
                }

                return tankDisc;
            }
        }
        #endregion
        
        #region constructor
            
        public IxleRiaDetailViewModel()
        {
                IsPreivousTicketSectionExpanded = false;
        }
        
        #endregion
        
        #region "public methods"
        
        /// <summary>
        /// Throws when ixleRia is null. A top-level ticket (parentTicket null) gets one nested view
        /// model per child. A child opened directly (isSelectedExistingChildTicket) instead gets a
        /// fresh view model of the parent, which builds its own children, followed by its siblings.
        /// A child created from here passes neither condition, so the nesting stops one level down.
        /// </summary>
        public virtual void SetFrom(IxleRiaModel ixleRia,
            IxleRiaModel parentTicket,
            ICollection<TicketBase> allTickets,
            PinLoginUserBase user, bool isSelectedExistingChildTicket = false,
            IxleRiaModel previousIxleRia = null)
        {

                if (ixleRia == null)
                {
                    throw new Exception("Attempting to set up a ixleria view model without a ixleria");
                }
                
                // IxleRia must be assigned before SetDataFrom, which reads the property, not the
                // argument, for the manual gauger id, snapshot and downloaded user names.
                IxleRia = ixleRia;
                // Stored before SetDataFrom and base.SetFrom run, so both see the parent.
                ParentTicket = parentTicket;

                SetDataFrom(ixleRia);

                // Runs after SetDataFrom, so the values copied above are already in place when the
                // base SetFrom runs.
                base.SetFrom(ixleRia, parentTicket, allTickets, user);

                SetDisplayName(ixleRia, parentTicket);

                // this is the primary ticket and it has children
                if (parentTicket == null)
                {
                    // Child view models are appended in the order of ChildIxleRias.
                    if (ixleRia.ChildIxleRias.Any())
                    {

                        foreach (var child in ixleRia.ChildIxleRias)
                        {
                            SetChildDataFrom(child, ixleRia, user, allTickets);
                        }
                    }
                }
                // user selected an existing child ticket. Display the parent and all following child tickets
                else if (isSelectedExistingChildTicket)
                {
                    var parentTicketModel = new IxleRiaDetailViewModel();
                    parentTicketModel.UserRoleForSealSorting = UserRoleForSealSorting;
                    // The parent is set up as a top-level ticket (null parent, default flags), so
                    // it builds view models for all of its own children, including this one.
                    parentTicketModel.SetFrom(parentTicket, null, allTickets, user);
                    
                    FamilyTicketDetailViewModels.Add(parentTicketModel);

                    // Siblings are added in ChildIxleRias order, skipping the entry that equals
                    // the ticket shown here.
                    for (int x = 0; x < parentTicket.ChildIxleRias.Count; x++)
                    {
                        if (ixleRia == parentTicket.ChildIxleRias[x])
                        {
                            continue;
                        }
                        
                        SetChildDataFrom(parentTicket.ChildIxleRias[x], parentTicket, user, allTickets);
                    }
                }

                // this ticket is not valid, use the previous ixleria to display invalid ticket data
                if (previousIxleRia != null)
                {
                    PreviousTicketSelveViaTicketNumber = previousIxleRia.SelveViaTicketNumber;
                    PreviousTicketStatus = previousIxleRia.GetStatusString();
                    // Throws if previousIxleRia.Seals is null, since AddRange requires a
                    // collection.
                    PreviousTicketSeals.AddRange(previousIxleRia.Seals);

                    // SaveTime plus LocalTimeOffset is read as a tick count. A sum outside
                    // DateTime's tick range makes the constructor throw
                    // ArgumentOutOfRangeException.
                    PreviousTicketDateLocalToWell = new DateTime(previousIxleRia.SaveTime + previousIxleRia.LocalTimeOffset, DateTimeKind.Local);
                    PreviousTicketBswPercentage = previousIxleRia.ValidTank?.Bsw;
                    PreviousTicketObsGravity = previousIxleRia.ValidTank?.ObsGravity;
                    PreviousTicketObsTemp = previousIxleRia.ValidTank?.ObsTemp;
                    PreviousTicketClosingHeight = previousIxleRia.CloseTankMeasure?.TotalInches;
                    PreviousTicketClosingTemperature = previousIxleRia.CloseTankMeasure?.Temperature;
                }
        }

        /// <summary>
        /// A top-level ticket gets the "first ticket" label only when it has children, and null
        /// otherwise. A child's label comes from its index in the parent's ChildIxleRias.
        /// </summary>
        private void SetDisplayName(IxleRiaModel ixleRia, IxleRiaModel parentTicket)
        {

                if (parentTicket == null)
                {
                    if (ixleRia.ChildIxleRias.Any())
                    {
                        DisplayName = Strings.Get("T_FirstTicket_SharedTicketDetails");
                    }
                    else
                    {
                        DisplayName = null;
                    }

                    return;
                }
                
                var childNumber = parentTicket.ChildIxleRias.IndexOf(ixleRia);

                // Index 0 to 3 maps to the second through fifth ticket labels. A ticket missing
                // from the list (-1) gets no name. Any index of 4 or more throws, so at most four
                // children can be labelled.
                switch (childNumber)
                {
                    case -1:
                        DisplayName = null;
                        break;
                    case 0:
                        DisplayName = Strings.Get("T_SecondTicket_SharedTicketDetails");
                        break;
                    case 1:
                        DisplayName = Strings.Get("T_ThirdTicket_SharedTicketDetails");
                        break;
                    case 2:
                        DisplayName = Strings.Get("T_FourthTicket_SharedTicketDetails");
                        break;
                    case 3:
                        DisplayName = Strings.Get("T_FifthTicket_SharedTicketDetails");
                        break;
                    default:
                        throw new Exception("Attempting to add a display name for a ticket with more than 4 child tickets");
                }
        }

        /// <summary>
        /// Expects the IxleRia property to already hold the same ticket as the argument, since
        /// several lines below read the property. The gauger name, gauger user, driver name, field
        /// name, meter and TankType are assigned only in some cases. On a fresh instance they stay
        /// null when their condition fails.
        /// </summary>
        private void SetDataFrom(IxleRiaModel ixleRia)
        {

                CalculatedNetBarrels = ixleRia.CalculatedNetBarrels;

                TankId = ixleRia.TankId.ToString();

                var associatedCachedGaugerTicket = ixleRia.CachedGaugerTicket;
                // When the ticket carries no cached gauger ticket, one is looked up through the
                // parent load request, if the ticket has a parent load request id and that request
                // is found.
                if (associatedCachedGaugerTicket == null && ixleRia.ParentLoadRequestId != null)
                {
                    var parentLoadRequest = Container.Get<IFinder>().GetLoadRequestByServerKey(ixleRia.ParentLoadRequestId.Value);
                    if (parentLoadRequest != null)
                    {
                        associatedCachedGaugerTicket = Container.Get<IFinder>().GetAssociatedGaugerTicket(parentLoadRequest);
                    }
                }

                // Set only when a first name exists. A missing last name still produces the first
                // name followed by a space.
                if (!string.IsNullOrEmpty(associatedCachedGaugerTicket?.GaugerFirstName))
                {
                    GaugerNameFromGaugerTicket = associatedCachedGaugerTicket.GaugerFirstName + " " + associatedCachedGaugerTicket.GaugerLastName;
                }

                if (ixleRia.ManualGaugerId != null)
                {
                    // Matches by UserId among all users. GaugerUser becomes null when no user has
                    // that id.
                    GaugerUser = finder.GetAllUsers().FirstOrDefault(item => item.UserId == IxleRia.ManualGaugerId.Value);
                }

                // The snapshot's opening gauger name takes priority, and ManualGaugerName is used
                // only when the snapshot value is null or empty.
                ManualOrCachedGaugerName = IxleRia.AssetSnapShot?.OpeningGaugerName;
                if (string.IsNullOrEmpty(ManualOrCachedGaugerName))
                {
                    ManualOrCachedGaugerName = IxleRia.ManualGaugerName;
                }

                // Requires both names to be non-empty, so a first name alone does not enable the
                // creator-name fallback in OpeningGauger.
                HasOriginalDownloadedTicketCreatorName = !string.IsNullOrEmpty(IxleRia.DownloadedTicketUserFirstName) && !string.IsNullOrEmpty(IxleRia.DownloadedTicketUserLastName);

                Seals = ixleRia.Seals;

                ObservedGravityValue = ixleRia.ValidTank?.ObsGravity;

                ObservedTemperatureValue = ixleRia.ValidTank?.ObsTemp;

                BswDepthInches = ixleRia.ValidTank?.BswDepthInInches;
                BswPercentageValue = ixleRia.ValidTank?.Bsw;

                Comment = ixleRia.Comment;
                // Appends rather than replaces, so the collection keeps any comments already in
                // it.
                AllComments.AddRange(ixleRia.AllComments);

                Witness = ixleRia.Witness?.Comments;
                WitnessEmail = ixleRia.SendToWitnessEmail;

                var assetFinder = Container.Get<IFinder>();
                Tank = assetFinder.GetTankByKey(ixleRia.TankId);
                if (Tank != null)
                {
                    // TankType is looked up only when a tank was found. It drives the choice of
                    // barrel estimate further down.
                    TankType = assetFinder.GetAssociatedTankType(Tank);
                }

                // The well lookup receives a null id when no tank was found.
                Well = assetFinder.GetWellByKey(Tank?.WellId);
                
                // With a null snapshot the whole condition is false, so the snapshot lease name is
                // used only when the snapshot exists and its IsNullOrEmpty check is false.
                // Otherwise the looked-up well's name is used, and the unknown-well text covers
                // the case where both are empty.
                if (!ixleRia.AssetSnapShot?.SourceLeasePadName.IsNullOrEmpty() == true)
                {
                    WellName = ixleRia.AssetSnapShot?.SourceLeasePadName;
                }
                else
                {
                    WellName = Well?.Name;
                }
                if (WellName.IsNullOrEmpty())
                {
                    WellName = Strings.Get("T_UnknownWell_SharedTicketDetails");
                }

                // Same fallback chain as the well name: snapshot producer tank number, then the
                // tank's ProducerId, then the "no longer shared" text.
                if (!ixleRia.AssetSnapShot?.SourceTankProducerTankNumber.IsNullOrEmpty() == true)
                {
                    TankProducerId = ixleRia.AssetSnapShot.SourceTankProducerTankNumber;
                }
                else
                {
                    TankProducerId = Tank?.ProducerId;
                }
                if (TankProducerId.IsNullOrEmpty())
                {
                    TankProducerId = Strings.Get("T_TankNoLongerShared_SharedTicketDetails");
                }

                // FieldName is assigned only when a well was found; a found well with no matching
                // field shows the "no longer shared" text.
                if (Well != null)
                {
                    FieldName = finder.GetFieldByKey(Well.FieldId)?.FieldName ?? Strings.Get("T_TankNoLongerShared_SharedTicketDetails");
                }

                MarketingCompanyName = assetFinder.GetCompanyByKey(ixleRia.MarketingCompanyId)?.CompanyName;

                var openTankMeasurement = ixleRia.OpenTankMeasure; // Get measurements for open tank
                // An empty string when the measure or its temperature is missing, so the display
                // never receives null.
                OpenTankTemperature = openTankMeasurement?.Temperature?.ToString() ?? string.Empty;
                OpenTankDisplay = GetTankMeasureString(openTankMeasurement, Tank);

                if (!string.IsNullOrEmpty(ixleRia.DownloadedTicketUserFirstName))
                {
                    DriverFullName = ixleRia.DownloadedTicketUserFirstName + " " + ixleRia.DownloadedTicketUserLastName;
                }

                var closeTankMeasurement = ixleRia.CloseTankMeasure; // Get measurements for close tank
                CloseTankTemperature = closeTankMeasurement?.Temperature?.ToString() ?? string.Empty;
                CloseTankDisplay = GetTankMeasureString(closeTankMeasurement, Tank);

                // set the measured barrels
                if (ixleRia.CalculatedActualGrossBarrels != null)
                {
                    StrappedGrossBarrels = ixleRia.CalculatedActualGrossBarrels.Value.ToString("#.####");
                }
                else if (TankType != null)
                {
                    StandardGrossBarrels = GetEstimatedBarrelsBy(TankType, openTankMeasurement, closeTankMeasurement).ToString("#.####");
                }
                else
                {
                    StandardGrossBarrels = Strings.Get("T_TankNoLongerShared_SharedTicketDetails");
                }

                DeliveryTickets = ixleRia.DeliveryTickets;

                DeliveryComments = ixleRia.DeliveryComments;

                // Set tickets
                PaperTicketNumbers.Clear();
                if (ixleRia.PaperTicketNumber != null)
                {
                    PaperTicketNumbers.Add(ixleRia.PaperTicketNumber);
                }

                // Set metering details; there is none if no meter measurement
                if (ixleRia.MeterMeasure != null)
                {
                    IxleRiaMeasurementMethod = IxleRiaMeasurementMethod.TruckMeter;
                    MeterMeasure = ixleRia.MeterMeasure;
                    var dataStore = Container.Get<IFinder>();
                    var truck = dataStore.GetAllTrucks().FirstOrDefault(item => item.TruckId == ixleRia.TruckId);
                    if (truck?.MeterId != null)
                    {
                        Meter = dataStore.GetAllMeters().FirstOrDefault(item => item.MeterId == truck.MeterId);
                    }
                    MeterName = Meter?.MeterName;
                    MeterTransactionNumber = ixleRia.MeterTransactionNumber;
                }
                else
                {
                    IxleRiaMeasurementMethod = IxleRiaMeasurementMethod.ManualGauging;
                }
            }

            /// <summary>
            /// Resolves a crude type name. The gauger ticket's crude type comes first, then the
            /// load request's CrudeTypeId, then the well's CrudeTypeId. If none is set, the unknown
            /// text is returned. If a key is set but the lookup finds nothing, the result is null
            /// rather than the unknown text.
            /// </summary>
            private string GetCrudeTypeDisplayFor(IxleRiaModel ixleRia)
            {
                var associatedLoadId = ixleRia.ParentLoadRequestId;
                var associatedLoadRequest = (LoadRequestModel)null;

                var associatedCachedGaugerTicket = (GaugerTicketModelBase)null;

                var associatedTank = Container.Get<IFinder>().GetTankByKey(ixleRia.TankId);
                // The well is resolved before the load-request lookup because it is only the last
                // fallback for the crude type.
                var associatedWell = Container.Get<IFinder>().GetAssociatedWell(associatedTank);

                if (associatedLoadId != null)
                {
                    associatedLoadRequest = Container.Get<IFinder>().GetLoadRequestByServerKey(associatedLoadId.Value);
                    if (associatedLoadRequest != null)
                    {
                        associatedCachedGaugerTicket = Container.Get<IFinder>().GetAssociatedGaugerTicket(associatedLoadRequest);
                    }
                }

                var result = Strings.Get("T_Unknown_Common");

                if (associatedCachedGaugerTicket?.CrudeType != null)
                {
                    result = Container.Get<IFinder>().GetCrudeTypeByKey(associatedCachedGaugerTicket.CrudeType.Value)?.Name;
                }
                else if (associatedLoadRequest?.CrudeTypeId != null)
                {
                    result = Container.Get<IFinder>().GetCrudeTypeByKey(associatedLoadRequest.CrudeTypeId.Value)?.Name;
                }
                else if (associatedWell?.CrudeTypeId != null)
                {
                    result = Container.Get<IFinder>().GetCrudeTypeByKey(associatedWell.CrudeTypeId.Value)?.Name;
                }

                return result;
            }

            /// <summary>
            /// SetFrom with a null parent already builds child view models from the ticket's
            /// ChildIxleRias. The response's SplitIxleRias are then appended after them. A split
            /// ticket that is not in ChildIxleRias gets a null display name, because SetDisplayName
            /// finds no index for it.
            /// </summary>
            public void SetDataFrom(SearchIxleRiaResponseModel searchIxleRiaResponseModel, PinLoginUserBase user, ICollection<TicketBase> allTickets)
            {
                SetFrom(searchIxleRiaResponseModel.IxleRia, null, allTickets, user);

                if (searchIxleRiaResponseModel.SplitIxleRias != null &&
                    searchIxleRiaResponseModel.SplitIxleRias.Any())
                {
                    foreach (var childIxleRia in searchIxleRiaResponseModel.SplitIxleRias)
                    {
                        SetChildDataFrom(childIxleRia, searchIxleRiaResponseModel.IxleRia, user, allTickets);
                    }
                }
            }

            /// <summary>
            /// Each child view model receives this view model's UserRoleForSealSorting before its
            /// SetFrom runs. It is then added to this view model's family list.
            /// </summary>
            private void SetChildDataFrom(IxleRiaModel childIxleRia, IxleRiaModel parentIxleRia, PinLoginUserBase user, ICollection<TicketBase> allTickets)
            {
                var childTicketViewModel = new IxleRiaDetailViewModel();
                childTicketViewModel.UserRoleForSealSorting = UserRoleForSealSorting;
                childTicketViewModel.SetFrom(childIxleRia, parentIxleRia, allTickets, user);
                FamilyTicketDetailViewModels.Add(childTicketViewModel);
            }

            /// <summary>
            /// Orders by the per-role index from SealToSortIndex. OrderBy is stable and deferred,
            /// so seals with equal indexes keep their input order, and sorting happens when the
            /// result is enumerated.
            /// </summary>
            public IEnumerable<Seal> SortForUser(IEnumerable<Seal> seals, UserRole userRole)
            {
                return seals.OrderBy(item => item.SealToSortIndex(userRole));
            }

        #endregion

        #region private methods
        
        /// <summary>
        /// Registers no validation rules for this view model.
        /// </summary>
        protected override void AddValidationRules()
        {
        }
        #endregion
    }
}
