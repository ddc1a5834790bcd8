using System;
using System.Collections;

using GARLAVEX.Platform;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Add-in helpers that depend on the installed point of sale connector.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Names the point of sale the installed application connector serves: "MSRMS12",
		/// "MSPOS10", or the connector module's own name for any other (empty when none is
		/// installed). The connector used is the last registered one, as GlobalRegistry.AppConnector
		/// picks it.
		/// </summary>
		public static string PointOfSaleTarget()
		{
			ArrayList connectors = GlobalRegistry.SolutionManifest.ConnectorModules;
			if (connectors == null || connectors.Count == 0)
				return "";

			ModuleConfiguration mod = connectors[connectors.Count - 1] as ModuleConfiguration;
			switch (mod.Name)
			{
				case "RMS12_Connector":
					return "MSRMS12";
				case "MSPOS_Connector":
					return "MSPOS10";
				default:
					return mod.Name;
			}
		}
	}
}
