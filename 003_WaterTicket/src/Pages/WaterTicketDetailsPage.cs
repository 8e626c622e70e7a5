using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Pages;

namespace WaterTicket.Pages
{
    /// <summary>
    /// Details of a saved water ticket, opened from the ticket list: the tables of its split, its
    /// images and printing. No cell is editable here, so the cells to disable (taken as the editing
    /// pages take them) leave nothing to disable.
    /// </summary>
    public class WaterTicketDetailsPage : TicketEditDetailsPageBase
    {
        public WaterTicketDetailsPage(List<string> cellsToDisable)
        {
            cellClickActions = new Dictionary<string, Func<Task>>();
        }
    }
}
