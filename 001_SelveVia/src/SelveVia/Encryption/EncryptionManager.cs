using System;
using System.Linq;
using System.Text;

namespace SelveVia.Encryption
{
	/// <summary>
	/// AES (Rijndael with its default 128-bit block) using one key and IV per instance. Both are
	/// held as byte arrays, and the string setters fill them from 16-character strings.
	/// </summary>
	public class EncryptionManager : Interfaces.IEncrypter
	{
		private string mInitVectorAsString;
		private byte[] InitVector = new byte[16];
		private string mKeyAsString;
		private byte[] Key = new byte[16];

		/// <summary>
		/// Only 16-character strings are accepted. Each char is cast to a byte, so only its low 8
		/// bits survive, and two keys that differ only above 0xFF produce the same bytes.
		/// </summary>
		public string EncryptionKey { private get { return mKeyAsString; } set { if (IsValidKeyOrVector(value)) { mKeyAsString = value; AssignByteArrayFromString(mKeyAsString, Key); } else { throw new Exception("Invalid encryption key: " + value); } } }
		/// <summary>
		/// Stores the caller's array itself with no length check. Later changes the caller makes to
		/// that array affect this instance, and the string kept by EncryptionKey is left unchanged.
		/// </summary>
		public byte[] EncryptionKeyBytes { set { this.Key = value; } }

		public string InitialVector { private get { return this.mInitVectorAsString; } set { if (IsValidKeyOrVector(value)) { this.mInitVectorAsString = value; AssignByteArrayFromString(mInitVectorAsString, InitVector); } else { throw new Exception("Invalid encryption key: " + value); } } }
		public byte[] InitialVectorBytes { set { this.InitVector = value; } }

		/// <summary>
		/// Both values go through the validating setters, so the key and IV arrays are filled
		/// before any encrypt or decrypt call.
		/// </summary>
		public EncryptionManager()
		{
			this.InitialVector = "123456789ABCDEF+";
			this.EncryptionKey = "KEY_PLACEHOLDER!";
		}

		/// <summary>
		/// Writes into the existing array in place. The string must be no longer than the array,
		/// which the 16-character check ensures for the 16-byte arrays.
		/// </summary>
		void AssignByteArrayFromString(string value, byte[] byteArray)
		{
			for (int i = 0; i < value.Length; i++)
			{
				byteArray[i] = (byte)value[i];
			}
		}

		public string DecryptStringFromBytes_AES(byte[] cipherText)
		{
			// Declare the string used to hold
			// the decrypted text.

			// Create an RijndaelManaged object
			// with the specified key and IV.
			

			System.IO.MemoryStream msDecrypt = null;
			System.Security.Cryptography.CryptoStream csDecrypt = null;
			System.IO.StreamReader reader = null;
			System.Security.Cryptography.RijndaelManaged aesAlg = null;
			string plaintext = null;

			try
			{
				aesAlg = new System.Security.Cryptography.RijndaelManaged();
				aesAlg.Key = Key;
				aesAlg.IV = InitVector;
				// With no padding, the cipher text length must be a multiple of 16 bytes or the
				// transform throws.
				aesAlg.Padding = System.Security.Cryptography.PaddingMode.None;

				// until it' forced to work otherwise, this decryption class must not add
				// any kind of padding, no matter how practical tht would be, it conflicts with the
				// encryption formatter requirements on mobile devices (regardless of language) so
				// set it to none

				// Create the streams used for
				// decryption.
				msDecrypt = new System.IO.MemoryStream(cipherText);
				// Create a decrytor to perform the stream transform.
				using (System.Security.Cryptography.ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
				{
					csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);
					reader = new System.IO.StreamReader(csDecrypt, System.Text.Encoding.UTF8);
					// Decoded as UTF-8; any filler bytes the sender added before encrypting remain
					// in the returned string.
					plaintext = reader.ReadToEnd();
				}
			}
			finally
			{
				// Clean things up.

				// Close the streams.
				if (reader != null)
					reader.Close();
				if (csDecrypt != null)
					csDecrypt.Close();
				if (msDecrypt != null)
					msDecrypt.Close();

				// Clear the RijndaelManaged object.
				if (aesAlg != null)
					aesAlg.Clear();
			}

			// Return the decrypted bytes from the memory stream.
			return plaintext;
		}

		/// <summary>
		/// Lowercase hex SHA-1, always 40 characters. Encoding.Default depends on the runtime and
		/// platform, so non-ASCII input can hash differently between them.
		/// </summary>
		public string EncryptStringToSha1(string whatToEncrypt)
		{
			var crypt = System.Security.Cryptography.SHA1.Create();
			var hash = crypt.ComputeHash(System.Text.Encoding.Default.GetBytes(whatToEncrypt));
			var sBuilder = new System.Text.StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < hash.Length; i++)
			{
				sBuilder.AppendFormat("{0:x2}", hash[i]);
			}
			crypt.Clear();

			// Return the hexadecimal string.
			return sBuilder.ToString();
		}

