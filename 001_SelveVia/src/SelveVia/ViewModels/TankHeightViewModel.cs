/*
 * Holds a tank height reading for opening or closing a tank and turns it into barrel estimates,
 * fill ratios and validation messages on top of `DepthViewModel`. `UpdateToTank` loads the tank
 * type's maximum height, increment, diameter and increment denominator, and most derived values
 * read those. The barrel estimates multiply inches by 4 and by `Increment`, so `Increment` is
 * applied per quarter inch. Setting `GaugerBackingData` turns on gauger review, which copies the
 * gauger's opening temperature and inches into this model and disables editing.
 * `AddValidationRules` registers the rules for height, minimum depth, temperature range and a
 * required disagreement comment.
 */
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Math;
using SelveVia.Models;
using System;
using System.ComponentModel;

namespace SelveVia.ViewModels
{
    public class TankHeightViewModel : DepthViewModel
    {
        /// <summary>
        /// `UpdateToTank` fills this with the tank's `ProducerId`, and `TankDisplay` formats it
        /// into the localized heading.
        /// </summary>
        public string tankDisplay = null;
        public string TankDisplay => Strings.Format("T_TankWithName_HeightSealsFlow", tankDisplay);

        /// <summary>
        /// Null when `UpdateToTank` found no tank type; both barrel estimates then show the
        /// unknown-increment text instead of a number.
        /// </summary>
        public decimal? Increment { get; private set; }

        public string CustomPrefix { get; set; }

        [DependsOn(nameof(SelectedFeetIndex))]
        [DependsOn(nameof(SelectedInchesIndex))]
        [DependsOn(nameof(SelectedFractionInchesIndex))]
        public virtual string EstimatedOpenOrCloseBarrelsString
        {
            get
            {
                // The prefix is chosen before `Increment` is checked: `CustomPrefix` wins over the
                // open or close wording whenever it is non-empty.
                string prefix;
                if (!string.IsNullOrEmpty(CustomPrefix))
                {
                    prefix = CustomPrefix;
                }
                else if (OpenOrClose == OpenOrClose.Open)
                {
                    prefix = Strings.Get("T_EstimatedOpenBarrels_HeightSealsFlow");
                }
                else
                {
                    prefix = Strings.Get("T_EstimatedCloseBarrels_HeightSealsFlow");
                }

                if (Increment == null)
                {
                    return Strings.Get("T_UnknownTankIncrement_HeightSealsFlow");
                }

                if (TotalSelectedInches.HasValue)
                {
                    // Example: 10 inches with `Increment` 0.5 gives 10 * 4 * 0.5 = 20, shown as
                    // "20"; the "0.##" format keeps at most two decimals and drops trailing zeros.
                    var barrels = (TotalSelectedInches.Value * 4 * Increment.Value).ToString("0.##");

                    return $"{prefix} {barrels}";
                }

                // No height selected but a known increment yields null here, while
                // `EstimatedTruckBarrelsString` shows the unknown-increment text in the same case.
                return null;
            }
        }

        public decimal OpeningHeightTotalInches
        {
            get => Get<decimal>();
            set => Set(value);
        }

        public decimal ColorCutHeightInches
        {
            get => Get<decimal>();
            set => Set(value);
        }

        [DependsOn(nameof(SelectedFeetIndex))]
        [DependsOn(nameof(SelectedInchesIndex))]
        [DependsOn(nameof(SelectedFractionInchesIndex))]
        public string EstimatedTruckBarrelsString
        {
            get
            {
                if (Increment != null)
                {
                    if (TotalSelectedInches.HasValue)
                    {
                        // Barrels moved since opening. Example: opening 60 inches, current 40,
                        // `Increment` 0.25 gives 20 * 4 * 0.25 = 5. The result goes negative if
                        // the current height is above the opening height.
                        var barrels = (OpeningHeightTotalInches - TotalSelectedInches.Value) * 4 * Increment.Value;
                        return Strings.Get("T_EstimatedTruckBarrels_HeightSealsFlow") + " " + barrels.ToString("0.##");
                    }
                }

                // Reached both when `Increment` is unknown and when no height is selected, so both
                // cases show the same text.
                return Strings.Get("T_UnknownTankIncrement_HeightSealsFlow");
            }
        }

        public OpenOrClose OpenOrClose
        {
            get => Get<OpenOrClose>();
            set => Set(value);
        }

        public Models.ColorCutRequirement OpeningColorCutRequirement
        {
            get => Get<Models.ColorCutRequirement>();
            set => Set(value);
        }

        [DependsOn(nameof(OpenOrClose))]
        public bool BottomTextVisible => OpenOrClose == OpenOrClose.Close;

