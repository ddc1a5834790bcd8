using System;
using System.Security.Cryptography;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Data protection (DPAPI) for EncryptDecrypt: ProtectedData does the work, in the machine's or
	/// the current user's store.
	/// </summary>
	public class DataProtector
	{
		public enum Store
		{
			USE_MACHINE_STORE,
			USE_USER_STORE
		}

		private DataProtectionScope _scope;

		public DataProtector(Store store)
		{
			_scope = (store == Store.USE_MACHINE_STORE) ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
		}

		public byte[] Encrypt(byte[] plainText, byte[] optionalEntropy)
		{
			return ProtectedData.Protect(plainText, optionalEntropy, _scope);
		}

		public byte[] Decrypt(byte[] cipherText, byte[] optionalEntropy)
		{
			return ProtectedData.Unprotect(cipherText, optionalEntropy, _scope);
		}
	}
}
