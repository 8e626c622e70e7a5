/*
 * Pairs a company id with the purchaser lease number that company uses.
 */
namespace SelveVia.Models
{
    public class CompanyWellData
    {
        public int CompanyId { get; set; }

        public string PurchaserLeaseNumber { get; set; }
    }
}
