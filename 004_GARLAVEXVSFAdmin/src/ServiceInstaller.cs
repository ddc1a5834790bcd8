using System;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.IO;
using System.EnterpriseServices.Internal;

namespace GARLAVEX.VSF.Admin
{
	/// <summary>
	/// Installer that puts the shared assemblies in the GAC.
	/// </summary>
	[RunInstallerAttribute(true)]
	public class ServiceInstaller : System.Configuration.Install.Installer
	{
		private const string VSFKey = "VSFBASELOCATION";
		private System.ComponentModel.Container components = null;

		public ServiceInstaller()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		
		private void InitializeComponent()
		{
		}
		#endregion

		#region Override methods
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// Perform the base install operation
			base.Install(stateSaver);

			// if there is no VSFKEY parameter
			// we shouldn't be here
			if (base.Context.Parameters.ContainsKey(VSFKey) == false)
			{
				throw new ArgumentNullException(VSFKey);
			}

			// Put the files in the GAC			
			string installDir = base.Context.Parameters[VSFKey];

            // Each assembly is registered from the install directory by file name; the files must
            // already be there when Install runs.
            Publish p = new Publish();
            p.GacInstall(Path.Combine(installDir, "VSFBase.dll"));
            p.GacInstall(Path.Combine(installDir, "VSFAdmin.dll"));
            p.GacInstall(Path.Combine(installDir, "VSFEntities.dll"));
            p.GacInstall(Path.Combine(installDir, "VSFDTOs.dll"));
            p.GacInstall(Path.Combine(installDir, "VSFProcesses.dll"));
		}

		/// <summary>
		/// Only the base uninstall runs here; the assemblies placed in the GAC by Install are not
		/// removed.
		/// </summary>
		public override void Uninstall(System.Collections.IDictionary mySavedState)
		{
			base.Uninstall(mySavedState);
		}

		#endregion
	}
}
