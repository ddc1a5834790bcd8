/*
 * Process-wide static registry that creates shared services on first read and caches them. It
 * holds machine configuration, the solution manifest, the entity collection, the rules engine, the
 * factory and the application connector. Some getters depend on others: SolutionManifest reads
 * MachineConfig for its path, and AppConnector reads SolutionManifest for its modules. Reset
 * clears part of the cache so those objects are rebuilt on their next read.
 */
namespace GARLAVEX.Platform
{
    using System;
    using System.Collections;
    using System.Reflection;
    
    using GARLAVEX.Platform.Engines;
    
    
    public class GlobalRegistry
    {
        
        private const string SolutionManifestFilename = "SolutionManifest.xml";
        
        private static CMachineConfig _machineConfig = null;
        
        private static SolutionManifest _solutionManifest = null;
        
        private static EntityCollection _entities = null;
        
        private static ApplicationConnector _appConnector = null;
        
        private static VSFFactory _factory = null;
        
        private static VSFFactory _baseFactory = null;
        
        private static RulesEngine _rulesEngine = null;
        
        public static string ServiceWakeFile
        {
            get
            {
                return "GARLAVEXService.wake";
            }
        }
        
        public static string ServiceStopFile
        {
            get
            {
                return "GARLAVEXService.stop";
            }
        }
        
        public static string UpdateInprogressFile
        {
            get
            {
                return "GARLAVEXService.update";
            }
        }
        
        public static CMachineConfig MachineConfig
        {
            get
            {
                if ((_machineConfig == null))
                {
                    _machineConfig = CMachineConfig.CreateSettings();
                }
                return _machineConfig;
            }
        }
        
        public static RulesEngine RulesEngine
        {
            get
            {
                if ((_rulesEngine == null))
                {
                    _rulesEngine = new RulesEngine();
                }
                return _rulesEngine;
            }
        }
        
        public static SolutionManifest SolutionManifest
        {
            get
            {
                if ((_solutionManifest == null))
                {
                    string manifestPath;
                    // The path is plain concatenation, so MachineConfigPath must already end with
                    // a directory separator for the manifest file to be found.
                    manifestPath = (MachineConfig.MachineConfigPath + SolutionManifestFilename);
                    _solutionManifest = SolutionManifest.Load(manifestPath);
                }
                return _solutionManifest;
            }
        }
        
        public static EntityCollection Entities
        {
            get
            {
                if ((_entities == null))
                {
                    _entities = new EntityCollection();
                }
                return _entities;
            }
        }
        
        /// <summary>
        /// A factory set explicitly takes precedence. When none is set, or it is set back to null,
        /// a default VSFFactory is built once and reused.
        /// </summary>
        public static VSFFactory Factory
        {
            get
            {
                if ((_factory == null))
                {
                    if ((_baseFactory == null))
                    {
                        _baseFactory = new VSFFactory();
                    }
                    return _baseFactory;
                }
                else
                {
                    return _factory;
                }
            }
            set
            {
                _factory = value;
            }
        }
        
        /// <summary>
        /// Builds the connector on first read from the manifest's connector modules, and with
        /// several registered it warns and uses the last one. It first tries a fixed namespace and
        /// class in the module's admin assembly. If that fails, it falls back to the first type in
        /// the module assembly whose direct base type is ApplicationConnector. Finding nothing
        /// throws, including for an empty module list, which is also logged before the throw.
        /// </summary>
        public static ApplicationConnector AppConnector
        {
            get
            {
                if ((_appConnector != null))
                {
                    return _appConnector;
                }
                string appName = null;
                Assembly assembly = null;
                ArrayList connectors = SolutionManifest.ConnectorModules;
                if (connectors.Count == 0)
                {
                    Logger.LogError(Logger.Logs.DB, "GlobalRegistry.AppConnector", "No Application Connectors registered", null, "");
                }
                else
                {
                    if (connectors.Count > 1)
                    {
                        Logger.LogWarning(Logger.Logs.DB, "GlobalRegistry.AppConnector", "More than one Application Connector Registered", null, "VSF Only supports a single Application Registered at a time");
                    }
                    ModuleConfiguration mod = connectors[(connectors.Count - 1)] as ModuleConfiguration;
                    appName = mod.Name;
                    _appConnector = (AssemblyUtils.CreateAssemblyObject(mod.AdminAssemblyName, "GARLAVEX.AppConnectors.RMS12", "RMS12AppConnector") as ApplicationConnector);
                    if ((_appConnector == null))
                    {
                        assembly = SolutionManifest.LoadModuleAssembly(mod);
                        if ((assembly != null))
                        {
                            System.Type[] types = assembly.GetTypes();
                            foreach (System.Type type in types)
                            {
                                // Only direct subclasses match; a type deriving through an
                                // intermediate class is skipped.
                                if ((type.BaseType == typeof(ApplicationConnector)))
                                {
                                    object objV = assembly.CreateInstance(type.ToString());
                                    _appConnector = (objV as ApplicationConnector);
                                    break;
                                }
                            }
                        }
                    }
                }
                // A connector built here is named after the module's Name.
                if (_appConnector != null)
                {
                    _appConnector.AppConnectorName = appName;
                }
                else
                {
                    throw new System.Exception("Unable to load an Application Connector");
                }
                return _appConnector;
            }
            // A connector assigned here is returned as it is on later reads, without its name
            // being set.
            set
            {
                _appConnector = value;
            }
        }
        
        /// <summary>
        /// Clears the configuration, manifest, connector and entity caches so the next reads
        /// rebuild them; the rules engine and both factories are kept.
        /// </summary>
        public static void Reset()
        {
            _machineConfig = null;
            _solutionManifest = null;
            _appConnector = null;
            _entities = null;
        }
    }
}
