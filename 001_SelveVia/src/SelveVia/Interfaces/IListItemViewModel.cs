namespace SelveVia.Interfaces
{
    /// <summary>
    /// Only used for automated tests on a UI test server
    /// </summary>
    public interface IListItemViewModel
    {
        /// <summary>
        /// Title, detail and ID give UI tests stable values to look up list items.
        /// </summary>
        string Title { get; }
        string Detail { get; }
        int ID { get; }
    }
}
