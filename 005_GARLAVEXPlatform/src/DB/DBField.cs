using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using GARLAVEX.Platform;

namespace GARLAVEX.Platform.DB {
	/// <summary>
	/// Summary description for DBField.
	/// </summary>

	public abstract class DBField {
		protected string _name = null;
		protected DBConstraint _constraint = null;
		protected object _fieldStorage = null;

		// Get or Set this Fields Name
		public string Name { get { return _name; } set { _name = value; } }
		
		// Field constraint for create or update tables - returns empty string if no constraint block
		public string FieldConstraint { get { if (Constraint != null) return Constraint.DbaseConstraint; return ""; } }
		
		// Get or Set this Fields DataBaseConstraint block
		public DBConstraint Constraint { get { return _constraint; } set { _constraint = value; } }
		
		// Conversion Functions
		public virtual object FieldStorage
		{ 
			// Holds the value as last set, converted to DotNetType when the incoming runtime type
			// differs; null passes through unconverted.
			get { return _fieldStorage; } 
			set {
				// Try to convert the data type if needed - 10/21/2013
				if(DotNetType != null && value != null && value.GetType() != DotNetType) {
					// Conversion runs only when a derived class declares DotNetType, the value is
					// non-null and its runtime type differs; the base class (DotNetType null)
					// stores values as given.
					_fieldStorage = MiscUtils.ConvertType(value, DotNetType);	
					if(Logger.IsLoggingEnabled(Logger.Logs.DBField)) {
						string valStr = (_fieldStorage == null) ? "{Null}" : _fieldStorage.ToString();
						string msg = String.Format("Converted Field Storage Value from {0} to {1} of Type {2} into Type {3}!", value.ToString(), valStr, value.GetType(), DotNetType);
						Logger.Log(Logger.Logs.DBField, "DBField.FieldStorage()", Name, this, msg);
					}
				}
				else _fieldStorage = value; 
			} 
		}			
		
		// Set in Derived Class as needed to return True
		public virtual bool IsKey() { return false; }
		
		// Key Info
		public bool IsIdentity() {
			// A field built without a constraint is treated as neither identity nor nullable.
			if(_constraint == null) return false;
			return _constraint.Identity;
		}
		
		/// <summary>
		/// Defaults to false when there is no constraint, so a constraint-less field compares as
		/// NOT NULL in CompareField.
		/// </summary>
		public bool NullAllowed() {
			if(_constraint == null) return false;
			return _constraint.NullAllowed;
		}
		
		// Virtual Abstract Functions
		public virtual FieldTypes FieldType { get { return FieldTypes.Null; } }
		/// <summary>
		/// Base defaults (null, null, 0) never match a schema column in FindMatchingType, so only
		/// derived types are picked up.
		/// </summary>
		public virtual string DbType { get { return null; } }
		public virtual Type DotNetType { get { return null; } }
		public virtual int SqlType { get { return 0; } }
		
		/// <summary>
		/// Does the Field Require Quotes for SQL?
		/// </summary>
		public virtual bool QuotesNeeded() { return false; }
		
		/// <summary>
		/// Is the Field a Constant (i.e. Doesn't need to be updated)?
		/// </summary>
		public virtual bool IsConstant() { return false; }
		
		// Static Functions //
		
		/// <summary>
		/// Return All the Available Available Field Derivations
		/// </summary>
		public static DBField[] GetAvailableFields() {
			// Order matters: FindMatchingType takes the first entry whose DotNetType, SqlType and
			// key flag all match, so an earlier entry wins over a later duplicate.
			DBField[] fields = {
				new DBBooleanField(),
				new DBStringField(),
				new DBTextField(),
				new DBLongField(),
				new DBIntField(),
				new DBTinyIntField(),
				new DBSmallIntField(),
				new DBKeyField(),
				new DBFloatField(),
				new DBDoubleField(),
				new DBMoneyField(),
				new DBDateField(),
				new DBTimeField(),
				new DBGuidField(),
				new DBImageField(),
			};
			return fields;
		}
		
