using System;
using System.IO;
using GARLAVEX.Platform;

// The tests share one machine's settings (registry, folder, GlobalRegistry), so they run in turn.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Points the project's machine settings at a folder of the test run: the registry root the
	/// product's setup would create, the Folder setting and the database settings (the SQL Server
	/// stand-in that test.sh starts), written through CMachineConfig and CDatabaseConfig.
	/// </summary>
	public static class TestMachine
	{
		private static string _folder;

		public static string Folder
		{
			get
			{
				if (_folder == null)
				{
					string root = Environment.GetEnvironmentVariable("GARLAVEX_TEST_ROOT");
					if (root == null || root.Length == 0)
						root = Path.Combine(Path.GetTempPath(), "garlavex-tests");
					_folder = Path.Combine(root, "BeldaVex") + Path.DirectorySeparatorChar;
					Directory.CreateDirectory(_folder);
					Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BeldaVex").Close();
					CMachineConfig config = GlobalRegistry.MachineConfig;
					config.GARLAVEXFolderPath = _folder;
					config.DatabaseConfig.Server = Setting("GARLAVEX_SQL_SERVER", "127.0.0.1,14330");
					config.DatabaseConfig.Database = Setting("GARLAVEX_SQL_DATABASE", "Store");
					config.DatabaseConfig.IntegratedSecurity = false;
					config.DatabaseConfig.Username = Setting("GARLAVEX_SQL_USER", "sa");
					config.DatabaseConfig.Password = Setting("GARLAVEX_SQL_PASSWORD", "");
					config.InstallSettings();
				}
				return _folder;
			}
		}

		/// <summary>The checkout the tests were built in (the folder that holds stubs/).</summary>
		public static string Checkout
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(dir, "stubs")))
					dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				return dir;
			}
		}

		private static string Setting(string name, string defaultValue)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return (value == null || value.Length == 0) ? defaultValue : value;
		}
	}
}
