/*
 * Joins one DeliveryLocationAccountOf row, by id, to a company it is shared to.
 */
namespace SelveVia.UITests.Models
{
    public class DeliveryLocationAccountOfSharing
    {
        public int Id { get; set; }

        public int DeliveryLocationAccountOfId { get; set; }

        public int SharedToCompanyId { get; set; }
    }
}
