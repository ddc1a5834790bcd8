/*
 * Declares the directives for when a procedure runs and the kinds of sync procedure.
 */
using System.Data.SqlClient;

namespace GARLAVEX.Platform.DB
{
  #region Procedure Related Enumerations and Callbacks

  public enum ExecuteDirectives
  {
    Always,
    Never,
    Import,
    Export,
    Search
  }

  public enum ProcedureTypes
  {
    Null,
    IsSyncNeeded,
    SyncUpdate
  }
  #endregion
}
