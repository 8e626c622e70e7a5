/*
 * Holds an auth code and device name, both defaulting to empty.
 */
namespace SelveVia.Dto
{
    public class RegisterMultiDTO
    {
        public string AuthCode { get; set; } = "";

        public string DeviceName { get; set; } = "";
    }
}
