namespace SelveVia.Models
{
    /// <summary>
    /// This is locally stored information that describes a restriction placed on the lists of disagreements and supplemental fields after offloading a load
    /// - Used while editing fields after offloading the production
    /// - Not Used with a Legacy Marketer
    /// </summary>
    public class DispatchedLoadModel
    {
        /// <summary>
        /// All ids are nullable; null means there is no such link.
        /// </summary>
        public int? ServerKey { get; set; }

        public int? AssociatedLoadRequest { get; set; }

        public int? AssociatedGaugerTicket { get; set; }
    }
}
