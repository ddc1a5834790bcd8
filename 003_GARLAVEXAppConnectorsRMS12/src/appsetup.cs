using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Windows.Forms;
//
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.VSF.Admin;
//
namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary> RMS12Installer - This class is used by the installer to perform post install actions </summary>
	[RunInstaller(true)]
	public class RMS12Installer : System.Configuration.Install.Installer
	{
		/// <summary> Constructor</summary>
		public RMS12Installer()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary> Perform Post Install Actions</summary>
		public override void Install(IDictionary stateSaver)
		{
			// The base installer runs first so its state is saved before any connector work
			// starts; an exception thrown below makes the installer roll back.
			base.Install(stateSaver);

			// Initialize local variables
			string posApp = null; 
			// Get Command line parameters
			StringDictionary setupParms = Context.Parameters;
			// Log Parameters 
			ModuleAdmin.LogSetupParameters(setupParms);
			// Context.Parameters holds the command-line parameters; if it is null, POSAPP stays
			// null and the install is cancelled below.
			if (setupParms != null)
			{
				posApp = setupParms["POSAPP"];
			}
			RMS12Admin adminObj = null;
			
			// Matching is exact and case-sensitive, so "rms12" or an empty POSAPP fails the
			// install instead of falling back to a default.
			if ((posApp != null) && (posApp == "RMS12"))
			{
				// Setup RMS12
				adminObj = new RMS12Admin(RMS12AppConnector.RMS12ConnectorName);
			}
			else if ((posApp != null) && (posApp == "MSPOS"))
			{
				// Setup MSPOS
				adminObj = new RMS12Admin(RMS12AppConnector.MSPOSConnectorName);
			}
			else
			{
				// No valid connector identified - Setup will be cancelled
				throw new Exception("Setup did not specify a valid Microsoft POS aplication connector name.");
			}
																							   
			// Install Module
			adminObj.InstallModule("RMSAppConnector_update*",setupParms);

			// Configure Module
			if (adminObj.ShowConfigUI(null) != DialogResult.OK)
			{
				// Throwing here rather than returning makes the installer run Rollback, which
				// uninstalls the module that was just installed.
				string s = string.Format("Unable to complete installation.  Cancel was entered when configuring the RMS 1.2 Connector");
				Logger.LogWarning(Logger.Logs.RMS, "Install()", null, this, s);
				throw new Exception(s);
			}
		}

		/// <summary>
		/// Rollback new install actions
		/// </summary>
		/// <param name="mySavedState"></param>
		/// <remarks>Errors during the rollback are ignored</remarks>
		public override void Rollback(IDictionary mySavedState)
		{
			// Rollback never throws: any error from uninstalling is swallowed so that it cannot
			// hide the failure that triggered the rollback.
			base.Rollback(mySavedState);

			try
			{
				string posApp = null; 
				// Get Command line parameters
				StringDictionary setupParms = Context.Parameters;
				if (setupParms != null)
				{
					posApp = setupParms["POSAPP"];
				}
				RMS12Admin adminObj = null;
			
				// Unlike Install, an unknown or missing POSAPP falls back to the RMS12 connector
				// so that cleanup is still attempted.
				if ((posApp != null) && (posApp == "RMS12"))
				{
					// Setup RMS12
					adminObj = new RMS12Admin(RMS12AppConnector.RMS12ConnectorName);
				}
				else if ((posApp != null) && (posApp == "MSPOS"))
				{
					// Setup MSPOS
					adminObj = new RMS12Admin(RMS12AppConnector.MSPOSConnectorName);
				}
				else
				{
					// No valid connector identified - default to RMS12
					adminObj = new RMS12Admin(RMS12AppConnector.RMS12ConnectorName);
				}
                // This runs after base.Rollback, so the module is removed after the base installer
                // has undone its own state.
                adminObj.UnInstallModule();
			}
			catch
			{
				// The failure is dropped without being logged.
				return;
			}

		}

		public override void Uninstall(IDictionary mySavedState)
		{
			// The base uninstall runs first; connector removal that follows is best effort and
			// never stops the uninstall.
			base.Uninstall (mySavedState);

			try
			{

				string posApp = null; 
				// Get Command line parameters
				StringDictionary setupParms = Context.Parameters;

				if (setupParms != null)
				{
					posApp = setupParms["POSAPP"];
				}
				RMS12Admin adminObj = null;
			
				// An unknown POSAPP defaults to RMS12 here too, so an uninstall with no parameters
				// removes the RMS12 connector.
				if ((posApp != null) && (posApp == "RMS12"))
				{
					// Setup RMS12
					adminObj = new RMS12Admin(RMS12AppConnector.RMS12ConnectorName);
				}
				else if ((posApp != null) && (posApp == "MSPOS"))
				{
					// Setup MSPOS
					adminObj = new RMS12Admin(RMS12AppConnector.MSPOSConnectorName);
				}
				else
				{
					// No valid connector identified - default to RMS12
					adminObj = new RMS12Admin(RMS12AppConnector.RMS12ConnectorName);
				}
				adminObj.UnInstallModule();

			}
			catch
			{
				return;
			}

		}


		/// <summary> Clean up any resources being used.</summary>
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		#region Class Variables
		/// <summary> Standard Installer component methods</summary>
		private System.ComponentModel.Container components = null;
		#endregion

	}

	/// <summary> RMS12Admin - This class is used to perform install, uninstall, and setup the DBConfig for the RMS12 Connector </summary>
	public class RMS12Admin : ModuleAdmin
	{
		/// <summary>
		/// ShowConfigUI() - Shows any configuration form needed to configure the connector assembly.
		/// This should only be called during install or uninstall.
		/// </summary>
		/// <param name="parent">a Form to act as a parent window for the configuration UI</param>
		/// <returns> a DialogResult that indicates whether settings were saved</returns>
		/// <remarks>This app connector does not need config UI since it is setup using RMS.
		/// This override is required since GARLAVEX.Platform.ModuleAdmin is abstract..
		/// </remarks>
		public override DialogResult ShowConfigUI(Form parent)
		{
			// This always returns OK, so the cancel branch in RMS12Installer.Install never runs
			// for this admin type.
			return DialogResult.OK;
		}

		/// <summary>
		/// InstallModule() - Installs Module 
		/// 1. Search for RMSSecure.Config
		/// 2. Use DB Setting from RMSSecure.Config
		/// 3. If no RMSSecure.Config file found use ODBC setting put in registry by POSAPI tester
		/// </summary>
		/// <param name="updateFilemask">Filename mask to copy from</param>
		/// <param name="setupParms">Command line parameters passed to setup</param> 
		public override void InstallModule(string updateFilemask, StringDictionary setupParms)
		{
			// Only the MSPOS connector looks for a secured config file; RMS12 always goes through
			// the database dialog below.
			if (ModuleName == RMS12AppConnector.MSPOSConnectorName)
			{
				/* this is MSPOS */
				bool bFound = false;
				/* Find RMSsecured.config */
				string searchPath  = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),"Microsoft Point of Sale");
				/* Do the Search */
				ArrayList fileList = FileSearch.FindFile(searchPath, "rmssecured.config");

				// The first file that reads successfully wins, and any later matches are ignored.
				foreach(FileInfo fileInfo in fileList)
				{
					RMSSecuredConfig config = new RMSSecuredConfig();
					bool ret = config.Read(fileInfo.FullName);
					if (ret)
					{
						CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
						// The instance name is appended as Server\Instance. For example, server
						// "POS01" with instance "SQLEXPRESS" gives "POS01\SQLEXPRESS", and an
						// empty instance leaves "POS01".
						dbConfig.Server = config.Server + ((config.Instance.Length > 0) ? "\\" + config.Instance : "");
						dbConfig.Database = config.Database;
						dbConfig.UseRmsSecured = true;
						dbConfig.RmsSecurePath = fileInfo.FullName;
						// A secured config always selects Windows authentication.
						dbConfig.IntegratedSecurity = true;
						//
						GlobalRegistry.MachineConfig.InstallSettings();
						bFound = true; // reset flag so that second search is not performed.
						break;
					}
				}
				/* Look for RMSSecured.CONFIG in other paths */
				if (!bFound)
				{
					// If nothing was found in the product folder, all of Program Files is searched
					// instead, which is wider and slower.
					searchPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
					/* Do the Search */
					fileList = FileSearch.FindFile(searchPath, "rmssecured.config");
					foreach(FileInfo fileInfo in fileList)
					{
						RMSSecuredConfig config = new RMSSecuredConfig();
						bool ret = config.Read(fileInfo.FullName);
						if (ret)
						{
							CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
							dbConfig.Server = config.Server + ((config.Instance.Length > 0) ? "\\" + config.Instance : "");
							dbConfig.Database = config.Database;
							dbConfig.UseRmsSecured = true;
							dbConfig.RmsSecurePath = fileInfo.FullName;
							dbConfig.IntegratedSecurity = true;
							//
							GlobalRegistry.MachineConfig.InstallSettings();
							bFound = true; // reset flag so that second search is not performed.
							break;
						}
					}
				}
			}
			else
			{
				// We always want TO USE ODBC database name for route 
				GlobalRegistry.MachineConfig.DatabaseConfig.UseRmsSecured = false;
			}

			// Show DB configuration UI when RMSSecured is not used
			if (GlobalRegistry.MachineConfig.DatabaseConfig.UseRmsSecured == false)
			{
				{
					// The dialog is told whether this is the MSPOS connector, so it can ask for
					// the database name in that mode.
					bool runningAsRoute = (ModuleName == RMS12AppConnector.MSPOSConnectorName);
					VSFAdmin admin = new VSFAdmin();
					// If the dialog is cancelled, the install throws and stops before any backup,
					// files or registry changes are made.
					if (admin.ShowDBConfigUI(null, runningAsRoute) !=  DialogResult.OK)
					{
						string msg = String.Format("Unable to complete setup.  Database configuration not completed.  Please try again later");
						throw new Exception(msg);
					}
				}
			}
            
			// Try to back up the database before making changes
			string backupPath = null;
			// A backup is taken before the files and database objects change; backupPath gets its
			// value from the helper and is not used later.
			DBHelper.BackupDatabase(ref backupPath);
            
			// Install File Assets
			InstallFiles(setupParms);

			// Call Base to Install Module
			base.InstallModule(updateFilemask, System.Reflection.Assembly.GetExecutingAssembly(), ModuleLocation.ApplicationPath, setupParms);

			if (ModuleName == RMS12AppConnector.MSPOSConnectorName)
			{
				// This is set after base.InstallModule, so the base call cannot overwrite it; it
				// makes ImpersonationContext show the logon screen.
				GlobalRegistry.AppConnector.InteractiveLogon = true;
			}
			// Install Database
			InstallDatabase();
		}
		/// <summary>
		/// UpgradeModule()
		/// </summary>  
		/// <param name="currSetupFilepath">Full path to new setup file</param>
		/// <param name="setupParms">command line parameters hash</param>
		public override void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
		{
			// Install Database Objects
			InstallDatabase();

			// Database objects are updated before the base upgrade step runs.
			base.UpgradeModule(currSetupFilepath,setupParms);
		}


		/// <summary>
		/// InstallFiles() Installs Files
		/// </summary>
		/// <param name="parms">Hashed parameters</param>
		private void InstallFiles(StringDictionary parms)
		{

			string installPath = null;
			if (parms != null)
			{
				// Without TargetPath, installPath stays null and goes to InstallConfigFile as it
				// is.
				installPath = parms["TargetPath"];
			}
			string s = string.Format("Installing Configuration Files for RMS 1.2...");
			Logger.LogNotice(Logger.Logs.RMS, "InstallFiles()", null, this, s);

			// Need to check the parameters that were passed to see what connector we are installing for
			if (ModuleName == RMS12AppConnector.MSPOSConnectorName)
			{
				// The three files here must match the names GetTableLibaryFilename,
				// GetEntityMapFilename and GetProcLibraryFilename return for the same connector.
				InstallConfigFile(RMS12AppConnector.MSPOSTableLibraryFilename,installPath, 
					ConfigFileType.Common, true);
				InstallConfigFile(RMS12AppConnector.MSPOSEntityMapFilename, installPath,
					ConfigFileType.Common, true);
				InstallConfigFile(RMS12AppConnector.MSPOSProcLibraryFilename,installPath, 
					ConfigFileType.Common, true);
			}
			else
			{
				InstallConfigFile(RMS12AppConnector.RMS12TableLibraryFilename,installPath, 
					ConfigFileType.Common, true);
				InstallConfigFile(RMS12AppConnector.RMS12EntityMapFilename, installPath,
					ConfigFileType.Common, true);
				InstallConfigFile(RMS12AppConnector.RMS12ProcLibraryFilename,installPath, 
					ConfigFileType.Common, true);
			}
		}

        /// <summary> Constructor</summary>
        /// <remarks> Hard code the connector name for use during setup</remarks>
        public RMS12Admin(string RMSClientModuleName) : base(RMSClientModuleName,VSFLayer.Connector) {}

        /// <summary> Constructor for the update engine: the RMS12 connector, as Rollback and Uninstall default to</summary>
        public RMS12Admin() : this(RMS12AppConnector.RMS12ConnectorName) {}
	}
}
