using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using GARLAVEX.AppConnectors.RMS12;
using GARLAVEX.Platform;
using GARLAVEX.VSF.Admin;
using GARLAVEX.VSF.Services;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The admin service (004): its wake and stop files, and the update pass it runs through the
	/// update engine (009) on the store database connector.
	/// </summary>
	public class AdminServiceTests
	{
		private const string ConnectorDll = "GARLAVEXAppConnectorsRMS12.dll";

		public AdminServiceTests()
		{
			StoreConnector.Install();
		}

		[Fact]
		public void UpdatePassBacksUpAndReplacesTheConnectorThenCompletesItOnTheNextStart()
		{
			CMachineConfig machine = GlobalRegistry.MachineConfig;
			ModuleConfiguration module = GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector);
			// The connector as installed on the machine: its dll in Machine\bin.
			Directory.CreateDirectory(machine.MachineBinPath);
			File.Copy(typeof(RMS12Admin).Assembly.Location, machine.MachineBinPath + ConnectorDll, true);
			module.ApplicationPath = machine.MachineBinPath;
			GlobalRegistry.SolutionManifest.Save();

			// The update as stubs/connector-update.sh makes it: the connector built with a higher
			// version, and its setup file named to match the module's UpdateFilemask (RMSAppConnector_update*).
			string central = machine.CentralCommonBinPath;
			string setupFile = central + "RMSAppConnector_update2.xml";
			ConnectorUpdate(TestMachine.Folder, "1.0.1.0", "RMSAppConnector_update2.xml");
			Directory.CreateDirectory(machine.BackupDatabasesPath);
			foreach (string file in Directory.GetFiles(machine.BackupDatabasesPath)) File.Delete(file);

			// The service's pass: reset, find the updates, begin them.
			GlobalRegistry.Reset();
			UpdateEngine engine = new UpdateEngine();
			ArrayList updates = engine.GetSolutionUpdates();
			Assert.Single(updates);
			// A vertical module's update waits for the vertical modules' setting, whatever the system's is.
			UpdateRequest request = (UpdateRequest)updates[0];
			ModuleConfiguration vertical = new ModuleConfiguration(module.Name, VSFLayer.Vertical, module.AdminLocation, typeof(RMS12Admin).Assembly, module.UpdateFilemask);
			UpdateFlags systemOnly = new UpdateFlags(false);
			systemOnly.DoVSFUpdates = true;
			Assert.Equal(0, engine.BeginUpdates(new ArrayList { new UpdateRequest(vertical, request.UpdatePath, request.UpdateSetupFile) }, systemOnly));
			Assert.Equal(1, engine.BeginUpdates(updates, new UpdateFlags(true)));
			Assert.True(UpdateEngine.IsUpdateInProgress());
			Assert.NotEmpty(Directory.GetFiles(machine.BackupDatabasesPath));
			Assert.True(File.Exists(machine.MachineBinPath + ConnectorDll + ".UPD"));
			Assert.Equal(new Version(1, 0, 1, 0), AssemblyName.GetAssemblyName(machine.MachineBinPath + ConnectorDll).Version);
			VSFStatus status = new VSFStatus();
			Assert.True(status.Load());
			Assert.True(status.UpdateInProgress);

			// The next start completes it through the connector's ModuleAdmin.
			GlobalRegistry.Reset();
			Assert.Equal(1, new UpdateEngine().CompleteUpdates());
			Assert.False(UpdateEngine.IsUpdateInProgress());
			Assert.False(File.Exists(setupFile));
			Assert.True(File.Exists(central + @"backup\RMSAppConnector_update2.xml"));
			status = new VSFStatus();
			status.Load();
			Assert.False(status.UpdateInProgress);
			module = GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector);
			Assert.Equal("RMSAppConnector_update2.xml", module.LastSetupRun);
			Assert.Equal(ConnectorDll, module.AdminAssemblyName);
			Assert.Empty(new UpdateEngine().GetSolutionUpdates());
		}

		[Fact]
		public void WakeFileRunsAPassAndTheStopFileEndsTheWork()
		{
			string central = GlobalRegistry.MachineConfig.CentralPath;
			string stopFile = central + GlobalRegistry.ServiceStopFile;
			string wakeFile = central + GlobalRegistry.ServiceWakeFile;
			string log = GlobalRegistry.MachineConfig.LogPath + "UpdateEngine.log";
			Directory.CreateDirectory(central);
			File.WriteAllText(stopFile, "");

			AdminService service = new AdminService();
			try
			{
				// A leftover stop file is removed at start.
				Assert.False(File.Exists(stopFile));
				int found = Count(log, "No updates found.");
				File.WriteAllText(wakeFile, "");
				Assert.True(WaitFor(log, "No updates found.", found + 1));

				// With the stop file, a wake asks the service controller to stop instead of
				// checking for updates (Mono's ServiceController throws NotImplementedException, logged).
				int checks = Count(log, "Checking for updates");
				int stops = Count(log, "Unhandled exception caught by the Admin Service");
				File.WriteAllText(stopFile, "");
				File.WriteAllText(wakeFile, "");
				Assert.True(WaitFor(log, "Unhandled exception caught by the Admin Service", stops + 1));
				Assert.Equal(checks, Count(log, "Checking for updates"));
			}
			finally
			{
				service.Dispose();
			}
		}

		/// <summary>Runs stubs/connector-update.sh from the checkout.</summary>
		private static void ConnectorUpdate(string folder, string version, string setupFile)
		{
			ProcessStartInfo start = new ProcessStartInfo("bash", "stubs/connector-update.sh \"" + folder + "\" " + version + " " + setupFile);
			start.WorkingDirectory = TestMachine.Checkout;
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			using (Process script = Process.Start(start))
			{
				string errors = script.StandardError.ReadToEnd();
				script.WaitForExit();
				Assert.True(script.ExitCode == 0, errors);
			}
		}

		private static int Count(string log, string text)
		{
			if (!File.Exists(log)) return 0;
			string content = File.ReadAllText(log);
			int count = 0;
			for (int i = content.IndexOf(text); i >= 0; i = content.IndexOf(text, i + 1)) count++;
			return count;
		}

		private static bool WaitFor(string log, string text, int count)
		{
			for (int i = 0; i < 200 && Count(log, text) < count; i++) Thread.Sleep(100);
			return Count(log, text) >= count;
		}
	}
}
