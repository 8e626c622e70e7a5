/*
 * Extends UserDto with the access key, PIN, active and signature flags, as public fields.
 */
using SelveVia.DTOs;

namespace SelveVia.Dto
{
    public class TruckingUserDTO : UserDto
    {
        public string AccessKey = "";
        public string Pin = "";
        public bool IsActive = true;
        public bool HasSignature;
    }
}
