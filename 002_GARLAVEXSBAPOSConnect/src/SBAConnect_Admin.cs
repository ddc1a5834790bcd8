/*
 * Installs and removes a point-of-sale connector module for Small Business Accounting. Setup runs
 * the installer class, whose Install logs the setup parameters and passes them to
 * SBAConnect_Admin.InstallModule, while Rollback and Uninstall call UnInstallModule and ignore any
 * error. InstallModule finds the accounting program's folder from the registry, or uses a fixed
 * path if the key is absent. It copies two assemblies there, puts a registration document in the
 * product folder and installs database lookups before handing over to ModuleAdmin. Commit opens a
 * readme chosen by the point-of-sale target, and CreateSbaInstance logs on using the server and
 * database read from a company file.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.Configuration.Install;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using GARLAVEX.Platform;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{

	/// <summary>
	/// Marking the class with RunInstaller(true) lets installer tools find it and call its Install,
	/// Commit, Rollback and Uninstall overrides during setup.
	/// </summary>
	[System.ComponentModel.RunInstallerAttribute(true)]
	public class SBAConnectInstaller : System.Configuration.Install.Installer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SBAConnectInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver);

			// The setup parameters include TARGETDIR, which InstallModule throws without.
			System.Collections.Specialized.StringDictionary parms = Context.Parameters;
			GARLAVEX.Platform.ModuleAdmin.LogSetupParameters( parms );

			SBAConnect_Admin SBAConnectAdmin = new SBAConnect_Admin();
			// The mask is passed on to the base InstallModule as the pattern for update files.
			SBAConnectAdmin.InstallModule("SBAConnect_update*", parms);
		}

		public override void Rollback(System.Collections.IDictionary mySavedState)
		{
			base.Rollback (mySavedState);

			// Catching every exception here means a failed removal cannot make the rollback itself
			// throw.
			try
			{
				SBAConnect_Admin SBAConnectAdmin = new SBAConnect_Admin();
				SBAConnectAdmin.UnInstallModule();
			}
			catch
			{
			}
		}

		public override void Commit(System.Collections.IDictionary savedState)
		{
			base.Commit (savedState);

			try
			{
				StringDictionary parms = Context.Parameters;
				// TARGETDIR is joined directly to "Docs\\", so it must already end with a path
				// separator.
				string targetDir = parms["TARGETDIR"];

                // Only the targets MSRMS12 and MSPOS10 open a readme; for any other value Commit
                // opens nothing.
                if(Utils.PointOfSaleTarget() == "MSRMS12")
                {
                    Process.Start( targetDir+"Docs\\RMS_read_me.htm" );
                }
                else if (Utils.PointOfSaleTarget()=="MSPOS10")
                {
                    Process.Start( targetDir+"Docs\\POS_read_me.htm" );
                }
            }
			catch
			{
			}
		}

		public override void Uninstall(System.Collections.IDictionary mySavedState)
		{
			base.Uninstall(mySavedState);

			try
			{
				SBAConnect_Admin SBAConnectAdmin = new SBAConnect_Admin();
				SBAConnectAdmin.UnInstallModule();
			}
			catch
			{
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}

	//**************************************************************************
	// 
	//		SBAConnect_Admin Class
	// 
	//**************************************************************************
	public class SBAConnect_Admin : ModuleAdmin
	{
		/// <summary>
		/// Holds the company file confirmed in ShowConfigUI, or null if no file has been confirmed.
		/// </summary>
		private string _sbaDbFile = null;
		/// <summary>
		/// Loads the accounting assembly from sbaPath and creates its instance by full type name.
		/// It returns null when the .sbc file lacks a server or database line or when logon leaves
		/// the instance disconnected.
		/// </summary>
		private ISmallBusinessInstance CreateSbaInstance( string sbaPath, string fileName )
		{
			ISmallBusinessInstance inst;
			Assembly assembly = Assembly.LoadFrom( sbaPath );
			inst = (ISmallBusinessInstance)assembly.CreateInstance( "Microsoft.BusinessSolutions.SmallBusinessAccounting.SmallBusinessInstance" );

			//** read in Server and Database from SBA .SBC file
			StreamReader sr = new StreamReader(fileName);
			string strDB = null, strServer = null;
			// Reading stops at end of file or once both keys are found. Keys must start the line
			// and match case; for example, "server=SRV1" gives "SRV1" through Substring(7).
			do
			{
				string line = sr.ReadLine();
				if(line == null) break;
				if(line.StartsWith("database=")) 
					strDB = line.Substring(9, line.Length - 9);
				if(line.StartsWith("server=")) 
					strServer = line.Substring(7, line.Length - 7);
			}
			while( strDB == null || strServer == null);

			if( strDB == null || strServer == null)
				return null;  //** SBA1 files direct MSDE DBs (don't work with POSConnect), if there is no server there is no DB

			inst.LogOn( strDB, strServer); //try logging on
			// A failed logon gives null to the caller rather than an unconnected instance.
			if(!inst.IsConnected) inst = null;
			return inst;
		}

		public SBAConnect_Admin() : base("SBA_Connector", VSFLayer.Business)
		{
		}

		public override DialogResult ShowConfigUI(Form parent)
		{

			OpenFileDialog SBADBdlg = new OpenFileDialog();

			SBADBdlg.CheckPathExists = true;
			SBADBdlg.CheckFileExists = true;
			SBADBdlg.Title = "Select the Small Business Accounting Company File you want to install the Point of Sale Connector to...";
			SBADBdlg.AddExtension = true;
			SBADBdlg.Filter = "Company files (*.sbc)|*.sbc|All files (*.*)|*.*";
			SBADBdlg.FilterIndex = 1;
			SBADBdlg.DefaultExt = ".sbc";

			SBADBdlg.InitialDirectory = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal );

			DialogResult ok = SBADBdlg.ShowDialog();
			// Only OK stores the path; Cancel leaves any earlier choice in _sbaDbFile.
			if( ok == DialogResult.OK )
			{
				_sbaDbFile = SBADBdlg.FileName;
			}
			return ok;
		}


		public override void InstallModule(  string updateFilemask, StringDictionary setupParms )
		{
			string installPath=null;
			string targetDir = null;

			if(setupParms!=null) targetDir = setupParms["TARGETDIR"];
			// A null dictionary or a missing TARGETDIR stops the install before any file is
			// copied.
			if(targetDir==null) throw new Exception("There was no Target Directory path specified by the setup application.");

			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft Small Business");
			if (key != null) 
			{
				// InstallPath is joined directly to file names below, so the stored value must end
				// with a separator.
				installPath = key.GetValue("InstallPath").ToString();
			}
			else
			{
				installPath = @"C:\Program Files\Microsoft Small Business\Small Business Accounting\";
			}

			//
			// Copy programs into place.
			//
			try
			{
				// Overwrite is true, so a reinstall replaces copies already in place.
				System.IO.File.Copy( targetDir + "BrileNex.DLL", installPath + "BrileNex.DLL", true );
				System.IO.File.Copy( targetDir + "ValteDex.DLL", installPath + "ValteDex.DLL", true );
				// The registration pages read their text from the product folder.
				string docsPath = GlobalRegistry.MachineConfig.GARLAVEXFolderPath + "\\SBA Connector\\Docs\\";
				// Creates the docs folder if it is absent; it already exists on a reinstall.
				Directory.CreateDirectory( docsPath );
				System.IO.File.Copy( targetDir + "Docs\\Registration Benefits.rtf", docsPath + "Registration Benefits.rtf", true );
			}
			catch( Exception ex )
			{
				// The error is logged and rethrown with only its message, which fails the install
				// and skips the lookups and the base install.
				string s = string.Format( "Unable to copy Connector Assemblies. e={0}", ex.Message );
				Logger.LogError( Logger.Logs.Install, "InstallModule", null, this, s );
				throw new Exception(s);
			}

			// the SBA Connector has several fieldmaps, with database lookup values now!
			// updates to database.
			MapUtils.InstallDatabaseLookups();

			// The base receives this assembly and ModuleLocation.ApplicationPath along with the
			// mask and setup parameters.
			base.InstallModule( updateFilemask, Assembly.GetExecutingAssembly(), ModuleLocation.ApplicationPath, setupParms );
		}

		public override void UpgradeModule( string currSetupFilepath, StringDictionary setupParms )
		{
			// Any special processing here for upgrades and migration.
			base.UpgradeModule ( currSetupFilepath, setupParms );
		}

		public override void UnInstallModule()
		{
			string installPath=null;
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft Small Business");

			if (key != null) 
			{
				installPath = key.GetValue("InstallPath").ToString();
			}
			else
			{
				installPath = @"C:\Program Files\Microsoft Small Business\Small Business Accounting\";
			}

			//
			// Delete programs from their location.
			//
			try
			{
				// File.Delete does not throw when the file is absent, so the files listed here
				// need not exist.
				System.IO.File.Delete( installPath + "BrileNex.DLL" );
				System.IO.File.Delete( installPath + "ValteDex.DLL" );
				System.IO.File.Delete( installPath + "BrileNexorTest.exe" );
				System.IO.File.Delete( GlobalRegistry.MachineConfig.GARLAVEXFolderPath + "\\SBA Connector\\Docs\\Registration Benefits.rtf" );
			}
			catch( Exception ex )
			{
				string s = string.Format( "Unable to delete Connector Assemblies. e={0}", ex.Message );
				Logger.LogWarning( Logger.Logs.Install, "InstallModule", null, this, s );
			}

			base.UnInstallModule();
		}

	}
}