        decimal? temperature = null;
        public decimal? Temperature
        {
            get
            {
                return temperature;
            }
            set
            {
                if (value != null)
                {
                    SetProperty(ref temperature, value);

                    // Whole degrees only. A value such as 72.6 is first stored and announced, then
                    // cut to 72 in the backing field and announced again. The cast truncates
                    // toward zero (-5.7 becomes -5) and throws `OverflowException` beyond the
                    // `int` range.
                    var intTemp = (int)value.Value;
                    if (intTemp != value)
                    {
                        temperature = intTemp;
                        NotifyPropertyChanged();
                    }
                }
                else
                {
                    // Clearing stores null and raises a change notice like any other value.
                    SetProperty(ref temperature, value);
                }
            }
        }

        public bool IsTemperatureWarningMessageShown => false;

        public string TemperatureWarning => null;

        public bool IsTemperatureEntryFocused
        {
            get => Get<bool>();
            set => Set(value);
        }

        GaugerTicketModelBase gaugerBackingData = null;
        public GaugerTicketModelBase GaugerBackingData
        {
            get
            {
                return gaugerBackingData;
            }
            set
            {
                // The field is assigned before `IsReviewingGauger` is set, so that setter's null
                // guard and its copy of the opening values see the new backing data.
                gaugerBackingData = value;

                if (gaugerBackingData != null)
                {
                    IsReviewingGauger = true;
                }
                else
                {
                    IsReviewingGauger = false;
                }
            }
        }

        bool isReviewingGauger = false;
        public bool IsReviewingGauger
        {
            get
            {
                return isReviewingGauger;
            }
            set
            {
                // Turning review on without backing data throws; turning it off is allowed either
                // way.
                if (GaugerBackingData == null)
                {
                    if (value)
                    {
                        throw new InvalidOperationException($"The {nameof(GaugerBackingData)} needs to be set if reviewing gauger data");
                    }
                }

                isReviewingGauger = value;

                NotifyPropertyChanged();

                // Runs whenever backing data exists, whether review is being turned on or off, so
                // both paths overwrite `Temperature` and `TotalSelectedInches` with the gauger's
                // opening values.
                if (GaugerBackingData != null)
                {
                    Temperature = GaugerBackingData.OpeningTankTemperature;
                    TotalSelectedInches = GaugerBackingData.OpeningTankInches;
                }
            }
        }

        public bool HasGaugerBackingInfo => GaugerBackingData != null;

        [DependsOn(nameof(IsReviewingGauger))]
        public bool IsEnabled => !IsReviewingGauger;

        public string CommentLabel => Strings.Get("T_EnterDisagreementComment_Common");

        public string CommentText
        {
            get => Get<string>();
            set => Set(value);
        }

        [DependsOn(nameof(IsReviewingGauger))]
        [DependsOn(nameof(HasGaugerBackingInfo))]
        public bool IsGaugerCommentsVisibile => !IsReviewingGauger && HasGaugerBackingInfo;

