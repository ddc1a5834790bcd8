/*
 * Creates a separate AppDomain rooted at the machine bin path, with the current domain's base
 * directory as its private bin path, and loads assemblies into it by name.
 */
namespace GARLAVEX.Platform {
	using System;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Web;
	using System.Web.UI;
	using System.Web.Services;
	using System.Security.Policy;

	public class VSFAppDomain {
		private AppDomain _appDomain = null;

		public VSFAppDomain() {

			AppDomainSetup domSetup = new AppDomainSetup();
			
			domSetup.ApplicationBase = GlobalRegistry.MachineConfig.MachineBinPath;
			domSetup.PrivateBinPath = AppDomain.CurrentDomain.BaseDirectory;
			domSetup.ApplicationName = "GARLAVEX_VSF";
			_appDomain = AppDomain.CreateDomain("VSFModules", null, domSetup); 

		}

		public Assembly LoadAssembly(string assemblyName) {
			// The Assembly is handed back across the domain boundary, so it also gets loaded into
			// the calling domain.
			return _appDomain.Load(assemblyName);
		}
	}
}
