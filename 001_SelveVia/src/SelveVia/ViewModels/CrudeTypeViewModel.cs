/*
 * Wraps one crude type for a two-line cell; the detail says whether the load request or the well
 * names it, the load request taking precedence.
 */
using SelveVia.Forms.Cells;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class CrudeTypeViewModel : ViewModel, ITwoTextViewModel
    {
        public CrudeTypeModel BackingData { get; set; }
        public string Title => BackingData.ToString();
        public bool IsWellCrudeType { get; set; }
        public bool IsSpecifiedByLoadRequest { get; set; }

        public string Detail => 
            IsSpecifiedByLoadRequest ? "This crude is specified by the load request" 
            : IsWellCrudeType ? "This is the crude type for this well" 
            : "";

        protected override void AddValidationRules()
        {
        }

    }
}
