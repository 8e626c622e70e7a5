/*
 * Holds a user's entries for a valve's off, on and reopen seals, next to gauger-supplied values,
 * with an N/A switch beside each seal. The Effective properties resolve each switch against the
 * typed text. The DependsOn attributes list which properties each calculated value reads. After
 * construction, SetFrom(userRole, valveType) stores the role and valve type and decides which rows
 * and switches are visible. Validation rules check each typed seal's format and length, reject
 * matching seals, and demand a disagreement comment when a typed seal differs from the gauger
 * value. The base class's start and end time hint texts are set in the constructor and refreshed
 * when a change notification names HasEnteredOffSeal or HasEnteredOnSeal.
 */
using System;
using System.ComponentModel;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Dto;
using SelveVia.ErrorHandling;

namespace SelveVia.ViewModels
{
    public class ValveSealsEditViewModel : EnterStartEndTimesViewModel
    {
        #region Constants

        /// <summary>
        /// Shown in place of a seal while its N/A switch is on. Both the HasEntered checks and the
        /// matching-seal rules treat this value as "nothing entered".
        /// </summary>
        private const string NAString = "N/A";

        #endregion

        #region Calculated Properties

        /// <summary>
        /// True when any one of the three gauger values is non-empty. The disagreement-comment
        /// rules require it, so no comment is demanded when there is no gauger data at all.
        /// </summary>
        [DependsOn(nameof(OffSealGaugerData))]
        [DependsOn(nameof(OnSealGaugerData))]
        [DependsOn(nameof(ReopenSealGaugerData))]
        public bool HasGaugerData => HasOffSealGaugerData || HasOnSealGaugerData || HasReopenSealGaugerData;

        [DependsOn(nameof(OffSealGaugerData))]
        public bool HasOffSealGaugerData => !string.IsNullOrEmpty(OffSealGaugerData);

