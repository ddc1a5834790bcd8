/*
 * Describes a module upgrade as an XML-serializable record: module name, layer, admin DLL
 * definition and namespace, and a list of file definitions, each with a name, type and location.
 * Save writes the instance through the platform Serialize helper under the root element name, and
 * Load reads it back with the same element name.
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

	[XmlType("FileDefinition")]
	public class ModuleFileDefinition
	{
		public string Name;
		public ModuleFileType Type;
		public ModuleLocation Location;
		/// <summary>
		/// The parameterless constructor lets XmlSerializer create instances while reading.
		/// </summary>
		public ModuleFileDefinition() { }
		public ModuleFileDefinition(string name, ModuleFileType fileType, ModuleLocation location)
		{
			Name = name;
			Type = fileType;
			Location = location;
		}
	}

	[XmlType("ModuleUpgradeManifest")]
	[XmlInclude(typeof(ModuleFileDefinition))]
	public class ModuleUpgradeManifest
	{
		const string ManifestElement = "ModuleUpgradeManifest";
		public string ModuleName;
		public VSFLayer Layer;
		public ModuleFileDefinition AdminDLL;
		public string AdminNamespace;
		/// <summary>
		/// Each list entry is written as a FileDefinition element of type ModuleFileDefinition, and
		/// null entries are allowed.
		/// </summary>
		[XmlArray, XmlArrayItem(ElementName = "FileDefinition", IsNullable = true, Type=typeof(ModuleFileDefinition))]
		public ArrayList ModuleFiles = null;

		public ModuleUpgradeManifest()
		{
			// Starting with an empty list lets callers add files without a null check.
			ModuleFiles = new ArrayList();
		}

		public void Save(string manifestFilepath)
		{
			Serialize.CreateFile(manifestFilepath, this, typeof(ModuleUpgradeManifest), ManifestElement);
		}

		public static ModuleUpgradeManifest Load(string manifestFilepath)
		{
			object obj=null;
			ModuleUpgradeManifest ugrmanifest=null;
			try
			{
				if(Serialize.ReadFile(manifestFilepath, out obj, typeof(ModuleUpgradeManifest), ManifestElement))
				{
					ugrmanifest = obj as ModuleUpgradeManifest;
					// The read succeeded, but the object is not a manifest.
					if(ugrmanifest==null)
					{
						string ermsg = String.Format("Failed to Load ModuleUpgradeManifest from File!");
						throw new Exception(ermsg);
					}
				}
				else
				{
					string ermsg = String.Format("Failed to Load ModuleUpgradeManifest from File!");
					throw new Exception(ermsg);
				}
			}
			catch(Exception ex) //useful during debug
			{
				// Both exceptions thrown above end here and are only logged, so the caller gets
				// null rather than an exception.
				Logger logger = new Logger(default(Logger.Logs), Logger.Levels.Fatal);
				logger.LogEvent("ModuleUpgradeManifest.Load()", manifestFilepath, null, ex);
			}
			return ugrmanifest;
		}
	}
}
