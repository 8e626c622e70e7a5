using SelveVia.Enums;
using SelveVia.Managers;

namespace SelveVia.ViewModels
{
    public class WaterTicketDetailsPageViewModel : TicketEditDetailsViewModelBase
    {
        /// <summary>
        /// Used to determine the load / disposal status when we
        /// are tring to display the Agree / Disagree screen
        /// </summary>
        public DestinationAgreementStatus DestinationAgreementStatus
        {
            get { return Get<DestinationAgreementStatus>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Controls whether or not the Agree/Disagree button and
        /// corresponding SelectDestinationAgreementType form is visible
        /// </summary>
        [DependsOn(nameof(DestinationAgreementStatus))]
        public bool IsAgreeDisagreeVisible => DestinationAgreementStatus == DestinationAgreementStatus.Neither;
    }
}