        public bool ShowTemperature
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool ShowMinDepth
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(TotalSelectedInches))]
        [DependsOn(nameof(ColorCutHeightInches))]
        [DependsOn(nameof(MaxHeightInQuarterInches))]
        public decimal OilRatio
        {
            get
            {
                if (TotalSelectedInches != null)
                {
                    // Fraction of the tank above the color cut. Example: 120 inches selected,
                    // color cut 24, `MaxHeightInQuarterInches` 960 (240 inches) gives 96 / 240 =
                    // 0.4. A maximum height of 0 makes this decimal division throw.
                    return (TotalSelectedInches.Value - ColorCutHeightInches) / (MaxHeightInQuarterInches / 4);
                }
                return 0;
            }
        }

        [DependsOn(nameof(ColorCutHeightInches))]
        [DependsOn(nameof(MaxHeightInQuarterInches))]
        public decimal WaterRatio => ColorCutHeightInches / (MaxHeightInQuarterInches / 4);

        [DependsOn(nameof(MaxHeightInQuarterInches))]
        public decimal MaxHeightInFeet => MaxHeightInQuarterInches / 48;

        public double DiameterInFeet
        {
            get => Get<double>();
            set => Set(value);
        }

        public decimal? MinDepth
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        public virtual bool IsHeightWarningMessageShown => false;

        protected override void AddValidationRules()
        {
            base.AddValidationRules();

            // Two cases need a height on opening. First, when the requirement is
            // `MustBeGreaterThan0` and the height is 0 or less; a null height compares false here.
            // Second, when the height is null, unless the requirement is `MustBeGreaterThanWater`
            // or `Exclude`.
            AddRule(nameof(TotalSelectedInches), () =>
            {
                if (OpenOrClose == OpenOrClose.Open && TotalSelectedInches <= 0 &&
                    OpeningColorCutRequirement == ColorCutRequirement.MustBeGreaterThan0)
                {
                    return Strings.Get("T_PleaseSpecifyHeight_HeightSealsFlow");
                }
                else if (TotalSelectedInches == null
                    && OpeningColorCutRequirement != ColorCutRequirement.MustBeGreaterThanWater
                    && OpeningColorCutRequirement != ColorCutRequirement.Exclude
                    && OpenOrClose == OpenOrClose.Open)
                {
                    return Strings.Get("T_PleaseSpecifyHeight_HeightSealsFlow");
                }

                return null;
            });

            // Closing rules. The closing height may not equal the opening height, and when
            // `ShowMinDepth` is on it must be at least 1/8 inch. The message names quarters when
            // `IncrementDenominator` is 4 and eighths otherwise.
            AddRule(nameof(TotalSelectedInches), () =>
            {
                if (OpenOrClose == OpenOrClose.Close &&
                    TotalSelectedInches == OpeningHeightTotalInches)
                {
                    return Strings.Get("T_ClosingAndOpeningCannotEqual_HeightSealsFlow");
                }
                else if (OpenOrClose == OpenOrClose.Close &&
                    ShowMinDepth &&
                    TotalSelectedInches < .125m)
                {
                    if (IncrementDenominator == 4)
                    {
                        return Strings.Get("T_MinDepthQuarter_HeightSealsFlow");
                    }
                    return Strings.Get("T_MinDepthEighth_HeightSealsFlow");
                }
                return null;
            });

            AddRule(nameof(TotalSelectedInches),
            () =>
            {
                // No check without a `MinDepth`. A null height compares false, so it raises no
                // error here. The limit is displayed in the tank's own increment.
                if (MinDepth != null && TotalSelectedInches < MinDepth)
                {
                    var depthTotal = new Measurement(MinDepth.Value, IncrementDenominator).ToShortDisplay();
                    return Strings.Format("T_MinDepthVariable_HeightSealsFlow", depthTotal);
                }
                return null;
            });

            AddRule(nameof(Temperature), () =>
            {
                // The inclusive range is -30 to 200. The bounds and the required check apply only
                // while `ShowTemperature` is on, and the format calls repeat the same literals.
                int tankTempMin = -30;
                int tankTempMax = 200;

                if (ShowTemperature)
                {
                    if (!Temperature.HasValue)
                    {
                        return Strings.Get("T_TemperatureRequired_HeightSealsFlow");
                    }
                    else if (Temperature < tankTempMin)
                    {
                        return Strings.Format("T_TemperatureTooLow_HeightSealsFlow", -30);
                    }
                    else if (Temperature > tankTempMax)
                    {
                        return Strings.Format("T_TemperatureTooHigh_HeightSealsFlow", 200);
                    }
                }

                return null;
            });

            AddRule(nameof(CommentText), () =>
            {
                // A comment is required only while the disagreement comment box is visible.
                if (IsGaugerCommentsVisibile && string.IsNullOrEmpty(CommentText))
                {
                    return Strings.Get("T_GaugerDisagreementRequired_HeightSealsFlow");
                }
                return null;
            });

        }

        public void SetToMaxHeight()
        {
            // Converts quarter inches to inches, for example 960 to 240.
            TotalSelectedInches = MaxHeightInQuarterInches / 4;
        }

        public void UpdateToTank(Tank tank)
        {
            var feetToInches = 12;
            var inchesToQuarterInches = 4;

            // The lookup may return null; every use below is guarded for that.
            var tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);

            // Example: a 20 foot tank gives 20 * 12 * 4 = 960 quarter inches; with no tank type
            // the value falls back to 2.
            MaxHeightInQuarterInches = (tankType?.HeightInFeet * feetToInches * inchesToQuarterInches) ?? 2;

            tankDisplay = tank.ProducerId;

            // `DiameterInFeet` changes only when a tank type is found, so an unknown type keeps
            // the previous tank's diameter while `Increment` is cleared.
            if (tankType != null)
            {
                DiameterInFeet = tankType.GetDiameterInFeet();
                Increment = tankType.Increment;
            }
            else
            {
                Increment = null;
            }

            // A denominator of 0 is treated as 4, which also selects the quarter-inch
            // minimum-depth message.
            if (tank.IncrementDenominator == 0)
                IncrementDenominator = 4;
            else
                IncrementDenominator = tank.IncrementDenominator;
        }

        public TankHeightViewModel()
        {
            // New instances start with the greater-than-zero height requirement, which the first
            // height rule checks on opening.
            OpeningColorCutRequirement = Models.ColorCutRequirement.MustBeGreaterThan0;
        }

        public decimal? StrapOnCallTotalInches
        {
            get => Get<decimal?>();
            set => Set(value);
        }

        [DependsOn(nameof(StrapOnCallTotalInches))]
        [DependsOn(nameof(IncrementDenominator))]
        public string StrapOnCallDisplayText
        {
            get
            {
                if (StrapOnCallTotalInches == null)
                {
                    return null;
                }

                // The strap value is shown in feet and inches at the tank's increment; no value
                // yields null text.
                var measurement = new Measurement(StrapOnCallTotalInches.Value, IncrementDenominator);
                return Strings.Format("T_LoadRequestStrap_OpenTankPage", measurement.ToFtInDisplay());
            }
        }

        public LoadingOrDelivering LoadingOrDelivering { get; set; }
    }
}
