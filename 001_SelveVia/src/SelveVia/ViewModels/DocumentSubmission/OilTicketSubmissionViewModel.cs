/*
 * Builds the submission screen title for an oil ticket from a prefix chosen by its measurement
 * method, followed by its ticket number when it has one. The title and details delegates are set
 * in the constructor and read the ticket from BackingDocument each time they run. Details are
 * always empty.
 */
using System;
using SelveVia.Models;

namespace SelveVia.ViewModels.DocumentSubmission
{
    public class OilTicketSubmissionViewModel : DocumentSubmissionViewModel
    {
        public TicketBase OilTicket
        {
            // The cast accepts any TicketBase document, and throws if BackingDocument holds
            // another type.
            get => (TicketBase)BackingDocument;
            set => BackingDocument = value;
        }

        public OilTicketSubmissionViewModel()
        {
            GetDocumentTitleFunc = () =>
            {
                if (OilTicket == null)
                {
                    return "No ticket";
                }

                // Lease meter and truck meter get their own prefixes; every other measurement
                // method reads as a ixleria.
                string oilPrefix = (OilTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.LeaseMeter ? "Metered Ticket" :
                    (OilTicket.IxleRiaMeasurementMethod == IxleRiaMeasurementMethod.TruckMeter ? "Truck Meter Ticket" : "IxleRia"));

                // Example: a truck meter ticket numbered 42 yields "Truck Meter Ticket 42"; with
                // no usable number only the prefix is returned.
                if (OilTicket != null && !OilTicket.SelveViaTicketNumber.IsNullOrWhiteSpace())
                {
                    return oilPrefix + " " + OilTicket.SelveViaTicketNumber;
                }
                else
                {
                    return oilPrefix;
                }
            };
            GetDocumentDetailsFunc = () =>
            {
                return "";
            };
        }
    }
}
