/*
 * Holds the state of one barcode entry: typed or scanned text, an N/A toggle, scanning
 * availability, and a review mode for a value a gauger already entered. Setting IsNa or
 * IsReviewingGauger writes EnteredText as a side effect, so the order in which a caller sets them
 * decides the final text. Checks run through rules registered in AddValidationRules.
 * ValidateBarcode is also handed to the scanner to check scanned values.
 */
using System;
using SelveVia.Managers;
using SelveVia.Dto;
using SelveVia.ErrorHandling;

namespace SelveVia.ViewModels
{
    public class BarcodeViewModel : ViewModel
    {
        /// <summary>
        /// Read once at type initialization; it is both the text IsNa writes into EnteredText and
        /// what EffectiveEnteredText reports while IsNa is set.
        /// </summary>
        public static string N_A = Strings.Get("T_NA");

        /// <summary>
        /// AddValidationRules is virtual, so a subclass's override is what runs here.
        /// </summary>
        public BarcodeViewModel()
        {
            CanDeviceScanBarcode = true;
            DoesValveSupportScanning = true;
            IsSwitchEnabled = true;
            IsEntireViewVisible = true;

            AddValidationRules();
        }

        /// <summary>
        /// Returns null when valid, else the message of the last failed check, and checks nothing
        /// while IsNa is set. Length checks run after the alphanumeric check and overwrite its
        /// message: a 3-character value with MinimumLength 5 reports too-short. A null value
        /// compares as null, which == true turns into false, so null skips both length checks.
        /// </summary>
        private string ValidateBarcode(string value)
        {
            string message = null;
            if (!IsNa)
            {
                message = GeneralResponseValidator.ValidateNonBlankAlphaNumericString(value).Message;

                if (MinimumLength.HasValue && (value?.Length < MinimumLength) == true)
                {
                    message = Strings.Format("T_BarcodeValueTooShort_BarcodeUi", MinimumLength);
                }

                if (MaximumLenght.HasValue && (value?.Length > MaximumLenght) == true)
                {
                    message = Strings.Format("T_BarcodeValueTooLong_BarcodeUi", MaximumLenght);
                }
            }

            return message;
        }

        public string EnteredText
        {
            get { return Get<string>(); }
            set
            {
                Set(value);
            }
        }

        /// <summary>
        /// The N_A text while IsNa is set, otherwise EnteredText trimmed, or null when nothing was
        /// entered.
        /// </summary>
        public string EffectiveEnteredText
        {
            get
            {
                if (IsNa)
                {
                    return N_A;
                }
                else
                {
                    return EnteredText?.Trim();
                }
            }
        }

        public bool IsEntryManual
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        protected override void AddValidationRules()
        {
            AddRule<string>(nameof(EnteredText), ValidateBarcode);

            // While not reviewing, the entry must differ from a gauger's value: gauger "ABC123"
            // with EnteredText "ABC123" yields the message.
            AddRule(nameof(GaugerEnteredValue), () =>
            {
                // we need empty gauger enteredValue to possibly allow entry to be disabled
                if (!string.IsNullOrEmpty(GaugerEnteredValue) && !IsReviewingGauger && GaugerEnteredValue == EnteredText)
                {
                    return Strings.Get("T_ValueNeedsToChange_BarcodeUi");
                }
                return null;
            });
        }

        public string Message
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool CanDeviceScanBarcode
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool DoesValveSupportScanning
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Visible only when the device can scan, the valve supports it and no gauger value is
        /// under review.
        /// </summary>
        [DependsOn(nameof(CanDeviceScanBarcode))]
        [DependsOn(nameof(IsReviewingGauger))]
        [DependsOn(nameof(DoesValveSupportScanning))]
        public bool IsScanButtonVisible
        {
            get { return CanDeviceScanBarcode && !IsReviewingGauger && DoesValveSupportScanning; }
        }
        /// <summary>
        /// Locked while reviewing the gauger's value or while N/A holds the fixed text.
        /// </summary>
        [DependsOn(nameof(IsReviewingGauger))]
        [DependsOn(nameof(IsNa))]
        public bool IsEntryEnabled
        {
            get { return !IsReviewingGauger && !IsNa; }
        }

        public virtual string PlaceholderText
        {
            get { return ""; }
        }

        /// <summary>
        /// Scanned values face the same ValidateBarcode rules as typed ones. On success the scan
        /// replaces EnteredText and marks the entry as not manual; on failure the scanner's message
        /// is shown in a popup and the text is kept.
        /// </summary>
        public async void HandleScanButtonClicked()
        {
            var result = await Container.Get<Interfaces.IBarcodeScanner>().ShowBarcodeScannerAsync(ValidateBarcode);
            if (result.Succeeded)
            {
                this.EnteredText = result.Data;
                this.IsEntryManual = false;
            }
            else
            {
                Container.Get<Interfaces.IPopup>().ShowMessage(result.Message);
            }
        }

        /// <summary>
        /// Null means no bound; ValidateBarcode reads this and MaximumLenght.
        /// </summary>
        public int? MinimumLength
        {
            get { return Get<int?>(); }
            set { Set(value); }
        }

        public int? MaximumLenght
        {
            get { return Get<int?>(); }
            set { Set(value); }
        }

        public bool IsSwitchEnabled
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsEntireViewVisible
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public SealTypes SealType { get; set; }
        public ValveTypes ValveType { get; set; }
        public Models.UserRole UserRole { get; set; }

