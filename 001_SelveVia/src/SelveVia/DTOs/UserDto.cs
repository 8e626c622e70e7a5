/*
 * A user's id, name and email; UserDownloadDto adds company and role.
 */
namespace SelveVia.DTOs
{
    public class UserDto
    {
        public int UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
    }
}
