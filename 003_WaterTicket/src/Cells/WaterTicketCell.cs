/*
 * Declares a ticket list cell that adds nothing to the four-text image cell.
 */
using SelveVia.Forms.Cells;
using SelveVia.Interfaces;
using SelveVia;
using SelveVia.Models;
using WaterTicket.DataAccess;
using WaterTicket.Models;
using WaterTicket.Converters;

namespace WaterTicket.Cells
{
    public class WaterTicketCell : FourTextImageCell
    {
    }
}
