/*
 * Reuses the barcode entry screen for typing a paper ticket number. The inherited rules are
 * cleared and replaced with three checks on BarcodeEntryText: at most 30 characters, not blank
 * when IsRequired is set, and letters or digits only. Each rule returns a localized message or
 * null, so several can fail for the same text. The next button reads Submit when the standalone
 * paper ticket UI is used and Next otherwise.
 */
using System;
using System.Linq;
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using Strings = SelveVia.Managers.Strings;

namespace SelveVia.ViewModels
{
    public class PaperTicketNumberEditViewModel : ScanBarcodeViewModel
    {
        private const int maxPaperTicketLength = 30;
        public TicketReference TicketReference { get; set; }

        public bool IsRequired
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool UseStandalonePaperTicketUi { get; set; }

        public override string BarcodeLabelText => Strings.Get("T_EnterPaperTicketLabel_PaperTicketNumberUi");
        public override string NextButtonText
        {
            get
            {
                if (UseStandalonePaperTicketUi)
                    return Managers.Strings.Get("T_Submit");
                else
                    return Managers.Strings.Get("T_Next");
            }
        }

        public override string SubjectForValidationFailMessage => Strings.Get("T_PaperTicketNumberPhrase_PaperTicketNumberUi");

        public PaperTicketNumberEditViewModel()
        {
            // Clears every rule already registered before adding these three, so only the paper
            // ticket checks apply to BarcodeEntryText.
            ClearRules();
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule(nameof(BarcodeEntryText), () =>
            {
                // A null entry makes the comparison false, so null passes this length check.
                if (BarcodeEntryText?.Length > maxPaperTicketLength)
                    return Strings.Format("T_PaperTicketNumberTooLong_PaperTicketNumberUi", maxPaperTicketLength);

                return null;
            });

            AddRule(nameof(BarcodeEntryText), () =>
            {
                // Whitespace-only text counts as missing, but only when the number is required.
                if(IsRequired && string.IsNullOrWhiteSpace(BarcodeEntryText))
                    return Strings.Get("T_PaperTicketNumberRequired_PaperTicketNumber");

                return null;
            });

            AddRule(nameof(BarcodeEntryText), () =>
            {
                // Null and empty strings pass because All is true on no characters. A space or
                // hyphen fails, while any Unicode letter or digit passes.
                if (BarcodeEntryText != null && BarcodeEntryText.All(x => Char.IsLetterOrDigit(x)) == false)
                {
                    return Strings.Get("T_PaperTicketNumberLettersNumbers_PaperTicketNumber");
                }

                return null;
            });
        }
    }
}
