/*
 * Keeps a list of update setup file paths that is saved and loaded as XML through the platform
 * Serialize helper. Load returns null when ReadFile reports failure, but throws when the file
 * reads yet does not yield an UpdatesInProgress.
 */
namespace GARLAVEX.VSF.Services
{
	#region namespace globals / shortcuts ...
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml.Serialization;
	using GARLAVEX.Platform;
	using GARLAVEX.Platform.IO;
	using GARLAVEX.Platform.Serialization;
	#endregion

	[XmlType("UpdatesInProgress")]
	public class UpdatesInProgress
	{
		const string UpdatesElement = "UpdatesInProgress";
		/// <summary>
		/// Each path is written as an UpdateSetupFile string element.
		/// </summary>
		[XmlArray, XmlArrayItem(ElementName = "UpdateSetupFile", IsNullable = true, Type=typeof(string))]
		public ArrayList UpdateSetupFiles = null;

		public UpdatesInProgress()
		{
			UpdateSetupFiles = new ArrayList();
		}
		public void Save(string filePath)
		{
			Serialize.CreateFile(filePath, this, typeof(UpdatesInProgress), UpdatesElement);
		}

		public static UpdatesInProgress Load(string filePath)
		{
			object obj=null;
			UpdatesInProgress updatesInProgress=null;
			// A false result here is not an error: Load then returns null.
			if(Serialize.ReadFile(filePath, out obj, typeof(UpdatesInProgress), UpdatesElement))
			{
				updatesInProgress = obj as UpdatesInProgress;
				if(updatesInProgress==null)
				{
					string ermsg = String.Format("File Found, but failed to Load ModuleUpgradeManifest from File!");
					throw new Exception(ermsg);
				}
			}
			return updatesInProgress;
		}
	}
}
