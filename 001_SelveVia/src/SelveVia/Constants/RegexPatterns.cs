/*
 * Holds an email address pattern that is marked obsolete, so any use is flagged and points callers
 * to IsValidEmail.
 */
namespace SelveVia.Constants
{
    public static class RegexPatterns
    {
        [System.Obsolete("Don't use this anymore, use YourString.IsValidEmail as this is much simpler to understand as explained above")]
        public const string EmailAddress = @"^(([A-Za-z0-9]+_+)|([A-Za-z0-9]+\-+)|([A-Za-z0-9]+\.+)|([A-Za-z0-9]+\++))*[A-Za-z0-9_]+@(([A-Za-z0-9]+\-+)|([A-Za-z0-9]+\.))*[A-Za-z0-9]{1,63}\.([a-zA-Z][^_\W]{0}){2,6}$";

    }
}
