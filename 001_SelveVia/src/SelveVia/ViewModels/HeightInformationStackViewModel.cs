/*
 * Holds a tank's gauge heights (opening and closing tank heights, opening and closing color-cut
 * heights, tank bottom), shows them as fractional-inch strings, and checks which ones must be
 * filled in. Data comes in through SetFrom, which sets TankId. The TankId setter then looks up the
 * tank and its associated well through the IFinder from Container to pick the fraction denominator
 * and the time zone. The display strings and labels are computed properties, listed with DependsOn
 * so they refresh when their sources change. The validation rules registered in the constructor
 * read the visibility and requirement flags each time they run.
 */
namespace SelveVia.ViewModels
{
    using Interfaces;
    using Managers;
    using Models;
    using Dto;

    public class HeightInformationStackViewModel : ViewModel, ITankHeightValues
    {
        /// <summary>
        /// Fraction step passed to FullInchesToDisplayString. It comes from the tank's
        /// IncrementDenominator, falls back to 4 when there is none, and is forced to 2 for water
        /// tickets.
        /// </summary>
        public int TankDenominator { get => Get<int>(); set => Set(value); }

        public decimal? OpeningTankHeightInches { get => Get<decimal?>(); set => Set(value); }

        public decimal? ClosingTankHeightInches { get => Get<decimal?>(); set => Set(value); }

        public decimal? OpeningColorCutHeightInches { get => Get<decimal?>(); set => Set(value); }

        public decimal? ClosingColorCutHeightInches { get => Get<decimal?>(); set => Set(value); }

        public decimal? TankBottomHeight { get => Get<decimal?>(); set => Set(value); }

        /// <summary>
        /// Each display property shows "--" for a null height, otherwise the height formatted with
        /// the current denominator. Both DependsOn entries are needed so the text refreshes when
        /// either the height or the denominator changes.
        /// </summary>
        [DependsOn(nameof(TankDenominator))]
        [DependsOn(nameof(OpeningTankHeightInches))]
        public string OpeningHeightDisplay => OpeningTankHeightInches.HasValue ? LoadRequestDetailViewModel.FullInchesToDisplayString(OpeningTankHeightInches.Value, TankDenominator) : "--";

        [DependsOn(nameof(TankDenominator))]
        [DependsOn(nameof(OpeningColorCutHeightInches))]
        public string OpeningColorCutHeightDisplay => OpeningColorCutHeightInches.HasValue ? LoadRequestDetailViewModel.FullInchesToDisplayString(OpeningColorCutHeightInches.Value, TankDenominator) : "--";

        [DependsOn(nameof(TankDenominator))]
        [DependsOn(nameof(ClosingTankHeightInches))]
        public string ClosingHeightDisplay => ClosingTankHeightInches.HasValue ? LoadRequestDetailViewModel.FullInchesToDisplayString(ClosingTankHeightInches.Value, TankDenominator) : "--";

        [DependsOn(nameof(TankDenominator))]
        [DependsOn(nameof(ClosingColorCutHeightInches))]
        public string ClosingColorCutHeightDisplay => ClosingColorCutHeightInches.HasValue ? LoadRequestDetailViewModel.FullInchesToDisplayString(ClosingColorCutHeightInches.Value, TankDenominator) : "--";

        [DependsOn(nameof(TankDenominator))]
        [DependsOn(nameof(TankBottomHeight))]
        public string TankBottomHeightDisplay => TankBottomHeight.HasValue ? LoadRequestDetailViewModel.FullInchesToDisplayString(TankBottomHeight.Value, TankDenominator) : "--";

        public int? TankId
        {
            get => Get<int?>();
            set
            {
                Set(value);

                // A null id skips the lookup, so TankDenominator and TimeZoneId keep whatever
                // values they held before.
                if (value.HasValue)
                {
                    var tank = Container.Get<IFinder>().GetTankByKey(value);

                    // Falls back to 4 when no tank is found or the tank has no
                    // IncrementDenominator.
                    TankDenominator = tank?.IncrementDenominator ?? 4;

                    var associatedWell = Container.Get<IFinder>().GetAssociatedWell(tank);

                    // With no associated well or no well time zone, TimeZoneData.DefaultTimeZoneId
                    // is used.
                    TimeZoneId = associatedWell?.TimeZoneId ?? TimeZoneData.DefaultTimeZoneId;
                }
            }
        }

        public bool ShouldShowOpenColorCut { get => Get<bool>(); set => Set(value); }

        /// <summary>
        /// The closing color cut's visibility comes from ClosingColorCutFlags, while the opening
        /// one is set directly through ShouldShowOpenColorCut.
        /// </summary>
        [DependsOn(nameof(ClosingColorCutFlags))]
        public bool ShouldShowClosingColorCut => ClosingColorCutFlags.IsAvailable();

        public bool ShowHeightInformation { get => Get<bool>(); set => Set(value); }

