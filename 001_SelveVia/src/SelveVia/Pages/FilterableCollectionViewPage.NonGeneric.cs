/*
 * Non-generic abstract base for the filterable collection page. Callers can clear its selection
 * and use the search bar id without knowing the item view type.
 */
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Pages
{
    public abstract class FilterableCollectionViewPage : FlowGridPageBase
    {
        public FilterableCollectionViewPage(bool shouldScroll, bool createLayout = true)
            : base(shouldScroll, createLayout)
        {
        }

        public abstract void ClearSelection();

        public class Ids
        {
            public const string SearchBar = "SearchBar";
        }
    }
}