		public byte[] EncryptToBytes(string stringToEncrypt)
		{
			byte[] bytesToEncrypt = System.Text.Encoding.UTF8.GetBytes(stringToEncrypt);
			return this.EncryptToBytes(bytesToEncrypt);
		}

		public byte[] EncryptToBytes(byte[] plainText)
		{
			// An empty array is rejected with the same exception as null.
			if (plainText == null || plainText.Length <= 0)
				throw new ArgumentNullException("plainText");
			System.IO.MemoryStream msEncrypt = null;
			System.Security.Cryptography.CryptoStream csEncrypt = null;
			System.Security.Cryptography.RijndaelManaged aesAlg = null;
			byte[] encrypted = null;

			try
			{
				// Create a RijndaelManaged object
				// with the specified key and IV.
				aesAlg = new System.Security.Cryptography.RijndaelManaged();
				aesAlg.Key = Key;
				aesAlg.IV = InitVector;

				// Create the streams used for encryption.
				msEncrypt = new System.IO.MemoryStream();
				// Create an encryptor to perform the stream transform.
				using (System.Security.Cryptography.ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
				{
					csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

					//Write all data to the stream.
					csEncrypt.Write(plainText, 0, plainText.Length);

					// One zero byte follows the data before the default PKCS7 padding. For
					// example, 15 input bytes become 16, and padding then adds a full block,
					// giving 32.
					csEncrypt.WriteByte((byte)00000000);
					csEncrypt.Flush();
					encrypted = msEncrypt.ToArray();
				}

			}
			finally
			{
				// Clean things up.

				// Close the streams.
				if (csEncrypt != null)
					csEncrypt.Close();
				if (msEncrypt != null)
					msEncrypt.Close();

				// Clear the RijndaelManaged object.
				if (aesAlg != null)
					aesAlg.Clear();
			}

			// Return the encrypted bytes from the memory stream.
			return encrypted;
		}

		/// <summary>
		/// WriteAllBytes replaces any existing file at that path.
		/// </summary>
		public void EncryptAndSave(byte[] whatToEncrypt, string whereToSave)
		{
			byte[] encryptedBytes = this.EncryptToBytes(whatToEncrypt);
			System.IO.File.WriteAllBytes(whereToSave, encryptedBytes);
		}

		public string EncryptToStringSha1(string whatToEncrypt)
		{
			var crypt = System.Security.Cryptography.SHA1.Create();
			var hash = crypt.ComputeHash(System.Text.Encoding.Default.GetBytes(whatToEncrypt));
			var sBuilder = new System.Text.StringBuilder();

			// Loop through each byte of the hashed data 
			// and format each one as a hexadecimal string.
			for (int i = 0; i < hash.Length; i++)
			{
				sBuilder.AppendFormat("{0:x2}", hash[i]);
			}
			crypt.Clear();

			// Return the hexadecimal string.
			return sBuilder.ToString();
		}

		/// <summary>
		/// The StreamWriter writes UTF-8 without a BOM, the default padding applies, and the result
		/// is returned as Base64.
		/// </summary>
		public string EncryptString(string unencrypted)
		{
			var crypto = new System.Security.Cryptography.RijndaelManaged();

			crypto.Key = Key; crypto.IV = InitVector;
			var encrypted = new System.IO.MemoryStream();
			using (var encryptor = crypto.CreateEncryptor(Key, InitVector))
			using (var cryptoStream = new System.Security.Cryptography.CryptoStream(encrypted, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
			using (var binaryWriter = new System.IO.StreamWriter(cryptoStream))
			{
				binaryWriter.Write(unencrypted);
				binaryWriter.Flush();
			}

			// Read after the using blocks end, because disposing the CryptoStream writes the final
			// padded block. MemoryStream.ToArray still works after the stream is closed.
			var result = System.Convert.ToBase64String(encrypted.ToArray());
			encrypted.Close();
			crypto.Clear();
			return result;
		}

		/// <summary>
		/// Expects Base64 produced by EncryptString with the same key and IV. Malformed Base64
		/// throws FormatException.
		/// </summary>
		public string DecryptString(string encryptedString)
		{
			var decrypted = string.Empty;
			var crypto = new System.Security.Cryptography.RijndaelManaged();
			crypto.Key = Key; crypto.IV = InitVector;

			using (var decryptor = crypto.CreateDecryptor(crypto.Key, crypto.IV))
			using (var memoryStream = new System.IO.MemoryStream(System.Convert.FromBase64String(encryptedString)))
			using (var cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
			using (var binaryReader = new System.IO.StreamReader(cryptoStream))
			{
				decrypted = binaryReader.ReadToEnd();
			}

			crypto.Clear();
			return decrypted;
		}

		/// <summary>
		/// Length is counted in chars, and null is rejected.
		/// </summary>
		private bool IsValidKeyOrVector(string value)
		{
			if (value != null)
			{
				if (value.Length == 16) { return true; } else { return false; }
			}
			else { return false; }
		}
	}
}
