/*
 * Adds an extension that encrypts a string and decrypts the result straight back.
 */
namespace SelveVia.Interfaces
{
    public static class IEncrypterExtensions
    {
        /// <summary>
        /// The result equals the input only if DecryptString undoes EncryptString for this
        /// encrypter.
        /// </summary>
        public static string RoundTrip(this IEncrypter encrypter, string decrypted)
        {
            string encoded = encrypter.EncryptString(decrypted);
            return encrypter.DecryptString(encoded);
        }
    }
}
