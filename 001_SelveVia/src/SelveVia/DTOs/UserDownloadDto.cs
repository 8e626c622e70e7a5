using SelveVia.Enums;

namespace SelveVia.DTOs
{
    /// <summary>
    /// A user of a company as the sync sends it.
    /// </summary>
    public class UserDownloadDto : UserDto
    {
        public int CompanyId { get; set; }

        public ServerUserRole Role { get; set; }
    }
}
