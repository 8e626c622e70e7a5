/*
 * A filterable list page of WaterTicketTankCell rows that gets a back button when it is
 * constructed.
 */
using SelveVia.Cells;
using SelveVia.Managers;
using SelveVia.Pages;
using SelveVia.Models;
using WaterTicket.Cells;
using WaterTicket.Models;

namespace WaterTicket.Pages
{
    public class TankListPageWater : FilterableListViewPage<WaterTicketTankCell>
    {
        public TankListPageWater() : base(true)
        {
            AddBackButton();
        }
    }
}