		/// <summary>
		/// Create a DBField Object given Constructor Parameters
		/// </summary>
		public static DBField CreateField(Type objType, string fieldName, DBConstraint constraint, int maxChars) {
			DBField ret = null;
			if(objType != null) {
				// The type must expose a public (string, DBConstraint) constructor;
				// DBStringField's length constructor is not used here, so MaxChars is set
				// afterwards.
				Type[] constructParm = {
					typeof(string),
					typeof(DBConstraint),
				};
				// GetConstructor returns null when no such constructor exists; the Invoke below
				// then throws and is caught, leaving the result null.
				ConstructorInfo objInfo = objType.GetConstructor(constructParm);
				try {
					object[] parms = {
						fieldName,
						constraint
					};
					
					// 09/23/2013 - Added Check for Null Result
					ret = (DBField)objInfo.Invoke(parms);
					// Only an exact DBStringField gets maxChars; derived string types such as a
					// text field keep their own default length.
					if(ret != null && objType == typeof(DBStringField)) {
						DBStringField ds = (ret as DBStringField);
						if(ds != null) ds.MaxChars = maxChars;
					}
				}
				catch(Exception ex) {
					string fl = ((fieldName == null) ? "{NullFieldName}" : fieldName);
					string msg = String.Format("Create Field Failed for Field {0}", fl);
					Logger.LogError(Logger.Logs.DB, "DBField.CreateField()", msg, objType, ex);
				}
			}
			else {
				Logger.LogError(Logger.Logs.DB, "DBField.CreateField()", "{NullObjType}", null, "Null Object Type!");
			}

			// Callers must handle null: it is returned for a null type, a missing constructor or a
			// constructor that throws.
			return ret;
		}
		
		// 4/11/2008 - Added check for Identity/Guid Type Data Types that are shown as
		// being strings in the DB Column but are really DBKeyFields.
		/// <summary>
		/// Attempt to find a DBField Match By DotNet Type and Nullity
		/// Note this function doesn't discern between the Different Data Types
		/// i.e. 3 that all map into ints.
		/// </summary>
		protected static DBField FindMatchingType(string columnName, Type dataType, int sqlType, bool isIdentity) {
			
			// Placeholder text is used only for log messages; the original name is not altered.
			string colName = (columnName == null || columnName.Length < 1) ? "{NoColumnName}" : columnName;
			if(dataType == null) {
				string msgNoData = String.Format("No Available Data Type to Check for Column {0}!", colName);
				Logger.LogError(Logger.Logs.DB, "DBField.FindMatchingType()", null, null, msgNoData);
				return null;
			}
			
			DBField[] fields = GetAvailableFields();
			if(fields == null) {
				string msgNoFields = String.Format("No Available Fields to Check for Column {0}!", colName);
				Logger.LogError(Logger.Logs.DB, "DBField.FindMatchingType()", null, null, msgNoFields);
				return null;
			}
			
			DBField match = null;
			foreach(DBField field in fields) {
				// All three must agree, so an identity column whose .NET type is shared with
				// non-key types resolves only to a field whose IsKey() is true.
				if(field != null && field.DotNetType == dataType && field.SqlType == sqlType && field.IsKey() == isIdentity) {
					match = field;
					break;
				}
			}
			// Null when no registered field matches the triple.
			return match;
		}

