/*
 * Extends the network response with login details: an API key, the user's names and phone number,
 * company name and id, user and role ids, and whether expense ticket activities are supported.
 */
namespace SelveVia.ErrorHandling
{
    public class LoginResponse : GeneralNetworkResponse
    {

        public string ApiKey { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CompanyName { get; set; }

        public int UserId { get; set; }

        public int CompanyId { get; set; }

        public int RoleId { get; set; }

        public string PhoneNumber { get; set; }

		public bool SupportsExpenseTicketActivities { get; set; }

	}

}
