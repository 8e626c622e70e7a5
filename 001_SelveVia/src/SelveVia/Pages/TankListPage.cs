/*
 * Filterable list of two-text cells with a back button.
 */
using SelveVia.Forms.Cells;

namespace SelveVia.Pages
{
    public class TankListPage : FilterableListViewPage<TwoTextCell>
    {
        public TankListPage() : base(true)
        {
            AddBackButton();
        }
    }
}
