/*
 * Reads and writes string and integer values under HKEY_LOCAL_MACHINE at root\path, creating
 * missing keys only when a key is opened for writing. Integers are stored as strings and parsed
 * back through MiscUtils.ConvertInteger. Read failures return the caller's default and write
 * failures are ignored, so neither throws.
 */
using System;
using Microsoft.Win32;

namespace GARLAVEX.Platform
{
	public class Registry
	{
		// Constants
		const string Backslash = @"\";
		const string Forwardslash = "/";
		const string regRegistryPathFormat = @"{0}\{1}";

		// Methods
		// Create a hierarchy of subkeys
		protected static bool CreateRegistryPath(string RegistryRoot, string RegistryPath)
		{
			// Fully qualified because this class is also named Registry; the root key must already
			// exist, or the method returns false without creating anything.
			RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryRoot, true);
			if (rk == null)
				return false;

			bool bTest = true;
			// Both slash kinds split the path, so "A/B\C" creates "A", then "A\B", then "A\B\C"
			// under the root.
			string [] saSubKeyNames = RegistryPath.Split(Backslash[0], Forwardslash[0]);
			string sRegPath = "";
			foreach (string sSubKeyName in saSubKeyNames)
			{
				if (sRegPath != "")
					sRegPath += Backslash[0];
				sRegPath += sSubKeyName;
				RegistryKey rkTemp = rk.CreateSubKey(sRegPath);
				if (rkTemp == null)
				{
					bTest = false;
					break;
				}
				
				rkTemp.Close();
			}

			// Done!
			rk.Close();
			return bTest;
		}

		protected static RegistryKey OpenRegistryKey(string RegistryRoot, string RegistryPath, bool fWritable)
		{
			string sRegPath = string.Format(regRegistryPathFormat, RegistryRoot, RegistryPath);
			// A read-only open never creates keys; a missing key gives null and the callers fall
			// back to their defaults.
			RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sRegPath, fWritable);
			if (rk == null)
			{
				// Create the path if fWritable is true
				if (fWritable)
				{
					// For non-existant registry path, attempt creation
					if (CreateRegistryPath(RegistryRoot, RegistryPath))
					{
						rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sRegPath, fWritable);
					}
				}
			}

			return rk;
		}

		public static string GetStringKey(string RegistryRoot, string RegistryPath, string RegistryKey, string strDefault)
		{
			string strReturn = strDefault;
			RegistryKey rk = OpenRegistryKey(RegistryRoot, RegistryPath, false);
			if (rk != null)
			{
				try
				{
					// Read the value
					strReturn = rk.GetValue(RegistryKey).ToString();
				}
				catch
				{
					// Registry key doesn't yet exist, return default
					strReturn = strDefault;
				}
				rk.Close();
			}

			return strReturn;
		}

		public static int GetIntegerKey(string RegistryRoot, string RegistryPath, string RegistryKey, int iDefault)
		{
			// A null default shows whether the value exists; a value that exists but isn't a
			// number, such as "abc", still gives iDefault through ConvertInteger.
			string strValue = GetStringKey(RegistryRoot, RegistryPath, RegistryKey, null);
			int iReturn = iDefault;
			if (strValue != null)
			{
				iReturn = MiscUtils.ConvertInteger(strValue, iDefault);
			}
			return iReturn;
		}

		// For writing string values
		public static void SetStringKey(string RegistryRoot, string RegistryPath, string RegistryKey, string strSave)
		{
			RegistryKey rk = OpenRegistryKey(RegistryRoot, RegistryPath, true);
			if (rk != null)
			{
				try
				{
					rk.SetValue(RegistryKey, strSave);
				}
				catch
				{	// Do nothing
				}
				rk.Close();
			}
		}

		// For writing integer values
		public static void SetIntegerKey(string RegistryRoot, string RegistryPath, string RegistryKey, int iSave)
		{
			// The value is stored as a string, so the registry holds "42" rather than a DWORD, and
			// GetIntegerKey parses it back.
			string strSave = iSave.ToString();
			SetStringKey(RegistryRoot, RegistryPath, RegistryKey, strSave);
		}
	}

}
