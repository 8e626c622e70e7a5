/*
 * Gives the delivery ticket submission screen its title by setting the base view model's title and
 * details delegates in the constructor. Both delegates read the ticket through BackingDocument
 * each time they run, so they follow whatever document is current.
 */
using SelveVia.Models;

namespace SelveVia.ViewModels.DocumentSubmission
{
    public class DeliveryTicketSubmissionViewModel : DocumentSubmissionViewModel
    {
        public DeliveryTicketModel DeliveryTicket
        {
            // A BackingDocument of any other type makes this cast throw when the property is read.
            get => (DeliveryTicketModel)BackingDocument;
            set => BackingDocument = value;
        }

        public DeliveryTicketSubmissionViewModel()
        {
            GetDocumentTitleFunc = () =>
            {
                if (DeliveryTicket?.IsSent == true)
                {
                    return "Delivery Ticket " + DeliveryTicket.SelveViaTicketNumber;
                }
                if (DeliveryTicket?.IsSent == false)
                {
                    return "Delivery Ticket";
                }
                else
                {
                    return "No delivery ticket";
                }
            };
            GetDocumentDetailsFunc = () =>
            {
                return "";
            };
        }
    }
}
