/*
 * Base login contract whose only member is the current UserBase user.
 */
using SelveVia.Models;

namespace SelveVia.Interfaces
{
    public interface ILoginManager
    {
        UserBase User { get; }
    }
}
