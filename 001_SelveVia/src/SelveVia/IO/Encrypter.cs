/*
 * Wraps one EncryptionManager per instance, passing SHA-1 hex hashing and Base64 string encryption
 * and decryption through to it.
 */
using System;
using SelveVia.Interfaces;

namespace SelveVia.IO
{
	public class Encrypter : IEncrypter
	{
		Encryption.EncryptionManager manager = new Encryption.EncryptionManager();

		public void SetValues(byte[] key, byte[] iv)
		{
			// The key is checked and assigned before the iv. A null iv therefore throws after the
			// new key is already in place.
			if (key != null)
			{
				manager.EncryptionKeyBytes = key;
			}
			else
			{
				throw new NullReferenceException("key");
			}
			if (iv != null)
			{
				manager.InitialVectorBytes = iv;
			}
			else
			{
				throw new NullReferenceException("iv");
			}
		}

		public string EncryptStringToSha1(string unencrypted)
		{
			return manager.EncryptToStringSha1(unencrypted);
		}

		public string EncryptString(string unencrypted)
		{
			return manager.EncryptString(unencrypted);
		}

		public string DecryptString(string encrypted)
		{
			return manager.DecryptString(encrypted);
		}
	}
}