        /// <summary>
        /// Every string setter here trims its value and keeps null as null. For example, " 123 " is
        /// stored as "123", so comparisons with typed seals ignore surrounding spaces.
        /// </summary>
        public string OffSealGaugerData
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }
        public string OffSealDisagreementComment
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }
        
        [DependsOn(nameof(OnSealGaugerData))]
        public bool HasOnSealGaugerData => !string.IsNullOrEmpty(OnSealGaugerData);
        
        public string OnSealGaugerData
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }
        public string OnSealDisagreementComment
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }
        [DependsOn(nameof(ReopenSealGaugerData))]
        public bool HasReopenSealGaugerData => !string.IsNullOrEmpty(ReopenSealGaugerData?.Trim());
        public string ReopenSealGaugerData
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }
        public string ReopenSealDisagreementComment
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }

        [DependsOn(nameof(OffSealTruckerEntered))]
        [DependsOn(nameof(IsOffButtonNASwitchToggled))]
        public string EffectiveOffSeal
        { // essentially if NA button is on, return "N/A", otherwise return the
          // trimmed version of the text they entered.
            get => IsOffButtonNASwitchToggled ? NAString : OffSealTruckerEntered;
            // While the N/A switch is on, writes are dropped, so the typed text survives and shows
            // again once the switch is turned off.
            set
            {
                if (!IsOffButtonNASwitchToggled)
                {
                    OffSealTruckerEntered = value;
                }
            }
        }

        public bool IsOffSealSwitchEnabled => true;
        public string OffSealTruckerEntered
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }

        /// <summary>
        /// Entry is disabled only when the N/A switch is both visible and toggled. With the switch
        /// hidden but toggled, entry stays enabled.
        /// </summary>
        [DependsOn(nameof(IsOffButtonNASwitchVisible))]
        [DependsOn(nameof(IsOffButtonNASwitchToggled))]
        public bool IsOffSealEntryEnabled => !IsOffButtonNASwitchVisible || !IsOffButtonNASwitchToggled;

        [DependsOn(nameof(OnSealTruckerEntered))]
        [DependsOn(nameof(IsOnButtonNASwitchToggled))]
        public string EffectiveOnSeal
        { // essentially if NA button is on, return "N/A", otherwise return the
          // trimmed version of the text they entered.
            get => IsOnButtonNASwitchToggled ? NAString : OnSealTruckerEntered;
            set
            {
                if (!IsOnButtonNASwitchToggled)
                {
                    OnSealTruckerEntered = value;
                }
            }
        }

        public string OnSealTruckerEntered
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }

        /// <summary>
        /// IsOnSealSwitchEnabled is constantly true, so in practice this reduces to the same
        /// visible-and-toggled test used for the off seal.
        /// </summary>
        [DependsOn(nameof(IsOnSealSwitchEnabled))]
        [DependsOn(nameof(IsOnButtonNASwitchVisible))]
        [DependsOn(nameof(IsOnButtonNASwitchToggled))]
        public bool IsOnSealEntryEnabled => IsOnSealSwitchEnabled && 
            (!IsOnButtonNASwitchVisible || !IsOnButtonNASwitchToggled);

        public bool IsOnSealSwitchEnabled => true;
        [DependsOn(nameof(ReopenSealTruckerEntered))]
        [DependsOn(nameof(IsReopenButtonNASwitchToggled))]
        public string EffectiveReopenSeal
        {
            // essentially if NA button is on, return "N/A", otherwise return the
            // trimmed version of the text they entered.
            get => IsReopenButtonNASwitchToggled ? NAString : ReopenSealTruckerEntered;
            set
            {
                if (!IsReopenButtonNASwitchToggled)
                {
                    ReopenSealTruckerEntered = value;
                }
            }
        }

        public string ReopenSealTruckerEntered
        {
            get { return Get<string>(); }
            set { Set(value?.Trim()); }
        }

        [DependsOn(nameof(IsReopenSealSwitchEnabled))]
        [DependsOn(nameof(IsReopenButtonNASwitchVisible))]
        [DependsOn(nameof(IsReopenButtonNASwitchToggled))]
        public bool IsReopenSealEntryEnabled => IsReopenSealSwitchEnabled
            && (!IsReopenButtonNASwitchVisible || !IsReopenButtonNASwitchToggled);

        public bool IsReopenSealSwitchEnabled => true;

        #endregion

        #region DI-Time Properties

        /// <summary>
        /// ValveType and UserRole are assigned by SetFrom and drive row visibility and the time
        /// requirements.
        /// </summary>
        public ValveTypes ValveType
        {
            get => Get<ValveTypes>();
            set => Set(value);
        }

        public UserRole UserRole
        {
            get => Get<UserRole>();
            set => Set(value);
        }

        public bool IsReopenVisibleManual
        {
            get => Get<bool>();
            set => Set(value);
        }

        #endregion

        #region Data-Bound Properties

        /// <summary>
        /// Requires both a producer-category valve for the current role and IsReopenVisibleManual.
        /// SetFrom clears the latter for a Recycle valve with the RtmTrucker role, which hides this
        /// row whatever the category.
        /// </summary>
        [DependsOn(nameof(ValveType))]
        [DependsOn(nameof(UserRole))]
        [DependsOn(nameof(IsReopenVisibleManual))]
        public bool IsThirdRowVisible => ValveType.GetValveCategory(UserRole) == ValveCategory.ProducerValves && IsReopenVisibleManual;

        public bool IsFirstRowVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsSecondRowVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsOffButtonNASwitchToggled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsOffButtonNASwitchVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsOnButtonNASwitchToggled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsOnButtonNASwitchVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsReopenButtonNASwitchToggled
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsReopenButtonNASwitchVisible
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Not assigned in this class. It gates both IsStartTimeRequired and IsEndTimeRequired.
        /// </summary>
        public bool CanEnterManualStartEndTime
        {
            get => Get<bool>();
            set => Set(value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults show the first two rows and the reopen row, and leave every N/A switch hidden
        /// and off. The handler is attached after these assignments. The two hint texts are then
        /// computed directly, because no change notification has set them yet.
        /// </summary>
        public ValveSealsEditViewModel()
        {
            IsFirstRowVisible = true;
            IsSecondRowVisible = true;
            IsReopenVisibleManual = true;

            IsOffButtonNASwitchToggled = false;
            IsOffButtonNASwitchVisible = false;
            IsOnButtonNASwitchToggled = false;
            IsOnButtonNASwitchVisible = false;
            IsReopenButtonNASwitchToggled = false;
            IsReopenButtonNASwitchVisible = false;

            PropertyChanged += HandlePropertyChanged;

            RefreshStartTimeDetailsText();
            RefreshEndTimeDetailsText();
        }

        #endregion


        /// <summary>
        /// All three conditions must hold. For a Sales valve with manual entry allowed, a typed off
        /// seal "A1" makes the start time required. Toggling the off N/A switch turns
        /// EffectiveOffSeal into "N/A", which makes it not required.
        /// </summary>
        [DependsOn(nameof(HasEnteredOffSeal))]
        [DependsOn(nameof(CanEnterManualStartEndTime))]
        public override bool IsStartTimeRequired => HasEnteredOffSeal
            && ValveType == ValveTypes.Sales
            && CanEnterManualStartEndTime;
        [DependsOn(nameof(HasEnteredOnSeal))]
        [DependsOn(nameof(CanEnterManualStartEndTime))]
        public override bool IsEndTimeRequired => HasEnteredOnSeal
            && ValveType == ValveTypes.Sales
            && CanEnterManualStartEndTime;

        /// <summary>
        /// False when the value is null or blank, or equals "N/A". That covers the toggled switch,
        /// and also a user literally typing "N/A" with the switch off.
        /// </summary>
        [DependsOn(nameof(EffectiveOffSeal))]
        public bool HasEnteredOffSeal => !EffectiveOffSeal.IsNullOrWhiteSpace() && EffectiveOffSeal != NAString;

        [DependsOn(nameof(EffectiveOnSeal))]
        public bool HasEnteredOnSeal => !EffectiveOnSeal.IsNullOrWhiteSpace() && EffectiveOnSeal != NAString;

        /// <summary>
        /// Only change notifications naming HasEnteredOffSeal or HasEnteredOnSeal are acted on;
        /// every other property name falls through untouched.
        /// </summary>
        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(HasEnteredOffSeal):
                    RefreshStartTimeDetailsText();
                    break;
                case nameof(HasEnteredOnSeal):
                    RefreshEndTimeDetailsText();
                    break;
            }
        }

        /// <summary>
        /// The end-time hint is cleared once an on seal counts as entered, and the localized hint
        /// is restored when it no longer does. The start-time version below mirrors this for the
        /// off seal.
        /// </summary>
        void RefreshEndTimeDetailsText()
        {
            if(HasEnteredOnSeal)
            {
                EndTimeDetailsText = null;
            }
            else
            {
                EndTimeDetailsText = Strings.Get("T_EndTimeSavedIfSeal_TimeEntry");
            }
            
        }

        void RefreshStartTimeDetailsText()
        {
            if (HasEnteredOffSeal)
            {
                StartTimeDetailsText = null;
            }
            else
            {
                StartTimeDetailsText = Strings.Get("T_StartTimeSavedIfSeal_TimeEntry");
            }
        }

        /// <summary>
        /// Only the RtmTrucker role changes visibility; other roles keep the constructor defaults.
        /// Flags are only ever set here, never reset, so a second call does not undo an earlier
        /// one. For example, RtmTrucker with a Drain valve hides the second row. A
        /// producer-category valve shows the on and reopen N/A switches but not the off one.
        /// </summary>
        public void SetFrom(UserRole userRole, ValveTypes valveType)
        {
            UserRole = userRole;
            ValveType = valveType;

            if (userRole == UserRole.RtmTrucker)
            {
                if (valveType.GetValveCategory(userRole) == ValveCategory.ProducerValves)
                {
                    IsOnButtonNASwitchVisible = true;
                    IsReopenButtonNASwitchVisible = true;
                }

                if (ValveType == ValveTypes.Drain)
                {
                    IsSecondRowVisible = false;
                }

                if (ValveType == ValveTypes.Recycle)
                {
                    IsReopenVisibleManual = false;
                }
            }
        }

        /// <summary>
        /// Rules are keyed by property name, and one property can carry several rules.
        /// OnSealTruckerEntered gets two and ReopenSealTruckerEntered gets three. The base class
        /// rules are added after these.
        /// </summary>
        protected override void AddValidationRules()
        {
            // A blank entry returns null here, so this rule never reports an empty seal. The
            // format check runs only on typed text with the switch off.
            AddRule(nameof(OffSealTruckerEntered), () =>
            {
                // this gets invoked only when the switch is off
                if (!string.IsNullOrWhiteSpace(OffSealTruckerEntered) && !IsOffButtonNASwitchToggled)
                {
                    return CheckSeal(OffSealTruckerEntered, Strings.Get("T_OffSeal_HeightSealsFlow"));
                }
                return null;
            });

            AddRule(nameof(OnSealTruckerEntered), () =>
            {
                // this gets invoked only when the switch is off
                if (!string.IsNullOrWhiteSpace(OnSealTruckerEntered) && !IsOnButtonNASwitchToggled)
                {
                    return CheckSeal(OnSealTruckerEntered, Strings.Get("T_OnSeal_HeightSealsFlow"));
                }
                return null;
            });

            AddRule(nameof(ReopenSealTruckerEntered), () =>
            {
                // this gets invoked only when the switch is off                
                if (!string.IsNullOrWhiteSpace(ReopenSealTruckerEntered) && !IsReopenButtonNASwitchToggled)
                {
                    return CheckSeal(ReopenSealTruckerEntered, Strings.Get("T_ReopenSeal_HeightSealsFlow"));
                }
                return null;
            });

            // Compares the typed values, not the Effective ones, with ordinal string equality. The
            // error is attached to the on seal. Since setters trim, " A1" and "A1" count as the
            // same seal.
            AddRule(nameof(OnSealTruckerEntered), () =>
            {
                if (!string.IsNullOrWhiteSpace(OffSealTruckerEntered) && OffSealTruckerEntered != NAString
                    && !string.IsNullOrWhiteSpace(OnSealTruckerEntered) && OnSealTruckerEntered != NAString
                    && OffSealTruckerEntered == OnSealTruckerEntered)
                {
                    return Strings.Get("T_OffAndOnSealCantBeSame_HeightSealsFlow");
                }
                return null;
            });

            // Same matching check for the off and reopen seals, reported on the reopen field.
            AddRule(nameof(ReopenSealTruckerEntered), () =>
            {
                if (!string.IsNullOrWhiteSpace(OffSealTruckerEntered) && OffSealTruckerEntered != NAString
                    && !string.IsNullOrWhiteSpace(ReopenSealTruckerEntered) && ReopenSealTruckerEntered != NAString
                    && OffSealTruckerEntered == ReopenSealTruckerEntered)
                {
                    return Strings.Get("T_OffAndReopenSealsCantBeSame_HeightSealsFlow");
                }
                return null;
            });

            // Same matching check for the on and reopen seals, also reported on the reopen field.
            AddRule(nameof(ReopenSealTruckerEntered), () =>
            {
                if (!string.IsNullOrWhiteSpace(OnSealTruckerEntered) && OnSealTruckerEntered != NAString
                    && !string.IsNullOrWhiteSpace(ReopenSealTruckerEntered) && ReopenSealTruckerEntered != NAString
                    && OnSealTruckerEntered == ReopenSealTruckerEntered)
                {
                    return Strings.Get("T_OnAndReopenSealsCantBeSame_HeightSealsFlow");
                }
                return null;
            });

            // A comment is required when gauger data exists, the off gauger value is non-empty,
            // the typed off seal differs from it, and the comment is blank. For example, gauger
            // "123" with typed "124" and no comment gives an error, while typed "123" gives none.
            // A null typed seal also differs, so it too needs a comment.
            AddRule(nameof(OffSealDisagreementComment), () =>
            {
                var numsDisagree = OffSealTruckerEntered != OffSealGaugerData;

                if (HasGaugerData
                    && numsDisagree
                    && OffSealDisagreementComment.IsNullOrWhiteSpace()
                    && !OffSealGaugerData.IsNullOrEmpty())
                {
                    // The shared message template is filled with the display name of the seal
                    // concerned.
                    return Strings.Format("T_SealDisagreementRequired_HeightSealsFlow", Strings.Get("T_OffSeal_HeightSealsFlow"));
                }

                return null;
            });

            AddRule(nameof(OnSealDisagreementComment), () =>
            {
                var numsDisagree = OnSealTruckerEntered != OnSealGaugerData;

                if (HasGaugerData
                    && numsDisagree
                    && OnSealDisagreementComment.IsNullOrWhiteSpace()
                    && !OnSealGaugerData.IsNullOrEmpty())
                {
                    return Strings.Format("T_SealDisagreementRequired_HeightSealsFlow", Strings.Get("T_OnSeal_HeightSealsFlow"));
                }
                return null;
            });

            AddRule(nameof(ReopenSealDisagreementComment), () =>
            {
                var numsDisagree = ReopenSealTruckerEntered != ReopenSealGaugerData;

                if (HasGaugerData
                    && numsDisagree
                    && ReopenSealDisagreementComment.IsNullOrWhiteSpace()
                    && !ReopenSealGaugerData.IsNullOrEmpty())
                {
                    return Strings.Format("T_SealDisagreementRequired_HeightSealsFlow", Strings.Get("T_ReopenSeal_HeightSealsFlow"));
                }
                return null;
            });




            base.AddValidationRules();
        }

        /// <summary>
        /// Returns the first failure message or null. The non-blank alphanumeric check runs first,
        /// and its own message is passed through. Length is checked only after that passes.
        /// </summary>
        string CheckSeal(string enteredSealValue, string sealName)
        {
            var response = GeneralResponseValidator.ValidateNonBlankAlphaNumericString(enteredSealValue, sealName);
            if (!response.Succeeded)
            {
                return response.Message;
            }

            // Up to 50 characters are accepted; a 51-character alphanumeric seal gets the message
            // with the limit 50.
            if (enteredSealValue?.Length > 50)
                return Strings.Format("T_SealMustBeLessThan_HeightSealsFlow", sealName, 50);

            if (enteredSealValue?.Length < 0)
                return Strings.Format("T_SealMustBeMoreThan_HeightSealsFlow", sealName, 0);
            
            return null;
        }

    }

}
