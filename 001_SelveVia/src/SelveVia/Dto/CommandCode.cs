/*
 * Values are implicit, 0 to 3; Invalid is zero and the default.
 */
namespace SelveVia.Dto
{
    public enum CommandCode
    {
        Invalid,
        NoAction,
        RestrictSubmission,
        VersionNotFound
    }
}
