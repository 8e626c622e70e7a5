/*
 * Links a delivery location to an account-of company, with sharing and enabled flags, a free-text
 * reference and an optional virtual facility account id.
 */
namespace SelveVia.UITests.Models
{
    public class DeliveryLocationAccountOf
    {
        public int Id { get; set; }

        public int DeliveryLocationId { get; set; }

        public int AccountOfCompanyId { get; set; }

        public bool ShareFullTicketDetails { get; set; }

        public bool IsEnabled { get; set; }

        public string ReferenceValue { get; set; }

        public int? VirtualNonLeaseFacilityAccountId { get; set; }
    }
}
