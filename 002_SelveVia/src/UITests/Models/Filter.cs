/*
 * Ties a filter id to a company, a filter type id and an entity id.
 */
namespace SelveVia.UITests.Models
{
    public class Filter
    {
        #region Properties

        public int FilterId { get; set; }

        public int CompanyId { get; set; }

        public int FilterTypeId { get; set; }

        public int EntityId { get; set; }

        #endregion
    }
}
