/*
 * Holds SQL Server connection settings, loads and saves them under one registry subkey, and
 * provides static helpers that build connection strings, add typed command parameters and back up
 * the configured database. OpenDatabaseKeys checks the RMSSecured flag first. If the RMSSecured
 * file can be read, its server and database are used with integrated security and written straight
 * back through SaveDatabaseKeys. Otherwise the server, database and credentials come from plain
 * registry values. The password is kept as plain text in the property and as encrypted Base64 in
 * the registry, converted by EncryptDecrypt on each load and save.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using GARLAVEX.Platform.IO;

namespace GARLAVEX.Platform
{
	/// <summary>
    /// Database Configuration
	/// </summary>
	public class CDatabaseConfig
	{
		// SQL server stuff
		private string _server = null;
		private string _database = null;
		private string _username = null;
		private string _password = null;
		private bool   _integratedSecurity = false;
		/// <summary>
		/// When true, OpenDatabaseKeys tries the file at _rmsSecurePath before it reads the plain
		/// registry values.
		/// </summary>
		private bool   _useRmsSecured = false;
		private string _rmsSecurePath = null;

		// Root Registry Path
		private const string regRegistryPathFormat = @"{0}\{1}";
		/// <summary>
		/// This name and the next one fill regRegistryPathFormat as Server\Database, the single
		/// subkey under the caller's root that both OpenDatabaseKeys and SaveDatabaseKeys use.
		/// </summary>
		private const string regNameGARLAVEXServer = "Server";
		private const string regNameGARLAVEXDatabase = "Database";
		/// <summary>
		/// These value names reuse connection-string keywords, but they only label registry values;
		/// DBHelper builds connection strings from its own constants.
		/// </summary>
		private const string regNameServer = "Data Source";
		private const string regNameDatabase = "Initial Catalog";
		private const string regNameIntegratedSecurity = "Integrated Security";
		private const string regNameRmsSecurePath = "RMSSecuredConfig Path";
		private const string regNameUseRmsSecured = "Use RMSSecured Config";
		private const string regNameUsername = "User ID";
		private const string regNamePassword = "Password";

		// Database General Phases
		public string Server
		{
			get {return _server;}
			set {_server = value;}
		}

		public string Database
		{
			get {return _database;}
			set {_database = value;}
		}

		public string Username
		{
			get {return _username;}
			set {_username = value;}
		}

		public string Password
		{
			get {return _password;}
			set {_password = value;}
		}

		public bool IntegratedSecurity
		{
			get {return _integratedSecurity;}
			set {_integratedSecurity = value;}
		}

		public bool UseRmsSecured
		{
			get {return _useRmsSecured;}
			set {_useRmsSecured = value;}
		}

		public string RmsSecurePath
		{
			get {return _rmsSecurePath;}
			set {_rmsSecurePath = value;}
		}

		/// <summary>
		/// Rebuilt on every read, not cached. With IntegratedSecurity, Username and Password are
		/// ignored; otherwise the values are concatenated as they stand, so a null field becomes an
		/// empty value in the string.
		/// </summary>
		public string ConnectString
		{
			get
			{
				if (IntegratedSecurity)
					return DBHelper.BuildIntegratedConnectionString(Server, Database);
				return DBHelper.BuildConnectionString(Server, Database, Username, Password);
			}

		}

		// read global keys
		public void OpenDatabaseKeys(string RegistryRoot)
		{
			string RegDir = string.Format(regRegistryPathFormat, regNameGARLAVEXServer, regNameGARLAVEXDatabase);
			RmsSecurePath = Registry.GetStringKey(RegistryRoot, RegDir, regNameRmsSecurePath, "");
			// The flag is stored as an integer with 0 as the fallback, and any nonzero value
			// converts to true.
			UseRmsSecured = Convert.ToBoolean(Registry.GetIntegerKey(RegistryRoot, RegDir, regNameUseRmsSecured, 0));
			if (UseRmsSecured)
			{
				// first try to use RMSSecured file
				RMSSecuredConfig RMSSecured = new RMSSecuredConfig();
				if (RMSSecured.Read(RmsSecurePath))
				{
					// A nonempty Instance is appended as a named instance: server "db01" and
					// instance "SQL1" give "db01\SQL1", and an empty instance leaves the server
					// name unchanged.
					Server = RMSSecured.Server + (RMSSecured.Instance.Length > 0? @"\" + RMSSecured.Instance : "");
					Database = RMSSecured.Database;
					// The file implies integrated security, and the resolved values are written to
					// the registry at once, so the plain registry values match what the file
					// supplied.
					IntegratedSecurity = true;
					SaveDatabaseKeys(RegistryRoot);
				}
				else
				{
					// not found, don't try next time
					UseRmsSecured = false;
				}
			}

			// Also reached when the RMSSecured read failed, because UseRmsSecured was cleared just
			// above.
			if (!UseRmsSecured)
			{
				// not use RMSSecured, parse standard information
				Server = Registry.GetStringKey(RegistryRoot, RegDir, regNameServer, "");
                Database = Registry.GetStringKey(RegistryRoot, RegDir, regNameDatabase, "");
				// Any nonzero stored integer means integrated security.
				IntegratedSecurity = Registry.GetIntegerKey(RegistryRoot, RegDir, regNameIntegratedSecurity, 0) == 0? false : true;
				// Credentials are read only for SQL login; with integrated security, Username and
				// Password keep whatever they held before.
				if (!IntegratedSecurity)
				{
					Username = Registry.GetStringKey(RegistryRoot, RegDir, regNameUsername, "");
					string EncryptedPassword = Registry.GetStringKey(RegistryRoot, RegDir, regNamePassword, "");
					EncryptDecrypt ED = new EncryptDecrypt();
					// DecryptData returns null for empty or undecryptable input, and ConnectString
					// then renders that as an empty pwd value.
					Password = ED.DecryptData(EncryptedPassword);
				}
			}
		}

		// Save global keys
		public void SaveDatabaseKeys(string RegistryRoot)
		{
			// Every value is written, including credentials, and null strings are replaced by
			// empty strings before each write.
			String RegDir = string.Format(regRegistryPathFormat, regNameGARLAVEXServer, regNameGARLAVEXDatabase);
			string szRmsSecurePath = (RmsSecurePath == null ? "" : RmsSecurePath);
			Registry.SetStringKey(RegistryRoot, RegDir, regNameRmsSecurePath, szRmsSecurePath);
			// Booleans are stored as 1 or 0, which matches the nonzero test in OpenDatabaseKeys.
			Registry.SetIntegerKey(RegistryRoot, RegDir, regNameUseRmsSecured, Convert.ToInt32(UseRmsSecured));
			string szServer = (Server == null ? "" : Server);                   
			Registry.SetStringKey(RegistryRoot, RegDir, regNameServer, szServer);
			string szDatabase = (Database == null ? "" : Database);
			Registry.SetStringKey(RegistryRoot, RegDir, regNameDatabase, szDatabase);
			Registry.SetIntegerKey(RegistryRoot, RegDir, regNameIntegratedSecurity, (IntegratedSecurity? 1 : 0));
			string szUsername = (Username == null ? "" : Username);
			Registry.SetStringKey(RegistryRoot, RegDir, regNameUsername, szUsername);
			EncryptDecrypt ED = new EncryptDecrypt();
			// EncryptData gives null for a null or empty Password, and that is stored as an empty
			// string; OpenDatabaseKeys later decrypts the empty string back to null.
			string szPassword = ED.EncryptData(Password);
			szPassword = (szPassword == null ? "" : szPassword);
			Registry.SetStringKey(RegistryRoot, RegDir, regNamePassword, szPassword);
		}
	}

	/// <summary>
	/// DB helper Functions
	/// </summary>
	public class DBHelper
	{
		public static void AddIntParam(SqlCommand cmd, string paramName, int paramValue) 
		{
			// The explicit SQL type sends the value as a typed parameter instead of text spliced
			// into the command.
			SqlParameter p1 = cmd.Parameters.Add(paramName, System.Data.SqlDbType.Int);
			p1.Value = paramValue;
		}

		public static void AddStringParam(SqlCommand cmd, string paramName, string paramValue) 
		{
			SqlParameter p1 = cmd.Parameters.Add(paramName, System.Data.SqlDbType.NVarChar);
			// A null string is sent as an empty NVarChar rather than DBNull, so this helper never
			// stores SQL NULL.
			if (paramValue == null)
				p1.Value = "";
			else
				p1.Value = paramValue;
		}

		private const string strConnectServer = "Data Source=";
		private const string strConnectDatabase = "Initial Catalog=";
		private const string strConnectUser = "uid=";
		private const string strConnectPassword = "pwd=";
		private const string strConnectUseIntegratedSecurity = "Integrated Security=sspi";
		private const string strConnectNoPersistentSecurity = "Persist Security Info=false";

		/// <summary>
		/// Buid database connection string
		/// </summary>
		public static string BuildIntegratedConnectionString(string server, string database)
		{
			// Example: server "db01" and database "Sales" give "Data Source=db01; Initial
			// Catalog=Sales; Integrated Security=sspi; Persist Security Info=false".
			return strConnectServer + server + "; " + strConnectDatabase + database + "; " + strConnectUseIntegratedSecurity + "; " +  strConnectNoPersistentSecurity;
		}

		/// <summary>
		/// Buid database connection string
		/// </summary>
		public static string BuildConnectionString(string server, string database, string username, string password)
		{
			// Same layout, with uid= and pwd= replacing the integrated-security keywords; no
			// Persist Security Info setting is added here.
			return strConnectServer + server + "; " + strConnectDatabase + database + "; " + strConnectUser + username + "; " + strConnectPassword + password;
		}

		/// <summary>
		/// Backup database to file specified or if null, default name and path
		/// </summary>
		/// <param name="backupFile"></param>
		public static bool BackupDatabase(ref string backupFile)
		{
			// start out with failure result to be set later
			bool ok = false;

			// get database name
			string DatabaseName = GlobalRegistry.MachineConfig.DatabaseConfig.Database;
			// A null backupFile selects a generated path, and it is written back through ref so
			// the caller learns which file was used.
			if (backupFile == null)
			{
				// get directory
				string DirName = GlobalRegistry.MachineConfig.BackupDatabasesPath;
				FileHandler.CreateDirectory(DirName);

				// create default name we'll use
				string DBName = StrUtil.RemoveWhiteSpace(DatabaseName);
				DateTime n = DateTime.Now;
				// The pattern is <dir><db>_<M>-<d>-<yyyy>_<H>-<m>.bck with no zero padding.
				// DirName is prefixed directly with no separator added, and two backups in the
				// same minute get the same name.
				backupFile = string.Format("{0}{1}_{2}-{3}-{4}_{5}-{6}{7}", 
					DirName, DBName, n.Month, n.Day, n.Year, n.Hour, n.Minute, BackupFileSuffix);
			}

			// define query
			string query = string.Format("BACKUP DATABASE [{0}] to DISK='{1}'",
				(DatabaseName == null ? "" : DatabaseName.Replace("]", "]]")),
				(backupFile == null ? "" : backupFile.Replace("'", "''")));

			// run the backup functions
			using (DBQuery DB = new DBQuery())
			{
				// The command text above doubles ] in the database name and ' in the path, so each
				// value stays inside its brackets or quotes. Any exception is swallowed and leaves
				// ok false, so a failure shows only in the return value and the error log. Close
				// runs in finally, and the using block disposes DB afterwards.
				try
				{
					// The timeout comes from MachineConfig.BackupTimeout rather than the DBQuery
					// default.
					DB.CommandTimeout = GlobalRegistry.MachineConfig.BackupTimeout;
					ok = DB.ExecuteSqlCommand(query);
				}
				catch
				{
				}
				finally
				{
					DB.Close();
				}
			}

			if (ok)
			{
				// The size is used only for the log message, and it is reported as 0 if no file
				// exists at backupFile as seen from this machine.
				FileInfo fi = new FileInfo(backupFile);
				long FileSize = 0;
				if (fi.Exists)
					FileSize = fi.Length;
				string strMsg = string.Format("Successfully backed up database {0} to {1} with size {2}...",
					DatabaseName, backupFile, FileSize);
				Logger.LogNotice(Logger.Logs.Backup, "BackupProcess.PerformBackup()", "{Success}", null, strMsg);
			}
			else
			{
				string strMsg = String.Format("Failed to backup database {0} to {1}...", DatabaseName, backupFile);
				Logger.LogError(Logger.Logs.Backup, "BackupDatabase()", "{Failed}", null, strMsg);
			}
			return ok;
		}

		// backup file suffix
		private const string BackupFileSuffix = ".bck";
}
}
