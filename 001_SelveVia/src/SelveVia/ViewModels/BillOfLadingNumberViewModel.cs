/*
 * Bill of lading entry: swaps the barcode rules for a required-and-length rule and can prefill the
 * entry from a parent bill of lading.
 */
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class BillOfLadingNumberViewModel : BarcodeViewModel
    {
        public bool IsRequired
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string ParentBillOfLading
        {
            get { return Get<string>(); }
            set
            {
                // Only an actual change copies the parent's number into EnteredText, overwriting
                // typed text.
                if (Set(value))
                {
                    EnteredText = value;
                }
            }
        }

        [DependsOn(nameof(IsRequired))]
        public override string PlaceholderText
        {
            get { return (IsRequired == false) ? Strings.Get("T_Optional") : null; }
        }

        [DependsOn(nameof(ParentBillOfLading))]
        public bool ShouldShowMessageAboutParent => !string.IsNullOrEmpty(ParentBillOfLading);

        public BillOfLadingNumberViewModel()
        {
            IsRequired = true;
            AddValidationRules();
        }

        /// <summary>
        /// The base constructor already dispatches to this override, so it runs twice per instance;
        /// ClearRules first keeps the calls from stacking.
        /// </summary>
        protected override void AddValidationRules()
        {
            ClearRules();
            AddRule(nameof(EnteredText), () =>
            {
                if (IsRequired && string.IsNullOrWhiteSpace(EnteredText))
                {
                    return Strings.Get("T_BillOfLadingRequired_BillOfLading");
                }
                else if (EnteredText?.Length > 20)
                {
                    return Strings.Format("T_BillOfLadingTooLong_BillOfLading", 20);
                }
                else
                {
                    return null;
                }
            });
        }
    }
}
