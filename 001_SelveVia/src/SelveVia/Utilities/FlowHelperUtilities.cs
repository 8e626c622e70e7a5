using SelveVia.Models;

namespace SelveVia.Utilities
{
    /// <summary>
    /// State that a ticket flow shares with the flows and pages it starts.
    /// </summary>
    public static class FlowHelperUtilities
    {
        /// <summary>
        /// The configuration of the water ticket being created. The new ticket flow sets it when
        /// the configuration is chosen; null before that.
        /// </summary>
        public static ExpenseTicketConfiguration CurrentConfiguration { get; set; }
    }
}
