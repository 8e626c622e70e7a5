/*
 * Exposes four read-only header strings, two of which pair the user with a time.
 */
namespace SelveVia.Interfaces
{
    public interface IWebServiceHeaders
    {
        string Application { get; }
        string User { get; }
        string UserWithTime { get; }
        string UnencryptedUserWithTime { get; }
    }
}
