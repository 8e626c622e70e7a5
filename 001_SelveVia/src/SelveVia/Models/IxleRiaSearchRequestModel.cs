/*
 * Plain data holder for four string search values: two bill-of-lading numbers, a ticket number and
 * an order number.
 */
namespace SelveVia.Models
{
    public class IxleRiaSearchRequestModel
    {
        public string SelveViaBillOfLadingNumber { get; set; }

        public string SelveViaTicketNumber { get; set; }

        public string TruckingCompanyBillOfLadingNumber { get; set; }

        public string OrderNumber { get; set; }
    }
}
