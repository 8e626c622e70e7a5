/*
 * Backs the page shown after a water ticket is created, supplying localized texts for its add
 * delivery ticket and add delivery comment buttons. The ticket text depends on whether
 * MainWaterTicket already has delivery tickets. The comment text follows
 * AlreadyHasDeliveryComments, which is kept in the base class's named storage.
 */
using System.Linq;
using Newtonsoft.Json;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels.DocumentSubmission
{
    public class WaterTicketSubmissionPageViewModel : MultipleDocumentSubmissionViewModel
    {
        public WaterTicketModel MainWaterTicket { get; set; }

        public bool AlreadyHasDeliveryComments
        {
            get => Get<bool>(nameof(AlreadyHasDeliveryComments));
            set => Set(value, nameof(AlreadyHasDeliveryComments));
        }

        public string AddDeliveryTicketButtonText
        {
            get
            {
                // A null ticket, null list, or empty list gives false through ?? false, so the
                // first-ticket text is shown.
                if (MainWaterTicket?.DeliveryTickets?.Any() ?? false)
                {
                    return Strings.Get("T_AddAnotherDeliveryTicket_AfterTicketCreationPage");
                }
                else
                {
                    return Strings.Get("T_AddDeliveryTicket_AfterTicketCreationPage");
                }
            }
        }

        /// <summary>
        /// DependsOn ties this text to AlreadyHasDeliveryComments, because it is computed from that
        /// flag.
        /// </summary>
        [DependsOn(nameof(AlreadyHasDeliveryComments))]
        public string AddDeliveryCommentButtonText
        {
            get
            {
                if (AlreadyHasDeliveryComments)
                {
                    return Strings.Get("T_AddAnotherDeliveryComment_AfterTicketCreationPage");
                }
                else
                {
                    return Strings.Get("T_AddDeliveryComment_AfterTicketCreationPage");
                }
            }
        }
    }
}
