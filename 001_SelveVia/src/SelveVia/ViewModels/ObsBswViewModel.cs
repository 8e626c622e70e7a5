/*
 * Collects observed gravity, temperature, BSW percentage, BSW depth and crude type for a tank. BSW
 * selection is delegated to a child BswPercentageViewModel, whose change events are re-raised here
 * as BswPercentage. Values arrive through SetFrom, or are copied from GaugerBackingData when
 * IsReviewingGauger is turned on; ToModel writes them into a fresh ValidTank only when grindout
 * values are shown. Many display flags derive from IsReviewingGauger and IsSplit and are refreshed
 * through DependsOn attributes, explicit notifications or NotifyFullUiRefresh. UpdateToTank sets
 * the depth limit and the fraction denominator that the gauger fraction display reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelveVia.Enums;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Forms;
using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ViewModels
{
	public class ObsBswViewModel : DepthViewModel, IObsBswViewModel
    {
        public bool CanUserAcceptAndReject { get; set; }
        /// <summary>
        /// Created in the constructor and replaced with its own Clone in Clone, so a copy of this
        /// view model does not keep pointing at the original child.
        /// </summary>
        public BswPercentageViewModel BswPercentageViewModel { get; private set; }
        public ObsBswViewMode ObsBswViewMode { get; set; }
        public GaugerTicketModelBase GaugerBackingData
        {
            get { return Get<GaugerTicketModelBase>(); }
            set { Set(value); }
        }

        public IEnumerable<string> BswStrings
        {
            get
            {
                return BswPercentageViewModel.BswStrings;
            }
        }

        public int SelectedBswIndex
        {
            get { return BswPercentageViewModel.SelectedBswIndex; }
            set
            {
                // IsBswManualEntry has no DependsOn and is read from the child, so it is re-raised
                // here, and only when the index actually changes.
                if (value != BswPercentageViewModel.SelectedBswIndex)
                {
                    BswPercentageViewModel.SelectedBswIndex = value;

                    NotifyPropertyChanged(nameof(IsBswManualEntry));
                }
            }
        }

		public decimal? Gravity
		{
			get { return Get<decimal?>(); }
			set { Set(value); }
		}

        [DependsOn(nameof(Gravity))]
        public string GravityString
        {
            get
            {
                // Null gravity gives null text rather than an empty string.
                if (Gravity != null)
                    return Gravity.ToString();

                return null;
            }
        }

        public decimal? Temperature
		{
			get { return Get<decimal?>(); }
			set { Set(value); }
		}

        public string AuthorizationNumberDisplay { get { return Strings.Get("T_AuthorizationNumber_AFC"); } }

        public bool CanAddAuthorizationNumber
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        public bool IsAuthorizationNumberVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
		}

        public int? CrudeTypeId
        {
            get { return Get<int?>(); }
            set { Set(value); }
        }
        [DependsOn(nameof(CrudeTypeId))]
        public string CrudeTypeDisplay
        {
            get
            {
                if (CrudeTypeId == null)
                    return Strings.Get("T_NoCrudeTypeSelected_ObsBswView");
                
                // The name is looked up through IFinder on every read; a key with no matching
                // crude type yields null.
                return Container.Get<IFinder>().GetCrudeTypeByKey(CrudeTypeId.Value)?.Name;
            }
        }

        public bool CanChangeCrudeType
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        public bool IsCrudeTypeVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsDepthUiVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public decimal? BswPercentage
        {
            get { return BswPercentageViewModel.Bsw; }
            set
            {
                // Writes go to the child only on a real change. The child's own change event, if
                // raised, also re-raises BswPercentage through
                // HandleBswPercentageViewModelPropertyChanged.
                if (value != BswPercentageViewModel.Bsw)
                {
                    BswPercentageViewModel.Bsw = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public decimal? ManualBsw
		{
            get { return BswPercentageViewModel.ManualBsw; }
            // Passes straight through to the child without notifying here; UI updates depend on
            // the child's events.
            set { BswPercentageViewModel.ManualBsw = value; }
		}

        public string ManualBswString
        {
            get { return BswPercentageViewModel.ManualBswString; }
        }
        
        public bool AreBillOfLadingFieldsEditable
        {
            // Bill of lading fields lock while the ticket is split. The IsSplit setter raises this
            // property, which in turn makes HandlePropertyChangedInternal raise both colour
            // properties.
            get { return !IsSplit; }
        }

        public bool IsBswManualEntry
        {
            get { return BswPercentageViewModel.IsBswManualEntry; }
        }

        private bool isSplit;
        public bool IsSplit
        {
            get { return isSplit; }
            set
            {
                // Dependent notifications fire only when SetProperty reports that the value
                // changed.
                if (SetProperty(ref isSplit, value))
                {
                    NotifyPropertyChanged(nameof(AreBillOfLadingFieldsEditable));
                }
            }
        }

        public TicketCreationMode TicketCreationMode
        {
            get { return Get<TicketCreationMode>(); }
            set { Set(value); }
        }
        
        /// <summary>
        /// When null, the TruckMeter check in the BSW rule does not match.
        /// </summary>
        public IxleRiaMeasurementMethod? IxleRiaMeasurementMethod { get; set; }

        private bool isReviewingGauger;
        public bool IsReviewingGauger
        {
            get { return isReviewingGauger; }
            set
            {
                // Turning review on requires gauger data; turning it off is allowed at any time.
                if (GaugerBackingData == null)
                {
                    if(value)
                        throw new InvalidOperationException("The GaugerBackingData needs to be set");
                }

                if (SetProperty(ref isReviewingGauger, value))
                {
                    // Refreshes every review-dependent flag before the gauger values are copied in
                    // below.
                    NotifyFullUiRefresh();

                    /*
                     * When we display this ui to allow the user to change the inches and the display
                     * is set up so that it auto-updates when we call SetFrom, we need to update our values
                     * during this phase.
                     */
                    if (GaugerBackingData != null && isReviewingGauger)
                    {
						TotalSelectedInches = GaugerBackingData.BswDepthInInches;
						Gravity = GaugerBackingData.ObservedGravity;
						BswPercentage = GaugerBackingData.BswPercentage;
                        // ManualBsw is non-nullable in this copy path, so it is set only when the
                        // gauger recorded a percentage; otherwise it keeps its previous value.
                        if(GaugerBackingData.BswPercentage != null)
						    ManualBsw = (decimal)GaugerBackingData.BswPercentage;
						Temperature = GaugerBackingData.ObservedTemperature;
                    }
				}
            }
        }

        public int GaugerSelectedFeet
        {
            get
            {
                if (GaugerBackingData != null)
                {
                    if (GaugerBackingData.BswDepthInInches != null)
                    {
                        // Total depth is truncated to whole inches before dividing: 30.75 inches
                        // becomes 30, giving 2 feet.
                        return ((int)GaugerBackingData.BswDepthInInches) / 12;
                    }
                }

                return 0;
            }
        }

        public int GaugerSelectedInches
        {
            get
            {
                if (GaugerBackingData != null)
                {
                    if (GaugerBackingData.BswDepthInInches != null)
                    {
                        // The remainder after whole feet: 30.75 inches truncates to 30, and 30 %
                        // 12 gives 6 inches.
                        return ((int)GaugerBackingData.BswDepthInInches) % 12;
                    }
                }

                return 0;
            }
        }

        public string GaugerSelectedFractionInches
        {
            get
            {
                if (GaugerBackingData != null)
                {
                    if (GaugerBackingData.BswDepthInInches != null)
                    {
                        // Keeps only the part after the decimal point, such as 0.75 for 30.75
                        // inches.
                        decimal fraction = (GaugerBackingData.BswDepthInInches.Value) % 1;

                        // A denominator of 4 shows quarters and every other value shows eighths.
                        // 0.75 becomes "3/4" or "6/8", and 0.3 truncates to "1/4" or "2/8".
                        if (IncrementDenominator == 4)
                        {
                            return ((int)(fraction * 4)).ToString() + "/4";
                        }
                        else
                        {
                            return ((int)(fraction * 8)).ToString() + "/8";
                        }
                    }
                }

                // With no gauger depth the zero fraction is still shown in the tank's unit.
                if (IncrementDenominator == 4)
                {
                    return "0/4";
                }
                else
                {
                    return "0/8";
                }
            }
        }
        
        public bool HasGaugerBackingInfo
        {
            get { return GaugerBackingData != null; }
        }

        [DependsOn(nameof(IsReviewingGauger))]
		public bool IsEnabled
		{
            get { return !IsReviewingGauger; }
		}
        
        public string CommentLabel
        {
            get { return Strings.Get("T_EnterDisagreementComment_Common"); }
        }

        public string CommentText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        [DependsOn(nameof(IsReviewingGauger))]
        [DependsOn(nameof(HasGaugerBackingInfo))]
        public bool IsGaugerCommentsVisibile
        {
            // Disagreement comments apply only outside review mode and only when gauger data
            // exists; the comment and unchanged-values rules depend on this.
            get { return !IsReviewingGauger && HasGaugerBackingInfo; }
        }

        public bool IsAccepted
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ForceAllAsOptional
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool ShowGaugerReviewUi
        {
            // Has no DependsOn; it is raised by NotifyFullUiRefresh, which the IsReviewingGauger
            // setter calls on change.
            get { return IsReviewingGauger; }
        }

        [DependsOn(nameof(IsReviewingGauger))]
        public bool ShowAcceptRejectUi
        {
            get { return !IsReviewingGauger; }
        }
        
        public bool ShowNextButtonGaugerAppUi
        {
            // IsInGaugerApp is a plain property that raises nothing, so this is refreshed only
            // through NotifyFullUiRefresh.
            get { return IsInGaugerApp; }
        }

        [DependsOn(nameof(BswPercentage))]
        [DependsOn(nameof(ManualBswString))]
        public string BswButtonText
        {
            get
            {
                // Shows a tap prompt until a percentage exists, then the decimal's default text.
                if (BswPercentage == null)
                    return Strings.Get("T_TapToSelectBswPer_ObsBswView");

                return BswPercentage.ToString();
            }
        }

        public bool IsInGaugerApp { get; set; }

		public bool ShowGrindoutValues
		{
			get { return Get<bool>(); }
			set { Set(value); }
		}

        public Color BillOfLadingViewBackgroundColor
        {
            get
            {
                // Colour follows editability; HandlePropertyChangedInternal re-raises it whenever
                // AreBillOfLadingFieldsEditable changes.
                if (AreBillOfLadingFieldsEditable)
                {
                    return Styling.EnabledEntryAndPickerBackgroundColor;
                }
                else
                {
                    return Styling.DisabledEntryAndPickerBackgroundColor;
                }
            }
        }

        public Color BillOfLadingViewForegroundColor
        {
            get
            {
                if (AreBillOfLadingFieldsEditable)
                {
                    return Styling.EnabledEntryAndPickerTextColor;
                }
                else
                {
                    return Styling.DisabledEntryAndPickerTextColor;
                }
            }
        }

        public ObsBswViewModel()
		{
            IsCrudeTypeVisible = true;
            TicketCreationMode = TicketCreationMode.TicketLayout;

            // Self-subscription lets changes to AreBillOfLadingFieldsEditable cascade to the two
            // colour properties.
            PropertyChanged += HandlePropertyChangedInternal;
            BswPercentageViewModel = new BswPercentageViewModel();
            // The child must exist before any BswPercentage, ManualBsw or SelectedBswIndex access,
            // because those properties read it without a null check.
            BswPercentageViewModel.PropertyChanged += HandleBswPercentageViewModelPropertyChanged;

            IsDepthUiVisible = true;
		}

        private void HandlePropertyChangedInternal(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(AreBillOfLadingFieldsEditable))
            {
                NotifyPropertyChanged(nameof(BillOfLadingViewBackgroundColor));
                NotifyPropertyChanged(nameof(BillOfLadingViewForegroundColor));
            }
        }

        private void HandleBswPercentageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;

            // Any of these three child changes can alter the effective percentage, so all map to
            // BswPercentage.
            if (name == nameof(BswPercentageViewModel.Bsw)
                || name == nameof(BswPercentageViewModel.ManualBswString)
                || name == nameof(BswPercentageViewModel.SelectedBswIndex))
            {
                NotifyPropertyChanged(nameof(BswPercentage));
            }
        }
        
        /// <summary>
        /// Raises the flags that depend on IsReviewingGauger or IsInGaugerApp; ShowGaugerReviewUi
        /// and ShowNextButtonGaugerAppUi are refreshed only here.
        /// </summary>
        public void NotifyFullUiRefresh()
        {
            NotifyPropertyChanged(nameof(IsEnabled));
            NotifyPropertyChanged(nameof(IsGaugerCommentsVisibile));
            NotifyPropertyChanged(nameof(ShowGaugerReviewUi));
            NotifyPropertyChanged(nameof(ShowAcceptRejectUi));
            NotifyPropertyChanged(nameof(ShowNextButtonGaugerAppUi));
        }

        public void UpdateToTank(Tank tank)
        {
            TankType tankType = Container.Get<IFinder>().GetAssociatedTankType(tank);

            // Converts feet to quarter inches, so a 10-foot tank gives 10 * 12 * 4 = 480. A
            // missing tank type leaves this null.
            decimal? heightInQuarterInches = tankType?.HeightInFeet * 12 * 4;

            // Without a tank type the limit falls back to 2 quarter inches.
            MaxHeightInQuarterInches = heightInQuarterInches != null ? (decimal)heightInQuarterInches : 2;

            // a better alternative is to set increment denominator for the tank type, but we need to give that screen more attention.
            if (tank == null || tank.IncrementDenominator == 0)
            {
                IncrementDenominator = 4;
                return;
            }
            
            // Any non-zero denominator from the tank is used as is; the fraction display treats
            // every value other than 4 as eighths.
            IncrementDenominator = tank.IncrementDenominator;
        }

        // The screen does not have inches as part of the backing data. We need to set the UI inches manually by using TotalSelectedInches
        public void SetFrom(TicketBase ixleRia)
        {
            // A ticket whose ValidTank is null leaves every field unchanged.
            SetFrom(ixleRia.ValidTank);
        }

        public void SetFrom(ValidTank model)
        {
            if (model != null)
            {
                Gravity = model.ObsGravity;
                Temperature = model.ObsTemp;
                BswPercentage = model.BswPercentage;
                // Depth is written through TotalSelectedInches because the depth pickers are
                // driven from that total.
                TotalSelectedInches = model.BswDepthInInches;
            }
        }

        /// <summary>
        /// Builds a new ValidTank on every call. When grindout values are hidden, every field keeps
        /// its default.
        /// </summary>
        public ValidTank ToModel()
        {
            ValidTank model = new ValidTank();

            if (ShowGrindoutValues)
            {
                model.ObsGravity = Gravity;
                model.ObsTemp = Temperature;
                model.BswPercentage = BswPercentage;

                // While reviewing gauger data, depth comes from the gauger ticket rather than from
                // the pickers.
                if (HasGaugerBackingInfo && IsReviewingGauger)
                {
                    model.BswDepthInInches = GaugerBackingData.BswDepthInInches;
                }
                else
                {
                    model.BswDepthInInches = TotalSelectedInches;
                }
            }

            return model;
        }

        protected override void AddValidationRules()
        {
            // Crude type is required whenever ForceAllAsOptional is off, even when grindout values
            // are hidden.
            AddRule<int?>(nameof(CrudeTypeId), value =>
            {
                if (CrudeTypeId == null && ForceAllAsOptional == false)
                    return Strings.Get("T_CrudeTypeRequired_ObsBswView");

                return null;
            });

            AddRule<decimal?>(nameof(Gravity), value =>
            {
                GeneralResponse response = GeneralResponse.SuccessfulResponse;

                if (ShowGrindoutValues)
                {
                    // A missing gravity fails only for an accepted ticket that is not forced
                    // optional.
                    if (Gravity == null && IsAccepted && ForceAllAsOptional == false)
                    {
                        response.Succeeded = false;
                        response.Message = Strings.Get("T_GravityNeedsValid_ObsBswView");
                    }

                    if (Gravity != null)
                    {
                        // Range checks run only if the required check passed: 8.5 fails as below
                        // 9, 99 passes, and 99.1 fails as above 99.
                        if (response.Succeeded)
                        {
                            if (Gravity < 9)
                            {
                                response.Succeeded = false;
                                response.Message = Strings.Format("T_ObsGravLess_ObsBswView", new object[] { 9 });
                            }
                        }

                        if (response.Succeeded)
                        {
                            if (Gravity > 99)
                            {
                                response.Succeeded = false;
                                response.Message = Strings.Format("T_ObsGravMore_ObsBswView", new object[] { 99 });
                            }
                        }
                    }
                }

                if (!response.Succeeded)
                    return response.Message;

                return null;
            });

            AddRule<decimal?>(nameof(Temperature), value =>
            {
                // Allowed range is -30 to 200 inclusive; the messages pass these same numbers as
                // literals.
                int obsTempMinimum = -30;
                int obsTempMaximum = 200;

                GeneralResponse response = GeneralResponse.SuccessfulResponse;

                if (ShowGrindoutValues)
                {
                    {
                        if (IsAccepted)
                        {
                            if(Temperature == null && ForceAllAsOptional == false)
                            {
                                response.Succeeded = false;
                                response.Message = Strings.Get("T_TempNeedsValid_ObsBswView");
                            }
                        }
                    }

                    {
                        if(Temperature != null)
                        {
                            // A value cannot be both below -30 and above 200, so at most one of
                            // these two messages is set.
                            if (Temperature < obsTempMinimum)
                            {
                                response.Succeeded = false;
                                response.Message = Strings.Format("T_ObsTempLess_ObsBswView", new object[] { -30 });
                            }

                            if (Temperature > obsTempMaximum)
                            {
                                response.Succeeded = false;
                                response.Message = Strings.Format("T_ObsTempMore_ObsBswView", new object[] { 200 });
                            }
                        }
                    }
                }

                if (!response.Succeeded)
                    return response.Message;

                return null;
            });

            AddRule<decimal?>(nameof(BswPercentage), value =>
            {
                string message = null;

                if (ShowGrindoutValues)
                {
                    // Every branch shown yields 100, so the accepted range is 0 to 100 inclusive.
                    int maxPercent = IsAccepted ? 100 : 100;

                    if (TicketCreationMode == TicketCreationMode.TicketLayout)
                    {
                        if (IxleRiaMeasurementMethod == Models.IxleRiaMeasurementMethod.TruckMeter)
                        {
                            maxPercent = 100;
                        }
                    }

                    if (BswPercentage == null && IsAccepted && ForceAllAsOptional == false)
                    {
                        message = Strings.Get("T_BswNeedsValid_ObsBswView");
                    }

                    if (BswPercentage != null)
                    {
                        // An out-of-range value replaces the missing-value message; both cannot
                        // apply together because the two conditions exclude each other.
                        if (BswPercentage < 0 || BswPercentage > maxPercent)
                        {
                            message = Strings.Get("T_BswOutsideRange_ObsBswView");
                        }
                    }
                }

                return message;
            });

            AddRule<decimal?>(nameof(TotalSelectedInches), value =>
            {
                string message = null;

                if (ShowGrindoutValues)
                {
                    if (TotalSelectedInches == null && IsAccepted && ForceAllAsOptional == false)
                    {
                        message = Strings.Get("T_SpecifyBswDepth_ObsBswView");
                    }

                    if (TotalSelectedInches != null)
                    {
                        // For an accepted ticket, a depth under 0.01 inches counts as unspecified.
                        // A non-accepted ticket may keep 0.
                        if (TotalSelectedInches < .01m && IsAccepted)
                        {
                            message = Strings.Get("T_SpecifyBswDepth_ObsBswView");
                        }
                    }
                }

                return message;
            });

            AddRule<string>(nameof(CommentText), value =>
            {
                string message = null;
                if (ShowGrindoutValues)
                {
                    if (IsGaugerCommentsVisibile)
                    {
                        // A disagreement comment is required only in the UiForTank mode, outside
                        // review, with gauger data present.
                        if(ObsBswViewMode == ObsBswViewMode.UiForTank)
                        {
                            if(string.IsNullOrEmpty(CommentText))
                            {
                                message = Strings.Get("T_EnterDisagrementGauger_ObsBswView");
                            }
                            else if (CommentText.Length > Int32.MaxValue)
                            {
                                message = Strings.Get($"Comment must be less than {Int32.MaxValue} characters");
                            }
                        }
                    }
                }

                return message;
            });

            // Rejects a disagreement in which every entered value still equals the gauger's, since
            // at least one must differ. GaugerBackingData is non-null here because
            // IsGaugerCommentsVisibile requires it.
            AddNoUiRule(nameof(Gravity), () =>
            {
                if (ShowGrindoutValues)
                {
                    if (IsGaugerCommentsVisibile)
                    {
                        if (GaugerBackingData.ObservedGravity == Gravity &&
                            GaugerBackingData.BswPercentage == BswPercentageViewModel.Bsw &&
                            GaugerBackingData.ObservedTemperature == Temperature &&
                            GaugerBackingData.BswDepthInInches == TotalSelectedInches)
                        {
                            return Strings.Get("T_ChangeDisagrementValues_ObsBswView");
                        }
                    }
                }

                return null;
            });
        }

        public override object Clone()
        {
            var clone = (ObsBswViewModel)base.Clone();

            // Gives the clone its own child instead of sharing this one's BSW state.
            clone.BswPercentageViewModel = (BswPercentageViewModel)BswPercentageViewModel.Clone();

            return clone;
        }
    }
}
