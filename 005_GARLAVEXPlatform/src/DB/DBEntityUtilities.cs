using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Component class which supports the use of custom maps and map directives for DBEntity objects.
	/// </summary>
	public class SwitchDirective : IDisposable
	{
		private DBEntityMapper _mapper = null;
		private ExecuteDirectives _saveDirective;

		protected void RestoreDirective()
		{
			if (_mapper != null)
			{
				_mapper.ComponentMapDirective = _saveDirective;
				// Clearing _mapper makes the restore run at most once, so a second Dispose or the
				// finalizer cannot overwrite a directive set afterwards.
				_mapper = null;
			}
		}

		~SwitchDirective()
		{
			RestoreDirective();
		}

		public void Dispose()
		{
			RestoreDirective();
			GC.SuppressFinalize(this);
		}

		public SwitchDirective(DBEntityMapper mapper, ExecuteDirectives ed) : this (mapper, ed, true)
		{}

		public SwitchDirective(DBEntityMapper mapper, ExecuteDirectives ed, bool fSwitchCondition)
		{
			// When fSwitchCondition is false, _mapper stays null and Dispose does nothing, so
			// callers can wrap code in one using block whether or not the switch applies.
			if (fSwitchCondition)
			{
				_mapper = mapper;
				if (_mapper != null)
				{
					// The old directive is saved before the new one is set; disposing nested
					// switches in reverse order brings back the original directive.
					_saveDirective = _mapper.ComponentMapDirective;
					_mapper.ComponentMapDirective = ed;
				}
			}
		}
	}

	/// <summary>
	/// Component class which supports execution of a Stored Procedure.
	/// </summary>
	public class DBEntityMapProcedure : DBEntityMapCriteria
	{
		private string		_procName;
		private object[]	_parmNameValues;

		public DBEntityMapProcedure(DBEntityMapper dbem, string procName, params object [] parmNameValues) : base(dbem)
		{
			_procName = procName;
			_parmNameValues = parmNameValues;
		}
	}

	/// <summary>
	/// Component class which describes the information needed to associate a DBEntity Property to a Database Field.
	/// </summary>
	public class DBPropertyMap
	{
		/// <summary>
		/// Identifies the Database Table in which the Field resides.
		/// </summary>
		public DBTable Table;
		
		/// <summary>
		/// Identifies the Database Field to be associated with the Property.
		/// </summary>
		public DBField Field;

		/// <summary>
		/// Identifies the nested object within which the property is found. Nested objects are to permit more
		/// than one property in separate subobject associated to the same table field.
		/// </summary>
		public string NestedObj;

		/// <summary>
		/// Identifies the name of the DBEntity Property to be associated with the Database Field.
		/// </summary>
		public string PropertyName;

		/// <summary>
		/// The mapping direction specifies how the property association should apply.
		/// </summary>
		public enum MapDirection
		{
			/// <summary>
			/// Not yet used
			/// </summary>
			None           = 0x00000000,

			/// <summary>
			/// The Property to Field value mapping should be enabled.
			/// </summary>
			PropertyToField= 0x00000001,
			
			/// <summary>
			/// The Field to Property value mapping should be enabled.
			/// </summary>
			FieldToProperty= 0x00000002,

			/// <summary>
			/// Specifies the Field association is a Parameter Flag used in Stored Procedures.
			/// </summary>
			FieldParmFlag  = 0x00000004,
		}

		/// <summary>
		/// Identifies the direction in which the mapping should apply.
		/// </summary>
		public MapDirection Direction;

		public bool IsPropertyToField()
		{
			return (Direction & MapDirection.PropertyToField) != 0;
		}

		public bool IsFieldToProperty()
		{
			return (Direction & MapDirection.FieldToProperty) != 0;
		}

		public bool IsFieldParmFlag()
		{
			return (Direction & MapDirection.FieldParmFlag) != 0;
		}

		public bool IsFieldReadProperty()
		{
			// A parameter-flag map counts as both readable and writable, whatever its direction
			// bits are.
			return IsFieldToProperty() || IsFieldParmFlag();
		}

		public bool IsFieldWriteProperty()
		{
			return IsPropertyToField() || IsFieldParmFlag();
		}

		public void SetFieldParmFlag()
		{
			Direction |= MapDirection.FieldParmFlag;
		}

		/// <summary>
		/// Only the two direction bits make a property required: FieldParmFlag alone (4) gives
		/// false, while PropertyToField plus FieldParmFlag (5) gives true.
		/// </summary>
		public static bool IsPropertyRequired(MapDirection mapDirection)
		{
			return (((mapDirection & MapDirection.FieldToProperty) !=0 ) ||
				((mapDirection & MapDirection.PropertyToField) != 0));
		}

		/// <summary>
		/// The default map is two-way, Direction = 0x3.
		/// </summary>
		public DBPropertyMap(DBTable table, string fieldName, string nestedObj, string propName)
			: this(table, fieldName, nestedObj, propName, ((MapDirection.PropertyToField | MapDirection.FieldToProperty)))
		{}

		public DBPropertyMap(DBTable table, string fieldName, string nestedObj, string propName, MapDirection mapType)
		{
			Table = table;
			if (table != null)
				Field = table.GetDBField(fieldName);
			else
				Field = null;
			NestedObj = nestedObj;
			PropertyName = propName;
			Direction = mapType;
		}
	}

	/// <summary>
	/// Component class which permits database query of scalar results which may be returned from
	/// a Stored Procedure or SQL Execution specified in the query string. This class is instatiated
	/// to execute database lookup associated with a BusinessEntity field.
	/// </summary>
	public class DBQuery : IDisposable
	{
		protected SqlConnection _sqlConn;
		protected SqlCommand	_sqlCommand;
		protected SqlDataReader	_sqlDataReader;
		private int _connectionTimeout = 0;
		private int _commandTimeout = 0;

		public SqlConnection	QuerySqlConnection { get {return _sqlConn;}}
		public SqlCommand		QuerySqlCommand { get {return _sqlCommand;}}
		public SqlDataReader	QueryDataReader { get {return _sqlDataReader;}}
		public int				ConnectionTimeout
		{
			get	{return _connectionTimeout;} 
			set	{_connectionTimeout = value;}
		}
		public int				CommandTimeout
		{
			get	{return _commandTimeout;} 
			set	{_commandTimeout = value;}
		}

		/// <summary>
		/// This method instantiates a database connection.
		/// </summary>
		public void InitConnection()
		{
			// The connection is opened once and reused by every later query on this instance until
			// Close.
			if (_sqlConn == null)
			{
				_sqlConn = new SqlConnection();
				string strConnection = GlobalRegistry.MachineConfig.ConnectionString;
				// A value of zero or less leaves the timeout from the connection string or the
				// provider default; 30 appends ";Connect Timeout=30".
				if (ConnectionTimeout > 0)
				{
					strConnection += string.Format(";Connect Timeout={0}", ConnectionTimeout);
				}
				_sqlConn.ConnectionString = strConnection;
				try 
				{  
					_sqlConn.Open();
				}
				catch (Exception e) 
				{
					_sqlConn = null; // set to null for next pass . 
					string debugStr = strConnection == null || strConnection.Length < 1 ? "{NoConnectionString}" : strConnection;
					// Everything after the password key is cut before the string goes into the
					// exception, later keys included: "Server=a;Pwd=b;Db=c" becomes
					// "Server=a;Pwd=XXXXXXXX". keyLength matches the key found, so the key itself
					// stays visible.
					int indPassword = debugStr.IndexOf("pwd=", StringComparison.OrdinalIgnoreCase);
					int keyLength = 4;
					if (indPassword < 0)
					{
						indPassword = debugStr.IndexOf("password=", StringComparison.OrdinalIgnoreCase);
						keyLength = 9;
					}
					if (indPassword >= 0)
					{
						string strSafe = "XXXXXXXX";
						debugStr = debugStr.Substring(0, indPassword+keyLength) + strSafe;
					}
					
					throw new VSFException(VSFLayer.Data, e,
						"InitConnection - Failed to Connect Database to {0}!", debugStr);
				}
			}
		}

		/// <summary>
		/// Create the command and connection based upon global connection information.
		/// </summary>
		/// <param name="strQuery">The query to be executed.</param>
		/// <returns>true if the query was successfully executed.</returns>
		public bool InitDataReader(string strQuery)
		{
			bool fInit = false;
			GetDataReader(strQuery);
			if (_sqlDataReader != null)
				fInit = true;
			return fInit;
		}

		/// <summary>
		/// This method instantiates a data reader to receive tabular results from the database.
		/// </summary>
		/// <param name="strQuery">The SQL Query string (maybe stored procedure) to be executed.</param>
		protected void GetDataReader(string strQuery)
		{
			// Any earlier reader is closed first, so a QueryDataReader taken from a previous call
			// is no longer usable.
			CloseDataReader();
			// An empty query leaves _sqlDataReader null, which InitDataReader reports as false.
			if (strQuery == null || strQuery.Length < 1)
				return;
			GetSqlCommand(strQuery);
			if (_sqlCommand == null) return; // maybe connection timed out . . . .
			SqlDataReader localDataReader = null;
			try 
			{ 
				localDataReader = _sqlCommand.ExecuteReader(); 
			}
			catch (Exception e)
			{
				localDataReader = null;
				throw e;
			}
			// The field is set only after ExecuteReader succeeds, so on failure it stays null.
			_sqlDataReader = localDataReader;
		}

		protected void GetSqlCommand(string strQuery)
		{
			// At most one command exists per instance; the connection is kept.
			CloseCommand();
			InitConnection();
			if (_sqlConn != null)
			{
				_sqlCommand = new SqlCommand(strQuery, _sqlConn);
				// A CommandTimeout of zero or less keeps the SqlCommand default, so this property
				// cannot ask for the unlimited timeout of 0.
				if ((_sqlCommand != null) && (CommandTimeout > 0))
				{
					_sqlCommand.CommandTimeout = CommandTimeout;
				}
			}
		}

		protected void AddQueryParameters(SqlParameter[] sqlParameters)
		{
			// Parameters can be attached only after GetSqlCommand has created the command; null
			// entries are skipped.
			if (QuerySqlCommand == null)
				return;
			if (sqlParameters != null)
			{
				foreach (SqlParameter sqlParm in sqlParameters)
					if (sqlParm != null)
						QuerySqlCommand.Parameters.Add(sqlParm);
			}
		}

		/// <summary>
		/// This method instantiates a data reader to receive tabular results from the database.
		/// </summary>
		/// <param name="strQuery">The SQL Query string (maybe stored procedure) to be executed.</param>
		/// <param name="sqlParameters">Parameters to a SQL query.</param>
		public bool ExecuteSqlQuery(string strQuery, SqlParameter[] sqlParameters)
		{
			bool fExecuted = false;
			if (strQuery == null || strQuery.Length < 1)
				return fExecuted;
			GetSqlCommand(strQuery);
			if (QuerySqlCommand == null) return fExecuted; // maybe connection timed out . . . .
			AddQueryParameters(sqlParameters);
			try
			{
				QuerySqlCommand.ExecuteNonQuery();
				fExecuted = true;
			}
			catch (Exception e)
			{
				throw new VSFException(VSFLayer.Data, e, "ExecuteSqlQuery Failed for query='{0}'", strQuery);
			}
			finally
			{
				// The command is disposed on both paths, while the connection stays open for the
				// next query.
				CloseCommand();
			}
			return fExecuted;
		}

		/// <summary>
		/// This method instantiates a data reader to receive tabular results from the database.
		/// </summary>
		/// <param name="strQuery">The SQL Query string (maybe stored procedure) to be executed.</param>
		public bool ExecuteSqlCommand(string strQuery)
		{
			return ExecuteSqlQuery(strQuery, null);
		}

		public delegate void TableQueryCallback(DataTable dataTable);

		/// <summary>
		/// The schema table is handed to the callback before the reader is closed, because
		/// GetSchemaTable needs an open reader.
		/// </summary>
		protected bool PerformSchemaQuery(string strQuery, TableQueryCallback qc)
		{
			if (strQuery == null || strQuery.Length < 1)
				return false;
			GetDataReader(strQuery);
			if (QueryDataReader == null)
				return false;
			qc(QueryDataReader.GetSchemaTable());
			CloseCommand();
			CloseDataReader();
			return true;
		}

		public delegate void QueryCallback(int iParameter, object objReturnValue);

		/// <summary>
		/// Reads only the first row and calls qc for columns 0 to iReturnParmCount-1. With no rows
		/// qc is never called, yet the method still returns true.
		/// </summary>
		protected bool PerformQuery(string strQuery, int iReturnParmCount, QueryCallback qc)
		{
			if (strQuery == null || strQuery.Length < 1)
				return false;
			if (iReturnParmCount < 1)
				return false;
			GetDataReader(strQuery);
			if (QueryDataReader == null)
				return false;
			if (QueryDataReader.Read())
			{
				for (int i=0; i<iReturnParmCount; i++)
				{ // null works for any type. according to C#. however, narrowing is not implicit . . . .
					try
					{
						// Only string, decimal, int, float and double columns are reported; a
						// column of any other type, such as bigint or datetime, gets no callback
						// for its index.
						if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.String"))
							qc(i, QueryDataReader.GetString(i));
						else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Decimal"))
							qc(i, QueryDataReader.GetDecimal(i));
						else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Int32"))
							qc(i, QueryDataReader.GetInt32(i));
						else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Single"))
							qc(i, QueryDataReader.GetFloat(i));
						else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Double"))
							qc(i, QueryDataReader.GetDouble(i));
					}
					catch
					{	// narrowing is needed . . . discard potential overflow . . .
						// Reached when the typed getter throws, as on a NULL value, or when qc
						// itself throws; the column is then reported as its type's empty value, so
						// a NULL INT arrives as 0 and a NULL string as "", and qc may be called
						// twice for one index.
						try
						{
							if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.String"))
								qc(i, "");
							else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Decimal"))
								qc(i, (Decimal)0);
							else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Int32"))
								qc(i, (Int32)0);
							else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Single"))
								qc(i, (Single)0);
							else if (QueryDataReader.GetFieldType(i) == System.Type.GetType("System.Double"))
								qc(i, (Double)0);
						}
						catch
						{ // couldn't do it . . . 
							// Last resort: qc receives null. This call has no guard, so an
							// exception from it leaves the method.
							qc(i, null);
						}
					}
				}
			}
			CloseCommand();
			CloseDataReader();
			return true;
		}

		/// <summary>
		/// This method closes the SQL connection.
		/// </summary>
		protected void CloseConnection()
		{
			// Nulling the field lets a later InitConnection open a fresh connection.
			if (_sqlConn != null)
			{
				_sqlConn.Close();
				_sqlConn.Dispose();
				_sqlConn = null;
			}
		}

		/// <summary>
		/// This method closes the tabular data connection to the database.
		/// </summary>
		protected void CloseDataReader()
		{
			if (_sqlDataReader != null)
			{
				_sqlDataReader.Close();
				_sqlDataReader = null;
			}
		}

		/// <summary>
		/// This method closes the tabular data connection to the database.
		/// </summary>
		protected void CloseCommand()
		{
			if (_sqlCommand != null)
			{
				_sqlCommand.Dispose();
				_sqlCommand = null;
			}
		}

		/// <summary>
		/// This method closes the active Data Reader and SQL Connection.
		/// </summary>
		public void Close()
		{
			CloseDataReader();
			CloseCommand();
			CloseConnection();
		}

		~DBQuery()
		{
			Close();
		}

		public DBQuery()
		{
			_sqlConn = null;
			_sqlCommand = null;
			_sqlDataReader = null;
		}

		/// <summary>
		/// Dispose does not suppress the finalizer, so Close runs again at finalization; every step
		/// checks for null, so that second run does nothing.
		/// </summary>
		public void Dispose()
		{
			this.Close();
		}
	}

	public class DBRowCountQuery : DBQuery
	{
		private int _rowCountValue;
		
		private void RowCountQueryCallback(int iParm, object objReturn)
		{
			_rowCountValue = Convert.ToInt32(objReturn);
		}

		public int GetRowCount(string table, string whereClause)
		{
			// Reset so an empty table name or a query with no row gives 0 rather than the
			// constructor's int.MinValue.
			_rowCountValue = 0;
			if (table == null || table.Length == 0)
			{
				return _rowCountValue;
			}

			// Closing brackets are doubled so the name stays one bracketed identifier: a]b becomes
			// [a]]b].
			string strQuery = "SELECT COUNT(*) AS ROW_COUNT FROM [" + table.Replace("]", "]]") + "]";
			if (whereClause != null && whereClause.Length > 0)
			{
				// whereClause is appended right after the closing bracket with no separator, so it
				// must carry its own leading space and keyword, e.g. " WHERE Id > 5".
				strQuery += whereClause;
			}
			strQuery += ";";
			QueryCallback qc = new QueryCallback( RowCountQueryCallback );
			PerformQuery(strQuery, 1, qc);
			return _rowCountValue;
		}

		public DBRowCountQuery()
		{
			_rowCountValue = int.MinValue;
		}
	}

	public class DBLookupQuery : DBQuery
	{
		private int _lookupValue;
		
		private void LookupQueryCallback(int iParm, object objReturn)
		{
			_lookupValue = Convert.ToInt32(objReturn);
		}

		public bool PerformLookup(string query)
		{
			// Only a first column equal to 1 counts as found; 0, 2, no row and NULL (passed on as
			// 0) all return false.
			_lookupValue = int.MinValue;
			QueryCallback qc = new QueryCallback( LookupQueryCallback );
			PerformQuery(query, 1, qc);
			if (_lookupValue != 1)
				return false;
			return true;
		}

		public DBLookupQuery()
		{
			_lookupValue = int.MinValue;
		}
	}
	
	/// <summary>
	/// Database table schema query.
	/// </summary>
	public class DBTableSchemaQuery : DBQuery
	{
		private DataTable _dataTable;
		
		private void SchemaCallback(DataTable dataTable)
		{
			_dataTable = dataTable;
		}

		public DataTable GetTableStructure(string tableName)
		{
			if (tableName == null || tableName.Length < 1)
			{
				return null;
			}

			TableQueryCallback qc = new TableQueryCallback( SchemaCallback );
			// TOP 0 returns no rows but still carries the column metadata GetSchemaTable reads.
			string strQuery = string.Format("SELECT TOP 0 * from [{0}]", tableName.Replace("]", "]]"));
			PerformSchemaQuery(strQuery, qc);
			// Returns the table from the last call that produced a reader, or null if there never
			// was one.
			return _dataTable;
		}

		public DBTableSchemaQuery()
		{
			_dataTable = null;
		}
	}
	
	/// <summary>
	/// This class supports the creation and maintenance of Database Stored Procedures.
	/// </summary>
	public class DBStoredProc
	{
		private string	_name;
		public string Name
		{
			get {return _name;}
			set {_name = value;}
		}

		private string	_procedure;
		public string Procedure
		{
			get {return _procedure;}
			set {_procedure = value;}
		}

		private System.Collections.ArrayList _dbProcParms = null;
		public System.Collections.ArrayList Parameters
		{
			get {return _dbProcParms;}
			set {_dbProcParms = value;}
		}

		public static void BuildStoredProcs(ref System.Collections.ArrayList dbStoredProcs, StoredProcConfiguration storedProcConfiguration)
		{
			BuildStoredProcs(ref dbStoredProcs, storedProcConfiguration, false);
		}

		/// <summary>
		/// This method creates a list of localized stored procedure objects from a serializable stored proc configuration.
		/// </summary>
		/// <param name="dbStoredProcs">The array of database stored procedure objects created for components and applications.</param>
		/// <param name="storedProcConfiguration">The serializable stored proc configuration.</param>
		/// <param name="fMergeProcs">If true, new stored procedures will be appended to the existing list, otherwise replaced.</param>
		public static void BuildStoredProcs(ref System.Collections.ArrayList dbStoredProcs, StoredProcConfiguration storedProcConfiguration, bool fMergeProcs)
		{
			// Without merging, the caller's list is dropped; if the configuration then has no
			// procedures, the result stays null, not an empty list.
			if (!fMergeProcs)
				dbStoredProcs = null;
			if (storedProcConfiguration != null && storedProcConfiguration.StoredProcs != null && storedProcConfiguration.StoredProcs.Length > 0)
			{
				if (dbStoredProcs == null)
					dbStoredProcs = new System.Collections.ArrayList();
				DBStoredProc localProc;
				foreach (StoredProcDefinition procDefn in storedProcConfiguration.StoredProcs)
				{
					localProc = null;
					if (procDefn != null)
					{
						localProc = new DBStoredProc(procDefn.Name);
						localProc.Procedure = procDefn.Procedure;
						localProc.Parameters = null;
						if (procDefn.Parameters != null)
						{
							localProc.Parameters = new System.Collections.ArrayList();
							foreach (StoredParmDefinition parmDefn in procDefn.Parameters)
								if (parmDefn != null)
									localProc.Parameters.Add(parmDefn);
						}
						dbStoredProcs.Add(localProc);
					}
				}
			}
		}

		/// <summary>
		/// This method searches the list of available fields for a field type supported by the parameter.
		/// </summary>
		/// <param name="rgFields">A list of fields for the database type being supported.</param>
		/// <param name="parameter">The parameter which requires the field type to be used in the stored procedure definition.</param>
		private string FindFieldType(DBField[] rgFields, StoredParmDefinition parameter)
		{
			string strFindType = null;
			if (rgFields != null && rgFields.Length > 0 && parameter != null)
			{
				FieldTypes fieldType = parameter.FieldType;
				foreach (DBField field in rgFields)
				{
					if (field != null && field.FieldType == fieldType)
					{
						DBField fieldToUse;
						// A new DBStringField gets MaxChars from parameter.Length without altering
						// the shared entry in rgFields. The first field with a matching FieldType
						// wins.
						if (field is DBStringField) // this is a structure field which define table fields
						{
							DBStringField stringField = new DBStringField();
							stringField.MaxChars = parameter.Length;
							fieldToUse = stringField;
						}
						else
							fieldToUse = field;
						strFindType = fieldToUse.DbType.ToString();
						break;
					}
				}
			}
			return strFindType;
		}

		/// <summary>
		/// Handles the first '$' as a macro of the form $Name{text}, wherever it appears, even
		/// inside a string literal. "A $Comment{x} B" gives "A  -- x" plus CRLF plus " B". A
		/// missing '{' or '}' returns null, which CreateStoredProcQuery treats as failure.
		/// </summary>
		private string RemoveMacros(string procedure)
		{
			if (procedure == null)
				return null;
			StringBuilder sbProcedure = new StringBuilder();
			int MACRO_FLAG = procedure.IndexOf("$");
			if (MACRO_FLAG >= 0)
			{
				int MACRO_LPAREN = procedure.IndexOf("{", MACRO_FLAG);
				if (MACRO_LPAREN < 0)
				{
					string strMsg = string.Format("Failed to find Left Paren after Macro Name in Stored Procedure {0}!", Name);
					Logger.LogError(Logger.Logs.DB, "DBStoredProc.RemoveMacros()", null, this, strMsg);
					return null;
				}
				int MACRO_NAME_CHARS = MACRO_LPAREN - MACRO_FLAG - 1;
				string MACRO_NAME = MACRO_NAME_CHARS <= 0 ? null : procedure.Substring(MACRO_FLAG+1, MACRO_NAME_CHARS);
				int MACRO_RPAREN = procedure.IndexOf("}", MACRO_LPAREN);
				if (MACRO_RPAREN < 0)
				{
					string strMsg = string.Format("Failed to find Right Paren after Macro Name {0} in Stored Procedure {1}!", MACRO_NAME, Name);
					Logger.LogError(Logger.Logs.DB, "DBStoredProc.RemoveMacros()", null, this, strMsg);
					return null;
				}
				int MACRO_TEXT_CHARS = MACRO_RPAREN - MACRO_LPAREN - 1;
				string MACRO_TEXT = MACRO_TEXT_CHARS <= 0 ? null : procedure.Substring(MACRO_LPAREN+1, MACRO_TEXT_CHARS);
				// The comment ends in CRLF so the SQL after the macro is not swallowed by the --
				// line comment.
				if (MACRO_NAME == "Comment")
				{ // Write the procedure preceeding the macro . . . 
					string preComment = procedure.Substring(0, MACRO_FLAG);
					sbProcedure.Append(preComment); 
					string comment = string.Format(" -- {0}{1}", MACRO_TEXT, "\r\n");
					sbProcedure.Append(comment);
					// Now, clean up the post-comment of all macros . . . .
					int postCommentLength = procedure.Length-MACRO_RPAREN-1;
					string postComment = postCommentLength <= 0 ? null : procedure.Substring(MACRO_RPAREN+1, postCommentLength);
					// Text after the '}' is run through again so later macros are expanded too; a
					// macro at the very end gives null here and nothing is appended.
					string cleanComment = RemoveMacros(postComment);
					if (cleanComment != null)
						sbProcedure.Append(cleanComment);
				}
				else
				{
					string strMsg = string.Format("Unhandled Stored Procedure Macro {0} for {1}!", MACRO_NAME, Name);
					Logger.LogError(Logger.Logs.DB, "DBStoredProc.RemoveMacros()", null, this, strMsg);
				}
			}
			else
				sbProcedure.Append(procedure); // was no MACRO_FLAG . .. use it as is . . . . .
			return sbProcedure.ToString();
		}

		public string DeletedStoredProcQuery()
		{
			StringBuilder sbQuery = new StringBuilder();
			// The drop is guarded by an existence check on sysobjects (xtype 'P'), so it runs
			// without error when no such procedure exists. The leading spaces keep the appended
			// pieces apart.
			sbQuery.AppendFormat("IF EXISTS (SELECT * from dbo.sysobjects where id = object_id(N'[dbo].[{0}]') and xtype='P') ", Name);
			sbQuery.AppendFormat("  BEGIN");
			sbQuery.AppendFormat("     DROP PROCEDURE [dbo].[{0}]", Name);
			sbQuery.AppendFormat("  END");
			return sbQuery.ToString();
		}

		public string CreateStoredProcQuery()
		{
			return CreateStoredProcQuery(null);
		}

		/// <summary>
		/// This method returns the database command for creating the defined stored procedure.
		/// </summary>
		/// <returns>A string containing the localized database command to create the stored procedure.</returns>
		public string CreateStoredProcQuery(string fieldSeparator)
		{
			if (Name == null || Name.Length < 1)
			{
				string strMsg = string.Format("No stored procedure name specified.");
				Logger.LogError(Logger.Logs.DB, "DBStoredProc.CreateStoredProcQuery()", null, this, strMsg);
				return null;
			}
			StringBuilder sbQuery = new StringBuilder();
			sbQuery.AppendFormat("CREATE  PROCEDURE [dbo].[{0}] ", Name);
			// The list is written as "( @a T1, @b T2 output ) ", with the parentheses only when at
			// least one non-null parameter exists.
			if (Parameters != null && Parameters.Count > 0)
			{
				DBField[] rgFields = DBField.GetAvailableFields();
				if (rgFields == null)
				{ // This is the server side where the structure does not really make sense . . . .
					// or maybe the database extenstions are not registered? . . . . . .
					string strMsg = string.Format("No Available Fields to Create Stored Procedure Parameters for {0}!", Name);
					Logger.LogError(Logger.Logs.DB, "DBStoredProc.CreateStoredProcQuery()", null, null, strMsg);
					return null;
				}
				int i=0;
				foreach (StoredParmDefinition parameter in Parameters)
				{
					if (parameter != null)
					{
						if (i > 0)
							sbQuery.Append(", ");
						else
							sbQuery.Append("( ");
						string type = FindFieldType(rgFields, parameter);
						// One parameter whose type cannot be resolved aborts the whole script with
						// null.
						if (type == null)
						{
							string strMsg = string.Format("No Available Field Type for {0} to Create Stored Procedure Parameters for {1}!", parameter.FieldType, Name);
							Logger.LogError(Logger.Logs.DB, "DBStoredProc.CreateStoredProcQuery()", null, null, strMsg);
							return null;
						}
						sbQuery.AppendFormat(" @{0} {1}", parameter.Name, type);
						if (parameter.ParmDirection == StoredParmDirection.Out)
							sbQuery.Append(" output");
						i++;
					}
				}
				if (i > 0)
					sbQuery.Append(" ) ");
			}
			
			sbQuery.Append(" AS ");
			string procedure = RemoveMacros(Procedure);
			if (procedure == null)
			{
				string strMsg = string.Format("No Procedure when creating Stored Procedure {0}!", Name);
				Logger.LogError(Logger.Logs.DB, "DBStoredProc.CreateStoredProcQuery()", null, null, strMsg);
				return null;
			}
			sbQuery.Append(procedure);
			sbQuery = sbQuery.Replace("\t\t\t\t", "\t"); // reformat the SQL code after removing formatted StuctFields! yuk . . . .
			return sbQuery.ToString();
		}

		/// <summary>
		/// This method creates a stored procedure in the database.
		/// </summary>
		/// <returns>True if the creation was has been successful.</returns>
		public bool CreateStoredProcedure()
		{
			if (Name == null || Name.Length < 1)
			{
				string strMsg = string.Format("No stored procedure name specified to create.");
				Logger.LogError(Logger.Logs.DB, "DBStoredProc.CreateStoredProcedure()", null, this, strMsg);
				return false;
			}
			// The drop goes first, as CREATE PROCEDURE fails while a procedure of that name
			// exists; its return value is not checked.
			string strDeletedProc = DeletedStoredProcQuery();
			if (strDeletedProc != null)
			{
				// Drop and create are sent as separate commands, since CREATE PROCEDURE must begin
				// its own batch.
				using (DBQuery dbQuery = new DBQuery())
					dbQuery.ExecuteSqlCommand(strDeletedProc);
			}

			string strProc = this.CreateStoredProcQuery();
			bool fCreated = false;
			if (strProc != null)
			{
				using (DBQuery dbQuery = new DBQuery())
					fCreated = dbQuery.ExecuteSqlCommand(strProc);
			}
			return fCreated;
		}

		/// <summary>
		/// This method initializes a stored procedure object by its name.
		/// </summary>
		/// <param name="name">The stored procedure object name, a passed value must unique.</param>
		public DBStoredProc(string name)
		{
			_name = name;
		}
	}
}
