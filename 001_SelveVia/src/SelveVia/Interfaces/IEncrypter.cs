namespace SelveVia.Interfaces
{
    /// <summary>
    /// For encrypting and decrypting sensitive info like user passwords
    /// </summary>
    public interface IEncrypter
    {
        /// <summary>
        /// Used when we don't need the strongest encryption for our use case, such as hashing info for sync comparison on slow connection
        /// </summary>
        string EncryptStringToSha1(string unencrypted);
        /// <summary>
        /// Encrypt a string when we need it to be really secure
        /// </summary>
        /// <param name="unencrypted">The string we want to have encrypted that we didn't encrypt at the UI step</param>
        /// <returns>An encrypted string with the text hidden</returns>
        string EncryptString(string unencrypted);
        /// <summary>
        /// For reading encrypted text from the database
        /// </summary>
        /// <param name="encrypted">Encrypted text we read from the database</param>
        /// <returns>The string in cleartext once more</returns>
        string DecryptString(string encrypted);
    }
}
