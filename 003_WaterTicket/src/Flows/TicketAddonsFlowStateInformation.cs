/*
 * Holds the ticket reference the add-ons flow is working on, as a single settable property that
 * shared code can read and replace.
 */
using SelveVia.Models;
using WaterTicket.Flows;
using SelveVia.Flows;
using WaterTicket.Managers;
using SelveVia.Managers;
using SelveVia.Pages;
using Xamarin.Forms;
using SelveVia.Printing;
using SelveVia.Interfaces;
using SelveVia.DataAccess;
using WaterTicket.Pages;
using SelveVia.Popups;
using WaterTicket.Printing;
using SelveVia.ErrorHandling;

namespace WaterTicket.Flows {
    public class TicketAddonsFlowStateInformation {
        public TicketReference CurrentTicket { get; set; }
    }
}
