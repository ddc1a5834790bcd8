/*
 * Installs, upgrades and removes solution modules and their database. A per-module ModuleAdmin
 * subclass records itself in GlobalRegistry.SolutionManifest when it is installed, upgraded or
 * uninstalled. Static helpers on ModuleAdmin install the tables and stored procedures, compare the
 * stored schema versions from VSFStatus, and copy config files into the machine's config
 * directories. SolutionManifest keeps one ModuleConfiguration list per layer group and rewrites
 * its XML file after every add or remove. When the file cannot be read it falls back to an empty
 * manifest. At run time it loads a module's admin assembly from the GAC or from a file and creates
 * the first type in it that derives directly from ModuleAdmin.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.EnterpriseServices.Internal;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Summary description for ModuleAdmin.
	/// </summary>
	public abstract class ModuleAdmin
	{
		#region Enum Definitions
		/// <summary>
		/// Result of IsDBUpgradeNeeded: OK means nothing to do, Fail means the status record could
		/// not be read, and Upgrade means the schema is behind. NoDataSettings and NoAccess are the
		/// add-in's names for Fail and Upgrade.
		/// </summary>
		public enum UpgradeStatus
		{
			OK,
			Fail,
			Upgrade,
			NoAccess = Upgrade,
			NoDataSettings = Fail
		}
		#endregion

    #region Member Variables
    /// <summary>
    /// Together with ModuleLayer, this is the key into the manifest: the layer picks the list, and
    /// the name picks the entry to replace or remove.
    /// </summary>
    public string ModuleName = null;
    public VSFLayer ModuleLayer;
    #endregion

		#region Constructors
    /// <summary>
    /// Being private, it forces derived admins to chain to the name-and-layer constructor.
    /// </summary>
    private ModuleAdmin() {}

    public ModuleAdmin(string moduleName, VSFLayer layer)
    {
      ModuleName = moduleName;
      ModuleLayer = layer;
    }

    #endregion


    #region Virtual Methods
    /// <summary>
    /// Each module supplies its own install. The protected overload below is the shared step that
    /// records the module in the manifest.
    /// </summary>
    public abstract void InstallModule(string updateFilemask, StringDictionary setupParms);

    /// <summary>
    /// The default reports OK without showing any form, so a module with nothing to configure need
    /// not override it.
    /// </summary>
    public virtual DialogResult ShowConfigUI(Form parent)
    {
      return DialogResult.OK;
    }

    /// <summary>
    /// A null result means the module adds no admin menu entry.
    /// </summary>
    public virtual MenuItem GetAdminContextMenu()
    {
      return null;
    }

    /// <summary>
    /// Passes no last-setup-run, so AddModule stores the update filemask as LastSetupRun. A GAC
    /// location also installs the admin assembly into the GAC, and the manifest is saved.
    /// </summary>
    protected virtual void InstallModule(string updateFilemask, Assembly adminAssembly, ModuleLocation location, StringDictionary setupParms)
    {
      GlobalRegistry.SolutionManifest.AddModule(ModuleName, ModuleLayer, location, adminAssembly, updateFilemask, null);
    }

    /// <summary>
    /// Removes the entry by name from the layer's list. For a GAC module it first tries to remove
    /// the assembly from the GAC.
    /// </summary>
    public virtual void UnInstallModule()
    {
      GlobalRegistry.SolutionManifest.RemoveModule(ModuleName, ModuleLayer);
    }

    /// <summary>
    /// Re-registers the module against its admin's assembly and keeps the stored update filemask,
    /// so the manifest's version follows the running code.
    /// </summary>
    public virtual void UpgradeModule(string currSetupFilepath, StringDictionary setupParms)
    {
      // A null path leaves currFilemask null, and AddModule then stores the update filemask as
      // LastSetupRun.
      string currFilemask = null;
      if (currSetupFilepath != null) FileHandler.SplitFile(currSetupFilepath, out currFilemask);

      // An existing entry keeps its location and update filemask. Only the fields read from the
      // assembly (version, full name, path) and LastSetupRun are refreshed.
      ModuleConfiguration moduleConfig = GlobalRegistry.SolutionManifest.GetModuleConfig(ModuleName, ModuleLayer);
      if (moduleConfig != null)
      {
        GlobalRegistry.SolutionManifest.AddModule(ModuleName, ModuleLayer, moduleConfig.AdminLocation, GetType().Assembly, moduleConfig.UpdateFilemask, currFilemask);        
      }
      else
      {
        // A module with no entry yet is registered at ApplicationPath with no update filemask.
        GlobalRegistry.SolutionManifest.AddModule(ModuleName, ModuleLayer, ModuleLocation.ApplicationPath, GetType().Assembly, null, currFilemask);
      }
    }
		#endregion

    #region Install/Upgrade Installer Methods

    /// <summary>
    /// Runs in a fixed order: load status, refuse a downgrade, update tables, create stored
    /// procedures, then record versions. Versions are saved only after both database steps succeed,
    /// so a failed run leaves the previous versions for the next IsDBUpgradeNeeded check.
    /// </summary>
    public static void InstallDatabase()
    {
      VSFStatus vsfStatus = new VSFStatus();
      // The result is ignored. With no status row, Load sets the versions to "0" and leaves Id at
      // 0, so the final Save inserts a row rather than updating one.
      vsfStatus.Load();

      string logmsg = String.Format("Installing Database for the installed module...  Current CommmonDBVersion={0}, ClientDBVersion={1}", 
        vsfStatus.CommonDBVersion, vsfStatus.ClientDBVersion);
      Logger.LogNotice(Logger.Logs.Install, "InstallDatabase()", null, null, logmsg);

      // Without a connector there is no table or procedure library, so the method returns after a
      // warning and changes nothing.
      if (GlobalRegistry.AppConnector == null) 
      {
        string msg1 = String.Format("No application connector installed.");
        Logger.LogWarning(Logger.Logs.Install, "InstallDatabase()", null, null, msg1);
        return;
      }
      
      TableLibrary tableLibrary = GlobalRegistry.AppConnector.TableLibrary;
      // Versions are compared as strings with String.Compare. For example, a stored "2.1" against
      // a library "2.0" compares greater, so the install throws rather than downgrading. A null
      // stored version skips its half of the check.
      if ((vsfStatus.CommonDBVersion != null && String.Compare(vsfStatus.CommonDBVersion, tableLibrary.CommonDBVersion)>0) ||
          (vsfStatus.ClientDBVersion != null && String.Compare(vsfStatus.ClientDBVersion, tableLibrary.ClientDBVersion)>0))
      {
        string msg2 = String.Format("Current database is a newer version than requested by the installation.");
        Logger.LogError(Logger.Logs.Install, "InstallDatabase()", null, null, msg2);
        throw new Exception(msg2);
      }

      // A failure here throws before stored procedures are created and before any status is
      // written.
      if (tableLibrary.UpdateTables())
      {
        string msg3 = String.Format("Successfully Installed Databases Tables.");
        Logger.LogNotice(Logger.Logs.Install, "InstallDatabase()", null, null, msg3);
      }
      else
      {
        string msg3 = String.Format("Failed Installation of Database Tables!");
        Logger.LogError(Logger.Logs.Install, "InstallDatabase()", null, null, msg3);
        throw new Exception(msg3);
      }

      string msg4 = String.Format("Installing Database Stored Procedures...");
      Logger.LogNotice(Logger.Logs.Install, "InstallDatabase()", null, null, msg4);
      ProcLibrary procLibrary = GlobalRegistry.AppConnector.ProcLibrary;
      if (procLibrary.CreateStoredProcedures())
      {
        string msg5 = String.Format("Successfully Created Stored Procedures.");
        Logger.LogNotice(Logger.Logs.Install, "InstallDatabase()", null, null, msg5);
      }
      else
      {
        string msg5 = String.Format("Failed Create Stored Procedures!");
        Logger.LogError(Logger.Logs.Install, "InstallDatabase()", null, null, msg5);
        throw new Exception(msg5);
      }

      vsfStatus.CommonDBVersion = tableLibrary.CommonDBVersion;
      vsfStatus.ClientDBVersion = tableLibrary.ClientDBVersion;
      vsfStatus.Save();
    }

    /// <summary>
    /// Returns Fail whenever Load returns false, which includes an empty status table. With no
    /// connector it returns OK without comparing anything. For example, a stored "1.0" against a
    /// library "1.1" compares less and yields Upgrade.
    /// </summary>
    public static UpgradeStatus IsDBUpgradeNeeded(string moduleName)
    {
      VSFStatus vsfStatus = new VSFStatus();
      if (!vsfStatus.Load()) return UpgradeStatus.Fail;

      if (GlobalRegistry.AppConnector != null)
      {
        TableLibrary tableLibrary = GlobalRegistry.AppConnector.TableLibrary;
        if (vsfStatus.CommonDBVersion == null || vsfStatus.ClientDBVersion == null)
        {
          return UpgradeStatus.Upgrade;
        }
        else if (String.Compare(vsfStatus.CommonDBVersion, tableLibrary.CommonDBVersion) < 0 ||
          String.Compare(vsfStatus.ClientDBVersion, tableLibrary.ClientDBVersion) < 0)
        {
          return UpgradeStatus.Upgrade;
        }
      }

      return UpgradeStatus.OK;
    }
    
    /// <summary>
    /// srcFile is a bare file name joined to both the source directory and the chosen config
    /// directory, so the copy keeps its name. If overwrite is false and the target exists,
    /// File.Copy throws IOException, which is logged and rethrown.
    /// </summary>
    public void InstallConfigFile(string srcFile, string sourcePath, ConfigFileType configFiletype, bool overwrite)
    {
      string destPath, msg;

      if (sourcePath == null || sourcePath.Length < 1)
      {
        msg = String.Format("No Path Specified to Copy Installation Files From!");
        Logger.LogError(Logger.Logs.Install, "InstallConfigFile()", null, this, msg);
        throw new Exception(msg);
      }

      msg = String.Format("Installing Configuration files from {0}...", sourcePath);
      Logger.LogNotice(Logger.Logs.Install, "InstallConfigFile()", null, this, msg);

      if (srcFile == null || srcFile.Length < 1)
      {
        msg = String.Format("Module Configuration File is NULL or Empty!");
        throw new Exception(msg);
      }

      // The default branch is reached only by values outside the three defined members, such as a
      // cast integer.
      switch (configFiletype)
      {
        case ConfigFileType.Common:
          destPath = GlobalRegistry.MachineConfig.CommonConfigPath;
          break;
        case ConfigFileType.Client:
          destPath = GlobalRegistry.MachineConfig.ClientConfigPath;
          break;
        case ConfigFileType.Machine:
          destPath = GlobalRegistry.MachineConfig.MachineConfigPath;
          break;
        default:
          msg = String.Format("Module File Type is not valid.");
          throw new Exception(msg);
      }

      msg = String.Format("Module Config file copy of {0} to {1} (overwrite={2})...", srcFile, destPath, overwrite.ToString());
      Logger.LogNotice(Logger.Logs.Install, this.GetType().FullName + "->InstallFile()", null, this, msg);

      try
      {
        sourcePath = Path.Combine(sourcePath, srcFile);
        destPath = Path.Combine(destPath, srcFile);
        File.Copy(sourcePath, destPath, overwrite);

        // File.Copy carries over the source's attributes. A read-only source would otherwise leave
        // an installed config that cannot be edited or overwritten in place.
        FileAttributes attributes = File.GetAttributes(destPath);
        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
          attributes = attributes & ~FileAttributes.ReadOnly;
          File.SetAttributes(destPath, attributes);
        }
      }
      catch (Exception ex)
      {
        msg = String.Format("Exception for File Copy of {0} to {1}.  Exception: {2}", srcFile, destPath, ex.Message);
        Logger.LogError(Logger.Logs.Install, this.GetType().FullName + "->InstallFile()", null, this, msg);
        // A bare throw rethrows the original exception with its stack trace after logging.
        throw;
      }
    }

    /// <summary>
    /// All entries are appended to one log message. StringDictionary stores its keys lower-cased,
    /// so keys appear that way here. A null dictionary throws at Count.
    /// </summary>
    public static void LogSetupParameters(StringDictionary parms)
    {
      string msg = String.Format("Setup parameters. Count={0}\n", parms.Count);
      foreach (DictionaryEntry de in parms) 
      {
        msg += String.Format(" -- {0}={1} -- ", de.Key, de.Value);
      }
      Logger.LogNotice(Logger.Logs.Install, "LogSetupParameters()", null, null, msg);
    }
    #endregion
	}

	#region ModuleConfiguration Admin class

  /// <summary>
  /// One manifest entry, written as a Module element inside its layer's array. Its values are
  /// public fields because XmlSerializer writes public members.
  /// </summary>
  [XmlTypeAttribute("ModuleConfiguration")]
	public class ModuleConfiguration
	{
		public string Name;
		public VSFLayer Layer;
		public ModuleLocation AdminLocation;
		public string ApplicationPath;
		public string AdminAssembly;
		public string AdminAssemblyName;
		public string UpdateFilemask;
    public string LastSetupRun;
		public string Version;

		public ModuleConfiguration(string name, VSFLayer layer, ModuleLocation location, Assembly adminAssembly, string updateFilemask)
		{	
			Name = name;
			Layer = layer;
			AdminLocation = location;
			UpdateFilemask = updateFilemask;
			// The version comes from the admin assembly's name. FullName is what
			// LoadModuleAssembly uses to load a GAC module.
			Version = adminAssembly.GetName().Version.ToString();
			AdminAssembly = adminAssembly.FullName;
      // The assembly location is split into directory and file name, and a trailing backslash is
      // added if missing. AdminAssemblyPath can then join them directly, for example "C:\Apps\Mod"
      // + "Mod.Admin.dll" gives "C:\Apps\Mod\Mod.Admin.dll".
      FileHandler.SplitPath(adminAssembly.Location, out ApplicationPath, out AdminAssemblyName);
      if (ApplicationPath[ApplicationPath.Length-1] != '\\') 
        ApplicationPath += "\\";
		}

    /// <summary>
    /// Built from two stored fields, so it is left out of the XML.
    /// </summary>
    [XmlIgnore()]
    public string AdminAssemblyPath { get { return String.Format("{0}{1}", ApplicationPath, AdminAssemblyName); } }

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create entries when reading the
		/// manifest.
		/// </summary>
		public ModuleConfiguration() {}
	}

  [XmlTypeAttribute("AutoUpdateSettings")]
  public class AutoUpdateSettings
  {
    // Which components to update
    public bool UpdateVSFSystem;
    public bool UpdateVerticalModules;
    public bool UpdateCustomizations;
    public bool UpdateContent;

    // When to check for updates
    public int SoftwareUpdateTime;
    public int ContentUpdateTime;

    /// <summary>
    /// The defaults turn on updates for all four categories. The two times keep the values set
    /// here.
    /// </summary>
    public AutoUpdateSettings()
    {
      this.UpdateVSFSystem = true;
      this.UpdateVerticalModules = true;
      this.UpdateCustomizations = true;
      this.UpdateContent = true;
      this.SoftwareUpdateTime = 2;
      this.ContentUpdateTime = 0;
    }
  }
  
  /// <summary>
  /// XmlInclude tells the serializer about ModuleConfiguration, because the untyped ArrayLists give
  /// it no element type.
  /// </summary>
  [XmlTypeAttribute("SolutionManifest")]
  [XmlInclude(typeof(ModuleConfiguration))]
	public class SolutionManifest
	{
		#region Constants

		/// <summary>
		/// The same root element name is used for writing and reading, so a saved manifest loads
		/// back.
		/// </summary>
		private const string ManifestElement = "SolutionManifest";
		
		#endregion

		#region member variables

    /// <summary>
    /// Not serialized. Load sets it after reading, so a later Save() writes back to the same file.
    /// </summary>
    [XmlIgnore()]
    public string ManifestFilepath;
    public AutoUpdateSettings AutoUpdateSettings;

			// Platform and VSF Module Collections

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList VSFPlatformModules;

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList VSFBusinessModules;

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList VerticalModules;

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList ConnectorModules;

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList CustomizationModules;

    [XmlArray(), XmlArrayItem(ElementName="Module", Type=typeof(ModuleConfiguration), IsNullable=true)]
    public ArrayList ContentModules;

    public string PlatformVersion { get { return "TODO"; } }
		
		#endregion

		#region Public Interfaces

		/// <summary>
		/// Builds the entry. An empty lastSetupRun makes LastSetupRun the setup filemask; otherwise
		/// LastSetupRun is the out value of FileHandler.SplitFile. A GAC module is installed into
		/// the GAC before the entry is stored.
		/// </summary>
		public void AddModule(string moduleName, VSFLayer layer, ModuleLocation location, Assembly adminAssembly, string setupFilemask, string lastSetupRun)
		{
			ModuleConfiguration parameters = new ModuleConfiguration(moduleName, layer, location, adminAssembly, setupFilemask);
			if (lastSetupRun == null || lastSetupRun.Length <= 0)
				parameters.LastSetupRun = setupFilemask;
			else
				FileHandler.SplitFile(lastSetupRun, out parameters.LastSetupRun);

			if (location == ModuleLocation.GAC) 
			{
				Publish publish = new Publish();
				string path = adminAssembly.Location;
				publish.GacInstall(path);
			}

			AddModule(parameters);
		}

    /// <summary>
    /// Replaces by name: the first matching entry is removed and the new one is appended, so a
    /// re-added module moves to the end of its list. The break is required because removing from an
    /// ArrayList invalidates the foreach enumerator. Every add rewrites the whole manifest file.
    /// </summary>
    public void AddModule(ModuleConfiguration moduleConfig)
    {
      ArrayList modList = GetModuleList(moduleConfig.Layer);
      foreach (ModuleConfiguration config in modList)
      {
        if (config.Name == moduleConfig.Name) 
        {
          modList.Remove(config);
          break;
        }
      }

      modList.Add(moduleConfig);
      Save();
	  }
    
		/// <summary>
		/// A name with no match changes nothing and saves nothing. GAC removal errors are
		/// swallowed, so the entry is still removed. The break ends the loop right after the list
		/// is modified.
		/// </summary>
		public void RemoveModule(string moduleName, VSFLayer layer)
		{
      ArrayList modList = GetModuleList(layer);
      foreach (ModuleConfiguration config in modList)
      {
        if (config.Name == moduleName) 
        {
          if (config.AdminLocation == ModuleLocation.GAC)
          {
            try
            {
              Publish publish = new Publish();
              publish.GacRemove(config.AdminAssemblyPath);
            }
            catch (Exception) 
            {} // Failure to remove is okay
          }
          modList.Remove(config);
          Save();
          break;
        }
      }
			
		}

    /// <summary>
    /// Returns null when the name, compared case-sensitively, is not in the layer's list.
    /// Component, Data and Solution layers throw.
    /// </summary>
    public ModuleConfiguration GetModuleConfig(string moduleName, VSFLayer layer) 
    {
      ArrayList configureList = null;
      ModuleConfiguration config = null;

      switch (layer) 
      {
        case VSFLayer.Platform :
        case VSFLayer.Services :
          configureList = VSFPlatformModules;
          break;
        case VSFLayer.Business :
          configureList = VSFBusinessModules;
          break;
        case VSFLayer.Vertical :
          configureList = VerticalModules;
          break;
        case VSFLayer.Connector :
          configureList = ConnectorModules;
          break;
        case VSFLayer.Customization :
          configureList = CustomizationModules;
          break;
        case VSFLayer.Content :
          configureList = ContentModules;
          break;
        default:
          throw new Exception(String.Format("Unable to get Module Configuration for VSF Layer {0} - Not supported", layer.ToString()));
      }

      foreach (ModuleConfiguration m in configureList) 
      {
        if ((string)m.Name == moduleName) 
        {
          config = m;
          break;
        }
      }

      return config;
    }

    #endregion

    #region Constructors
		/// <summary>
		/// Both constructors go through Init, so the settings and every list start non-null. That
		/// includes manifests created by XmlSerializer and the fallback built in Load.
		/// </summary>
		public SolutionManifest()
		{
      Init(null);
		}

    public SolutionManifest(string manifestFilepath)
    {
      Init(manifestFilepath);
    }

    private void Init(string filepath)
    {
      this.ManifestFilepath = filepath;

      this.AutoUpdateSettings = new AutoUpdateSettings();
      this.VSFPlatformModules = new ArrayList();
      this.VSFBusinessModules = new ArrayList();
      this.VerticalModules    = new ArrayList();
      this.ConnectorModules   = new ArrayList();
      this.CustomizationModules = new ArrayList();
      this.ContentModules     = new ArrayList();
    }
    #endregion

		#region File Handling
		public void Save()
		{
			Save(ManifestFilepath);
		}

		public void Save(string manifestFilepath)
		{
			// Writes the whole manifest under the SolutionManifest root element.
			Serialize.CreateFile(manifestFilepath, this, typeof(SolutionManifest), ManifestElement);
		}

    /// <summary>
    /// Never returns null. If ReadFile reports false, the result is not a SolutionManifest, or
    /// reading throws, a new empty manifest bound to the same path is returned. Every case except
    /// the false report is logged. A later Save then writes that empty manifest over the file.
    /// </summary>
    public static SolutionManifest Load(string manifestFilepath)
		{
			object obj = null;
      SolutionManifest manifest = null;

      try 
      {
        if (Serialize.ReadFile(manifestFilepath, out obj, typeof(SolutionManifest), SolutionManifest.ManifestElement))
        {
          manifest = obj as SolutionManifest;
          if (manifest == null) 
          {
            string msg = String.Format("Failed to Load SolutionManifest from File!");
            // This throw is caught by the handler below, so it is logged rather than propagated.
            throw new Exception(msg);
          }
          manifest.ManifestFilepath = manifestFilepath;
        }
      }
			catch (Exception ex) 
			{
				Logger l = new Logger(Logger.Logs.Main, Logger.Levels.Error);
				l.LogEvent("SolutionManifest.Load()", manifestFilepath, "Manifest file load error", ex);
			}

      if (manifest == null) manifest = new SolutionManifest(manifestFilepath);
      return manifest;
		}
		#endregion

		#region Runtime Configuration

    /// <summary>
    /// Loads GAC modules by full name and ApplicationPath modules from file. Unknown and
    /// GARLAVEXSolutions locations return null.
    /// </summary>
    public static Assembly LoadModuleAssembly(ModuleConfiguration module)
    {
      if (module.AdminLocation == ModuleLocation.GAC)
      {
        return AssemblyUtils.LoadAssembly(module.AdminAssembly);
      }
      else if (module.AdminLocation == ModuleLocation.ApplicationPath)
      {
        return AssemblyUtils.LoadAssemblyFromFile(module.AdminAssemblyPath);
      }
      return null;
    }

    /// <summary>
    /// Returns null when the manifest has no entry for the name and layer.
    /// </summary>
    public static Assembly LoadModuleAssembly(string moduleName, VSFLayer layer)
    {
      Assembly assembly = null;
      ModuleConfiguration m = GlobalRegistry.SolutionManifest.GetModuleConfig(moduleName, layer);
      if (m != null) 
      {
        assembly = LoadModuleAssembly(m);
      }
      return assembly;
    }

    /// <summary>
    /// Only types whose direct base is ModuleAdmin match, and the first one in GetTypes order wins;
    /// null is returned if none matches. Assembly.CreateInstance by full name uses a public
    /// parameterless constructor, so a derived admin needs one that passes its name and layer to
    /// the base.
    /// </summary>
    public static ModuleAdmin GetModuleAdminFromAssembly(ModuleConfiguration module)
    {
      ModuleAdmin admin = null;
      Assembly assembly = null;

      assembly = LoadModuleAssembly(module);

      Type[] atypes = assembly.GetTypes();

      foreach (Type atype in atypes)
      {
        if (atype.BaseType == typeof(ModuleAdmin))
        {
          object o = assembly.CreateInstance(atype.ToString());
          admin = o as ModuleAdmin;
          break;
        }
      }

      return admin;
    }

    /// <summary>
    /// Uses the same search as above, but on an assembly loaded from an explicit file path, with no
    /// manifest entry needed.
    /// </summary>
    public static ModuleAdmin GetModuleAdminFromAssembly(string assemblyPath)
    {
      ModuleAdmin admin = null;
      Assembly assembly = null;

      assembly = AssemblyUtils.LoadAssemblyFromFile(assemblyPath);

      Type[] atypes = assembly.GetTypes();
      Type adminType = typeof(ModuleAdmin);

      foreach (Type atype in atypes)
      {
        if (atype.BaseType == adminType)
        {
          object o = assembly.CreateInstance(atype.ToString());
          admin = o as ModuleAdmin;
          break;
        }
      }

      return admin;
    }

		#endregion

    #region Helper

    /// <summary>
    /// Shared by AddModule and RemoveModule. It uses the same layer-to-list mapping as
    /// GetModuleConfig, and unsupported layers throw.
    /// </summary>
    private ArrayList GetModuleList(VSFLayer layer)
    {
      ArrayList modList = null;
      switch (layer) 
      {
        case VSFLayer.Platform :
        case VSFLayer.Services :
          modList = VSFPlatformModules;
          break;
        case VSFLayer.Business :
          modList = VSFBusinessModules;
          break;
        case VSFLayer.Vertical :
          modList = VerticalModules;
          break;
        case VSFLayer.Connector :
          modList = ConnectorModules;
          break;
        case VSFLayer.Customization :
          modList = CustomizationModules;
          break;
        case VSFLayer.Content:
          modList = ContentModules;
          break;
        default:
          throw new Exception(string.Format("Unable to get Module Configuration for VSF Layer {0} - Not supported", layer.ToString()));
      }
      return modList;
    }

    #endregion
	}
	#endregion
}
