namespace SelveVia.Flows
{
    /// <summary>
    /// Indicate the page you want to go to when auto-advancing during an edit while skipping
    /// pages that don't need editing for one reason or another.
    /// </summary>
    public enum EditHeightFlowPage
    {
        /// <summary>
        /// Implicit numbers from 0 in declared order.
        /// </summary>
        OpeningHeight,
        OpeningColorCut,
        ClosingHeight,
        ClosingColorCut
    }
}
