/*
 * Groups a parent split ticket row with its child rows. Validation requires only the parent; a
 * null or empty child list still passes.
 */
using System.Collections.Generic;
using SelveVia.ErrorHandling;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
    public class SplitTicketVmListViewModel : ViewModel
    {
        public SplitTicketViewModel ParentSplitTicketViewModel { get; set; }
        public List<SplitTicketViewModel> ChildSplitTicketViewModels { get; set; }

        public override GeneralResponse Validate()
        {
            var response = base.Validate();
            // The message uses nameof, so it reads "Cannot have a SplitTicketViewModelList without
            // a parent split ticket".
            if (ParentSplitTicketViewModel == null)
            {
                response.Succeeded = false;
                response.Message = $"Cannot have a {nameof(SplitTicketViewModel)}List without a parent split ticket";
            }

            return response;
        }

        protected override void AddValidationRules() { }
    }
}
