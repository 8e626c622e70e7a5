/*
 * Holds registration details; each string starts empty rather than null, so an unset field
 * serializes as an empty string.
 */
namespace SelveVia.Dto
{
    public class RegisterDTO
    {
        public string AuthCode { get; set; } = "";

        public string Email { get; set; } = "";

        public string FirstName { get; set; } = "";

        public string LastName { get; set; } = "";

        public string Pin { get; set; } = "";

        public string PhoneNumber { get; set; } = "";
    }
}
