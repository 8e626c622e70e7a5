/*
 * Gives the water delivery ticket submission screen its title through delegates set in the
 * constructor. The title depends on whether the ticket was sent, and the details delegate supplies
 * nothing.
 */
using SelveVia.Models;
using SelveVia.ErrorHandling;

namespace SelveVia.ViewModels.DocumentSubmission
{
    public class WaterDeliveryTicketSubmissionViewModel : DocumentSubmissionViewModel
    {
        public WaterDeliveryTicket WaterDeliveryTicket
        {
            // Reading this property throws if BackingDocument holds a document of a different
            // type.
            get => (WaterDeliveryTicket)BackingDocument;
            set => BackingDocument = value;
        }

        public WaterDeliveryTicketSubmissionViewModel()
        {
            this.GetDocumentTitleFunc = () =>
            {
                if (this.WaterDeliveryTicket?.IsSent == true)
                {
                    return "Water Delivery Ticket " + this.WaterDeliveryTicket.SelveViaTicketNumber;
                }
                if (this.WaterDeliveryTicket?.IsSent == false)
                {
                    return "Water Delivery Ticket";
                }
                else
                {
                    return "No water delivery ticket";
                }
            };
            this.GetDocumentDetailsFunc = () =>
            {
                // Returns null rather than an empty string.
                return null;
            };
        }
    }
}
