/*
 * Plain settable data model of a company for UI tests, holding its id, name, type id, short code
 * and two activity support flags.
 */
namespace SelveVia.UITests.Models
{
    public class Company
    {
		

        public int CompanyId { get; set; }
        

        public string CompanyName { get; set; }
        

        public int CompanyTypeId { get; set; }
        

        public string ShortCode { get; set; }
        

        public bool SupportsExpenseTicketActivities { get; set; }
        

        public bool SupportsSalesTicketActivities { get; set; }
    }
}
