/*
 * Holds the destination summary text, read once from the load request in the constructor; it adds
 * no validation rules.
 */
using SelveVia.ViewModels;
using SelveVia.Models;

namespace WaterTicket.ViewModels
{
    public class DestinationAgreeDisagreeViewModel : ViewModel
    {
        public string DestinationDisplay
        {
            get => Get<string>();
            set => Set(value);
        }

        public DestinationAgreeDisagreeViewModel(LoadRequestModel loadRequest)
        {
            // Computed once, so later changes to loadRequest do not update the shown text.
            DestinationDisplay = loadRequest.GetDestinationSummaryText();
        }

        protected override void AddValidationRules()
        {
        }
    }
}
