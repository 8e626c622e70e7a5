/*
 * Filterable list page of basic text cells with no members of its own; it passes true to the base
 * constructor.
 */
using SelveVia.Forms.Cells;
using SelveVia.ViewModels;
using SelveVia.Pages;
using WaterTicket.ViewModels;

namespace WaterTicket.Pages
{
    public class PrimaryTruckingCompanyListPage : FilterableListViewPage<BasicTextCell>
    {
        public PrimaryTruckingCompanyListPage() : base(true)
        {
        }
    }
}
