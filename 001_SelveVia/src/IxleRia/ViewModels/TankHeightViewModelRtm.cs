/*
 * Backs a tank height and temperature entry screen for opening or closing a tank, turning the
 * selected height and the tank type's increment into barrel estimates and checking the entry
 * against validation rules. Derived properties carry DependsOn attributes so that they are
 * re-notified when their inputs change, and HandlePropertyChanged also raises the truck barrel
 * text and colour when the height pickers move. Increment is only refreshed in UpdateToTankId, so
 * the estimates show unknown-increment text until a tank with a known type is set.
 * GaugerBackingData must be assigned before ShouldShowAgreeDisagreeUi is turned on, which copies
 * the gauger's opening readings into the entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;

namespace IxleRia.ViewModels
{
    public class TankHeightViewModelRtm : DepthViewModelRtm
    {
        private const int secondsToWaitUntilCheckingTemp = 2;
        private const int frequencyToCheckTempInSecs = 1;
        private DateTime timeTempEntryStarted;
        /// <summary>
        /// Starts as an empty collection, and the setter refuses null, so the Any and First calls
        /// in the temperature warning getters always have a collection to scan.
        /// </summary>
        private ObservableCollection<TemperatureMeasurement> otherMeasurements = new ObservableCollection<TemperatureMeasurement>();

        /// <summary>
        /// Assigned only in UpdateToTankId from the tank's associated type. It stays null when no
        /// type is found, and the barrel estimates then fall back to unknown-increment text.
        /// </summary>
        public decimal? Increment { get; private set; }

        [DependsOn(nameof(SelectedFeetIndex))]
        [DependsOn(nameof(SelectedInchesIndex))]
        [DependsOn(nameof(SelectedFractionInchesIndex))]
        public string EstimatedOpenOrCloseBarrelsString
        {
            // Picks the open or close prefix, then multiplies the height by 4 and by Increment.
            // For example, 30 inches with an increment of 0.25 gives 30 * 4 * 0.25 = 30, shown as
            // "30". With no height but a known increment it returns an empty string.
            get
            {
                var movementPrefix = OpenOrClose == OpenOrClose.Open ? Strings.Get(nameof(Strings.T_EstimatedOpenBarrels_HeightSealsFlow)) : Strings.Get(nameof(Strings.T_EstimatedCloseBarrels_HeightSealsFlow));
                if (Increment.HasValue)
                {
                    if (TotalSelectedInches.HasValue)
                    {
                        return $"{movementPrefix} {(TotalSelectedInches.Value * 4 * Increment.Value).ToString("0.##")}";
                    }
                }
                return Increment.HasValue ? "" : Strings.Get(nameof(Strings.T_UnknownTankIncrement_HeightSealsFlow));
            }
        }

        public decimal OpeningHeightTotalInches { get => Get<decimal>(); set => Set(value); }

        /// <summary>
        /// Lifted decimal arithmetic makes this null when TotalSelectedInches is null. For example,
        /// an opening of 120, a closing of 100 and an increment of 0.5 give (120 - 100) * 4 * 0.5 =
        /// 40. A closing height above the opening gives a negative value.
        /// </summary>
        [DependsOn(nameof(OpeningHeightTotalInches))]
        [DependsOn(nameof(TotalSelectedInches))]
        private decimal? EstimatedTruckBarrels => Increment == null ? (decimal?)null : (OpeningHeightTotalInches - TotalSelectedInches) * 4 * Increment;

        /// <summary>
        /// Null whenever the estimate is null. Otherwise it joins the truck barrels prefix and the
        /// value formatted with up to two decimals, so 12.5 shows as "12.5" and 40 shows as "40".
        /// </summary>
        [DependsOn(nameof(EstimatedTruckBarrels))]
        public string EstimatedTruckBarrelsString => EstimatedTruckBarrels == null ? null : (Increment == null || TotalSelectedInches == null) ? Strings.Get(nameof(Strings.T_UnknownTankIncrement_HeightSealsFlow)) : $"{Strings.Get(nameof(Strings.T_EstimatedTruckBarrels_HeightSealsFlow))} {EstimatedTruckBarrels.Value.ToString("0.##")}";

        [DependsOn(nameof(EstimatedTruckBarrels))]
        public Color EstimatedTruckBarrelsTextColor
        {
            get
            {
                // A null estimate compares false against int.MaxValue, so it keeps the normal
                // colour. Only an estimate above that bound, the same bound the closing height
                // rule uses, switches to the error colour.
                var textColor = Styling.LabelTextColor;
                if (EstimatedTruckBarrels > int.MaxValue)
                {
                    textColor = Styling.ErrorLabelTextColor;
                }

                return textColor;

            }
        }

        public OpenOrClose OpenOrClose { get => Get<OpenOrClose>(); set => Set(value); }

        [DependsOn(nameof(OpenOrClose))]
        public bool BottomTextVisible => OpenOrClose == OpenOrClose.Close;

        public decimal? Temperature {
            get => Get<decimal?>();
            set => Set(value);
        }

        /// <summary>
        /// A plain field with no change notification. Set it before enabling
        /// ShouldShowAgreeDisagreeUi, because that setter reads it.
        /// </summary>
        private GaugerTicketModelBase gaugerBackingData;
        public GaugerTicketModelBase GaugerBackingData
        {
            get => gaugerBackingData;
            set => gaugerBackingData = value;
        }

        public bool ShouldShowAgreeDisagreeUi
        {
            get => Get<bool>();
            // Throws when turned on without backing data. The flag is stored first, then the
            // gauger's opening temperature and inches overwrite the current entry. Turning it off
            // leaves the entered values untouched.
            set
            {
                if (GaugerBackingData == null && value)
                {
                    throw new InvalidOperationException("The GaugerBackingData needs to be set if reviewing gauger data");
                }

                Set(value);

                if (GaugerBackingData != null && value)
                {
                    Temperature = GaugerBackingData.OpeningTankTemperature;
                    TotalSelectedInches = GaugerBackingData.OpeningTankInches;
                }
            }
        }

        public bool HasGaugerBackingInfo => GaugerBackingData != null;

        /// <summary>
        /// False while the agree/disagree review is active.
        /// </summary>
        [DependsOn(nameof(ShouldShowAgreeDisagreeUi))]
        public bool IsEnabled => !ShouldShowAgreeDisagreeUi;

        public string CommentLabel => Strings.Get(nameof(Strings.T_EnterDisagreementComment_Common));

        public string CommentText { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// True only for an accepted ticket that has gauger backing data and is not in
        /// agree/disagree mode. It gates both the required comment rule and the no-UI temperature
        /// rule.
        /// </summary>
        [DependsOn(nameof(ShouldShowAgreeDisagreeUi))]
        [DependsOn(nameof(HasGaugerBackingInfo))]
        [DependsOn(nameof(ShouldShowGaugedUi))]
        public bool IsGaugerCommentsVisibile => !ShouldShowAgreeDisagreeUi && HasGaugerBackingInfo && ShouldShowGaugedUi;

        public ObservableCollection<TemperatureMeasurement> OtherMeasurements
        {
            get => otherMeasurements;
            set
            {
                if (value == null)
                {
                    throw new InvalidOperationException("This property cannot be set to null");
                }

                SetProperty(ref otherMeasurements, value);
            }
        }


        [DependsOn(nameof(ShouldTemperatureWarningBeShown))]
        [DependsOn(nameof(IsTemperatureEntryFocused))]
        public string TemperatureWarning
        {
            // While the entry is focused, it returns null when no temperature is set, or when the
            // temperature is not above 9.999 and no other reading is below 19.999. In every other
            // case it falls through to the general difference check.
            get
            {
                if (IsTemperatureEntryFocused)
                {
                    if (Temperature == null
                        || !(Temperature > 9.999m || OtherMeasurements.Any(m => m.Temperature < 19.999m)))
                    {
                        return null;
                    }
                }

                if (ShouldTemperatureWarningBeShown)
                {
                    // The gate guarantees some reading differs by at least 11, so First always
                    // finds a match, but it takes the first reading that differs by 10 or more.
                    // For example, with a temperature of 60 and readings B = 70.5 and A = 75, it
                    // names B.
                    var otherManualTemp = OtherMeasurements.First(item => Math.Abs(item.Temperature - Temperature.Value) >= 10);
                    return Strings.Format(nameof(Strings.T_TempWarning_OpenTankPage), otherManualTemp.Name, otherManualTemp.Temperature.ToString("n0"));
                }

                return null;
            }
        }

        [DependsOn(nameof(Temperature))]
        [DependsOn(nameof(OtherMeasurements))]
        private bool ShouldTemperatureWarningBeShown
        {
            get
            {
                // The difference is absolute, so a reading of 39 or 61 against 50 triggers the
                // warning, while 40 or 60 does not.
                return Temperature != null && OtherMeasurements.Any(item => Math.Abs(item.Temperature - Temperature.Value) >= 11);
            }
        }

        [DependsOn(nameof(TemperatureWarning))]
        public bool IsTemperatureWarningMessageShown => !string.IsNullOrEmpty(TemperatureWarning);

        public bool IsTemperatureEntryFocused
        {
            get => Get<bool>();
            set => Set(value);
        }

        public string ManualGaugerName
        {
            get => Get<string>();
            set => Set(value);
        }

        public int? ManualGaugerId
        {
            get => Get<int?>();
            set => Set(value);
        }

        public bool IsAcceptedTicket
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Mirrors IsAcceptedTicket. Accepted-ticket state also drives every rule in
        /// AddValidationRules except the no-UI temperature rule.
        /// </summary>
        [DependsOn(nameof(IsAcceptedTicket))]
        public bool ShouldShowGaugedUi => IsAcceptedTicket;

        public string CurrentUserFullName
        {
            get => Get<string>();
            set => Set(value);
        }

        public bool IsOpenGaugerButtonVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        [DependsOn(nameof(ManualGaugerName))]
        [DependsOn(nameof(ManualGaugerId))]
        [DependsOn(nameof(GaugerBackingData))]
        public string EffectiveGaugerName
        {
            // The order of checks sets precedence: typed manual name, then manual id, then the
            // gauger from backing data, then the current user. An id with no matching user returns
            // the unknown-gauger text rather than falling through to later sources.
            get
            {
                if (!string.IsNullOrEmpty(ManualGaugerName))
                {
                    return ManualGaugerName;
                }

                if (ManualGaugerId != null)
                {
                    var user = SelveVia.Container.Get<IFinder>().GetAllUsers().FirstOrDefault(item => item.UserId == ManualGaugerId);
                    return user == null ? Strings.Get(nameof(Strings.T_UnknownGauger_OpenTankPage)) : user.FirstName + " " + user.LastName;
                }

                if (GaugerBackingData != null)
                {
                    return GaugerBackingData.GaugerFirstName + " " + GaugerBackingData.GaugerLastName;
                }

                return CurrentUserFullName;
            }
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
            // Returns null without a strap value. Otherwise it builds a Measurement from the total
            // inches and IncrementDenominator and formats it for feet and inches display.
            get
            {
                if (!StrapOnCallTotalInches.HasValue)
                {
                    return null;
                }

                var measurement = new SelveVia.Math.Measurement(StrapOnCallTotalInches.Value, IncrementDenominator);
                return Strings.Format(nameof(Strings.T_LoadRequestStrap_OpenTankPage), measurement.ToFtInDisplay());
            }
        }

        /// <summary>
        /// The handler is attached before the rules are registered, and both happen on every
        /// instance.
        /// </summary>
        public TankHeightViewModelRtm()
        {
            PropertyChanged += HandlePropertyChanged;
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            // Applies only to accepted tickets and returns the first failing message. An opening
            // height must be set and above zero. A closing height may not equal the opening
            // height, and it may not produce a truck estimate above int.MaxValue.
            AddRule(nameof(TotalSelectedInches), () =>
            {
                if (IsAcceptedTicket)
                {
                    if (OpenOrClose == OpenOrClose.Open && TotalSelectedInches == null)
                    {
                        return Strings.Get("T_HeightMustBeSet._TankPage");
                    }

                    if (OpenOrClose == OpenOrClose.Open && TotalSelectedInches <= 0)
                    {
                        return Strings.Get(nameof(Strings.T_HeightGreaterThan0_TankPage));
                    }

                    if (OpenOrClose == OpenOrClose.Close && TotalSelectedInches == OpeningHeightTotalInches)
                    {
                        return Strings.Get(nameof(Strings.T_ClosingCannotEqualOpening_TankPage));
                    }

                    if (OpenOrClose == OpenOrClose.Close && Increment != null && TotalSelectedInches != null && EstimatedTruckBarrels > int.MaxValue)
                    {
                        return Strings.Format(nameof(Strings.T_TruckBarrelsGreaterTruck_TankPage), int.MaxValue);
                    }
                }

                return null;
            });

            // Both bounds are inclusive, so -30 and 200 pass while -30.5 or 200.1 fail. A missing
            // temperature fails only on accepted tickets.
            AddRule(nameof(Temperature), () =>
            {
                var minTemp = -30;
                var maxTemp = 200;
                if (IsAcceptedTicket)
                {
                    if (Temperature == null)
                    {
                        return Strings.Get(nameof(Strings.T_TemperatureValueMustBeSet_TankPage));
                    }

                    if (Temperature < minTemp)
                    {
                        return Strings.Format(nameof(Strings.T_TemperatureCannotBeBelow_TankPage), minTemp);
                    }

                    if (Temperature > maxTemp)
                    {
                        return Strings.Format(nameof(Strings.T_TemperatureCannotBeAbove_TankPage), maxTemp);
                    }
                }

                return null;
            });

            // A disagreement comment is required only when the gauger comment area applies and the
            // ticket is accepted.
            AddRule(nameof(CommentText), () =>
            {
                if (IsGaugerCommentsVisibile && IsAcceptedTicket)
                {
                    if (string.IsNullOrEmpty(CommentText))
                    {
                        return Strings.Get(nameof(Strings.T_EnterDisagreementWithGauger_TankPage));
                    }
                    else if (CommentText?.Length > int.MaxValue)
                    {
                        return Strings.Format(nameof(Strings.T_GaugerDisagrementExceedMax_TankPage), int.MaxValue);
                    }
                }

                return null;
            });

            // When the comment area applies, it reports while both the temperature and the height
            // still equal the gauger's opening values, so a disagreement needs at least one
            // changed reading. IsGaugerCommentsVisibile implies backing data exists, so the field
            // is non-null here.
            AddNoUiRule(nameof(Temperature), () =>
            {
                if (IsGaugerCommentsVisibile)
                {
                    if (gaugerBackingData.OpeningTankTemperature == Temperature && gaugerBackingData.OpeningTankInches == TotalSelectedInches)
                    {
                        return Strings.Get(nameof(Strings.T_ChangeValueOfDisagreement_TankPage));   
                    }
                }

                return null;
            });

            // The base rules are registered after this class's rules.
            base.AddValidationRules();
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Any of the three height pickers changing raises the truck barrel text and colour
                // directly, alongside the attribute-based notifications.
                case nameof(SelectedFeetIndex):
                case nameof(SelectedInchesIndex):
                case nameof(SelectedFractionInchesIndex):
                    NotifyPropertyChanged(nameof(EstimatedTruckBarrelsString));
                    NotifyPropertyChanged(nameof(EstimatedTruckBarrelsTextColor));
                    break;
            }
        }

        public void SetToMaxHeight()
        {
            // Takes the limit from the base view model, so a later change to that limit does not
            // update the already assigned height.
            TotalSelectedInches = MaxHeightInInches;
        }

        protected override void UpdateToTankId()
        {
            // The base update runs first so that Tank is current before its type is looked up. A
            // missing type resets Increment to null rather than keeping the previous tank's value.
            base.UpdateToTankId();
            var tankType = FinderExtensionMethods.GetAssociatedTankType(SelveVia.Container.Get<IFinder>(), Tank);

            if (tankType != null)
            {
                Increment = tankType.Increment;
            }
            else
            {
                Increment = null;
            }
        }
    }
}
