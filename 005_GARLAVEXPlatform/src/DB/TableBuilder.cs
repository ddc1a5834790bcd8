/*
 * Carries out static operations on an ArrayList of DBTable. FindTable does a linear search by
 * exact name. Create and drop act only on buildable tables and carry on after a failure. Update
 * updates buildable tables, only verifies the others, and stops at the first failure. The view
 * methods join each table's generated text and return null when nothing was produced. Adding and
 * deleting a column first find the table by name and fail if it is not found. For a null list,
 * every method except FindTable logs an error and returns false or null, while FindTable logs and
 * returns null.
 */
using System.Collections;
using System.Text;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Table Builder that builds DBTables using given 
	/// DBTable definition structures.
	/// </summary>
	public class TableBuilder
	{ //Begin Class TableBuilder

		#region Constructors

		/// <summary>
		/// The constructor ignores its argument and stores nothing; all the work is done by the
		/// static methods.
		/// </summary>
		public TableBuilder(ArrayList dbTables) { }

		#endregion Constructors

		#region Static Entry Methods

		/// <summary>
		/// This overload always logs when the name is not found.
		/// </summary>
		public static DBTable FindTable(ArrayList dbTables, string tableName) { return FindTable(dbTables, tableName, true); }
		public static DBTable FindTable(ArrayList dbTables, string tableName, bool fLogNotFoundError)
		{ //Begin FindTable()
			// The name is checked before the list, so an empty name is reported even when the list
			// is also null.
			if ((tableName == null) || (tableName.Length < 1))
			{
				string msg = string.Format("No Table Name to Search for Table!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.FindTable()", null, null, msg);
				return null;
			}

			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to Search for Table '{0}'!", tableName);
				Logger.LogError(Logger.Logs.DB, "TableBuilder.FindTable()", null, null, msg);
				return null;
			}

			DBTable dbTable = null;
			// Uses case-sensitive string equality and skips null entries; with duplicate names,
			// the first match in list order is returned.
			foreach (DBTable dbRef in dbTables)
			{
				if ((dbRef != null) && (tableName == dbRef.Name)) 
				{
					dbTable = dbRef;
					break;
				}
			}

			// The flag silences only the not-found message; an empty name or a null list is still
			// logged.
			if ((dbTable == null) && (fLogNotFoundError))
			{
				string name = (tableName == null) ? "{NoTableName}" : tableName;
				string msg = string.Format("Table Name '{0}' is NULL!", name);
				Logger.LogError(Logger.Logs.DB, "TableBuilder.FindTable()", null, null, msg);
			}

			return dbTable;
		} //End FindTable()

		public static bool CreateTables(ArrayList dbTables)
		{ //Begin CreateTables()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to Create!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.CreateTables()", null, null, msg);
				return false;
			}

			bool fSuccess = true;
			// Entries must be DBTable or null, because foreach casts each item to DBTable.
			foreach (DBTable dbTable in dbTables)
			{
				// Tables that are not buildable are skipped and do not count as failures.
				if ((dbTable != null) && (dbTable.IsBuildable()))
				{
					string name = (dbTable.Name == null) ? "{NullName}" : dbTable.Name;
					// The notice treats a true result as either created or already present.
					if (dbTable.CreateTable()) 
					{
						string msg = string.Format("Properly Created Table {0} or Table Exists.", name);
						Logger.LogNotice(Logger.Logs.DB, "TableBuilder.CreateTables()", null, dbTable, msg);
					}
					else
					{
						string msg = string.Format("Failed Table Creation for {0}!", name);
						Logger.LogError(Logger.Logs.DB, "TableBuilder.CreateTables()", null, dbTable, msg);
						// The loop continues after a failure, so the later tables are still
						// created.
						fSuccess = false;
					}
				}
			}

			return fSuccess;
		} //End CreateTables()

		public static bool DropTables(ArrayList dbTables)
		{ //Begin DropTables()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to Drop!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.DropTables()", null, null, msg);
				return false;
			}

			bool fSuccess = true;
			foreach (DBTable dbTable in dbTables)
			{
				if ((dbTable != null) && (dbTable.IsBuildable()))
				{
					string name = (dbTable.Name == null) ? "{NullName}" : dbTable.Name;
					// Tables that are not buildable are never dropped here, even though they are
					// listed.
					if (dbTable.DropTable()) 
					{
						string msg = string.Format("Properly Dropped Table {0}.", name);
						Logger.LogNotice(Logger.Logs.DB, "TableBuilder.DropTables()", null, dbTable, msg);
					}
					else
					{
						string msg = string.Format("Failed Table Removal for {0}!", name);
						Logger.LogError(Logger.Logs.DB, "TableBuilder.DropTables()", null, dbTable, msg);
						fSuccess = false;
					}
				}
			}

			return fSuccess;
		} //End DropTables()

		public static bool UpdateTables(ArrayList dbTables)
		{ //Begin UpdateTables()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to Update!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.UpdateTables()", null, null, msg);
				return false;
			}

			bool fSuccess = true;
			foreach (DBTable dbTable in dbTables)
			{
				// Unlike create and drop, any failure below breaks the loop, so tables after a
				// failed one are neither updated nor verified.
				if (dbTable != null)
				{
					string name = (dbTable.Name == null) ? "{NullName}" : dbTable.Name;
					if (dbTable.IsBuildable()) 
					{ 
						// Filled by UpdateTable and reported in the notice, for example "(3
						// Updates Completed)".
						int numFieldUpdates = 0;
						if (dbTable.UpdateTable(out numFieldUpdates)) 
						{
							string msg = string.Format("Properly Updated Table {0} ({1} Updates Completed).", name, numFieldUpdates);
							Logger.LogNotice(Logger.Logs.DB, "TableBuilder.UpdateTables()", null, dbTable, msg);
						}
						else
						{
							string msg = string.Format("Failed Table Update for {0}!", name);
							Logger.LogError(Logger.Logs.DB, "TableBuilder.UpdateTables()", null, dbTable, msg);
							fSuccess = false;
							break;
						}
					}
					else
					{
						// Tables that are not buildable are only checked against their definition,
						// never changed.
						if (dbTable.VerifyTableIntegrity())
						{
							string msg = string.Format("Properly Verified Table {0} Integrity.", name);
							Logger.LogNotice(Logger.Logs.DB, "TableBuilder.UpdateTables()", null, dbTable, msg);
						}
						else
						{
							string msg = string.Format("Failed Table {0} Verification!", name);
							Logger.LogError(Logger.Logs.DB, "TableBuilder.UpdateTables()", null, dbTable, msg);
							fSuccess = false;
							break;
						}
					}
				}
			}

			return fSuccess;
		} //End UpdateTables()

		public static string ViewTableCreateQueries(ArrayList dbTables)
		{ //Begin ViewTableCreateQueries()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to View!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.ViewTableCreateQueries()", null, null, msg);
				return null;
			}

			string view = null;
			System.Text.StringBuilder queries = new System.Text.StringBuilder();
			foreach (DBTable dbTable in dbTables)
			{
				if (dbTable != null) 
				{
					// Each query is followed by a blank line; a table that returns a null query is
					// left out.
					string query = dbTable.CreateTableQuery("\r\n\t");
					
					if (query != null)
					{
						queries.Append(query);
						queries.Append("\r\n\r\n");
					}
				}
			}
			if (queries.Length > 0) { view = queries.ToString(); }

			return view;
		} //End ViewTableCreateQueries()

		public static string ViewTableDropQueries(ArrayList dbTables)
		{ //Begin ViewTableDropQueries()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to View Removal!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.ViewTableDropQueries()", null, null, msg);
				return null;
			}

			string view = null;
			System.Text.StringBuilder queries = new System.Text.StringBuilder();
			foreach (DBTable dbTable in dbTables)
			{
				if (dbTable != null) 
				{
					// Drop queries are collected for every non-null table, buildable or not,
					// whereas DropTables acts only on buildable ones.
					string query = dbTable.DropTableQuery();
					
					if (query != null)
					{
						queries.Append(query);
						queries.Append("\r\n\r\n");
					}
				}
			}
			if (queries.Length > 0) { view = queries.ToString(); }

			return view;
		} //End ViewTableDropQueries()

		public static string ViewTableStructures(ArrayList dbTables)
		{ //Begin ViewTableStructures()
			if (dbTables == null) 
			{
				string msg = string.Format("No Database Tables to Compare Structures!");
				Logger.LogError(Logger.Logs.DB, "TableBuilder.ViewTableStructures()", null, null, msg);
				return null;
			}

			string view = null;
			System.Text.StringBuilder tablestructures = new System.Text.StringBuilder();
			foreach (DBTable dbTable in dbTables)
			{
				if (dbTable != null) 
				{
					// Empty structures are skipped, and each one is followed by a single line
					// break rather than a blank line.
					string tablestructure = dbTable.ViewTableStructure();

					if ((tablestructure != null) && (tablestructure.Length > 0))
					{
						tablestructures.Append(tablestructure);
						tablestructures.Append("\r\n");
					}
				}
			}
			if (tablestructures.Length > 0) { view = tablestructures.ToString(); }

			return view;
		} //End ViewTableStructures()

		public static bool AddTableColumn(ArrayList dbTables, string tableName, DBField dbField)
		{ //Begin AddTableColumn()

			bool fSuccess = false;
			// Uses the logging overload, so an unknown table name is logged and the result is
			// false without calling AddColumn.
			DBTable dbTable = FindTable(dbTables, tableName);
			if (dbTable != null) { fSuccess = dbTable.AddColumn(dbField); }
			return fSuccess;
		} //End AddTableColumn()

		public static bool DeleteTableColumn(ArrayList dbTables, string tableName, string columnName)
		{ //Begin DeleteTableColumn()

			bool fSuccess = false;
			// Same lookup as above; DeleteColumn runs only when the table exists.
			DBTable dbTable = FindTable(dbTables, tableName);
			if (dbTable != null) { fSuccess = dbTable.DeleteColumn(columnName); }
			return fSuccess;
		} //End DeleteTableColumn()
		#endregion Static Entry Methods
	} //End Class TableBuilder
} //End Namespace GARLAVEX.Platform.DB