		/// <summary>
		/// Create a DBField Object From a Datarow Column Definition
		/// </summary>
		public static DBField CreateDatabaseField(DataRow dataRow) {
			
			if(dataRow == null) {
				string msgNoRow = String.Format("dataRow is NULL!"); 
				Logger.LogError(Logger.Logs.DB, "DBField.CreateDatabaseField()", null, null, msgNoRow);
				return null;
			}
			
			// Reads the schema table row produced for a query, keyed by the SchemaColumns names.
			string columnName = dataRow[DBTable.SchemaColumns.ColumnName.ToString()] as string;
			if(columnName == null || columnName.Length < 1) {
				string msgNoName = String.Format("Column Name is Null or Empty!"); 
				Logger.LogError(Logger.Logs.DB, "DBField.CreateDatabaseField()", null, null, msgNoName);
				return null;
			}

			Type dataType = dataRow[DBTable.SchemaColumns.DataType.ToString()] as Type;
			if(dataType == null) {
				string msgNoType = String.Format("Column Name {0} has a Null Data Type!", columnName); 
				Logger.LogError(Logger.Logs.DB, "DBField.CreateDatabaseField()", null, null, msgNoType);
				return null;
			}
			
			// Direct casts throw if ProviderType or IsIdentity is DBNull or of another type; no
			// null check guards them.
			int sType = (int)dataRow[DBTable.SchemaColumns.ProviderType.ToString()];
			bool allowAutoIncrement = (bool)dataRow[DBTable.SchemaColumns.IsIdentity.ToString()];
			
			DBField matchDatabase = FindMatchingType(columnName, dataType, sType, allowAutoIncrement);
			if(matchDatabase == null) {
				string msgNoMatch = String.Format("No Matching Type {0} for Column {1}!", dataType, columnName);
				Logger.LogError(Logger.Logs.DB, "DBField.CreateDatabaseField()", null, null, msgNoMatch);
				return null;
			}
			
			// Column size feeds MaxChars only for string fields; other types ignore it.
			int colSize = MiscUtils.ConvertInteger(dataRow[DBTable.SchemaColumns.ColumnSize.ToString()]);
			
			bool nullAllowed = (bool)dataRow[DBTable.SchemaColumns.AllowDBNull.ToString()];
			
			// The constraint text is derived only from nullability, e.g. AllowDBNull true gives
			// "NULL", false gives "NOT NULL".
			string constr = (nullAllowed) ? "NULL" : "NOT NULL";
			DBConstraint colcon = new DBConstraint(constr);
			
			colcon.Identity = allowAutoIncrement;
			
			colcon.NullAllowed = nullAllowed;
			
			// Returns a fresh instance of the matched type rather than the shared template from
			// GetAvailableFields.
			return CreateField(matchDatabase.GetType(), columnName, colcon, colSize);
		}
		
		/// <summary>
		/// True only if type, name, DbType, identity and nullability all match; the first mismatch
		/// is logged and stops the check.
		/// </summary>
		public bool CompareField(DBField dbField) {
			if(dbField == null) {
				string msgNull = String.Format("dbField is NULL!");
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgNull);
				return false;
			}
			
			if(GetType() != dbField.GetType()) {
				string msgType = String.Format("Field {0} compared to Field {1} have mismatched DBField Types ({2} != {3})!", Name, dbField.Name, GetType(), dbField.GetType());
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgType);
				return false;
			}
			
			// Name comparison is ordinal and case-sensitive.
			if(dbField.Name != Name) {
				string msgName = String.Format("Field {0} compared to Field {1} have mismatched Names ({2} != {3})!", Name, dbField.Name, Name, dbField.Name);
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgName);
				return false;
			}
			
			// DbType includes length for strings, so nvarchar(50) and nvarchar(100) compare as
			// different.
			if(dbField.DbType != DbType) {
				string msgDBType = String.Format("Field {0} compared to Field {1} have mismatched Field Types ({2} != {3})!", Name, dbField.Name, DbType, dbField.DbType);
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgDBType);
				return false;
			}
			
			if(dbField.IsIdentity() != IsIdentity()) {
				string msgIdent = String.Format("Field {0} compared to Field {1} have mismatched Identities ({2} != {3})!", Name, dbField.Name, IsIdentity(), dbField.IsIdentity());
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgIdent);
				return false;
			}
			
			if(dbField.NullAllowed() != NullAllowed()) {
				string msgNull = String.Format("Field {0} compared to Field {1} have mismatched NullAllowed ({2} != {3})!", Name, dbField.Name, NullAllowed(), dbField.NullAllowed());
				Logger.LogError(Logger.Logs.DB, "DBField.CompareField()", null, this, msgNull);
				return false;
			}
			
			return true;
		}
		
		// Constructor Takes a Column name and Constraint Constant
		public DBField (string name, DBConstraint constraint)
		{
			_name = name;
			_constraint = constraint;
		}
		
		/// <summary>
		/// Parameterless form used by GetAvailableFields to build match templates.
		/// </summary>
		public DBField () : this(null, null) { }

		// 11/16/2009: Added Special Functions to Get Data Values from Sql Data Reader/Table Row
		// We have to Get the Column Ordinal for DataReaders (since DB Columns may be out of order)
		// but we can get the Column Name for Row Values
		
		/// <summary>
		/// Given a SqlDataReader, return the converted Row Value
		/// </summary>
		public virtual object GetValue(SqlDataReader dbRead) { return null; }
		
		/// <summary>
		/// Given a DataRow, return the converted Row Value
		/// </summary>
		public virtual object GetValue(DataRow row) { return null; }
	}
}
