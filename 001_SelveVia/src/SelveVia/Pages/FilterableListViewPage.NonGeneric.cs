/*
 * Non-generic abstract base for the filterable list page. Callers can clear its selection and use
 * its automation ids without knowing the cell type.
 */
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public abstract class FilterableListViewPage : FlowGridPageBase
    {
        public FilterableListViewPage(bool shouldScroll, bool createLayout = true)
            : base(shouldScroll, createLayout)
        {
        }

        public abstract void ClearSelection();

        public class Ids
        {
            public const string SearchBar = "SearchBar";
            public const string FilterableListSelectionView = "FilterableListSelectionView";
        }
    }
}
