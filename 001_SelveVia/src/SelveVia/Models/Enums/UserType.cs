/*
 * Kinds of user account; Production is 0, so an unset field reads as Production.
 */
namespace SelveVia.Models.Enums
{
    public enum UserType
    { 
        Production = 0,
        Debug = 1,
        Staging = 2,
        Trucker = 3,
    }
}
