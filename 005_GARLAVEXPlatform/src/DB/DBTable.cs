using System;
using System.Data;
using System.Collections;
using System.Text;

namespace GARLAVEX.Platform.DB 
{
	/// <summary>
	/// DBTable provides the base class that defines our internal representation of a 
    /// Database Table for VAS Products. This class is intentionally left non-abstract
    /// so that it can provide functionality for simply creating DB Table objects in code.
	/// </summary>
	public class DBTable
	{
        /// <summary>
        /// Define available DataTable Columns Schemaa
        /// </summary>
        public enum SchemaColumns {ColumnName, ColumnSize, DataType, ProviderType, AllowDBNull, IsIdentity};

        /// <summary>
        /// The name of the database table
        /// </summary>
        private string          _tableName;
	    /// <summary>
        /// The Table Alias to use in Joins/etc
        /// </summary>
        private string          _alias          = "a";
        /// <summary>
        /// The Key Database Table Field (first Key encountered is stored)
        /// </summary>
        private DBField         _keyField       = null;
        /// <summary>
        /// The collection of Fields defined for the table
        /// </summary>
        private ArrayList       _dbFields       = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        public DBTable(string tableName)
        {
            // This constructor leaves Fields null. CreateTableQuery and UpdateTable need
            // BuildFields to have run first, or they fail (CreateTableQuery logs "No fields").
            _tableName      = tableName;
            _dbFields       = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tableName">The name of the table</param>
        /// <param name="Values">The array of DBField objects</param>
        public DBTable(string tableName, params object[] Values)
        {
            _tableName      = tableName;
            int fieldCount  = (Values == null) ? 0 : Values.Length;
            // With no values, Fields stays null rather than an empty list. Non-DBField entries in
            // Values are skipped silently.
            _dbFields       = (fieldCount == 0) ? null : new ArrayList(fieldCount);
            // Add each valid object as a DBField
            if (Values != null)
            {
                DBField dbField;
                foreach(object obj in Values)
				{
                    if(obj != null)
					{
                        dbField = obj as DBField;
                        if (dbField != null) 
                        {
                            _dbFields.Add(dbField);
                            // SetKeyField takes the first field added even if it is not a key. A
                            // later field that reports IsKey replaces it, so the last key field
                            // wins.
                            SetKeyField(dbField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The name Property.
        /// </summary>
        public string Name
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// The alias Property.
        /// </summary>
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        /// <summary>
        /// The fields Property.
        /// </summary>
        protected ArrayList Fields	// Protected for derived class only
        {
            get { return _dbFields; }
        }
		
        /// <summary>
        /// The key Property. (first key in fields)
        /// </summary>
        public DBField Key
        {
            get { return _keyField; }
            set { _keyField = value; }
        }
		
		/// <summary>
		/// Determines if this DBTable is a 'Buildable' type.
		/// </summary>
		/// <returns>Indication of Buildable type</returns>
	    public bool IsBuildable()
	    {
            // Is the actual object DBBuildable?
			return (this is DBBuildableTable);
		}
		
		/// <summary>
		/// Determines if this DBTable is a 'Primary' type.
		/// </summary>
		/// <returns>Indication of Primary type</returns>
	    public bool IsPrimary()
	    {
            // Reverse our buildable path
			return !IsBuildable();
		}

        /// <summary>
        /// Builds this DBTable object's DBFields from the defined FieldDefinition collection.
        /// Note that this routine will wipe out all existing fields for this table object.
        /// </summary>
        /// <param name="fields">An array of FieldDefinitions</param> 
		public void BuildFields(FieldDefinition[] fields)
		{
			BuildFields(fields, false);
		}
		
        /// <summary>
        /// Builds this DBTable object's DBFields from the defined FieldDefinition collection,
        /// either by wiping out all existing fields for this table object, or from the merge state.
        /// </summary>
        /// <param name="fields">An array of FieldDefinitions</param> 
        /// <param name="fMergeFields">Indication to merge additional Fields in the array with existing ones</param> 
		public void BuildFields(FieldDefinition[] fields, bool fMergeFields)
		{
            // Create first time or anytime not merging
            if (!fMergeFields)
                _dbFields = null;
            // When not merging, existing fields are dropped before the null check.
            // BuildFields(null) therefore clears the table's fields.
            if (fields == null)
            	return;
			// Get all available database fields
			DBField[] availableDBF = DBField.GetAvailableFields();
            // Build the Database Fields from the field definitions
            DBField dbField;
			DBConstraint dbConstraint;
			DBField checkField;
			string msg;
			foreach(FieldDefinition fieldDef in fields)
            {
                if (fieldDef != null)
				{
                    dbField = null;
                    // Go through available fields to find match
                    foreach(DBField availDBField in availableDBF)
					{
                        // Each definition is matched by FieldType against the available field
                        // types, and the first match is used. A definition with no matching type
                        // is skipped silently.
                        if (availDBField != null && availDBField.FieldType == fieldDef.Type)
                        {
                            // Create the constraint if any
                            dbConstraint = fieldDef.CreateFieldConstraint();
                            // Create the Database field
                            dbField = DBField.CreateField(availDBField.GetType(), fieldDef.Name, dbConstraint, fieldDef.Length);
                            // If CreateField fails, this definition is skipped without logging,
                            // and the loop moves on to the next definition.
                            if ( dbField == null )
                                break;
                            // Create collection if first time
                            if (_dbFields == null )
                                _dbFields = new ArrayList();
                            // Ok to merge fields
							if (fMergeFields)
							{
								// Check for name already defined in table
								checkField = GetDBField(fieldDef.Name);
								// A name that already exists is rejected, not replaced. The
								// existing common field is kept and the custom definition is
								// dropped.
								if (checkField != null)
								{
                                	// Check if conflict with existing field - cannot merge
									msg = String.Format("Custom Table {0} Field {1} cannot override existing Common Common Table Field!",
                                        Name, fieldDef.Name);
                                	Logger.LogError(Logger.Logs.DB, "DBTable.BuildFields()", null, checkField, msg);
                                    // This break leaves only the inner search loop, so the
                                    // remaining definitions are still processed.
                                    break;
								}
							}
                            // Add to the collection and break
                            _dbFields.Add(dbField);
							// Set Key if needed
                            SetKeyField(dbField);
							// Only the first available field type that matches is used for each
							// definition.
							break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds this DBTable object's DBFields from the defined FieldDefinition collection.
        /// Note that this routine will wipe out all existing fields for this table object.
        /// </summary>
        /// <param name="dbTables">A collection of DBTable objects to populate</param> 
        /// <param name="tableConfiguration">The Table Configuration Object</param> 
		public static void BuildTables(ref ArrayList dbTables, TableConfiguration tableConfiguration)           
		{
			BuildTables(ref dbTables, tableConfiguration, false);
		}
		
        /// <summary>
        /// Builds this DBTable object's DBFields from the defined FieldDefinition collection. 
        /// Note that this merges against existing DBTables of the same name.
        /// </summary>
        /// <param name="dbTables">A collection of DBTable objects to populate</param> 
        /// <param name="tableConfiguration">The Table Configuration Object</param> 
        /// <param name="fMergeTables">Indication to merge additional Tables in the array with existing ones</param> 
		public static void BuildTables(ref ArrayList dbTables, TableConfiguration tableConfiguration, bool fMergeTables)           
		{
            // Create first time or anytime not merging
            if (!fMergeTables)
                dbTables = null;
            // Go through all defined tables
            if (tableConfiguration != null && tableConfiguration.Tables != null && tableConfiguration.Tables.Length > 0)
            {
                // Create collection if first time
                if (dbTables == null )
                    dbTables = new ArrayList();
                // Build the Database Tables from the table definitions
                DBTable dbTable;
                string tableName;
                bool fMerged;
                DBTable checkTable;
				string msg;
                foreach(TableDefinition tableDef in tableConfiguration.Tables)
                {
                    // Only TableTypes.GARLAVEX definitions become DBBuildableTable. Every other
                    // type becomes a plain DBTable, which CreateTable skips and DropTable and
                    // UpdateTable refuse.
                    dbTable = null;
                    if (tableDef != null)
                    {
                        tableName   = tableDef.Name;
                        fMerged     = false;
                        if (tableDef.Type == TableTypes.GARLAVEX)
                        {
                            // Buildable table gets no field - will do below
                            dbTable = new DBBuildableTable(tableName);
                        }
                        else
                        {
                            dbTable = new DBTable(tableName);
                        }
                        // Ok to merge tables
						if (fMergeTables)
						{
							// Check for name already defined in available tables
							checkTable = TableBuilder.FindTable(dbTables, tableDef.Name, false);
							if (checkTable != null)
							{
                                // Check if same type as existing
                                if (dbTable.GetType() != checkTable.GetType())
                            	{
                                	// Check if conflict with existing field - cannot merge
									msg = String.Format("Custom Tables {0} cannot change Type of Common Tables!", tableName);
                                	Logger.LogError(Logger.Logs.DB, "DBTable.BuildTables()", null, checkTable, msg);
                                    continue;
                            	}
								// Use the found table insted
								dbTable = checkTable;
								// When merged, BuildFields runs in merge mode on the existing
								// table and the table is not added to the list again. An unmerged
								// table has its fields rebuilt from scratch.
								fMerged = true;
							}
						}
                        // Add table fields
						dbTable.BuildFields(tableDef.Fields, fMerged);
                        // Merges will already be in list
                        if (!fMerged)
							dbTables.Add(dbTable);
                    }
                }
            }
        }

        /// <summary>
        /// Create a database table creation command object
        /// </summary>
		/// <returns>null on error, otherwise create table query</returns>
        public string CreateTableQuery()
        {
			return CreateTableQuery(null);
		}
		
        /// <summary>
        /// Create a database table creation command object
        /// </summary>
		/// <param name="fieldSeparator">An optional separator prepended to each field in the query</param>
		/// <returns>null on error, otherwise create table query</returns>
        public string CreateTableQuery(string fieldSeparator)
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified.");
                Logger.LogError(Logger.Logs.DB, "DBTable.CreateTableQuery()", null, this, msg);
				return null;
			}
			if (Fields == null || Fields.Count < 1) 
			{
				string msg = String.Format("No fields specified for table {0}.", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.CreateTableQuery()", null, this, msg);
				return null;
			}
			// Create the SQL Query to create table
			string queryString = null;
			StringBuilder sqlCreate = new StringBuilder();
            // The table name is inserted as given, unquoted, so it must already be a valid SQL
            // Server identifier. Each field is written as name, type and constraint. For example,
            // two fields give "CREATE TABLE [dbo].T ( A int NOT NULL, B varchar(10)  ) ON
            // [PRIMARY]".
            sqlCreate.AppendFormat("CREATE TABLE [dbo].{0} ( ", Name);
            // Add fields or whine
            bool wroteFields = false;
            foreach(DBField dbField in Fields)
			{
	            if (dbField != null)
				{
                    // Separate if needed
                    if (wroteFields) 
                    	sqlCreate.Append(", ");
                    // Add optional separator
                    if (fieldSeparator != null) 
                    	sqlCreate.Append(fieldSeparator);
                    // Add fields
                    string fieldDef = String.Format("{0} {1} {2}", dbField.Name, dbField.DbType, dbField.FieldConstraint);
					sqlCreate.Append(fieldDef);
                    wroteFields = true;
	           }
	        }
            // wroteFields is false only when every entry in Fields is null. In that case the
            // method returns null even though Fields is not empty.
            sqlCreate.Append(" ) ON [PRIMARY]");
            // Weak at heart, still create query if any fields exist
            if (wroteFields)
				queryString = sqlCreate.ToString();
			return queryString;
        }

        /// <summary>
        /// Create a database table creation command object.  
        /// Optionally Check for table existance first before creating table.
        /// </summary>
		/// <returns>null on error, otherwise create table query</returns>
        public bool CreateTable()
        {
			return CreateTable(true);
        }
		
        /// <summary>
        /// Create a database table creation command object.  
        /// Optionally Check for table existance first before creating table.
        /// </summary>
		/// <param name="fExistsCheck">Indicates if we should check for existance first</param>
		/// <returns>null on error, otherwise create table query</returns>
        public bool CreateTable(bool fExistsCheck)
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified to create.");
                Logger.LogError(Logger.Logs.DB, "DBTable.CreateTable()", null, this, msg);
				return false;
			}
			// A non-buildable table counts as success, so callers creating every configured table
			// don't fail on pre-existing ones. DropTable and UpdateTable return false in the same
			// case.
			if (!IsBuildable())
			{
				string msg = String.Format("Table {0} is not a buildable table!", Name);
                Logger.Log(Logger.Logs.DB, "DBTable.CreateTable()", null, this, msg);
                return true;
			}
            // Create the table if not already there
            bool retOK = false;
            bool fDoCreate = true; // Weak initially
			if (fExistsCheck)
			    fDoCreate = !TableExists();
            if (fDoCreate)
			{
                // A null query means no name or no usable fields. retOK stays false and nothing is
                // executed.
                string queryString = CreateTableQuery();
                if (queryString != null)
                {
                    using (DBQuery query = new DBQuery())    
                        retOK = query.ExecuteSqlCommand(queryString);
                }
            }
            else
			{
                retOK = true;
			}
            return retOK;
        }

        /// <summary>
        /// Create a database table drop query
        /// </summary>
		/// <returns>null on error, otherwise drop table query</returns>
        public string DropTableQuery()
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified.");
                Logger.LogError(Logger.Logs.DB, "DBTable.DropTableQuery()", null, this, msg);
				return null;
			}
			// Create the SQL Query to drop table
			string sql = String.Format("DROP TABLE [dbo].{0};", Name);
			return sql;
		}

        /// <summary>
        /// Create a database table drop command object 
		/// We do not check for existance first, as the user is warned they will loose data.
        /// </summary>
		/// <returns>true on success</returns>
        public bool DropTable()
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified to create.");
                Logger.LogError(Logger.Logs.DB, "DBTable.DropTable()", null, this, msg);
				return false;
			}
			// Only buildable tables can be dropped, so tables whose type is not GARLAVEX are never
			// dropped from here.
			if (!IsBuildable())
			{
				string msg = String.Format("Table {0} is not a buildable table!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.DropTable()", null, this, msg);
				return false;
			}
            // Drop the table
            bool retOK = false;
				// Create the query
                string queryString = DropTableQuery();
                if (queryString != null)
                {
                    using (DBQuery query = new DBQuery())    
                        retOK = query.ExecuteSqlCommand(queryString);
                }
            return retOK;
        }

        /// <summary>
        /// View the Current Database Schema structure of a DBTable object.
        /// </summary>
		/// <returns>A description of the Table Structure (or an empty string)</returns>
		public string ViewTableStructure()
		{
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("DBTable.ViewTableStructure() - No table name specified to view!");
                Logger.LogError(Logger.Logs.DB, "DBTable.ViewTableStructure()", null, this, msg);
                // Errors come back as the message text rather than an empty string, so the caller
                // can display the result either way.
                return msg;
			}
			// Exists?
	        if (!TableExists())
	        {
				string msg = String.Format("DBTable.ViewTableStructure() - No Database Table Exists for Table '{0}'!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.ViewTableStructure()", null, this, msg);
                return msg;
	        }
          // View
          StringBuilder sBuilder = new StringBuilder();
          sBuilder.AppendFormat("TABLE {0}{1}", Name, "\r\n");
          // Query the columns of a table
          using (DBTableSchemaQuery query = new DBTableSchemaQuery())
          {
              DataTable dataTable = query.GetTableStructure(Name);
              // Got Data?
              if (dataTable != null && dataTable.Rows != null)
              {
                  // Enum all columns
                  foreach (DataRow dataRow in dataTable.Rows)
                  {
                      if (dataRow != null)
                      {
                          sBuilder.Append("\t");
                          sBuilder.Append(dataRow[SchemaColumns.ColumnName.ToString()]);
                          sBuilder.Append(" (" + dataRow[SchemaColumns.ColumnSize.ToString()] + ")");
                          sBuilder.Append(" [" + dataRow[SchemaColumns.DataType.ToString()] + "]");
                          sBuilder.Append(" {" + dataRow[SchemaColumns.ProviderType.ToString()] +	"}");
                          // These casts assume the schema rows carry boolean AllowDBNull and
                          // IsIdentity values. A DBNull in either column throws
                          // InvalidCastException here.
                          sBuilder.Append(((bool) dataRow[SchemaColumns.AllowDBNull.ToString()]) ? ", NULL" : ", NOT NULL");
                          sBuilder.Append(((bool) dataRow[SchemaColumns.IsIdentity.ToString()]) ? ", IDENTITY" : "");
                          sBuilder.Append("\r\n");
                      }
                  }
              }
          }
          return sBuilder.ToString();
        }
		
		/// <summary>
		/// Determines if this DBTable exists.
		/// </summary>
		/// <returns>Existance indicator</returns>
		public bool TableExists()
		{
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("DBTable.ViewTableStructure() - No table name specified check!");
                Logger.LogError(Logger.Logs.DB, "DBTable.TableExists()", null, this, msg);
                return false;
			}
		    // Do lookup
		    bool retOK = false;
		    // The subquery yields 1 when object_id finds the name and the IsNull turns a miss into
		    // 2. The result therefore depends on how PerformLookup interprets the returned value.
		    // The name is placed inside a string literal, so single quotes in it are doubled.
		    string sqlLookup = String.Format("SELECT Found=IsNull((SELECT 1 FROM sysobjects WHERE id=object_id('{0}')),2)", EscapeLiteral(Name));		    
            using (DBLookupQuery query = new DBLookupQuery())
            {
                retOK = query.PerformLookup(sqlLookup);
            }
			return retOK;
		}
		
		/// <summary>
		/// Add a Column Field Object to an existing Database Table.
		/// </summary>
		/// <param name="dbField">An existing DBField</param>
		/// <returns>Success or Failure</returns>
		public bool AddColumn(DBField dbField)
		{
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("DBTable.AddColumn() - No table name specified for column add!");
                Logger.LogError(Logger.Logs.DB, "DBTable.AddColumn()", null, this, msg);
                return false;
			}
			if (dbField == null || dbField.Name == null || dbField.Name.Length < 1)
			{
				string msg = String.Format("DBTable.AddColumn() - No field name specified for column add on Table {0}!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.AddColumn()", null, this, msg);
                return false;
			}
			// Success?
			bool retOK = false;
			// Buildable only
			if (IsBuildable())
			{
                // Create our ADD Query
                string sqlAddColumn = "ALTER TABLE " + Name + " ADD " +
                    dbField.Name + " " + dbField.DbType + " " +
                    ((dbField.Constraint == null) ? "" : dbField.Constraint.DbaseConstraint);
                // Execute
                DBQuery query = new DBQuery();
                try
                {
                    retOK = query.ExecuteSqlCommand(sqlAddColumn);
                }
                finally
                {
                    query?.Dispose();
                }
            }
			return retOK;
		}
		
		/// <summary>
		/// Creates the query that drops the default constraint of a column of this Database Table.
		/// </summary>
		/// <param name="columnName">An existing Database column name</param>
		/// <returns>The drop default constraint query</returns>
		protected string GetDefaultConstraintDropQuery(string columnName)
		{
			// Delete only - be careful
			string dropDefaultCst = String.Format
				(@"DECLARE @defname VARCHAR(256), @cmd VARCHAR(384)
				SET @defname = 
					(SELECT name 
					FROM sysobjects so JOIN sysconstraints sc
					ON so.id = sc.constid 
					WHERE object_name(so.parent_obj) = '{0}' 
						AND so.xtype = 'D'
						AND sc.colid = 
							(SELECT colid FROM syscolumns 
							WHERE id = object_id('dbo.{0}') AND 
							name = '{1}'));
				if ( @defname <> '' )
				BEGIN
					SET @cmd = 'ALTER TABLE {0} DROP CONSTRAINT ' + @defname
					EXEC(@cmd)
				END;", EscapeLiteral(Name), EscapeLiteral(columnName));
			return dropDefaultCst;
		}
		
		/// <summary>
		/// Delete a Column Field Object from an existing Database Table.
		/// </summary>
		/// <param name="columnName">An existing Database column name</param>
		/// <returns>Success or Failure</returns>
		public bool DeleteColumn(string columnName)
		{
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("DBTable.DeleteColumn() - No table name specified for column delete!");
                Logger.LogError(Logger.Logs.DB, "DBTable.DeleteColumn()", null, this, msg);
                return false;
			}
			if (columnName == null || columnName.Length < 1)
			{
				string msg = String.Format("DBTable.DeleteColumn() - No column name specified "+
                "for column delete on Table {0}!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.DeleteColumn()", null, this, msg);
                return false;
			}
			// Success?
			bool retOK = false;
			// Buildable only
			if (IsBuildable())
			{
                // Need to Drop this bastard off the column!!!
				string dropDefaultCst = GetDefaultConstraintDropQuery(columnName);
                // Create our DROP Column Query
                string sqlDropColumn = dropDefaultCst + " ALTER TABLE " + Name + " DROP COLUMN " + columnName;
                // Execute
                DBQuery query = new DBQuery();
                try
                {
                    retOK = query.ExecuteSqlCommand(sqlDropColumn);
                }
                finally
                {
                    query?.Dispose();
                }
            }
			return retOK;
		}

		/// <summary>
		/// Modify a Column Field Object to an existing Database Table.
		/// Note that you cannot modify non NULL constraint over another.
		/// </summary>
		/// <param name="dbField">An existing DBField</param>
		/// <returns>Success or Failure</returns>
		public bool ModifyColumn(DBField dbField)
		{
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("DBTable.ModifyColumn() - No table name specified for column modify!");
                Logger.LogError(Logger.Logs.DB, "DBTable.ModifyColumn()", null, this, msg);
                return false;
			}
			if (dbField == null || dbField.Name == null || dbField.Name.Length < 1)
			{
				string msg = String.Format("DBTable.ModifyColumn() - No column name "+
                "specified for column modify on Table {0}!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.ModifyColumn()", null, this, msg);
                return false;
			}
			// Success?
			bool retOK = false;
			// Buildable only
			if (IsBuildable())
			{
                // Need to Drop this bastard off the column!!!
				string dropDefaultCst = GetDefaultConstraintDropQuery(dbField.Name);
				// Get the Constraint NULL value if any
				string defConstraint = (dbField.Constraint == null) ? "" : dbField.Constraint.NullConstraint;
                // Create our ALTER COLUMN Query
                string sqlAlterColumn = dropDefaultCst + " ALTER TABLE " + Name + " ALTER COLUMN " +
                    dbField.Name + " " + dbField.DbType + " " + defConstraint;
				// Add in Default value if any
				string defValue = (dbField.Constraint == null) ? null : dbField.Constraint.DefaultConstraint;
				if (defValue != null && defValue.Length > 0)
				{
					// The name is built from the table and column names. For table Item and column
					// Price, this gives def_Item_Price_cst.
					string defName = "def_" + Name + "_" + dbField.Name + "_cst";
					string alterCst = "; ALTER TABLE " + Name + " ADD CONSTRAINT " +
					defName + " " + defValue + " FOR " + dbField.Name;
					sqlAlterColumn += alterCst;
				}
                // Execute
                DBQuery query = new DBQuery();
                try
                {
                    retOK = query.ExecuteSqlCommand(sqlAlterColumn);
                }
                finally
                {
                    query?.Dispose();
                }
            }
			return retOK;
		}

	    /// <summary>
        /// Update a database table by comparing against defined DBTable object.
        /// Alter Table statements with comparisions will be generated as needed.
        /// Update will be performed separate-wise by column.
        /// </summary>
        /// <param name="updateCount">The number of updates/failures needed</param>
        /// <returns>Success or Failure</returns>
		public bool UpdateTable(out int updateCount)
		{
            // reset to zero
            updateCount = 0;
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified.");
                Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
				return false;
			}
			if (!IsBuildable())
			{
				string msg = String.Format("Table {0} is not a buildable table!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
				return false;
			}
            // Errors collected over all column updates
            bool bUpdateError = false;
			bool retOK = false;
			// Create Table if it doesn't already exist
			if (!TableExists())
			    return CreateTable(false);
            // Query the columns of a table
            using (DBTableSchemaQuery query = new DBTableSchemaQuery())
            {
                DataTable dataTable = query.GetTableStructure(Name);
                // Got Data?
                if (dataTable != null && dataTable.Rows != null)
                {
                    ArrayList foundFields   = new ArrayList();
                    ArrayList deleteFields  = new ArrayList();
                    // Enum all columns
                    string columnName;
                    DBField dbField;
					DBField dbDiskField;
					string msg;
                    foreach(DataRow dataRow in dataTable.Rows)
                    {
                        if (dataRow != null)
                        {
                            // Matching against Fields is by exact, case-sensitive name. A column
                            // whose case differs from its definition is treated as unknown and
                            // deleted, then added again.
                            columnName = dataRow[SchemaColumns.ColumnName.ToString()] as String;
                            if (columnName != null && columnName.Length > 0)
                            {
                                // Find in our defined collection to match
                                dbField = GetDBField(columnName);
                                // Delete Unmatched DB fields
                                if (dbField == null)
                                {
                                    // Delete!
                                    deleteFields.Add(columnName);
                                }
                                else
                                {
                                    // Create a DBField from existing
                                    dbDiskField = DBField.CreateDatabaseField(dataRow);
                                    // If the disk field can't be built, the column is still marked
                                    // as found, so it is neither added nor deleted, but no error
                                    // flag is set.
                                    if (dbDiskField != null)
                                    {
                                    	// Compare Database disk with expected field
                                    	if (!dbField.CompareField(dbDiskField))
                                    	{
	                                        // Change field if internals differ
	                                        if (ModifyColumn(dbField))
	                                            updateCount++;
	                                        else
	                                        {
	                                            // Could not modify
	                                            bUpdateError = true;
	                                            msg = String.Format("Error Modifying Database Field {0} for Table {1}!", 
	                                                dbField.Name, Name);
	                                            Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
	                                        }
	                                    }
	                                }
                                    else
                                    {
                                        // Error creating field
                                        msg = String.Format("Could not create Database Field {0} for Table {1}!", 
                                            columnName, Name);
                                        Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
                                    }
                                    // Not delete it
                                    foundFields.Add(dbField);
                                }
                            }
						}
                    }  
                    // Enum not found fields to see if we need to Add them
					foreach(DBField notFoundField in Fields)
					{
						if (!foundFields.Contains(notFoundField)) 
						{
                            // Add ADD query
                            if (AddColumn(notFoundField))
                                updateCount++;
                            else
                            {
                                // Could not add
                                bUpdateError = true;
                                msg = String.Format("Error Adding Database Field {0} for Table {1}!", 
                                    notFoundField.Name, Name);
                                Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
                            }
                        }
                    }  
                    // Enum delete fields to see if we need them removed for good
					foreach(string deleteField in deleteFields)
					{
						if (deleteField != null) 
						{
                            // Execute
                            if (DeleteColumn(deleteField))
                                updateCount++;
                            else
                            {
                                // Could not delete
                                bUpdateError = true;
                                msg = String.Format("Error Deleting Database Field {0} for Table {1}!", 
                                    deleteField, Name);
                                Logger.LogError(Logger.Logs.DB, "DBTable.UpdateTable()", null, this, msg);
                            }
                        }
                    }        
                    // Success
                    retOK = true;
                }
            }
			// Every column step is attempted even after a failure. updateCount counts only the
			// successful steps, and any failure makes the method return false.
			return (bUpdateError) ? false : retOK;
		}

		/// <summary>
		/// Determines if passed field name matches internal field name
		/// </summary>
		/// <param name="fieldName">The database field name to search for</param>
		/// <returns>Database Integrity indication if success, otherwise failure</returns>
        public bool FieldSearch(string fieldName)
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified.");
                Logger.LogError(Logger.Logs.DB, "DBTable.VerifyTableIntegrity()", null, this, msg);
				return false;
			}
            // Good?
            bool retOK = false;
            // Query the columns of a table
            using (DBTableSchemaQuery query = new DBTableSchemaQuery())
            {
                DataTable dataTable = query.GetTableStructure(Name);
                // Got Data?
                if (dataTable != null && dataTable.Rows != null)
                {
                    // Enum all columns
                    string columnName;
                    foreach(DataRow dataRow in dataTable.Rows)
                    {
                        if (dataRow != null)
                        {
                            columnName = dataRow[SchemaColumns.ColumnName.ToString()] as String;
                            if (columnName != null && columnName.Length > 0)
                            {
								// This is an ordinal, case-sensitive comparison, so a column found
								// under different case doesn't count as a match.
								if (columnName == fieldName)
								{
									retOK = true;
									break;
								}
							}
                        }
                    }  
                }
            }
            return retOK;
        }

