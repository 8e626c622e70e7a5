/*
 * Supplies a water ticket's submission screen title and details through delegates set in the
 * constructor. Once the ticket is sent, the details show a message built from the server's UTC
 * time in the last network response.
 */
using SelveVia.Models;
using SelveVia.ErrorHandling;

namespace SelveVia.ViewModels.DocumentSubmission
{
    public class WaterTicketSubmissionViewModel : DocumentSubmissionViewModel
    {
        public WaterTicketModel WaterTicket
        {
            get => (WaterTicketModel)BackingDocument;
            set => BackingDocument = value;
        }

        public WaterTicketSubmissionViewModel()
        {
            this.GetDocumentTitleFunc = () =>
            {
                if (this.WaterTicket?.IsSent == true)
                {
                    return "Water Ticket " + this.WaterTicket.SelveViaTicketNumber;
                }
                if (this.WaterTicket?.IsSent == false)
                {
                    return "Water Ticket";
                }
                else
                {
                    return "No delivery ticket";
                }
            };
            this.GetDocumentDetailsFunc = () =>
            {
                // Both checks are needed, since the .Value on the next line requires a server time
                // to exist.
                if (this.WaterTicket?.IsSent == true && this.GeneralNetworkResponse?.ServerDateTimeUtc != null)
                {
                    return TimeOffsetLogic.GetMessageForServerTime(GeneralNetworkResponse.ServerDateTimeUtc.Value);
                }
                else
                {
                    return null;
                }
            };
        }
    }
}
