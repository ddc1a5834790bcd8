/*
 * Runs or previews creation of a list of DBStoredProc entries. CreateStoredProcedures calls each
 * entry's creation, logs each failure and keeps going, then reports overall success.
 * ViewCreateStoredProcQueries joins each entry's creation query with blank lines between them.
 * Both skip null entries, and both log and return false or null for a null list.
 */
using System.Collections;
using System.Text;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// DBStoredProc Utility
	/// </summary>
	public class StoredProcBuilder
	{ //Begin Class StoredProcBuilder

		#region Static Entry Methods

		public static bool CreateStoredProcedures(ArrayList dbStoredProcs)
		{ //Begin CreateStoredProcedures()
			// Only a null list fails here; an empty list passes through the loop and returns true.
			if (dbStoredProcs == null) 
			{
				string msg = string.Format("No Database Stored Procedures to Update!");
				Logger.LogError(Logger.Logs.DB, "StoredProcBuilder.CreateStoredProcedures()", null, null, msg);
				return false;
			}

			bool fSuccess = true;
			// Entries must be DBStoredProc or null, because foreach casts each item to
			// DBStoredProc.
			foreach (DBStoredProc storedProc in dbStoredProcs)
			{
				if (storedProc != null)
				{
					string name = (storedProc.Name == null) ? "{NullName}" : storedProc.Name;
					if (!storedProc.CreateStoredProcedure())
					{
						string msg = string.Format("Failed Stored Procedure Update for {0}!", name);
						Logger.LogError(Logger.Logs.DB, "StoredProcBuilder.CreateStoredProcedures()", null, storedProc, msg);
						// A failure is recorded but the loop continues, so the remaining
						// procedures are still attempted.
						fSuccess = false;
					}
				}
			}

			return fSuccess;
		} //End CreateStoredProcedures()

		public static string ViewCreateStoredProcQueries(ArrayList dbStoredProcs)
		{ //Begin ViewCreateStoredProcQueries()
			if (dbStoredProcs == null) 
			{
				string msg = string.Format("No Database Stored Procedures to View!");
				Logger.LogError(Logger.Logs.DB, "StoredProcBuilder.ViewCreateStoredProcQueries()", null, null, msg);
				return null;
			}

			string view = null;
			StringBuilder queries = new StringBuilder();
			foreach (DBStoredProc storedProc in dbStoredProcs)
			{
				if (storedProc != null) 
				{
					string query = storedProc.CreateStoredProcQuery("\r\n\t");
					
					if (query != null)
					{
						queries.Append(query);
						queries.Append("\r\n\r\n");
					}
				}
			}
			// Returns null rather than an empty string when no entry produced a query.
			if (queries.Length > 0) { view = queries.ToString(); }

			return view;
		} //End ViewCreateStoredProcQueries()

		#endregion Static Entry Methods
	} //End Class StoredProcBuilder
} //End Namespace GARLAVEX.Platform.DB
