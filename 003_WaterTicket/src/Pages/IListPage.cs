/*
 * Declares a page contract that exposes its selected item as an untyped object.
 */
namespace WaterTicket.Pages
{
    public interface IListPage
    {
        object SelectedItem { get; }
    }
}
