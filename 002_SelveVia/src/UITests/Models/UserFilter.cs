/*
 * Links a user id to a filter id and a filter-type id.
 */
namespace SelveVia.UITests.Models
{
    public class UserFilter
    {
        public int UserId { get; set; }
        public int FilterId { get; set; }
        public int UserFilterTypeId { get; set; }
    }
}
