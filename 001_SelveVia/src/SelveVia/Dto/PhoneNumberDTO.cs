/*
 * Wraps a single phone number string as its own object.
 */
namespace SelveVia.Dto
{
    public class PhoneNumberDTO
    {
        public string PhoneNumber { get; set; }
    }
}