		/// <summary>
		/// Verify that the integrity of the database table is maintained.
		/// All fields are checked against the expected type.
		/// disk to the defined dabase object.
		/// </summary>
		/// <returns>Database Integrity indication if success, otherwise failure</returns>
        public bool VerifyTableIntegrity()
        {
			if (Name == null || Name.Length < 1)
			{
				string msg = String.Format("No table name specified.");
                Logger.LogError(Logger.Logs.DB, "DBTable.VerifyTableIntegrity()", null, this, msg);
				return false;
			}
			// Checking against disk?
			if (!TableExists())
			{
				string msg = String.Format("Could not verify Table Integrity for Table {0}!", Name);
                Logger.LogError(Logger.Logs.DB, "DBTable.VerifyTableIntegrity()", null, this, msg);
				return false;
			}
            // Good?
            bool retOK = true;
            // Query the columns of a table
            using (DBTableSchemaQuery query = new DBTableSchemaQuery())
            {
                DataTable dataTable = query.GetTableStructure(Name);
                // Got Data?
                if (dataTable != null && dataTable.Rows != null)
                {
                    // Enum all columns
                    string columnName;
                    DBField dbField;
                    DBField dbDiskField;
                    foreach(DataRow dataRow in dataTable.Rows)
                    {
                        if (dataRow != null)
                        {
                            columnName = dataRow[SchemaColumns.ColumnName.ToString()] as String;
                            if (columnName != null && columnName.Length > 0)
                            {
                                // Find in our defined collection to match
                                dbField = GetDBField(columnName);
                                // Fields not Matched?
                                if (dbField != null)
                                {
                                    // Create a DBField from existing
                                    dbDiskField = DBField.CreateDatabaseField(dataRow);
                                    if (dbDiskField != null)
                                    {
                                        // Compare Database disk with expected field
                                        if (!dbField.CompareField(dbDiskField))
                                        {
                                            // This nasty bastard causes problems, 
                                            retOK = false;
                                            Logger.LogError(Logger.Logs.DB, "DBTable.VerifyTableIntegrity()", null, this,
                                                String.Format("Error with Database Field {0} for Table {1}!", 
                                                dbField.Name, Name));
                                            // Keep checking for more problem chilluns
                                        }
                                    }
                                    else
                                    {
                                        // Error creating field
                                        Logger.LogWarning(Logger.Logs.DB, "DBTable.VerifyTableIntegrity()", null, this,
                                            String.Format("Could not create Database Field {0} for Table {1}!", 
                                            columnName, Name));
                                    }
                                }
                            }
                        }
                    }  
                }
            }
            return retOK;
        }
		
