/*
 * Snapshots a destination's description, facility operator and account into plain string
 * properties for display. There are no validation rules.
 */
using SelveVia.Models;
using SelveVia.ViewModels;

namespace IxleRia.ViewModels
{
    public class IxleRiaDestinationAgreeDisagreeViewModel : ViewModel
    {
        public string DestinationDescription { get; set; }
        public string FacilityOperator { get; set; }
        public string AccountOf { get; set; }

        /// <summary>
        /// The values are read once here, so later changes to the destination do not show up in
        /// this view model.
        /// </summary>
        public IxleRiaDestinationAgreeDisagreeViewModel(Destination destination) : base()
        {
            DestinationDescription = destination.DestinationDesc;
            FacilityOperator = destination.FacilityOperator;
            AccountOf = destination.Account;
        }

        protected override void AddValidationRules() { }
    }
}
