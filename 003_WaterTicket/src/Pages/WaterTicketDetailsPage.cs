using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Pages;

namespace WaterTicket.Pages
{
    /// <summary>
    /// Details of a water ticket, opened from the ticket list and shown by the ticket flows (the
    /// review before the PIN, the ticket after sending): the tables of its split, its images and
    /// printing. No cell is editable here, so a touch on a cell does nothing and the cells to
    /// disable (taken as the editing pages take them) leave nothing to disable.
    /// </summary>
    public class WaterTicketDetailsPage : TicketEditDetailsPageBase
    {
        public WaterTicketDetailsPage(List<string> cellsToDisable)
        {
            cellClickActions = new Dictionary<string, Func<Task>>();
        }
    }
}
