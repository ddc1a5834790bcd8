using System;
using System.IO;
using GARLAVEX.Platform;

// The tests share one machine's settings (registry, folder, GlobalRegistry), so they run in turn.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Points the project's machine settings at a folder of the test run: the registry root the
	/// product's setup would create, and the Folder setting written through CMachineConfig.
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
					config.InstallSettings();
				}
				return _folder;
			}
		}
	}
}
