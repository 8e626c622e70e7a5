/*
 * Shows a filterable list of two-text cells, passing true to the base constructor.
 */
using SelveVia.Forms.Cells;

namespace SelveVia.Pages
{
    public class MeterListPage : FilterableListViewPage<TwoTextCell>
    {
        public MeterListPage()
            : base(true)
        {

        }
    }
}
