/*
 * Holds the string identifier constant for a filterable list's search bar.
 */
namespace SelveVia.Forms.Views
{
    public static class FilterableListSelectionViewIds
    {
        public const string SearchBar = "SearchBar";        
    }
}
