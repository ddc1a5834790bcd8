/*
 * Declares the module-administration values: the VSFLayer a module belongs to, its file type and
 * install location, installed-module flags, sync scope and the config file an install targets.
 */
using System;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Summary description for EModule.
	/// </summary>
	public enum VSFLayer
	{
		Platform,
    Services,
		Business,
		Vertical,
		Connector,
		Customization,
    Content,
    Component,
    Data,
    Solution
	}

  public enum ModuleFileType
	{
    Unknown,
    DLL,
    EXE,
    Config,
    Content
	}

  /// <summary>
  /// SolutionManifest loads GAC admin assemblies by full name and ApplicationPath ones from file,
  /// and it returns no assembly for the other values.
  /// </summary>
  public enum ModuleLocation
  {
    Unknown,
    GAC,
    ApplicationPath,
    GARLAVEXSolutions
  }

  [FlagsAttribute]
	public enum InstalledModules
	{
    None  = 0,
    Director  = 1,
    Loyalty   = 2,
    Clubs     = 3,
    WebStore  = 4
	}

  public enum DataSyncType
  {
    Full,
    Partial
  }

  /// <summary>
  /// InstallConfigFile maps each value to the matching MachineConfig directory.
  /// </summary>
  public enum ConfigFileType
  {
    Common,
    Client,
    Machine
  }
}
