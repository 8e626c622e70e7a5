/*
 * Company kinds; Undefined is 0, so an unset field reads as Undefined.
 */
namespace SelveVia.Models
{
    public enum CompanyType
    {
        Undefined = 0,
        Producer = 1,
        Marketer = 2,
        Trucking = 3,
    }
}