        /// <summary>
        /// Sets variation of Key DBField for this table
        /// </summary>
        /// <param name="dbField">The DBField to check if key</param>
        protected void SetKeyField(DBField dbField)
        {
			// No Action Needed
			if (dbField == null)
				return;
			// Set first time
			if (Key == null)
			{
				// The first field becomes the key even if IsKey is false. A table with no key
				// fields therefore reports its first field as Key.
				Key = dbField;
				return;
			}
            // Resets the Key each time a new key is found
            if (dbField.IsKey())
                Key = dbField;
        }

        /// <summary>
        /// Retrieves a DBField for this table by name lookup
        /// </summary>
        /// <param name="fieldName">The DBField field name to check if exists</param>
        /// <returns>null if none found</returns>   
        public DBField GetDBField(string fieldName)
        {
			DBField checkField = null;
			if (Fields == null)
				return checkField;
            foreach(DBField dbField in Fields)
			{
                // Names are compared ordinally and the first match wins, so a duplicate name later
                // in Fields is never returned.
                if (dbField != null && dbField.Name == fieldName)
                {
					checkField = dbField;
					break;
                }
            }
			return checkField;
        }

        /// <summary>
        /// Escapes single quotes of a value used inside a SQL string literal
        /// </summary>
        /// <param name="value">The value to escape</param>
        /// <returns>The escaped value (null if none)</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps a value inside a T-SQL string literal. Identifiers
            // built into statements elsewhere don't go through this.
            return (value == null) ? null : value.Replace("'", "''");
        }
	}
}
