using System;
using System.Reflection;
using System.Windows.Forms;

using GARLAVEX.Platform;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Runs the platform's product update check for this add-in.
	/// </summary>
	public class UpdateHelper
	{
		/// <summary>
		/// Checks for a newer version (on schedule, or always when manual). Returns false when an
		/// update was requested for download, so the caller stops before using the old version.
		/// </summary>
		public static bool CheckUpdates(IWin32Window owner, bool manual)
		{
			Update update = new Update();
			update.Product = "SBA_Connector";
			update.CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
			update.Owner = owner;

			return update.UpdateCheck(manual) != Update.Status.updateAvailableDownloaded;
		}
	}
}
