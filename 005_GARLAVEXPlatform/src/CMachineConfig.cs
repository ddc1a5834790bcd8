/*
 * Reads and writes one machine's configuration from two stores. Registry-backed values under the
 * BeldaVex Settings key are loaded on first read by the GetRegistry* and
 * GetEncryptedRegistrySetting helpers and written back by SaveRegistrySettings. The XML-mapped
 * properties only read and write the in-memory Settings bag, which Serialize.CreateFile and
 * Serialize.ReadFile turn into, and back from, the machine configuration file. Every folder path,
 * including that file's location, is built by appending names to the registry Folder value.
 * CreateSettings uses a default instance to find the file and returns either the deserialized
 * instance or that default.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using GARLAVEX.Platform.Serialization;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.Platform {
    /// <summary>
    /// Holds one machine's settings. Fields marked XmlIgnore come from the registry under
    /// SOFTWARE\BeldaVex\Settings; the rest are written to MachineConfig.xml. Values are
    /// cached in Settings by SettingsNames name.
    /// </summary>
    [XmlType("MachineConfiguration")]
    public class CMachineConfig {
        #region Instance Vars
        /// <summary>
        /// Stays null until DatabaseConfig is first read or set, and InstallSettings saves database
        /// keys only when it is non-null. An instance whose database settings were never touched
        /// therefore writes no database keys.
        /// </summary>
        private CDatabaseConfig _dbConfig = null;
        /// <summary>
        /// Backing store for the Settings bag. It is created on first access by the Settings
        /// getter, so every helper can index it without a null check.
        /// </summary>
        private ObjectCollection _settings = null;
        /// <summary>
        /// A null or empty array means IsLogEnabled reports false for every log area.
        /// </summary>
        private Logger.Logs[] _logEnabled = null;
        /// <summary>
        /// Holds the value used before any XML assignment. Later changes go through the
        /// MaxEntitiesPerSync setter, which replaces out-of-range values with 1000 rather than with
        /// this 500.
        /// </summary>
        private int maxEntitiesPerSync = 500;
        /// <summary>
        /// These two are public fields without XmlIgnore, so under System.Xml.Serialization rules
        /// they are part of the XML shape alongside the XmlElement properties. They never pass
        /// through the Settings bag.
        /// </summary>
        public string AppServerVroot = "BeldaVex";
        public bool UseCentralStaging = false;
        #endregion
        #region Constructor
        public CMachineConfig() {
            _dbConfig = null;
            _settings = null;
        }
        #endregion
        #region Constants
        private const string UrlPrefix              = "http://";
        /// <summary>
        /// Appended after every folder name in the path properties, so each derived path ends with
        /// a separator and the next name can be concatenated directly.
        /// </summary>
        private const string strBackslash           = @"\";
        private const string strForwardslash        = @"/";

        ///////////////////////////////////////////////////////////////////////
        // Registry path/file settings
        ///////////////////////////////////////////////////////////////////////
        public const string GARLAVEXRootName           = "BeldaVex";			// BeldaVex root directory
        /// <summary>
        /// Appended to MachineConfigPath by MachineConfigFile. With the default root this gives
        /// c:\BeldaVex\Machine\Config\MachineConfig.xml.
        /// </summary>
        public const string MachineConfigName     = "MachineConfig.xml";	// machine configuration file
        /// <summary>
        /// Root key passed to every Registry call in this class and to the database configuration's
        /// OpenDatabaseKeys and SaveDatabaseKeys.
        /// </summary>
        private const string regPathGARLAVEXRoot       = @"SOFTWARE\BeldaVex"; 
        /// <summary>
        /// Subkey under the root that holds the individual values; each value is named by a
        /// SettingsNames member's ToString().
        /// </summary>
        private const string regSettingsPath      = "Settings";
        ///////////////////////////////////////////////////////////////////////
        // Directory names
        ///////////////////////////////////////////////////////////////////////
        private const string strCentralName         = "Central";            // Central server directory
        private const string strCommonName          = "Common";             // common data directory
        private const string strClientDirName       = "Client";             // client data directory
        private const string strConfigName          = "Config";             // config files directory
        ///////////////////////////////////////////////////////////////////////
        private const string strMachineDirName      = "Machine";            // machine directory
        private const string strBackupName          = "Backup";             // backup directory
        private const string strDataName            = "Data";               // data directory corresponds to value in GARLAVEXSubsHandheld.cs
        private const string strInQueueName         = "InQueue";            // InQueue directory corresponds to value in GARLAVEXSubsHandheld.cs
        private const string strOutQueueName        = "OutQueue";           // OutQueue directory corresponds to value in GARLAVEXSubsHandheld.cs
        private const string strSuccessName         = "Success";            // Success directory corresponds to value in GARLAVEXSubsHandheld.cs
        private const string strFailedName          = "Failed";             // Failed directory corresponds to value in GARLAVEXSubsHandheld.cs
        private const string strHandheldName        = "Handheld";           // Handheld directory corresponds to GARLAVEXSubsHandheld.cs
        private const string strKioskName           = "Kiosk";              // Kiosk directory corresponds to GARLAVEXSubsKiosk.cs
        private const string strLogName             = "Logs";               // Logs directory
        private const string strImagesName          = "Images";             // Images directory
        ///////////////////////////////////////////////////////////////////////
        // Default values for each of the settings
        ///////////////////////////////////////////////////////////////////////
        private const string strDefaultFolderPath   = @"c:\BeldaVex\";     // default root folder for GARLAVEX (should be c:\BeldaVex\)
        private const bool fDefaultLogging          = false;                // default Logging 
        private const bool fDefaultLogEnabled       = false;                // default LogEnabled 
        private const int iDefaultSiteId            = 0;                    // default Store Id
        private const string strDefaultSiteKey      = @"0";                 // default Store Key
        private const string strDefaultAccessKey    = "";                   // default Access Key (no password)
        private const int stDefault                 = (int)SITE_TYPE.Unknown; // default Store Type
        private const bool fDefaultLaunchDebugger   = false;                // default LaunchDebugger
        private const bool fDefaultDeleteSuccess    = true;                 // default DeleteOnSuccess
        private const bool fDefaultDeleteFailure    = false;                // default DeleteOnFailure
        private const bool fDefaultDebugMode        = false;                // default DebugMode
        private const bool fDefaultDebugDatabase    = false;                // default DebugDatabase
        ///////////////////////////////////////////////////////////////////////
        private const int iDefaultFTPEndPointRetries    = 3;    // default FTPEndPointRetries,
        private const int iDefaultFTPEndPointWait       = 0;    // default FTPEndPointWait,
        private const int iDefaultFTPEndPointSleep      = 5;    // default FTPEndPointSleep
        private const int iDefaultBackupHour            = 1;    // default backup hour of 1:00 am
        private const int iDefaultBackupCount           = 7;    // default days of backups to maintain
        private const int iDefaultBackupTimeout         = 120;  // default timeout for backup functions
        private const bool fDefaultLocalHost            = false;// default LocalHost corresponds to value in Configurations.cs
        private const string strDefaultSystemId         = "";   // default SystemId
        private const string strDefaultRegistrationReminder = "";   // default registration reminder date
        private const int    iDefaultRegistrationStatus = 0; // not registered by default
        #endregion
        #region Protected Functions
        /// <summary>
        /// Lazy load-through cache for a string setting. If the bag has no entry under the
        /// setting's name, it reads the registry value with strDefault as fallback and stores the
        /// result. If that still leaves a null, strDefault is stored instead. Example: a missing
        /// Folder value gives c:\BeldaVex\, which later calls return from the bag without touching
        /// the registry.
        /// </summary>
        protected string GetRegistrySettingsString(SettingsNames setting, string strDefault) {
            string name = setting.ToString();
            if (Settings.IsNull(name)) {
                // The registry is consulted only on a cache miss, so later changes to the registry
                // are not seen by this instance once the entry is filled.
                this.Settings[name] = Registry.GetStringKey(regPathGARLAVEXRoot, regSettingsPath, name, strDefault);
                if (Settings.IsNull(name)) {
                    // if this is still null then set it to the default value
                    Settings[name] = strDefault;
                }
            }
            // The "as string" cast returns null instead of throwing if a non-string object sits
            // under this name.
            return Settings[name] as string;
        }
        /// <summary>
        /// Writes the bag entry to the registry only when it is non-null. Settings never read or
        /// assigned on this instance are left untouched in the registry.
        /// </summary>
        protected void SetRegistrySettingsString(SettingsNames setting) {
            string name = setting.ToString();
            if (!Settings.IsNull(name)) {
                string value = Settings[name] as string;
                Registry.SetStringKey(regPathGARLAVEXRoot, regSettingsPath, name, value);
            }
        }
        /// <summary>
        /// Registry counterpart for encrypted values. On a cache miss it reads the raw registry
        /// string with no fallback, then stores either the default or the decrypted text in the
        /// bag.
        /// </summary>
        protected string GetEncryptedRegistrySetting(SettingsNames setting, string defaultValue) {
            string name = setting.ToString();
            if (Settings.IsNull(name)) {
                string encryptedValue = Registry.GetStringKey(regPathGARLAVEXRoot, regSettingsPath, name, null);
                // A missing or empty registry value is not passed to DecryptData; the default is
                // cached instead.
                if ((encryptedValue == null) || (encryptedValue == "")) {
                    Settings[name] = defaultValue;
                }
                else {
                    EncryptDecrypt ed = new EncryptDecrypt();
                    // The decrypted plain text is what stays in the bag, so every later read
                    // returns it without decrypting again.
                    Settings[name] = ed.DecryptData(encryptedValue);
                }
            }
            return Settings[name] as string;
        }
        /// <summary>
        /// Inverse of GetEncryptedRegistrySetting: the plain text held in the bag is encrypted with
        /// a fresh EncryptDecrypt and only the encrypted string reaches the registry. A null entry
        /// writes nothing.
        /// </summary>
        protected void SetEncryptedRegistrySetting(SettingsNames setting) {
            string name = setting.ToString();
            if (!Settings.IsNull(name)) {
                // encrypt it
                string value = Settings[name] as string;
                EncryptDecrypt ed = new EncryptDecrypt();
                string encryptedValue = ed.EncryptData(value);
                Registry.SetStringKey(regPathGARLAVEXRoot, regSettingsPath, name, encryptedValue);
            }
        }
        /// <summary>
        /// Integer version of the registry load-through cache. It reads with iDefault as fallback
        /// and stores iDefault if the result is still null.
        /// </summary>
        protected int GetRegistrySettingsInteger(SettingsNames setting, int iDefault) {
            string name = setting.ToString();
            if (Settings.IsNull(name)) {
                this.Settings[name] = Registry.GetIntegerKey(regPathGARLAVEXRoot, regSettingsPath, name, iDefault);
                if (Settings.IsNull(name)) {
                    // if this is still null then set it to the default value
                    Settings[name] = iDefault;
                }
            }
            // Unboxes directly, so whatever sits under this name must be a boxed int by the time
            // it is returned.
            return (int)Settings[name];
        }
        /// <summary>
        /// The bag value goes through MiscUtils.ConvertInteger before being written. This lets the
        /// InstalledModules setter store its own type and still produce an integer registry value.
        /// </summary>
        protected void SetRegistrySettingsInteger(SettingsNames setting) {
            string name = setting.ToString();
            if (!Settings.IsNull(name)) {
                int iValue = MiscUtils.ConvertInteger(Settings[name]);
                Registry.SetIntegerKey(regPathGARLAVEXRoot, regSettingsPath, name, iValue);
            }
        }
        /// <summary>
        /// Reads only the in-memory bag, never the registry. This suits XML-mapped properties whose
        /// values arrive through their setters during deserialization. A missing entry returns
        /// iDefault without storing it.
        /// </summary>
        protected int GetSettingsInteger(SettingsNames setting, int iDefault) {
            string name = setting.ToString();
            int value = iDefault;
            if (!Settings.IsNull(name)) {
                value = (int)Settings[name];
            }
            return value;
        }
        /// <summary>
        /// Same as GetSettingsInteger for booleans: it returns fDefault when absent and does not
        /// cache the default.
        /// </summary>
        protected bool GetSettingsBoolean(SettingsNames setting, bool fDefault) {
            string name = setting.ToString();
            bool value = fDefault;
            if (!Settings.IsNull(name)) {
                value = (bool)Settings[name];
            }
            return value;
        }
        /// <summary>
        /// String form of the bag-only getter. Absent entries yield strDefault, and present ones
        /// are cast with a direct cast rather than "as".
        /// </summary>
        protected string GetSettingsString(SettingsNames setting, string strDefault) {
            string name = setting.ToString();
            string value = strDefault;
            if (!Settings.IsNull(name)) {
                value = (string)Settings[name];
            }
            return value;
        }
        #endregion
        #region Settings Names
        /// <summary>
        /// Each member's ToString() is both the registry value name and the key used by the
        /// string-based helpers. Renaming a member changes which registry value it reads and
        /// writes.
        /// </summary>
        protected enum SettingsNames {
            Folder, Logging, SiteId, SiteKey, SiteType,
            DeleteOnSuccess, DeleteOnFailure,
            DebugMode, DebugDatabase,
            FTPEndPointRetries, FTPEndPointWait, FTPEndPointSleep,
            BackupHour, BackupCount, BackupTimeout,
            LocalHost,
            AccessKey, SystemId, RegistrationStatus, RegistrationReminder,
            InstalledModules,
            OrgName, OrgAddress, OrgCity, OrgState, OrgZip,
            GenerateDigitalReceipts
        };
        #endregion
        #region Site Types
        /// <summary>
        /// The numbers are explicit because SiteType is stored and read back as an integer. A
        /// stored 3 maps to Production regardless of member order.
        /// </summary>
        public enum SITE_TYPE { Unknown=0, Development=1, Staging=2, Production=3, Kiosk=4, POS=5 }
        #endregion
        #region Properties
        #region DatabaseConfig
        // Database Entities ConnectionString
        [XmlIgnore]
        public CDatabaseConfig DatabaseConfig {
            // Created on first read and immediately filled from the database keys under the
            // BeldaVex root. Later reads return the same object.
            get {
                if (this._dbConfig==null) {
                    // initialize 
                    this._dbConfig = new CDatabaseConfig();
                    // now open the registry
                    this._dbConfig.OpenDatabaseKeys(CMachineConfig.regPathGARLAVEXRoot);
                }
                return this._dbConfig;
            }
            // A value assigned here replaces the lazily created one and is what InstallSettings
            // later saves.
            set {
                this._dbConfig = value;
            }
        }
        [XmlIgnore]
        public string ConnectionString {
            // Reading this forces the DatabaseConfig lazy load, so the first call also opens the
            // database registry keys.
            get { 
                return this.DatabaseConfig.ConnectString; 
            }
        }
        #endregion
        #region Directories and Path Properties
        // path containing 'BeldaVex' directory
        [XmlIgnore]
        public string GARLAVEXFolderPath {
            // Root folder from the registry (default c:\BeldaVex\) that every path property below
            // builds on. Each read goes through the Folder cache in GetRegistrySettingsString.
            get { 
                string _value = GetRegistrySettingsString(SettingsNames.Folder, strDefaultFolderPath);
                // Adds a trailing backslash and caches it, so every derived path can simply append
                // folder names, e.g. c:\BeldaVex becomes c:\BeldaVex\.
                if ((_value != null) && (!_value.EndsWith(@"\")) && (!_value.EndsWith(@"/"))) {
                    _value = _value + @"\";
                    // Stores the corrected value through the setter so the bag holds the
                    // separator-terminated form.
                    GARLAVEXFolderPath=_value;
                }
                return _value;
            }
            // Stores under the enum member, while the getter's helper reads and writes by the
            // member's name string.
            set { Settings[SettingsNames.Folder]=value; } 
        }
        [XmlIgnore]
        public InstalledModules InstalledModules {
            // Registry-backed integer converted to InstalledModules; an absent value yields 0.
            get {
                return (InstalledModules)GetRegistrySettingsInteger(SettingsNames.InstalledModules, 0); 
            }
            set { 
                Settings[SettingsNames.InstalledModules] = value;
                // Unlike the other registry-backed setters, this one writes to the registry
                // immediately instead of waiting for SaveRegistrySettings.
                SetRegistrySettingsInteger(SettingsNames.InstalledModules);
            }
        }
        // Site's StoreID, NOT THE CENTRAL/RETAIL's POSID
        [XmlIgnore]
        public int SiteId {
            // Registry-backed and read once per instance. The setter only updates the bag; the
            // value reaches the registry through SaveRegistrySettings.
            get { return (GetRegistrySettingsInteger(SettingsNames.SiteId, iDefaultSiteId)); }
            set { Settings[SettingsNames.SiteId] = value; }
        }
        // Site's StoreKey, NOT THE CENTRAL/RETAIL's POSID
        [XmlIgnore]
        public string SiteKey {
            get { return (GetRegistrySettingsString(SettingsNames.SiteKey, strDefaultSiteKey)); }
            set { Settings[SettingsNames.SiteKey] = value; }
        }
        // Site's Access Key for verifying the serial number
        [XmlIgnore]
        public string AccessKey {
            get { 
                // Decrypted on first read from the encrypted registry value, then served from the
                // bag. An empty or missing value yields the default access key.
                return (GetEncryptedRegistrySetting(SettingsNames.AccessKey, strDefaultAccessKey)); 
            }
            set { 
                // Stores plain text in the bag; SaveRegistrySettings encrypts it before writing.
                Settings[SettingsNames.AccessKey] = value; 
            }
        }
        // unique system identifier
        [XmlIgnore]
        public Guid SystemId {
            get {
                // An empty or missing SystemId returns Guid.Empty. Any other text is parsed by the
                // Guid constructor, which throws a FormatException when the text is not in a Guid
                // format.
                string strGuid = GetRegistrySettingsString(SettingsNames.SystemId, strDefaultSystemId);
                if ((strGuid == null) || (strGuid.Length==0)) {
                    return Guid.Empty;
                }
                return (new Guid(strGuid));
            }
            set {
                // Stored as a string in the Guid's default format, which the getter's Guid
                // constructor can parse back.
                Settings[SettingsNames.SystemId] = value.ToString();
            }
        }
        // registration status
        // SOFTWARE\BeldaVex\Settings\RegistrationStatus = value:int
        [XmlIgnore]
        public int RegistrationStatus {
            get { return (GetRegistrySettingsInteger(SettingsNames.RegistrationStatus, iDefaultRegistrationStatus)); }
            set { Settings[SettingsNames.RegistrationStatus] = value; }
        }
        [XmlIgnore]
        public DateTime RegistrationReminder {
            // Kept as text in the bag and registry and converted with Convert.ToDateTime on every
            // read. The parse therefore depends on the current culture's date format.
            get { return (Convert.ToDateTime(GetRegistrySettingsString(SettingsNames.RegistrationReminder, strDefaultRegistrationReminder))); }
            // DateTime.ToString() uses the current culture, matching the culture-sensitive
            // Convert.ToDateTime in the getter.
            set { Settings[SettingsNames.RegistrationReminder] = value.ToString(); }
        }
        // path to Central directory
        [XmlIgnore]
        public string CentralPath {
            // With the default root this is c:\BeldaVex\Central\, and the Central*Bin and
            // Central*Config paths append one more folder to it.
            get { return (this.GARLAVEXFolderPath + strCentralName+ strBackslash); }
        }
        // path to Central Common directory "BeldaVex\Central\Common_Bin\"
        [XmlIgnore]
        public string CentralCommonBinPath {
            // These six Central* paths are built from GlobalRegistry.MachineConfig's CentralPath
            // rather than this instance's. Their root follows that shared instance's Folder value.
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Common_Bin" + strBackslash); }
        }
        // path to Central Common Config directory "BeldaVex\Central\Common_Config\"
        [XmlIgnore]
        public string CentralCommonConfigPath {
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Common_Config" + strBackslash); }
        }
        // path to Central Client directory "BeldaVex\Central\Client_Bin\"
        [XmlIgnore]
        public string CentralClientBinPath {
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Client_Bin" + strBackslash); }
        }
        // path to Central Client Config directory "BeldaVex\Central\Client_Config\"
        [XmlIgnore]
        public string CentralClientConfigPath {
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Client_Config" + strBackslash); }
        }
        // path to Central Custom directory "BeldaVex\Central\Custom_Bin\"
        [XmlIgnore]
        public string CentralCustomBinPath {
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Custom_Bin" + strBackslash); }
        }
        // path to Central Custom Config directory "BeldaVex\Central\Custom_Config\"
        [XmlIgnore]
        public string CentralCustomConfigPath {
            get { return (GlobalRegistry.MachineConfig.CentralPath + "Custom_Config" + strBackslash); }
        }
        // path to 'Common' directory
        [XmlIgnore]
        public string CommonPath {
            // Example with the default root: c:\BeldaVex\Common\, with CommonConfigPath adding
            // Config\ to give c:\BeldaVex\Common\Config\.
            get { return (this.GARLAVEXFolderPath + strCommonName + strBackslash); }
        }
        [XmlIgnore]
        public string CommonConfigPath {
            get { return (this.CommonPath + strConfigName + strBackslash); }
        }
        // path to 'Client' directory
        [XmlIgnore]
        public string ClientPath {
            // Client\ under the root, and ClientConfigPath appends Config\ to it.
            get { return (this.GARLAVEXFolderPath + strClientDirName + strBackslash); }
        }
        // path to 'Config' directory
        [XmlIgnore]
        public string ClientConfigPath {
            get { return (this.ClientPath + strConfigName + strBackslash); }
        }
        //  path to 'Machine' directory
        [XmlIgnore]
        public string MachinePath {
            // Machine\ under the root. MachineConfigPath, MachineBinPath and MachineConfigFile all
            // derive from it.
            get { return (this.GARLAVEXFolderPath + strMachineDirName + strBackslash); }
        }
        // path to machine 'Config' directory
        [XmlIgnore]
        public string MachineConfigPath {
            get { return (this.MachinePath + strConfigName + strBackslash); }
        }
        // path to machine 'Bin' directory
        [XmlIgnore]
        public string MachineBinPath {
            // Example: c:\BeldaVex\Machine\bin\ for the default root.
            get { return (this.MachinePath + @"bin" + strBackslash); }
        }
        // path to 'Backup' directory
        [XmlIgnore]
        public string BackupPath {
            // Backup\ under the root; the Databases and Modules subfolders below append to it.
            get { return (this.GARLAVEXFolderPath + strBackupName + strBackslash); }
        }
        [XmlIgnore]
        public string BackupDatabasesPath {
            get { return (this.BackupPath + "Databases" + strBackslash); }
        }
        // path to 'Modules' directory
        [XmlIgnore]
        public string BackupModulesPath {
            get { return (this.BackupPath + "Modules" + strBackslash); }
        }
        // path to 'Data' directory
        [XmlIgnore]
        public string DataPath {
            // Data\ under the root. The queue, result, handheld and kiosk folders below are all
            // subfolders of it, e.g. InQueue becomes c:\BeldaVex\Data\InQueue\.
            get { return (this.GARLAVEXFolderPath + strDataName + strBackslash); }
        }
        // path to 'Logs' directory
        [XmlIgnore]
        public string LogPath {
            get { return (this.GARLAVEXFolderPath + strLogName + strBackslash); }
        }
        [XmlIgnore]
        public string InQueue {
            get { return (this.DataPath + strInQueueName + strBackslash); }
        }
        [XmlIgnore]
        public string OutQueue {
            get { return (this.DataPath + strOutQueueName + strBackslash); }
        }
        [XmlIgnore]
        public string SuccessPath {
            get { return (this.DataPath + strSuccessName + strBackslash); }
        }
        [XmlIgnore]
        public string FailedPath {
            get { return (this.DataPath + strFailedName + strBackslash); }
        }
        [XmlIgnore]
        public string HandheldData {
            get { return (this.DataPath + strHandheldName + strBackslash); }
        }
        [XmlIgnore]
        public string KioskData {
            get { return (this.DataPath + strKioskName + strBackslash); }
        }
        // path to 'Images' directory
        [XmlIgnore]
        public string ImagesPath {
            // Images\ under the root; ImagesMachinePath adds Machine\ to it.
            get { return (this.GARLAVEXFolderPath + strImagesName + strBackslash); }
        }
        [XmlIgnore]
        public string ImagesMachinePath {
            get { return (this.ImagesPath + strMachineDirName + strBackslash); }
        }
        #endregion
        #region Log Settings
        // Use this for Logging method
        [XmlElement("Logging")]
        public bool Logging {
            // Bag-only: the value comes from the XML file through the setter, and a missing entry
            // reports false.
            get {
                return GetSettingsBoolean(SettingsNames.Logging, fDefaultLogging);
            }
            set { 
                Settings[SettingsNames.Logging] = value;
            }
        }
        [XmlElement()]
        public int MaxEntitiesPerSync {
            get {
                return maxEntitiesPerSync;
            }
            set {
                // Values outside 0 to 10000 are replaced with 1000. Example: 20000 or -5 becomes
                // 1000, while 0 and 10000 are kept as given.
                if (value < 0 || value > 10000) {
                    maxEntitiesPerSync = 1000;
                }
                else {
                    maxEntitiesPerSync = value;
                }
            }
        }
        // determines which logging areas are enabled
        [XmlArray("LogEnabled")]
        [XmlArrayItem("Log")]
        public Logger.Logs[] LogEnabled {
            // Serialized as a LogEnabled element containing one Log item per enabled area. A null
            // array means nothing is enabled.
            get {
                return _logEnabled;
            }
            set {
                _logEnabled = value;
            }
        }
        /// <summary>
        /// Linear scan of LogEnabled for an exact match. A null or empty array, or a missing entry,
        /// returns false; the first match stops the loop.
        /// </summary>
        public bool IsLogEnabled(Logger.Logs logCheck) {
            bool bLog=false;
            if (LogEnabled!=null) {
                if (LogEnabled.Length>0) {
                    foreach (Logger.Logs log in LogEnabled) {
                        if (log==logCheck) {
                            bLog=true;
                            break;
                        }
                    }
                }
            }
            return bLog;
        }
        #endregion
        #region Exchange Settings
        // Use this for DeleteOnSuccess method
        [XmlElement("DeleteOnSuccess")]
        public bool DeleteOnSuccess {
            // Bag-only with default true, so success files are treated as deletable unless the XML
            // sets this to false.
            get {
                return GetSettingsBoolean(SettingsNames.DeleteOnSuccess, fDefaultDeleteSuccess);
            }
            set { Settings[SettingsNames.DeleteOnSuccess] = value; }
        }
        // Use this for DeleteOnFailure method
        [XmlElement("DeleteOnFailure")]
        public bool DeleteOnFailure {
            // Bag-only with default false.
            get {
                return GetSettingsBoolean(SettingsNames.DeleteOnFailure, fDefaultDeleteFailure);
            }
            set { Settings[SettingsNames.DeleteOnFailure] = value; }
        }
        #endregion
        #region Debugging
        // This is used for the Debug method
        [XmlElement("DebugMode")]
        public bool DebugMode {
            get {
                // Bag-only flag read from the XML, default false.
                return GetSettingsBoolean(SettingsNames.DebugMode, fDefaultDebugMode);
            }
            set { Settings[SettingsNames.DebugMode]=value; }
        }
        // this is used for verbose data access logging
        [XmlElement("DebugDatabase")]
        public bool DebugDatabase {
            get {
                // Bag-only flag for verbose data access logging, default false.
                return GetSettingsBoolean(SettingsNames.DebugDatabase, fDefaultDebugDatabase);
            }
            set { Settings[SettingsNames.DebugDatabase]=value; }
        }
        #endregion
        #region FTPEndPoint
        // used for ftp end points in the outbound
        [XmlElement("FTPEndPointRetries")]
        public int FTPEndPointRetries {
            // The three FTP end point values are bag-only integers from the XML. Absent entries
            // give 3 retries, 0 wait and 5 sleep.
            get { return this.GetSettingsInteger(SettingsNames.FTPEndPointRetries, iDefaultFTPEndPointRetries); }
            set { Settings[SettingsNames.FTPEndPointRetries] = value; }
        }
        // used for ftp end points in the outbound
        [XmlElement("FTPEndPointWait")]
        public int FTPEndPointWait {
            get { return this.GetSettingsInteger(SettingsNames.FTPEndPointWait, iDefaultFTPEndPointWait); }
            set { Settings[SettingsNames.FTPEndPointWait] = value; }
        }
        // used for ftp end points in the outbound
        [XmlElement("FTPEndPointSleep")]
        public int FTPEndPointSleep {
            get { return this.GetSettingsInteger(SettingsNames.FTPEndPointSleep, iDefaultFTPEndPointSleep); }
            set { Settings[SettingsNames.FTPEndPointSleep] = value; }
        }
        #endregion
        #region BackupHour Property
        [XmlElement("BackupHour")]
        public int BackupHour {
            get {
                // Bag-only integer, default 1. Nothing here checks that it is a valid hour of the
                // day.
                return GetSettingsInteger(SettingsNames.BackupHour,iDefaultBackupHour);
            }
            set { 
                Settings[SettingsNames.BackupHour] = value;
            }
        }
        [XmlElement("BackupCount")]
        public int BackupCount {
            get {
                // Bag-only integer, default 7.
                return GetSettingsInteger(SettingsNames.BackupCount,iDefaultBackupCount);
            }
            set { 
                Settings[SettingsNames.BackupCount] = value;
            }
        }
        [XmlElement("BackupTimeout")]
        public int BackupTimeout {
            get {
                // Bag-only integer, default 120.
                return GetSettingsInteger(SettingsNames.BackupTimeout, iDefaultBackupTimeout);
            }
            set { 
                Settings[SettingsNames.BackupTimeout] = value;
            }
        }
        #endregion
        #region LocalHost Property
        // This is used to determine if the structure of the data folders 
        // should be for central or store, in most cases this would be false
        // unless client is on the central machine or pos.  if set to true
        // there is just *one* set of paths: Data\InQueue\  Data\OutQueue\ Data\Success\ and Data\Failed\
        [XmlElement("LocalHost")]
        public bool LocalHost {
            get {
                // Bag-only boolean from the XML, default false.
                return GetSettingsBoolean(SettingsNames.LocalHost, fDefaultLocalHost);
            }
            set { Settings[SettingsNames.LocalHost]=value; }
        }
        #endregion
        #region SiteType Property
        [XmlElement("SiteType")]
        public SITE_TYPE SiteType {
            get {
                // The bag entry is unboxed as an int and cast to SITE_TYPE. An absent entry gives
                // Unknown (0), and any other number is cast even if no member matches it.
                return (SITE_TYPE)this.GetSettingsInteger(SettingsNames.SiteType, (int)SITE_TYPE.Unknown);
            }
            // Stores the enum value itself in the bag; the getter reads it back through an int
            // unbox.
            set { Settings[SettingsNames.SiteType]=value; }
        }
        [XmlIgnore]
        public bool IsSiteTypeDevelopment {
            get {
                // True only when SiteType equals Development (1); every other value, including
                // Unknown, gives false.
                if (SiteType==SITE_TYPE.Development) {
                    return true;
                }
                return false;
            }
        }
        #endregion
        #region Settings List Collection
        [XmlIgnore]
        public ObjectCollection Settings {
            // Created on first access, so the constructor's null reset is undone lazily. XmlIgnore
            // keeps the bag itself out of the XML; its entries are serialized only through the
            // individual properties.
            get { 
                if (this._settings==null) {
                    this._settings = new ObjectCollection();
                }
                return _settings; 
            }
        }
        #endregion
        #region Digital Receipt Settings
        [XmlElement("GenerateDigitalReceipts")]
        public bool GenerateDigitalReceipts {
            get {
                // Bag-only flag from the XML, default false.
                return GetSettingsBoolean(SettingsNames.GenerateDigitalReceipts, false);
            }
            set { Settings[SettingsNames.GenerateDigitalReceipts] = value; }
        }
        [XmlElement("OrgName")]
        public string OrgName {
            get {
                // The five Org* properties are bag-only strings from the XML. A missing entry
                // reads as an empty string.
                return GetSettingsString(SettingsNames.OrgName, "");
            }
            set { Settings[SettingsNames.OrgName] = value; }
        }
        [XmlElement("OrgAddress")]
        public string OrgAddress {
            get {
                return GetSettingsString(SettingsNames.OrgAddress, "");
            }
            set { Settings[SettingsNames.OrgAddress] = value; }
        }
        [XmlElement("OrgCity")]
        public string OrgCity {
            get {
                return GetSettingsString(SettingsNames.OrgCity, "");
            }
            set { Settings[SettingsNames.OrgCity] = value; }
        }
        [XmlElement("OrgState")]
        public string OrgState {
            get {
                return GetSettingsString(SettingsNames.OrgState, "");
            }
            set { Settings[SettingsNames.OrgState] = value; }
        }
        [XmlElement("OrgZip")]
        public string OrgZip {
            get {
                return GetSettingsString(SettingsNames.OrgZip, "");
            }
            set { Settings[SettingsNames.OrgZip] = value; }
        }
        #endregion

        [XmlIgnore]
        public string MachineConfigFile {
            // Full path of the XML file, e.g. c:\BeldaVex\Machine\Config\MachineConfig.xml for the
            // default root. It is used by both SaveSettings and CreateSettings.
            get { return (this.MachineConfigPath + MachineConfigName); }
        } 
        #endregion
        #region Public Functions
        /// <summary>
        /// Pushes the registry-backed settings from the bag to the registry. Each Set* helper skips
        /// a null entry, so only values read or assigned on this instance are written.
        /// </summary>
        protected void SaveRegistrySettings() {
            // store folder path
            string strGARLAVEX = this.GARLAVEXFolderPath;
            // Reading the folder path first loads it from the registry or the default and adds a
            // trailing backslash. Assigning it back puts an entry in the bag for
            // SetRegistrySettingsString to write.
            this.GARLAVEXFolderPath = strGARLAVEX;
            SetRegistrySettingsString(SettingsNames.Folder);
            // save other settings
            SetRegistrySettingsInteger(SettingsNames.SiteId);
            SetRegistrySettingsString(SettingsNames.SiteKey);
            // AccessKey is the only value encrypted on the way out; its getter decrypts it again.
            SetEncryptedRegistrySetting(SettingsNames.AccessKey);
            SetRegistrySettingsString(SettingsNames.SystemId);
            SetRegistrySettingsString(SettingsNames.RegistrationReminder);
            SetRegistrySettingsInteger(SettingsNames.RegistrationStatus);
            SetRegistrySettingsInteger(SettingsNames.InstalledModules);
        }
        /// <summary>
        /// Creates the folder tree needed on a fresh machine: the root, the three Central bin
        /// folders, and the Common, Client and Machine config folders. Parent folders such as
        /// Central\ or Common\ come only from CreateDirectory creating the full given path.
        /// </summary>
        protected void CreateDirectories() {
            // create required directories
            bool f = GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.GARLAVEXFolderPath);
            // The non-short-circuit &= still attempts every directory after an earlier failure and
            // keeps f false if any call returned false.
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.CentralCommonBinPath);
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.CentralClientBinPath);
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.CentralCustomBinPath);
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.CommonConfigPath);
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.ClientConfigPath);
            f &= GARLAVEX.Platform.IO.FileHandler.CreateDirectory(this.MachineConfigPath);
            // One error entry covers any number of failed directories; the individual paths are
            // not logged.
            if (!f) {
                Logger log = new Logger(Logger.Logs.Main, Logger.Levels.Error);
                log.LogEvent("CMachineConfig.CreateDirectories()", "Failure creating local Machine Directory structure", (object)null, "");
            }
        }
        // Saves the settings to disk
        public bool SaveSettings() {
            // store the settings in the registry
            this.SaveRegistrySettings();
            // create and serialize machine configuration file
            string strFile = this.MachineConfigFile;
            // Runs after the registry save because MachineConfigFile depends on the Folder value.
            // It serializes this instance under the MachineConfiguration root name.
            GARLAVEX.Platform.Serialization.Serialize.CreateFile(strFile, this, typeof(CMachineConfig), "MachineConfiguration");
            // Returns true whenever CreateFile does not throw; the result of the write itself is
            // not examined.
            return true;
        }
        // Saves the settings used during install and creates required directories
        public void InstallSettings() {
            // Same registry save as SaveSettings, followed by the database keys and the directory
            // tree. No XML file is written here.
            this.SaveRegistrySettings();
            // store the data base settings
            if (this._dbConfig!=null) {
                this._dbConfig.SaveDatabaseKeys(CMachineConfig.regPathGARLAVEXRoot);
            }
            // create directories
            this.CreateDirectories();
        }
        // Serializes the settings based on local paths
        public static CMachineConfig CreateSettings() {
            // A fresh default instance supplies the file path, since MachineConfigFile reads the
            // Folder value from the registry. It is also the fallback result.
            CMachineConfig settings =null;
            CMachineConfig defaultval = new CMachineConfig();

            // create and serialize machine configuration file
            string strFile = defaultval.MachineConfigFile;
            if (strFile != null) {
                object value = null;
                try {
                    // A false return from ReadFile is not logged; settings stay null and the
                    // default is returned.
                    if (GARLAVEX.Platform.Serialization.Serialize.ReadFile(strFile, out value, typeof(CMachineConfig),"MachineConfiguration")) {
                        settings = value as CMachineConfig;
                        // A deserialized object of another type is turned into an exception so the
                        // catch below logs it like any read failure.
                        if (settings == null) {
                            string strMessage = string.Format("Failed to Convert Machine Configuration File to CMachineConfig!");
                            throw new Exception(strMessage);
                        }
                    }
                }
                catch (Exception exc) {
                    // Any exception from reading or converting is logged with the file path and
                    // the default instance, then swallowed.
                    Logger log = new Logger(Logger.Logs.Main, Logger.Levels.Error);
                    log.LogEvent("CMachineConfig.CreateSettings()", strFile, defaultval, exc);
                }
            }
            if (settings==null) {
                // Reached after a missing, unreadable or wrong-typed file. The caller gets the
                // default instance, whose bag-only properties report their defaults.
                settings = defaultval;
            }
            return settings;
        }
        #endregion
    }
}