        string gaugerEnteredValue = string.Empty;
        /// <summary>
        /// A non-blank value is what permits review mode. Changes raise notifications for the
        /// comment visibility and review flags but do not reset either.
        /// </summary>
        public string GaugerEnteredValue
        {
            get => gaugerEnteredValue;
            set
            {
                if (SetProperty(ref gaugerEnteredValue, value))
                {
                    NotifyPropertyChanged(nameof(IsGaugerCommentsVisibile));
                    NotifyPropertyChanged(nameof(IsReviewingGauger));
                }
            }
        }

        public bool HasGaugerBackingInfo
        {
            get { return !string.IsNullOrWhiteSpace(GaugerEnteredValue); }
        }

        bool isGaugerCommentsVisibile;
        public bool IsGaugerCommentsVisibile
        {
            get => isGaugerCommentsVisibile;
            set => SetProperty(ref isGaugerCommentsVisibile, value);
        }

        string gaugerCommentText = string.Empty;
        public string CommentText
        {
            get => gaugerCommentText;
            set => SetProperty(ref gaugerCommentText, value);
        }

        /// <summary>
        /// A driver who has left the gauger's value (there is one, and it is not being reviewed) has
        /// to say why.
        /// </summary>
        public bool NeedsDisagreementComment => HasGaugerBackingInfo && !IsReviewingGauger;

        public string CommentLabel
        {
            get => Managers.Strings.Get("T_EnterDisagreementComment_Common");
        }

        bool isReviewingGauger;

        /// <summary>
        /// Turning review on without a non-blank GaugerEnteredValue throws
        /// InvalidOperationException. On an actual change it flips IsSwitchEnabled, shows comments
        /// only when leaving review with gauger data, and resets EnteredText to the gauger's value,
        /// which the GaugerEnteredValue rule then reports until the driver changes it.
        /// </summary>
        public bool IsReviewingGauger
        {
            get => isReviewingGauger;
            set
            {
                if (!HasGaugerBackingInfo)
                {
                    if (value)
                    {
                        throw new InvalidOperationException("The GaugerBackingData needs to be set");
                    }
                }

                if (SetProperty(ref isReviewingGauger, value))
                {
                    NotifyPropertyChanged(nameof(NeedsDisagreementComment));
                    IsSwitchEnabled = !IsReviewingGauger;
                    IsGaugerCommentsVisibile = !isReviewingGauger && HasGaugerBackingInfo;
                    if(HasGaugerBackingInfo)
                    {
                        EnteredText = GaugerEnteredValue;
                    }
                }
            }
        }

        /// <summary>
        /// Example: a gauger closing a sales seal sees the toggle, but not when opening one.
        /// </summary>
        public bool IsNAToggleVisible
        {
            get
            {
                /*
                It is intended that this be visible:
                When a load ticket,
                    and the seal is for a production, EQ, or recycle, valve
                    and an open or close seal
                When a delivery ticket,
                    and the seal is for a sales valve, and a close seal and the user is a gauger.
                 */
                var isLoading = ((SealType == SealTypes.Open) || (SealType == SealTypes.Close))
                && ((ValveType == ValveTypes.Production)
                    || (ValveType == ValveTypes.EqualizationOverflowLeft)
                    || (ValveType == ValveTypes.EqualizationOverflowRight)
                    || (ValveType == ValveTypes.Recycle));
                var isDelivering = (UserRole == Models.UserRole.Gauger) && (SealType == SealTypes.Close) && (ValveType == ValveTypes.Sales);
                if (isLoading || isDelivering)
                {
                    return true;
                }
                return false;
            }
        }

        private bool isNa;
        /// <summary>
        /// Only an actual change writes EnteredText: on puts the N_A text in, off clears it, so
        /// typed text is lost either way.
        /// </summary>
        public bool IsNa
        {
            get => isNa;
            set
            {
                if (SetProperty(ref isNa, value))
                {
                    if (isNa)
                    {
                        EnteredText = N_A;
                    }
                    else
                    {
                        EnteredText = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Seal types other than Open or Close, and unlisted valve types, give an empty string.
        /// </summary>
        public string BarcodeIsNAText
        {
            get
            {
                var barcodeText = string.Empty;
                if ((SealType == SealTypes.Open) || (SealType == SealTypes.Close))
                {
                    switch (ValveType)
                    {
                        case ValveTypes.Production:
                            barcodeText = Managers.Strings.Get("T_ProductionSealNa_BarcodeUi");
                            break;
                        case ValveTypes.EqualizationOverflowLeft:
                            barcodeText = Managers.Strings.Get("T_LeftEqualizingOverflowSealNa_BarcodeUi");
                            break;
                        case ValveTypes.EqualizationOverflowRight:
                            barcodeText = Managers.Strings.Get("T_RightEqualizingOverflowSealNa_BarcodeUi");
                            break;
                        case ValveTypes.Recycle:
                            barcodeText = Managers.Strings.Get("T_RecycleSealNa_BarcodeUi");
                            break;
                        case ValveTypes.Sales:
                            barcodeText = Managers.Strings.Get("T_SalesSealNa_BarcodeUi");
                            break;
                        default:
                            barcodeText = string.Empty;
                            break;
                    }
                }
                return barcodeText;
            }
        }
    }
}
