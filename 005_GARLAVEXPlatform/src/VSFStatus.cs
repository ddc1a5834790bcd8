/*
 * Reads and writes the platform status record in garlavex_VSFStatus: stored schema versions, the
 * external app version, an access key, and an update flag. Load fills the fields from the first
 * row returned and reports whether a row was read. Save inserts when Id is 0 and updates
 * otherwise, capturing the new identity after an insert. Both methods run under the connector's
 * impersonation context when it applies and revert it in their finally blocks. The access key is
 * plain text in memory and encrypted in the table.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Text;
using System.Web;
using System.EnterpriseServices.CompensatingResourceManager;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.Platform
{
  public class VSFStatus
  {
    #region Member Variables
    public int Id;  // id = 0 is table is empty, so doesn't exist in the DB
    public string CommonDBVersion;
    public string ClientDBVersion;
    public string ExternalAppVersion;
    public string AccessKey;
    public bool UpdateInProgress;
    /// <summary>
    /// Filled from LastUpdated. Save never sends it; an update sets LastUpdated to GetDate() on the
    /// server without refreshing this field.
    /// </summary>
    public DateTime Updated;
    #endregion

    #region Constructors

    public VSFStatus() 
    {
      this.Id = 0;
    }
    #endregion

    #region Database Methods

    /// <summary>
    /// Returns true only when a row was read. An empty table sets the versions to "0", the key to
    /// "" and the flag to false, leaves Id at 0, and returns false. Errors are logged, Load returns
    /// false, and the fields stay as they were before the failure.
    /// </summary>
    public bool Load() 
    {
      bool loaded = false;

      string queryString = "Select Id, CommonDBVersion, ClientDBVersion, ExternalAppVersion, "+
        "AccessKey, UpdateInProgress, LastUpdated from garlavex_VSFStatus";
      
      string connectionString = GlobalRegistry.MachineConfig.ConnectionString;

      // Impersonation context protects our access to database
      ImpersonationContext impersonation = null;
      // Interactive logons need an impersonation context. If there is none, Load returns false
      // before opening any connection.
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        impersonation = GlobalRegistry.AppConnector.ImpersonationContext;
        if (impersonation == null)
        {
          string msg = "VSFStatus query failed";
          DatabaseException ex = new DatabaseException("VSFStatus.Load()", msg);
          Logger.LogError(Logger.Logs.DB, "VSFStatus.Load()", null, this, ex);
          return false;
        }
        impersonation.Impersonate();
      }

      SqlConnection conn = null;
      SqlDataReader reader = null;
      conn  = new SqlConnection();
      conn.ConnectionString = connectionString;
      SqlCommand command  = new SqlCommand(queryString, conn);

      try
      {
        conn.Open();
        reader = command.ExecuteReader();

        if (reader.Read()) 
        {
          this.Id = reader.GetInt32(0);
          // GetString throws on a NULL column, which is caught below and makes Load return false.
          this.CommonDBVersion = reader.GetString(1);
          this.ClientDBVersion = reader.GetString(2);
          this.ExternalAppVersion = reader.GetString(3);
          EncryptDecrypt ed = new EncryptDecrypt();
          this.AccessKey = ed.DecryptData(reader.GetString(4));
          this.UpdateInProgress = reader.GetBoolean(5);
          this.Updated = reader.GetDateTime(6);
          loaded = true;
        }
        else
        {
          this.CommonDBVersion = "0";
          this.ClientDBVersion = "0";
          this.ExternalAppVersion = "0";
          this.AccessKey = "";
          this.UpdateInProgress = false;
        }
      }
      catch (Exception ex)
      {
        SqlException sqlex = ex as SqlException;
        if (sqlex != null)
        {
          Logger.LogError(Logger.Logs.DB, "Load", null, this, sqlex);
        }

        // Clearing the shared context makes later interactive Loads fail at the null check until
        // the connector is given a new one.
        if (sqlex != null && sqlex.Number == 18456)  // login failed, to set impersonation to null
        {
          GlobalRegistry.AppConnector.ImpersonationContext = null;
        }

        string msg = "VSFStatus query failed";
        DatabaseException eex = new DatabaseException("VSFStatus.Load()", msg, ex);
        Logger.LogError(Logger.Logs.DB, "VSFStatus.Load()", null, this, eex);
      }
      finally
      {
        // Runs on success and on failure, so the reader and connection close and impersonation is
        // reverted.
        if (reader != null) reader.Close();
        if (conn != null) conn.Close();
        if (impersonation != null) impersonation.Revert();
      }

      return loaded;
    }

    /// <summary>
    /// Null strings are sent as "". Exceptions are logged here and not rethrown.
    /// </summary>
    public void Save() 
    {
      string queryString = null;
      string queryString2;
      SqlConnection conn = null;
      SqlCommand command;
      SqlDataReader reader = null;
      
      int val = this.UpdateInProgress?1:0; // convert bool to int for database SP

      // Impersonation context protects our access to database
      ImpersonationContext impersonation = GlobalRegistry.AppConnector.ImpersonationContext;
      // Unlike Load, Save impersonates whenever a context is set, whether or not the logon is
      // interactive.
      if (impersonation != null)
      {
        impersonation.Impersonate();
      }

      try
      {
        conn = new SqlConnection();
        conn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
        conn.Open();
        EncryptDecrypt ed = new EncryptDecrypt();
        string ac = ed.EncryptData(this.AccessKey);
        // Id 0 means no row is known, so Save inserts. The trailing select returns the affected
        // row count and the new identity cast to int.
        if (this.Id == 0)
        {
          queryString = "Insert into garlavex_vsfstatus(CommonDBVersion, ClientDBVersion, "+
            "ExternalAppVersion, AccessKey, UpdateInProgress) values(@CommonDBVersion, @ClientDBVersion, @ExternalAppVersion, @AccessKey, @UpdateInProgress); Select @@RowCount, CAST(@@Identity as Int)";
        }
        else
        {
          // The update has no WHERE clause and applies to every row, matching Load, which reads
          // only the first. Its second column is null, so Id is not changed.
          queryString = "Update garlavex_vsfstatus set CommonDBVersion=@CommonDBVersion, ClientDBVersion=@ClientDBVersion,"+
            " ExternalAppVersion=@ExternalAppVersion, AccessKey=@AccessKey, UpdateInProgress=@UpdateInProgress, LastUpdated=GetDate(); Select @@RowCount, null";
        }

        command  = new SqlCommand(queryString, conn);
        command.Parameters.AddWithValue("@CommonDBVersion", this.CommonDBVersion == null ? "" : this.CommonDBVersion);
        command.Parameters.AddWithValue("@ClientDBVersion", this.ClientDBVersion == null ? "" : this.ClientDBVersion);
        command.Parameters.AddWithValue("@ExternalAppVersion", this.ExternalAppVersion == null ? "" : this.ExternalAppVersion);
        command.Parameters.AddWithValue("@AccessKey", ac == null ? "" : ac);
        command.Parameters.AddWithValue("@UpdateInProgress", val);
        reader = command.ExecuteReader();
        int rows = 0;
        if (reader.Read()) 
        {
          rows = reader.GetInt32(0);
          // Id is taken only when exactly one row was affected and an identity came back, which
          // happens only after an insert.
          if (rows == 1 && !reader.IsDBNull(1))
          {
            this.Id = reader.GetInt32(1);
          }
        }
      }
      catch (Exception ex)
      {
        queryString2 = "VSFStatus save query failed. " + queryString;
        DatabaseException eex = new DatabaseException("VSFStatus.Save()", queryString2, ex);
        Logger.LogError(Logger.Logs.DB, "VSFStatus.Save()", null, this, eex);
      }
      finally
      {
        if (reader != null) reader.Close();
        if (conn != null) conn.Close();
        if (impersonation != null) impersonation.Revert();
      }
    }

    public static void SaveUpdateInProgress(bool updateInProgress) 
    {
    }
    #endregion

  }
}
