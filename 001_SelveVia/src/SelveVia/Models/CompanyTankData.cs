/*
 * Pairs a company id with the purchaser tank number that company uses.
 */
namespace SelveVia.Models
{
    public class CompanyTankData
    {
        public int CompanyId { get; set; }

        public string PurchaserTankNumber { get; set; }
    }
}
