using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    /// <summary>
    /// View model behind the barcode entry screen: the user either scans with the rear camera or
    /// types the value, and the typed text is checked as a non-blank alphanumeric string.
    /// </summary>
    public class ScanBarcodeViewModel : ViewModel, IScanBarcodeViewModel
    {
        public virtual string BarcodeLabelText => Strings.Get("T_EnterBarcodeLabel_BarcodeUi");
        public string BarcodeEntryText {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public virtual string ScanButtonText => Strings.Get("T_ScanButton_BarcodeUi");
        private bool isScanButtonVisible = true;
        /// <summary>
        /// The scan button only shows when the device reports a rear-facing camera, so setting this
        /// to true on a device without one still leaves it hidden.
        /// </summary>
        public bool IsScanButtonVisible { get => Container.Get<IDevice>().HasRearFacingCamera() && isScanButtonVisible; set => SetProperty(ref isScanButtonVisible, value); }
        // this can be overridden by extending classes to provide different button text.
        public virtual string NextButtonText => Strings.Get("T_Next");

        // this can be overridden by extending classes to provide different button text.
        public virtual string BackButtonText => Strings.Get("T_Back");

        // this can be overridden by extending classes to use a different word in the validation error message when there's a problem with the manually entered string: Please enter a valid {0}.  
        // For example, when checking for an entered valid license number, the {0} value might be "License Number".
        // The same word will be used in the barcode scan response failure message when no barcode is scanned: No barcode entered.  Please scan or manually enter a valid {0}.
        public virtual string SubjectForValidationFailMessage => Strings.Get("T_BarcodeWord_BarcodeUi");

        private Action nextButtonClicked = () => { };
        /// <summary>
        /// By default Back pops the current page, and the pop is marshalled onto the main thread
        /// because navigation is UI work. Callers can replace it through BackButtonClicked.
        /// </summary>
        private Action backButtonClicked = () =>
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Container.Get<Xamarin.Forms.INavigation>().PopAsync();
            });
        };

        public Action NextButtonClicked { get => nextButtonClicked; set => nextButtonClicked = value; }
        public Action BackButtonClicked { get => backButtonClicked; set => backButtonClicked = value; }

        public ScanBarcodeViewModel()
        {
            // Rules are registered here, in the base constructor chain, so a subclass override of
            // SubjectForValidationFailMessage is read lazily when the rule runs rather than
            // captured now.
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule(
                nameof(BarcodeEntryText),
                () => GeneralResponseValidator.ValidateNonBlankAlphaNumericString(BarcodeEntryText, SubjectForValidationFailMessage).Message);
        }

        /// <summary>
        /// Returns success when the user cancels the scan, so callers should treat a cancel as
        /// "nothing to do" and not as an error. Only a completed scan that comes back empty counts
        /// as a failure.
        /// </summary>
        public async Task<GeneralResponse> StartBarcodeScannerAsync()
        {
            var response = new GeneralResponse { Succeeded = true };
            var result = await Container.Get<IBarcodeScanner>().ScanBarcodeAsync();
            if (!result.ScanCancelled)
            {
                if (string.IsNullOrEmpty(result.ScanResult))
                {
                    response.Succeeded = false;
                    response.Message = Strings.Format("T_ScanWasEmpty_BarcodeUi", SubjectForValidationFailMessage);
                }
                else
                {
                    // Surrounding whitespace from the scanner is trimmed before the value is
                    // stored and validated.
                    BarcodeEntryText = result.ScanResult.Trim();
                }
            }

            return response;


        }
    }
}
