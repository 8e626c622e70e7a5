/*
 * Backs a page that shows a tank's opening and closing liquid levels, its seals and an optional
 * water volume, and checks them before saving. Data arrives through the SetFrom overloads. These
 * fill in tank facts, pass the gauge readings to the nested HeightInformationStackViewModel and
 * pick the open or close view. RefreshRatios turns inch readings into water and oil fractions of
 * the tank's height. Changing a fraction or the view flags a per-liquid animation, and each call
 * to DoAnimationLogic moves the displayed fractions toward their targets. Validation rules added
 * in the constructor cover seals and the manual water volume, and HandlePropertyChanged mirrors
 * several flags into the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelveVia.Dto;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class HeightSealsPageViewModel : ViewModel
    {
        /// <summary>
        /// Animation bookkeeping, one set per liquid: seconds elapsed in the current tween and the
        /// displayed ratio captured when it began. DoAnimationLogic resets these whenever a tween
        /// starts.
        /// </summary>
        private double currentWaterDurationInSeconds;
        private double currentOilDurationInSeconds;
        private double initialOilAnimationValue;
        private double initialWaterAnimationValue;

        /// <summary>
        /// One sixtieth of a second. DoAnimationLogic adds this much time per call, so it has to be
        /// called once per frame at 60 frames per second for the half-second tweens to last half a
        /// second.
        /// </summary>
        public const double FrameTimeInSeconds = 0.016666666666666666;

        /// <summary>
        /// Tween lifecycle. A property setter raises NeedsToStart. The next DoAnimationLogic call
        /// captures the start value and moves to InProgress. The state becomes Finished once 0.5
        /// seconds have been added up.
        /// </summary>
        public enum AnimationState : int
        {
            NeedsToStart,
            InProgress,
            Finished,
        }

        /// <summary>
        /// Both start as Finished, so nothing moves until a ratio or the CurrentDisplay view
        /// changes.
        /// </summary>
        public AnimationState WaterAnimationState { get; private set; } = AnimationState.Finished;
        public AnimationState OilAnimationState { get; private set; } = AnimationState.Finished;

        /// <summary>
        /// Read by RefreshRatios to decide whether the drop in level between opening and closing is
        /// taken from the water first or from the oil first.
        /// </summary>
        public WaterOrOil FirstLiquidRemoved { get; set; }

        /// <summary>
        /// Besides being stored here, a changed value is pushed to the height stack. The value also
        /// flips the sign in VolumeAddedOrRemoved and picks the subtitle and tab labels.
        /// </summary>
        public LoadingOrDelivering LoadingOrDelivering
        {
            get => Get<LoadingOrDelivering>();
            set
            {
                // Forwarded only when Set reports a change, so assigning the same value again does
                // not touch the stack.
                if (Set(value) == true)
                {
                    HeightInformationStackViewModel.LoadingOrDelivering = value;
                }
            }
        }

        public bool IsManualSealEvent
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShowRightSealsGrid
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsIxleRia
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsWaterTicket
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool HasGaugerData
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Switching between the open and close view restarts the animation for each liquid whose
        /// opening and closing ratios differ. A liquid whose level is the same on both sides keeps
        /// its displayed value.
        /// </summary>
        public OpenOrClose CurrentDisplay
        {
            get => Get<OpenOrClose>();
            set
            {
                if (Set(value) == true)
                {
                    if (OpeningWaterHeightRatio != ClosingWaterHeightRatio)
                    {
                        WaterAnimationState = AnimationState.NeedsToStart;
                    }

                    if (OpeningOilHeightRatio != ClosingOilHeightRatio)
                    {
                        OilAnimationState = AnimationState.NeedsToStart;
                    }
                }
            }
        }

        /// <summary>
        /// Bridges the enum to an index-based control by casting directly, so index numbers follow
        /// the numeric values of OpenOrClose. Setting the index goes through CurrentDisplay and its
        /// animation logic.
        /// </summary>
        [DependsOn(nameof(CurrentDisplay))]
        public int CurrentDisplayIndex { get => (int)CurrentDisplay; set => CurrentDisplay = (OpenOrClose)value; }

        /// <summary>
        /// The first-view hint appears only on a ticket with nothing entered yet. It never appears
        /// for manual seal events.
        /// </summary>
        [DependsOn(nameof(HasAnyDataBeenEntered))]
        [DependsOn(nameof(IsManualSealEvent))]
        public bool ShowFirstViewNotification => HasAnyDataBeenEntered == false && IsManualSealEvent == false;

        public bool HasAnyDataBeenEntered
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShowOpenCloseViewButtons
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string ProducerId
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// The tank and well labels insert ProducerId or LeasePadName into localized format
        /// strings.
        /// </summary>
        [DependsOn(nameof(ProducerId))]
        public string TankNameDisplay => Strings.Format("T_TankWithName_HeightSealsFlow", ProducerId);

        public string LeasePadName
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(LeasePadName))]
        public string WellNameDisplay => Strings.Format("T_WellWithName_HeightSealsFlow", LeasePadName);

        public string TankDescription
        {
            get => Get<string>();
            private set => Set(value);
        }

        public double? TankHeightInFeet { get; set; }
        public double? TankDiameter { get; set; }

        /// <summary>
        /// Height over diameter, both in feet, or null when either is missing or the diameter is
        /// zero. SetTankRelatedProperties clamps the height to at least 2 and the diameter to at
        /// least 4. For example, a 20 ft tank with a 12 ft diameter gives about 1.667.
        /// </summary>
        public float? TankHeightDiameterRatio
        {
            get
            {
                float? ratio = null;

                if (this.TankHeightInFeet.HasValue)
                {
                    if (this.TankDiameter.HasValue)
                    {
                        if (this.TankDiameter.Value != 0)
                        {
                            ratio = (float)(this.TankHeightInFeet.Value / this.TankDiameter.Value);
                        }
                    }
                }

                return ratio;
            }
        }
        
        /// <summary>
        /// Taken from the tank's associated well, falling back to TimeZoneData.DefaultTimeZoneId
        /// when no well is found.
        /// </summary>
        public int TankTimeZoneId
        {
            get => Get<int>();
            private set => Set(value);
        }

        /// <summary>
        /// The four height ratios are fractions of the full tank height, computed by RefreshRatios.
        /// Each setter restarts its liquid's animation only when the value changes and belongs to
        /// the side currently shown. A closing-side change made while the open view is shown waits
        /// until the view switches.
        /// </summary>
        public decimal OpeningOilHeightRatio
        {
            get => Get<decimal>();
            set
            {
                if (Set(value) == true
                    && CurrentDisplay == OpenOrClose.Open)
                {
                    OilAnimationState = AnimationState.NeedsToStart;
                }
            }
        }

        public decimal OpeningWaterHeightRatio
        {
            get => Get<decimal>();
            set
            {
                if (Set(value) == true
                    && CurrentDisplay == OpenOrClose.Open)
                {
                    WaterAnimationState = AnimationState.NeedsToStart;
                }
            }
        }

        public decimal ClosingOilHeightRatio
        {
            get => Get<decimal>();
            set
            {
                if (Set(value) == true
                    && CurrentDisplay == OpenOrClose.Close)
                {
                    OilAnimationState = AnimationState.NeedsToStart;
                }
            }
        }

        public decimal ClosingWaterHeightRatio
        {
            get => Get<decimal>();
            set
            {
                if (Set(value) == true
                    && CurrentDisplay == OpenOrClose.Close)
                {
                    WaterAnimationState = AnimationState.NeedsToStart;
                }
            }
        }

        /// <summary>
        /// The fractions actually drawn. DoAnimationLogic writes them every frame and
        /// SetCurrentDisplay seeds them directly. They trail the Opening and Closing ratios while a
        /// tween runs.
        /// </summary>
        public double DisplayedWaterHeightRatio
        {
            get => Get<double>();
            set => Set(value);
        }

        public double DisplayedOilHeightRatio
        {
            get => Get<double>();
            set => Set(value);
        }

        public UserRole UserRole { get; set; }

        /// <summary>
        /// Chooses between typing a water volume and entering gauge heights. The choice gates
        /// CanEnterVolume, ShowHeightInformation, the volume validation rule and Validate's
        /// delegation to the stack.
        /// </summary>
        public EnterVolumeOrGaugeHeight EnterVolumeOrGaugeHeight
        {
            get => Get<EnterVolumeOrGaugeHeight>();
            set => Set(value);
        }

        [DependsOn(nameof(EnterVolumeOrGaugeHeight))]
        [DependsOn(nameof(AreEitherHeightOrVolumeAvailable))]
        public bool CanEnterVolume => AreEitherHeightOrVolumeAvailable == true
            && this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.EnterVolume;

        public decimal? ManuallyEnteredWaterVolume
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        /// <summary>
        /// Barrels moved, from the difference between the opening and closing tank heights in the
        /// stack, converted by the tank type and rounded to two decimals. It is null when the tank
        /// type or either height is missing.
        /// </summary>
        [DependsOn(nameof(CurrentDisplay))]
        [DependsOn(nameof(OpeningWaterHeightRatio))]
        [DependsOn(nameof(ClosingWaterHeightRatio))]
        public decimal? VolumeAddedOrRemoved
        {
            get
            {
                // Delivering raises the level, so the opening-minus-closing difference is negative
                // and is multiplied by -1. For example, opening 60 in and closing 120 in gives
                // -60, then 60 inches to convert. Loading with opening 120 in and closing 60 in
                // gives 60 directly.
                int multiplier = -1;

                Tank tank = null;
                if (this.HeightInformationStackViewModel?.TankId != null)
                {
                    tank = Container.Get<IFinder>().GetTankByKey(this.HeightInformationStackViewModel.TankId.Value);
                }

                TankType tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);
                if (tankType != null)
                {
                    decimal? openingHeightInches = this.HeightInformationStackViewModel?.OpeningTankHeightInches;
                    decimal? closingHeightInches = this.HeightInformationStackViewModel?.ClosingTankHeightInches;
                    if (openingHeightInches.HasValue && closingHeightInches.HasValue)
                    {
                        decimal? subtraction = openingHeightInches - closingHeightInches;
                        if (this.LoadingOrDelivering == LoadingOrDelivering.Delivering)
                        {
                            subtraction = subtraction * multiplier;
                        }

                        return System.Math.Round(tankType.HeightToBarrelsVolume(subtraction.Value), 2);
                    }
                }

                return null;
            }
        }

        [DependsOn(nameof(LoadingOrDelivering))]
        public string VolumeAddedRemovedSubtitleText
        {
            get
            {
                if (LoadingOrDelivering == LoadingOrDelivering.Loading)
                {
                    return Strings.Get("T_RemovedBblLabel_HeightSealsFlow");
                }
                else
                {
                    return Strings.Get("T_DeliveredBblLabel_HeightSealsFlow");
                }
            }
        }

        /// <summary>
        /// Barrels in the tank at the side being shown: the opening height in the open view, the
        /// closing height in the close view, rounded to two decimals. It is null when the tank type
        /// or that side's height is missing.
        /// </summary>
        [DependsOn(nameof(DisplayedWaterHeightRatio))]
        public decimal? VolumeLeftInTank
        {
            get
            {
                Tank tank = null;
                if (this.HeightInformationStackViewModel?.TankId != null)
                {
                    tank = Container.Get<IFinder>().GetTankByKey(this.HeightInformationStackViewModel.TankId.Value);
                }

                TankType tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);
                if (tankType != null)
                {
                    if (CurrentDisplay == OpenOrClose.Open && this.HeightInformationStackViewModel?.OpeningTankHeightInches != null)
                    {
                        return System.Math.Round(tankType.HeightToBarrelsVolume(this.HeightInformationStackViewModel.OpeningTankHeightInches.Value), 2);
                    }
                    else if (CurrentDisplay == OpenOrClose.Close && this.HeightInformationStackViewModel?.ClosingTankHeightInches != null)
                    {
                        return System.Math.Round(tankType.HeightToBarrelsVolume(this.HeightInformationStackViewModel.ClosingTankHeightInches.Value), 2);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Picks the prompt by what can be touched: seals and volume, seals only, volume only. It
        /// returns null when neither is available.
        /// </summary>
        [DependsOn(nameof(AreSealsAvailable))]
        [DependsOn(nameof(AreEitherHeightOrVolumeAvailable))]
        public string InstructionText
        {
            get
            {
                if (AreSealsAvailable == true && AreEitherHeightOrVolumeAvailable == true)
                {
                    return Strings.Get("T_TouchSealOrVolumeInstruction_HeightSealsFlow");
                }
                else if (AreSealsAvailable == true)
                {
                    return Strings.Get("T_TouchSealsInstruction_HeightSealsFlow");
                }
                else if (AreEitherHeightOrVolumeAvailable == true)
                {
                    return Strings.Get("T_TouchVolumeInstruction_HeightSealsFlow");
                }

                return null;
            }
        }

        /// <summary>
        /// The water volume panel is only for the WaterTrucker role. It also needs heights or
        /// volume to be available, and either volume entry allowed or a computed remaining volume.
        /// </summary>
        [DependsOn(nameof(VolumeLeftInTank))]
        [DependsOn(nameof(CanEnterVolume))]
        [DependsOn(nameof(AreEitherHeightOrVolumeAvailable))]
        [DependsOn(nameof(UserRole))]
        public bool ShowWaterVolumeUi => this.UserRole == UserRole.WaterTrucker
            && AreEitherHeightOrVolumeAvailable == true
            && (this.CanEnterVolume == true || this.VolumeLeftInTank != null);

        [DependsOn(nameof(EnterVolumeOrGaugeHeight))]
        [DependsOn(nameof(AreEitherHeightOrVolumeAvailable))]
        public bool ShowHeightInformation => AreEitherHeightOrVolumeAvailable == true
            && this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight;

        /// <summary>
        /// Remaining volume is shown only in the close view, when typing a volume is not allowed
        /// and the tank type plus closing height produce a number.
        /// </summary>
        [DependsOn(nameof(VolumeLeftInTank))]
        [DependsOn(nameof(CanEnterVolume))]
        [DependsOn(nameof(CurrentDisplay))]
        public bool ShowWaterRemainingVolumeUi => this.CanEnterVolume == false
            && this.VolumeLeftInTank != null
            && CurrentDisplay == OpenOrClose.Close;

        [DependsOn(nameof(CurrentDisplay))]
        public bool ShowingOpeningTank => CurrentDisplay == OpenOrClose.Open;

        [DependsOn(nameof(CurrentDisplay))]
        public bool ShowingClosingTank => CurrentDisplay == OpenOrClose.Close;

        public bool AreSealsAvailable
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsVolumeRequired
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool TicketIsRejected
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// True only for a rejected water ticket. HandlePropertyChanged forwards both this and
        /// TicketIsRejected into the same stack property, so whichever notification arrives last
        /// sets it.
        /// </summary>
        [DependsOn(nameof(TicketIsRejected))]
        [DependsOn(nameof(IsWaterTicket))]
        public bool TicketIsRejectedWater => this.TicketIsRejected == true
            && this.IsWaterTicket == true;

        public bool AreEitherHeightOrVolumeAvailable
        {
            get => Get<bool>();
            set => Set(value);
        }

        public AvailableRequiredFlags ClosingColorCutFlags
        {
            get => Get<AvailableRequiredFlags>();
            set => Set(value);
        }

        public string OpenTabTextText => this.LoadingOrDelivering == LoadingOrDelivering.Loading ? Strings.Get("T_ViewOpen_HeightSealsFlow") : Strings.Get("T_ViewBeginning_HeightSealsFlow");
        public string CloseTabText => this.LoadingOrDelivering == LoadingOrDelivering.Loading ? Strings.Get("T_ViewClose_HeightSealsFlow") : Strings.Get("T_ViewEnd_HeightSealsFlow");

        /// <summary>
        /// Child view model that owns the opening and closing tank and color-cut heights. This
        /// class reads those heights for its ratios and volumes, and pushes several flags into it.
        /// </summary>
        public HeightInformationStackViewModel HeightInformationStackViewModel { get; private set; } = new HeightInformationStackViewModel();

        /// <summary>
        /// Every seal recorded on the page. All the seal validation rules and GetMissingSeals read
        /// this list; it is not bound to a property notification.
        /// </summary>
        public List<Seal> AllSeals { get; private set; } = new List<Seal>();

        /// <summary>
        /// Defaults to true. When false, the sales-valve and trucker-valve presence rules stop
        /// reporting.
        /// </summary>
        public bool AreSealsRequired { get; set; } = true;

        public bool IsTankInsideVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The handler is subscribed before any defaults are assigned. The stack's flags are then
        /// also copied explicitly, so the stack starts consistent with these defaults. Rules are
        /// added last, once the state they read is set up.
        /// </summary>
        public HeightSealsPageViewModel()
        {
            PropertyChanged += HandlePropertyChanged;
            this.IsTankInsideVisible = true;
            this.IsVolumeRequired = true;
            this.AreSealsAvailable = true;
            this.HeightInformationStackViewModel.AreValuesRequired = this.IsVolumeRequired;
            this.HeightInformationStackViewModel.IsTicketRejected = this.TicketIsRejected;
            this.HeightInformationStackViewModel.IsIxleRia = this.IsIxleRia;
            this.HeightInformationStackViewModel.ClosingColorCutFlags = this.ClosingColorCutFlags;
            AddValidationRules();
        }

        /// <summary>
        /// Several rules share the AllSeals key. Each returns a message, or an empty string or null
        /// when there is no error. Separate messages inside one rule are joined with line breaks.
        /// </summary>
        protected override void AddValidationRules()
        {
            // Flags each seal whose value is longer than 50 characters. A null SealValue makes the
            // lifted length comparisons false, so seals with no value pass this rule. Manual seal
            // events skip it.
            AddRule(nameof(AllSeals), () =>
            {
                StringBuilder stringBuilder = new StringBuilder();
                string suffix = string.Empty;

                if (this.IsManualSealEvent == false)
                {
                    foreach (Seal seal in this.AllSeals)
                    {
                        if (seal.SealValue?.Length < 0)
                        {
                            var errorMessage =
                                Strings.Format(
                                    "T_SealTooShort_HeightSealsFlow",
                                    seal.ValveType.GetFriendlyName(this.UserRole),
                                    seal.SealValue,
                                    0);
                            stringBuilder.AppendLine(suffix + errorMessage);
                            suffix = "\n";
                        }
                        else if (seal.SealValue?.Length > 50)
                        {
                            var errorMessage =
                                Strings.Format(
                                    "T_SealTooLong_HeightSealsFlow",
                                    seal.ValveType.GetFriendlyName(this.UserRole),
                                    seal.SealValue,
                                    50);
                            stringBuilder.AppendLine(suffix + errorMessage);
                            suffix = "\n";
                        }
                    }
                }

                return stringBuilder.ToString();
            });

            // Duplicate check across all seals whose value is not "N/A", ordered by valve type.
            // For each seal it searches for another instance with the same value. The search runs
            // over every seal, so a matching pair produces two messages, one naming each valve
            // first. Manual seal events skip it.
            AddRule(nameof(AllSeals), () =>
            {
                StringBuilder stringBuilder = new StringBuilder();
                string suffix = string.Empty;
                if (this.IsManualSealEvent == false)
                {
                    IOrderedEnumerable<Seal> loop = this.AllSeals
                        .Where(x => x.SealValue != "N/A")
                        .OrderBy(x => x.ValveType);

                    foreach (Seal seal in loop)
                    {
                        // The lazy ordered query is re-run for every seal, so the cost grows with
                        // the square of the seal count.
                        Seal peek = loop.FirstOrDefault(seal2 => seal != seal2 && seal.SealValue == seal2.SealValue);
                        if (peek != null)
                        {
                            var errorMessage =
                                Strings.Format("T_DuplicateSealFound_HeightSealsFlow",
                                    seal.SealValue,
                                    seal.ValveType.GetFriendlyName(this.UserRole),
                                    peek.ValveType.GetFriendlyName(this.UserRole));
                            stringBuilder.AppendLine(suffix + errorMessage);
                            suffix = "\n";
                        }
                    }
                }

                return stringBuilder.ToString();
            });

            // Lists every counterpart seal GetMissingSeals says is absent, naming its on/off/open
            // kind and valve. The rule is skipped entirely for manual events and rejected tickets.
            AddRule(nameof(AllSeals), () =>
            {
                StringBuilder stringBuilder = new StringBuilder();
                string suffix = string.Empty;

                if (this.IsManualSealEvent == false && this.TicketIsRejected == false)
                {
                    Seal[] missingSeals = GetMissingSeals();

                    foreach (Seal missingSeal in missingSeals)
                    {
                        var sealType = missingSeal.GetOnOffOpenType(UserRole);

                        var errorMessage =
                          Strings.Format(
                              "T_SpecificSealRequired_HeightSealsFlow",
                              sealType.ToString(),
                              missingSeal.ValveType.GetFriendlyName(this.UserRole));
                        stringBuilder.AppendLine(suffix + errorMessage);
                        suffix = "\n";
                    }
                }

                return stringBuilder.ToString();
            });

            // For ixleria tickets, seals required but no seal on the sales valve gives a single
            // message.
            AddRule(nameof(AllSeals), () =>
            {
                if (this.IsManualSealEvent == false && IsIxleRia)
                {
                    // A ixleria needs at least one sales-valve seal whenever seals are
                    // required.
                    var salesValveSeals = this.AllSeals.Where(item => item.ValveType == ValveTypes.Sales).ToArray();

                    if (AreSealsRequired && salesValveSeals.Length == 0)
                    {
                        return Strings.Get("T_SalesValveRequired_HeightSealsFlow");
                    }
                }

                return null;
            });

            // For other tickets, seals required but no seal on any valve in the trucker category
            // for this role gives a single message.
            AddRule(nameof(AllSeals), () =>
            {
                if (IsManualSealEvent == false && IsIxleRia == false)
                {
                    var truckerValveSeals = AllSeals.Where(item => item.ValveType.GetValveCategory(UserRole) == ValveCategory.TruckerValves);

                    if (AreSealsRequired && truckerValveSeals.Count() == 0)
                    {
                        return Strings.Get("T_SalesOrDrainValveRequired_HeightSealsFlow");
                    }
                }

                return null;
            });

            // Checks the typed water volume. It is skipped for manual events and in gauge-height
            // mode.
            AddRule(nameof(ManuallyEnteredWaterVolume), new Func<string>(() =>
            {
                if (IsManualSealEvent == false
                    && this.EnterVolumeOrGaugeHeight != EnterVolumeOrGaugeHeight.GaugeHeight)
                {
                    // In this branch the mode is not GaugeHeight, so ShowHeightInformation is
                    // false and the check reduces to a missing volume while volume is required.
                    if (ManuallyEnteredWaterVolume == null && ShowHeightInformation == false && this.IsVolumeRequired == true)
                    {
                        return Strings.Get("T_WaterVolumeRequired_HeightSealsFlow");
                    }

                    // A tank id that resolves to no tank, or a tank without a tank type, reports
                    // an internal error. With no tank id at all, no capacity check happens.
                    Tank tank = null;
                    if (this.HeightInformationStackViewModel?.TankId != null)
                    {
                        tank = Container.Get<IFinder>().GetTankByKey(this.HeightInformationStackViewModel.TankId.Value);
                        if (tank == null)
                        {
                            return Strings.Get("T_InternalError_HeightSealsFlow");
                        }
                    }

                    if (tank != null)
                    {
                        TankType tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);
                        if (tankType != null)
                        {
                            // A volume greater than the tank type's VolumeInBarrels is rejected. A
                            // null volume passes this part.
                            if (ManuallyEnteredWaterVolume.HasValue)
                            {
                                if (ManuallyEnteredWaterVolume.Value > tankType.VolumeInBarrels)
                                {
                                    return Strings.Get("T_WaterVolumeTooLarge_HeightSealsFlow");
                                }
                            }
                        }
                        else
                        {
                            return Strings.Get("T_InternalError_HeightSealsFlow");
                        }
                    }
                }

                return null;
            }));
        }

        /// <summary>
        /// Adds the stack's own checks to the same response after the base rules. This happens only
        /// in gauge-height mode and not for manual seal events, so typed-volume tickets skip the
        /// gauge checks.
        /// </summary>
        public override GeneralResponse Validate()
        {
            GeneralResponse generalResponse = base.Validate();
            if (this.IsManualSealEvent == false && this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight)
            {
                this.HeightInformationStackViewModel.Validate(generalResponse);
            }

            return generalResponse;
        }

        /// <summary>
        /// Builds placeholder seals, holding only a valve and seal type, for each counterpart the
        /// recorded seals lack. There is one entry per source seal, so two open seals on one valve
        /// with no close yield two entries. Trucker valves pair open with close. Producer valves,
        /// only on tickets that are not rejected, pair existing, close and reopen seals.
        /// </summary>
        public Seal[] GetMissingSeals()
        {
            List<Seal> missingSeals = new List<Seal>();
            Seal[] truckValveSeals = this.AllSeals.Where(item => item.ValveType.GetValveCategory(this.UserRole) == ValveCategory.TruckerValves).ToArray();

            IEnumerator<Seal> enumeratorOpenSeals = truckValveSeals.Where(item => item.SealType == SealTypes.Open).GetEnumerator();
            while (enumeratorOpenSeals.MoveNext())
            {
                Seal openTruckerValve = enumeratorOpenSeals.Current;
                // A trucker open seal needs a close seal on the same valve. Drain valves are
                // exempt, and rejected tickets need no closing.
                if (this.TicketIsRejected == false // check if recording a close is required
                    && openTruckerValve.ValveType != ValveTypes.Drain
                    && this.AllSeals.Any(item => item.ValveType == openTruckerValve.ValveType && item.SealType == SealTypes.Close) == false)
                {
                    missingSeals.Add(new Seal()
                    {
                        ValveType = openTruckerValve.ValveType,
                        SealType = SealTypes.Close,
                    });
                }
            }

            IEnumerator<Seal> enumeratorCloseSeals = truckValveSeals.Where(item => item.SealType == SealTypes.Close).GetEnumerator();
            while (enumeratorCloseSeals.MoveNext())
            {
                Seal closeTruckerValve = enumeratorCloseSeals.Current;
                // A trucker close seal always needs an open seal on the same valve, even on a
                // rejected ticket.
                if (this.AllSeals.Any(item => item.ValveType == closeTruckerValve.ValveType && item.SealType == SealTypes.Open) == false) // check if recording open is required
                {
                    missingSeals.Add(new Seal()
                    {
                        ValveType = closeTruckerValve.ValveType,
                        SealType = SealTypes.Open,
                    });
                }
            }

            if (this.TicketIsRejected == false)
            {
                var producerValveSeals = this.AllSeals.Where(item => item.ValveType.GetValveCategory(this.UserRole) == ValveCategory.ProducerValves);

                // An existing producer seal needs both a close and an open seal on its valve.
                // Recycle valves are exempt from the open requirement only.
                IEnumerator<Seal> enumeratorExistingProducerSeals = producerValveSeals.Where(item => item.SealType == SealTypes.Existing).GetEnumerator();
                while (enumeratorExistingProducerSeals.MoveNext())
                {
                    Seal existingProducerValveSeal = enumeratorExistingProducerSeals.Current;
                    if (this.AllSeals.Any(item => item.ValveType == existingProducerValveSeal.ValveType && item.SealType == SealTypes.Close) == false) // check if recording close is required
                    {
                        missingSeals.Add(new Seal()
                        {
                            ValveType = existingProducerValveSeal.ValveType,
                            SealType = SealTypes.Close,
                        });
                    }

                    if (this.AllSeals.Any(item => item.ValveType == existingProducerValveSeal.ValveType && item.SealType == SealTypes.Open) == false // check if recording open is required
                        && existingProducerValveSeal.ValveType != ValveTypes.Recycle)
                    {
                        missingSeals.Add(new Seal()
                        {
                            ValveType = existingProducerValveSeal.ValveType,
                            SealType = SealTypes.Open,
                        });
                    }
                }

                // A producer close seal needs an open seal, and a producer open seal needs a close
                // seal. Recycle valves are exempt from both.
                IEnumerator<Seal> enumeratorCloseProducerSeals = producerValveSeals.Where(item => item.SealType == SealTypes.Close).GetEnumerator();
                while (enumeratorCloseProducerSeals.MoveNext())
                {
                    Seal closeProducerValveSeal = enumeratorCloseProducerSeals.Current;
                    if (this.AllSeals.Any(item => item.ValveType == closeProducerValveSeal.ValveType && item.SealType == SealTypes.Open) == false // check if recording open is required
                        && closeProducerValveSeal.ValveType != ValveTypes.Recycle)
                    {
                        missingSeals.Add(new Seal()
                        {
                            ValveType = closeProducerValveSeal.ValveType,
                            SealType = SealTypes.Open,
                        });
                    }
                }

                IEnumerator<Seal> enumeratorReopenProducerSeals = producerValveSeals.Where(item => item.SealType == SealTypes.Open).GetEnumerator();
                while (enumeratorReopenProducerSeals.MoveNext())
                {
                    // check if recording close is required
                    Seal reopenProducerValveSeal = enumeratorReopenProducerSeals.Current;
                    if (this.AllSeals.Any(item => item.ValveType == reopenProducerValveSeal.ValveType && item.SealType == SealTypes.Close) == false
                        && reopenProducerValveSeal.ValveType != ValveTypes.Recycle)
                    {
                        missingSeals.Add(new Seal()
                        {
                            ValveType = reopenProducerValveSeal.ValveType,
                            SealType = SealTypes.Close,
                        });
                    }
                }
            }

            return missingSeals.ToArray();
        }

        /// <summary>
        /// Mirrors this view model's flags into the stack, and recomputes HasAnyDataBeenEntered
        /// when the typed volume changes. Other property names are ignored.
        /// </summary>
        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ManuallyEnteredWaterVolume):
                    RefreshHasAnyDataBeenEntered();
                    break;

                case nameof(ShowHeightInformation):
                    this.HeightInformationStackViewModel.ShowHeightInformation = this.ShowHeightInformation;
                    break;

                case nameof(IsVolumeRequired):
                    this.HeightInformationStackViewModel.AreValuesRequired = this.IsVolumeRequired;
                    break;

                case nameof(TicketIsRejectedWater):
                    this.HeightInformationStackViewModel.IsTicketRejected = this.TicketIsRejectedWater;
                    break;

                case nameof(TicketIsRejected):
                    this.HeightInformationStackViewModel.IsTicketRejected = this.TicketIsRejected;
                    break;

                case nameof(IsIxleRia):
                    this.HeightInformationStackViewModel.IsIxleRia = this.IsIxleRia;
                    break;

                case nameof(ClosingColorCutFlags):
                    this.HeightInformationStackViewModel.ClosingColorCutFlags = this.ClosingColorCutFlags;
                    break;

            }


        }

        /// <summary>
        /// Sets up the page for a manual seal event: seals only, with no heights, no volume
        /// requirement and the Pumper role. Tank details are filled only when the tank id resolves,
        /// and the well name only when the well is found.
        /// </summary>
        public void SetFrom(ManualSealEventModel manualSealEvent)
        {
            IsManualSealEvent = true;
            ShowRightSealsGrid = true;

            IFinder finder = Container.Get<IFinder>();
            if (finder.GetTankByKey(manualSealEvent.TankId) != null)
            {
                SetTankRelatedProperties(manualSealEvent.TankId);
            }

            var well = finder.GetWellByKey(manualSealEvent.WellId);
            if (well != null)
            {
                LeasePadName = well.Name;
            }

            AreSealsRequired = true;
            AreSealsAvailable = true;
            IsVolumeRequired = false;
            AreEitherHeightOrVolumeAvailable = false;
            EnterVolumeOrGaugeHeight = EnterVolumeOrGaugeHeight.EnterVolume;
            UserRole = UserRole.Pumper;
        }

        /// <summary>
        /// Order matters. Tank facts come first. The stack then receives the ticket's readings.
        /// Only after that can SetCurrentDisplay run RefreshRatios, which divides the stack's
        /// heights.
        /// </summary>
        public void SetFrom(IGaugedTicket ticket)
        {
            SetTankRelatedProperties(ticket.TankId);
            this.HeightInformationStackViewModel.SetFrom(ticket);
            SetCurrentDisplay(ticket.ClosingTankHeightInches);

            // Ixleria tickets clear IsWaterTicket. A water ticket counts as rejected when it is
            // not valid, and both kinds show the right seals grid.
            if (ticket is IxleRiaModel ixleRia)
            {
                ShowRightSealsGrid = true;
                IsIxleRia = true;
                IsWaterTicket = false;
            }
            else if (ticket is WaterTicketModelBase waterTicket)
            {
                IsWaterTicket = true;
                TicketIsRejected = !waterTicket.IsValid;
                ShowRightSealsGrid = true;
            }

            // A ixleria is not a water ticket, so this clears any manual volume to null.
            ManuallyEnteredWaterVolume = (ticket as WaterTicketModelBase)?.TruckMeterVolume;
        }

        /// <summary>
        /// A null id, or an id with no tank, leaves every tank property unchanged. With no tank
        /// type, the description is cleared, but the height and diameter keep their earlier values.
        /// </summary>
        private void SetTankRelatedProperties(int? sourceTankId)
        {
            if (sourceTankId != null)
            {
                IFinder finder = Container.Get<IFinder>();
                Tank tank = Container.Get<IFinder>().GetTankByKey(sourceTankId.Value);
                if (tank != null)
                {
                    this.ProducerId = tank.ProducerId;

                    Well well = finder.GetAssociatedWell(tank);
                    this.TankTimeZoneId = well?.TimeZoneId ?? TimeZoneData.DefaultTimeZoneId;

                    TankType tankType = finder.GetAssociatedTankType(tank);
                    this.TankDescription = tankType?.TankDescription;

                    if (tankType != null)
                    {
                        // Clamped to at least 2 ft high and 4 ft across before feeding
                        // TankHeightDiameterRatio.
                        this.TankHeightInFeet = System.Math.Max((double)tankType.HeightInFeet, 2);
                        this.TankDiameter = System.Math.Max(tankType.GetDiameterInFeet(), 4);
                    }
                }
            }
        }


        /// <summary>
        /// A positive closing height opens the close view; a null or zero one opens the open view.
        /// The displayed ratios are seeded from the current ratios before RefreshRatios. Any ratios
        /// that then change on the shown side flag a tween from those seeded values.
        /// </summary>
        private void SetCurrentDisplay(decimal? closingTankHeightInches)
        {
            if (closingTankHeightInches != null && closingTankHeightInches > 0)
            {
                this.CurrentDisplay = OpenOrClose.Close;
                this.DisplayedWaterHeightRatio = (double)this.ClosingWaterHeightRatio;
                this.DisplayedOilHeightRatio = (double)this.ClosingOilHeightRatio;
            }
            else
            {
                this.CurrentDisplay = OpenOrClose.Open;
                this.DisplayedWaterHeightRatio = (double)this.OpeningWaterHeightRatio;
                this.DisplayedOilHeightRatio = (double)this.OpeningOilHeightRatio;
            }

            RefreshRatios();
        }


        /// <summary>
        /// Converts the stack's inch readings into height fractions. Water at opening is the color
        /// cut, and oil at opening is the total level minus the color cut. The closing side is
        /// derived only when a closing height exists, by subtracting the drop in level from one
        /// liquid first.
        /// </summary>
        public void RefreshRatios()
        {
            // If there is no tank type, or its height is 0, nothing is recomputed and the ratios
            // keep their previous values.
            Tank tank = Container.Get<IFinder>().GetTankByKey(this.HeightInformationStackViewModel.TankId);
            TankType tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);
            if (tankType != null && tankType.HeightInFeet > 0)
            {
                // The tank height in inches (feet × 12), matching the inch gauge readings it divides.
                decimal heightInches = tankType.HeightInFeet * 12;

                // A missing reading counts as 0. For example, a 20 ft tank is 240 in, so a 24 in
                // cut gives water 0.1 and a 120 in level gives total 0.5 and oil 0.4.
                this.OpeningWaterHeightRatio = this.HeightInformationStackViewModel.OpeningColorCutHeightInches / heightInches ?? 0;
                decimal openingOilTotalRatio = this.HeightInformationStackViewModel.OpeningTankHeightInches / heightInches ?? 0;
                this.OpeningOilHeightRatio = openingOilTotalRatio - this.OpeningWaterHeightRatio;

                if (this.HeightInformationStackViewModel.ClosingTankHeightInches != null)
                {
                    // The closing-volume ratio is the fraction removed. Continuing the example, a
                    // 60 in closing level gives 0.25, and 0.5 - 0.25 = 0.25 removed.
                    decimal closingHeightRatio = (this.HeightInformationStackViewModel.ClosingTankHeightInches / heightInches) ?? 0;
                    decimal closingVolumeRatio = openingOilTotalRatio - closingHeightRatio;

                    // Water first, with no closing cut reading: removing 0.25 with 0.1 water left
                    // sets water to 0 and oil to 0.25. With a 108 in close (0.05 removed), water
                    // becomes 0.05 and oil 0.4. A measured closing cut is used directly instead.
                    if (this.FirstLiquidRemoved == WaterOrOil.Water)
                    {
                        if (this.HeightInformationStackViewModel.ClosingColorCutHeightInches == null)
                        {
                            if (closingVolumeRatio < this.OpeningWaterHeightRatio && this.HeightInformationStackViewModel.OpeningColorCutHeightInches != null)
                            {
                                // removed more water than the bulk decline, report last water ratio
                                this.ClosingWaterHeightRatio = this.OpeningWaterHeightRatio - closingVolumeRatio;
                            }
                            else
                            {
                                // remove more than 100% of the water from the tank
                                this.ClosingWaterHeightRatio = 0;
                            }
                        }
                        else
                        {
                            this.ClosingWaterHeightRatio = this.HeightInformationStackViewModel.ClosingColorCutHeightInches / heightInches ?? 0;
                        }

                        this.ClosingOilHeightRatio = closingHeightRatio - this.ClosingWaterHeightRatio;
                    }
                    else
                    {
                        // Oil first: the removal comes from oil up to the oil present, and the
                        // rest from water. In the example, 0.25 of the 0.4 oil is removed, leaving
                        // oil 0.15 and water still 0.1.
                        decimal oilRemovedRatio = System.Math.Min(closingVolumeRatio, this.OpeningOilHeightRatio);
                        decimal waterRemovedRatio = closingVolumeRatio - oilRemovedRatio;

                        this.ClosingOilHeightRatio = this.OpeningOilHeightRatio - oilRemovedRatio;
                        this.ClosingWaterHeightRatio = this.OpeningWaterHeightRatio - waterRemovedRatio;
                    }
                }
            }
        }

        /// <summary>
        /// True when any seal exists, or any of the four heights in gauge-height mode, or a typed
        /// volume in volume mode. Entries for the mode not in use are ignored.
        /// </summary>
        public void RefreshHasAnyDataBeenEntered()
        {
            bool openCloseSealsEntered = this.AllSeals.Any();
            bool gaugerInformationEntered = false;
            bool waterTrucksMeterEntered = false;

            if (this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight)
            {
                gaugerInformationEntered = this.HeightInformationStackViewModel.OpeningTankHeightInches != null
                    || this.HeightInformationStackViewModel.OpeningColorCutHeightInches != null
                    || this.HeightInformationStackViewModel.ClosingTankHeightInches != null
                    || this.HeightInformationStackViewModel.ClosingColorCutHeightInches != null;
            }
            else if (this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.EnterVolume)
            {
                waterTrucksMeterEntered = ManuallyEnteredWaterVolume != null;
            }

            this.HasAnyDataBeenEntered = openCloseSealsEntered | gaugerInformationEntered | waterTrucksMeterEntered;
        }

        /// <summary>
        /// The open/close view toggle appears only in gauge-height mode once the stack has both
        /// opening and closing values.
        /// </summary>
        public void RefreshShowOpenCloseViewButtons()
        {
            this.ShowOpenCloseViewButtons = this.EnterVolumeOrGaugeHeight == EnterVolumeOrGaugeHeight.GaugeHeight
                && this.HeightInformationStackViewModel.HasOpeningAndClosingValues;
        }

        /// <summary>
        /// Called once per frame. It targets the ratios of the side shown and moves each liquid
        /// whose state is not Finished. A pending start captures the currently displayed value as
        /// the tween's origin, so an interrupted tween continues smoothly from wherever it stopped.
        /// </summary>
        public void DoAnimationLogic()
        {
            double waterRatio;
            double oilRatio;
            if (this.CurrentDisplay == OpenOrClose.Open)
            {
                waterRatio = (double)OpeningWaterHeightRatio;
                oilRatio = (double)OpeningOilHeightRatio;
            }
            else
            {
                waterRatio = (double)ClosingWaterHeightRatio;
                oilRatio = (double)ClosingOilHeightRatio;
            }

            if (WaterAnimationState != AnimationState.Finished)
            {
                if (WaterAnimationState == AnimationState.NeedsToStart)
                {
                    currentWaterDurationInSeconds = 0;
                    initialWaterAnimationValue = this.DisplayedWaterHeightRatio;
                    WaterAnimationState = AnimationState.InProgress;
                }

                // Time is clamped at 0.5 s, so the last frame lands exactly on the target. At 1/60
                // s per call, a tween takes about 30 calls.
                currentWaterDurationInSeconds += FrameTimeInSeconds;
                currentWaterDurationInSeconds = System.Math.Min(currentWaterDurationInSeconds, 0.5);
                double result = EaseOut(currentWaterDurationInSeconds, initialWaterAnimationValue, waterRatio, 0.5);

                this.DisplayedWaterHeightRatio = result;
                if (currentWaterDurationInSeconds >= 0.5)
                {
                    WaterAnimationState = AnimationState.Finished;
                }
            }

            if (OilAnimationState != AnimationState.Finished)
            {
                if (OilAnimationState == AnimationState.NeedsToStart)
                {
                    currentOilDurationInSeconds = 0;
                    initialOilAnimationValue = this.DisplayedOilHeightRatio;
                    OilAnimationState = AnimationState.InProgress;
                }

                currentOilDurationInSeconds += FrameTimeInSeconds;
                currentOilDurationInSeconds = System.Math.Min(currentOilDurationInSeconds, 0.5);
                // Only the oil display is capped at 1; water is not capped.
                this.DisplayedOilHeightRatio = System.Math.Min(1, EaseOut(currentOilDurationInSeconds, initialOilAnimationValue, oilRatio, 0.5));
                if (currentOilDurationInSeconds >= 0.5)
                {
                    OilAnimationState = AnimationState.Finished;
                }
            }
        }

        /// <summary>
        /// Quadratic ease-out: progress = t(2 - t), with t the fraction of the duration elapsed.
        /// Halfway (t = 0.5) gives progress 0.75, so moving from 0.2 to 0.6 shows 0.5. At t = 1 the
        /// result equals the ending value.
        /// </summary>
        private double EaseOut(double timeElapsed, double startingValue, double endingValue, double durationInSeconds)
        {
            var b = -1.0;
            timeElapsed /= durationInSeconds;
            var progress = b * timeElapsed * (timeElapsed - 2);
            return (startingValue * (1 - progress)) + (endingValue * progress);
        }
    }
}
