/*
 * Checks that CompanyDeviceEncrypter's output does not contain the plaintext and decrypts back to
 * it. An EncryptionManager with a different 16-character key and vector must not return the same
 * text; ThrowsAny wraps the Equal, so a decrypt error and a mismatch both pass. A short key must
 * be refused when it is assigned.
 */
using System;
using SelveVia.Encryption;
using WaterTicket.Shared.Managers;
using Xunit;

namespace WaterTicket.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void TheAppsEncrypterRoundTripsTextAndAnotherKeyCannotReadIt()
        {
            var encrypter = new CompanyDeviceEncrypter();
            string secret = "{\"Users\":[{\"Pin\":\"1234\"}]}";
            string cipher = encrypter.EncryptString(secret);

            Assert.DoesNotContain("1234", cipher);
            Assert.Equal(secret, encrypter.DecryptString(cipher));

            var other = new EncryptionManager { EncryptionKey = "0123456789abcdef", InitialVector = "fedcba9876543210" };
            Assert.ThrowsAny<Exception>(() => Assert.Equal(secret, other.DecryptString(cipher)));
        }

        [Fact]
        public void AKeyOfTheWrongLengthIsRefused()
        {
            var manager = new EncryptionManager();
            Assert.ThrowsAny<Exception>(() => manager.EncryptionKey = "short");
        }
    }
}
