/*
 * Produces encrypted header values with the container's encrypter: a fixed application id, the
 * logged-in user's API key, and that key joined with the current UTC time.
 */
using System;
using SelveVia;
using SelveVia.Interfaces;

namespace PumperMobile.Remote
{
    public class WebServiceHeadersPumper : IWebServiceHeaders
    {

        private IEncrypter Encrypter => Container.Get<IEncrypter>();

        public string Application => Encrypter.EncryptString("<application-id>");

        public string User
        {
            get
            {
                var user = Container.Get<IPasswordLoginManager>().ApiKey;

                return Encrypter.EncryptString(user);
            }
        }
        public string UserWithTime => Encrypter.EncryptString(UnencryptedUserWithTime);

        public string UnencryptedUserWithTime
        {
            get
            {
                var user = Container.Get<IPasswordLoginManager>().ApiKey;

                // Only this timed form rejects a null or empty key, by throwing.
                if (string.IsNullOrEmpty(user))
                {
                    throw new InvalidOperationException("No user is logged in");
                }

                // Built fresh on each read. For example, key k1 gives "k1|" followed by
                // DateTime.UtcNow.Ticks.
                return $"{user}|{DateTime.UtcNow.Ticks.ToString()}";
            }
        }
    }
}
