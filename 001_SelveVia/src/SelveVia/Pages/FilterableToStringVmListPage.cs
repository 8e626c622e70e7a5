/*
 * Filterable list page of BasicTextCell rows, built with its layout and a back button as soon as
 * it is constructed.
 */
using SelveVia.Forms.Cells;
using SelveVia.ViewModels;

namespace SelveVia.Pages
{
    public class FilterableToStringVmListPage : FilterableListViewPage<BasicTextCell>
    {
        public FilterableToStringVmListPage() 
            : base(true)
        {
            AddBackButton();
        }
    }
}
