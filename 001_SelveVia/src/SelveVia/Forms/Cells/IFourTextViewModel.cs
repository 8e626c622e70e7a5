using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    /// <summary>
    /// AutomationId isn't a property of a ListItem in Xamarin, so you'll have to put the logic in your ViewModel in the UI or however you decide to pass it to your ListItem
    /// </summary>
    public interface IFourTextViewModel
    {
        /// <summary>
        /// Four text slots laid out as a two by two grid in the cell.
        /// </summary>
        string TopLeftText { get; }
        string BottomLeftText { get; }
        string TopRightText { get; }
        string BottomRightText { get; }
        string AutomationId { get; }
        /// <summary>
        /// Column widths let each list size the grid differently without a new cell type.
        /// </summary>
        GridLength FirstTextColumnWidth { get; }
        GridLength SecondTextColumnWidth { get; }
    }
}