        [DependsOn(nameof(OpeningTankHeightInches))]
        [DependsOn(nameof(ClosingTankHeightInches))]
        public bool HasOpeningAndClosingValues => OpeningTankHeightInches.HasValue && ClosingTankHeightInches.HasValue;

        /// <summary>
        /// These three flags are auto-properties that do not go through Set, yet the validation
        /// rules read them.
        /// </summary>
        public bool AreValuesRequired { get; set; }

        public bool IsTicketRejected { get; set; }

        public bool IsIxleRia { get; set; }

        public AvailableRequiredFlags ClosingColorCutFlags { get => Get<AvailableRequiredFlags>(); set => Set(value); }

        public LoadingOrDelivering LoadingOrDelivering { get => Get<LoadingOrDelivering>(); set => Set(value); }

        [DependsOn(nameof(LoadingOrDelivering))]
        public string OpenGaugeLabelText => LoadingOrDelivering == LoadingOrDelivering.Delivering ? Strings.Get("T_BeginningGauge_HeightInformation") : Strings.Get("T_OpenGauge_HeightInformation");

        [DependsOn(nameof(LoadingOrDelivering))]
        public string CloseGaugeLabel => LoadingOrDelivering == LoadingOrDelivering.Delivering ? Strings.Get("T_EndGauge_HeightInformation") : Strings.Get("T_CloseGauge_HeightInformation");

        [DependsOn(nameof(LoadingOrDelivering))]
        public string CloseColorCutLabel => LoadingOrDelivering == LoadingOrDelivering.Delivering ? Strings.Get("T_EndColorCut_HeightInformation") : Strings.Get("T_CloseColorCut_HeightInformation");

        /// <summary>
        /// Written only by the TankId setter, through the private setter.
        /// </summary>
        [DependsOn(nameof(TankId))]
        public int TimeZoneId { get => Get<int>(); private set => Set(value); }

        public HeightInformationStackViewModel()
        {
            // The rules must be registered here so they exist before any property is validated.
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule(nameof(OpeningTankHeightInches), () =>
            {
                // Every rule returns no error while the height section is hidden, whatever the
                // other flags say.
                if (ShowHeightInformation == false)
                {
                    return null;
                }

                return !OpeningTankHeightInches.HasValue && AreValuesRequired ? Strings.Get("T_OpenTankHeightRequired_HeightInformation") : null;
            });

            AddRule(nameof(OpeningColorCutHeightInches), () =>
            {
                if (ShowHeightInformation == false)
                {
                    return null;
                }

                // An opening color cut is required only when values are required and the opening
                // color cut is shown.
                return !OpeningColorCutHeightInches.HasValue && AreValuesRequired && ShouldShowOpenColorCut ? Strings.Get("T_ColorCutHeightRequired_HeightInformation") : null;
            });

            AddRule(nameof(ClosingTankHeightInches), () =>
            {
                if (ShowHeightInformation == false)
                {
                    return null;
                }

                // An error comes from either branch. Example: AreValuesRequired is false, the
                // opening height is 12.5, the closing height is null, and the ticket is neither
                // rejected nor IsIxleRia; the second branch then reports the missing closing
                // height.
                return (!ClosingTankHeightInches.HasValue && AreValuesRequired) ||
                    //If we have an opening, require a closing.
                    (ShowHeightInformation &&
                    !ClosingTankHeightInches.HasValue &&
                    !IsIxleRia &&
                    !IsTicketRejected &&
                    OpeningTankHeightInches.HasValue) ?
                    Strings.Get("T_ClosingTankHeightRequired_HeightInformation") : null;
            });

            AddRule(nameof(ClosingColorCutHeightInches), () =>
            {
                if (ShowHeightInformation == false)
                {
                    return null;
                }

                // Uses ClosingColorCutFlags.IsRequired() rather than AreValuesRequired.
                return !ClosingColorCutHeightInches.HasValue && ClosingColorCutFlags.IsRequired() ? Strings.Get("T_ClosingColorCutHeightRequired_HeightInformation") : null;
            });
        }

        public void SetFrom(int? tankId)
        {
            TankId = tankId;
            // Runs even when tankId is null, where the setter skipped its lookup. The denominator
            // is then whatever tank GetTankByKey returns, or 4 if it returns none.
            TankDenominator = Container.Get<IFinder>().GetTankByKey(tankId)?.IncrementDenominator ?? 4;
        }

        public void SetFrom(IGaugedTicket ticket)
        {
            SetFrom(ticket.TankId);

            // The water-ticket override must follow SetFrom(ticket.TankId), because that call
            // would otherwise overwrite the 2.
            if (ticket is WaterTicketModelBase)
            {
                TankDenominator = 2;
            }

            // Heights are copied after the denominator is settled, so the display strings format
            // with the final denominator.
            OpeningTankHeightInches = ticket.OpeningTankHeightInches;
            ClosingTankHeightInches = ticket.ClosingTankHeightInches;
            OpeningColorCutHeightInches = ticket.OpeningColorCutHeightInches;
            ClosingColorCutHeightInches = ticket.ClosingColorCutHeightInches;
        }
    }
}
