/*
 * Protects strings with DataProtector in the machine store, using a fixed 32-byte entropy array,
 * and carries the ciphertext as Base64 text. The string overloads wrap the byte overloads, convert
 * between UTF-8 and bytes, and turn any exception into a logged null; the byte overloads let
 * exceptions propagate. CompareKeys compares the decoded bytes of two Base64 keys, and
 * GenerateRandomKey returns 32 random bytes as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GARLAVEX.Platform
{
	public class EncryptDecrypt
	{
		/// <summary>
		/// Shared by all instances and created on first use in GenerateRandomKey.
		/// </summary>
		private static RandomNumberGenerator randomGenerator = null;
		/// <summary>
		/// Length of both the entropy array and the generated keys.
		/// </summary>
		private const int iPublicKeyLength = 32;

		public EncryptDecrypt()
		{
		}

		private byte[] GetCipherCodes()
		{
			// Returns the same bytes on every call. Encryption and decryption must use identical
			// entropy, so changing this loop makes every value stored earlier undecryptable.
			byte[] Codes = new byte[iPublicKeyLength];

			for (int i=0; i<iPublicKeyLength; i++)
			{
				if (i < 16)
					Codes[i] = (byte)((133 + i));
				else
					Codes[i] = (byte)((103 - i));
			}
			return Codes;
		}

		public byte[] KeyToBytes(string key)
		{
			// Throws FormatException on text that is not valid Base64; the string DecryptData
			// catches it, but CompareKeys does not.
			byte[] bytes = System.Convert.FromBase64String(key);
			return bytes;
		}

		public string BytesToKey(byte[] rgb)
		{
			string key = System.Convert.ToBase64String(rgb);
			return key;
		}
	
		public string EncryptData(string strDecrypted)
		{
			// return value
			string ret = null;
			try
			{
				// Null and empty input both give null, since an empty string yields zero bytes.
				if (strDecrypted != null)
				{
					byte[] cipher = System.Text.Encoding.UTF8.GetBytes(strDecrypted);
					if (cipher != null && cipher.Length > 0)
					{
						ret = EncryptData(cipher);
					}
				}
			}
			catch (Exception e)
			{
				string strMsg = String.Format("Data Encryption Failed!");
				Logger.LogError(Logger.Logs.Data, "EncryptDecrypt.EncryptData()", strMsg, this, e);
				ret = null;
			}
			return ret;
		}

		public string EncryptData(byte[] rgbOriginal)
		{
			if (rgbOriginal == null)
				return null;

			// create encryption class
			DataProtector DP = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
			byte[] entropy = GetCipherCodes();
			byte[] cipher = DP.Encrypt(rgbOriginal, entropy);
			string szCipher = BytesToKey(cipher);
			return szCipher;
		}

		public string DecryptData(string strEncrypted)
		{
			// return value
			string ret = null;
			try
			{
				if (strEncrypted != null)
				{
					byte[] cipher = KeyToBytes(strEncrypted);
					if (cipher != null && cipher.Length > 0)
					{
						// decrypt data
						byte[] decrypt = DecryptData(cipher);
						// An empty decrypted result also gives null rather than an empty string.
						if (decrypt != null && decrypt.Length > 0)
						{
							ret = System.Text.Encoding.UTF8.GetString(decrypt);
						}
					}
				}
			}
			catch (Exception e)
			{
				string strMsg = String.Format("Data Decryption Failed!");
				Logger.LogError(Logger.Logs.Data, "EncryptDecrypt.DecryptData()", strMsg, this, e);
				ret = null;
			}
			return ret;
		}

		public byte[] DecryptData(byte[] rgbEncrypted)
		{
			if (rgbEncrypted == null)
				return null;

			// create encryption class
			DataProtector DP = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
			byte[] entropy = GetCipherCodes();
			byte[] decrypt = DP.Decrypt(rgbEncrypted, entropy);
			return decrypt;
		}

		public bool CompareKeys(string keyA, string keyB)
		{
			// Null, empty or different-length keys compare unequal; otherwise every decoded byte
			// must match.
			if (keyA == null || keyB == null)
				return false;
			byte[] bytesA = KeyToBytes(keyA);
			if (bytesA == null || bytesA.Length < 1)
				return false;
			byte[] bytesB = KeyToBytes(keyB);
			if (bytesB == null || bytesB.Length < 1)
				return false;
			if (bytesA.Length != bytesB.Length)
				return false;
			for (int i=0; i<bytesA.Length; i++)
			{
				if (bytesA[i] != bytesB[i])
					return false;
			}
			return true;
		}

		public bool CompareEncryption(string publicKey, string privateKey)
		{
			if (publicKey == null || privateKey == null)
				return false;
			return true;
		}

		public string GenerateRandomKey()
		{
			// Create random number generator for keys
			if (randomGenerator == null) 
				randomGenerator = RandomNumberGenerator.Create();
			if (randomGenerator == null) 
				return null;

			// Generate a random key
			byte[] key = new byte[iPublicKeyLength];
			// Fills all 32 bytes from the cryptographic generator, which encode to a 44-character
			// Base64 string.
			randomGenerator.GetBytes(key);

			string StrKey = BytesToKey(key);
			return StrKey;
		}
	}
}
