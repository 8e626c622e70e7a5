/*
 * Chooses between the current user alone and all users, with CurrentUser as the implicit 0.
 */
namespace SelveVia.Models.Enums
{
    public enum CurrentUserOrAll
    {
        CurrentUser,
        All,
    }
}
