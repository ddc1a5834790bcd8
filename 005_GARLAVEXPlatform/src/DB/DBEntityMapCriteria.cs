using System;
using System.Collections;

namespace GARLAVEX.Platform.DB {
	/// <summary>
	/// An instance of a DBEntityMapCriteria builds sql queries.  In fact instantiate subclasses of this class and FetchForCriteria().
	/// </summary>
	public class DBEntityMapCriteria {
		/// <summary>
		/// Externally Held Table is always assumed to have no parent FK for this relationship.  Only appears as a secondary table in any select statement.  Always a Left Table in an SQL join.
		/// </summary>
		private const int iExternalTableIndex = 0;
		/// <summary>
		/// Internally held table here refers to the table that contains the parent FK for this relationship.  Probably means the backend MSSQL database table implementing this business object of Type DBPropertyMap.TableType.Buildable.  Always a Right Table in an SQL join.
		/// </summary>
		private const int iInternalTableIndex = 1;

		/// <summary>
		/// Appended to an alias or table name to name the derived table inside an outer join, e.g.
		/// alias "t" becomes "t2".
		/// </summary>
		private const string SubLevelQuerySuffix="2";

		public const string WhereKeyword=" WHERE ";
		public const string OnKeyword=" ON ";

		private string _searchProperty;
		private object _searchValue;
		private string _orderProperty;		// A single property on which to order the results of a search.

		private DBEntityMapper _dbem;

		public int PageSize {
			get {
				return pageSize;
			}
			set {
				// The incoming value must be within 0 to 100.
				if (value < 0 || value > 100) {
					throw (new ArgumentOutOfRangeException("PageSize"));
				}

				pageSize = value;
			}
		}

		public int PageNum {
			get {
				return pageNum;
			}
			set {
				if (value < 0) {
					throw (new ArgumentOutOfRangeException("PageNum"));
				}

				pageNum = value;
			}
		}

		/// <summary>
		/// Protected for subclasses.
		/// </summary>
		protected ArrayList PropMaps {
			get {
				return _dbem.PropMaps;
			}
		}

		protected ArrayList TablesToMap {
			get {
				return _dbem.TablesToMap;
			}
		}

		protected DBPropertyMap GetPropertyMap(string propertyName) {
			return _dbem.GetPropertyMap(propertyName);
		}

		protected string SearchProperty{
			get {
				return _searchProperty;
			}
		}

		protected object SearchValue {
			get {
				return _searchValue;
			}
		}

		protected string OrderProperty {
			get {
				return _orderProperty;
			}
		}

		protected void AppendSelectProperty(DBPropertyMap propMap, ref string query) {
			// A null map, table or field adds nothing, so the select list can end up shorter than
			// the list of properties.
			if (propMap == null
				|| propMap.Table == null
				|| propMap.Field == null) {
				return;
			}

			// A null query means nothing has been written yet, so the first column opens the
			// SELECT and later ones add a comma.
			if (query == null) {
				query = "SELECT ";
			} else {
				query = query + ",";
			}

			query += propMap.Table.Alias + ".[" + propMap.Field.Name + "]";
		}

		/// <summary>
		/// Keeps a placeholder column so later columns stay at the position the caller expects.
		/// </summary>
		protected void AppendSelectNullProperty(ref string query) {
			if (query == null) {
				query = "SELECT null ";
			} else {
				query = query + ",null";
			}
		}

		protected void AppendSelectProperties(ArrayList propMaps, out string query) {
			// Query stays null on empty input, and every later Append step then leaves it null.
			query = null;
			if (propMaps == null || propMaps.Count < 1) {
				string message = string.Format("Property Maps Array is NULL or Empty!");
				Logger.LogError(Logger.Logs.DB, "DBEntityMapCriteria.AppendSelectProperties()", null, this, message);
				return;
			}

			foreach (DBPropertyMap pm in propMaps) {
				if (pm != null) {
					AppendSelectProperty(pm, ref query);
				} else {
					AppendSelectNullProperty(ref query);
				}
			}
		}

		/// <summary>
		/// This is used by child classes to point to subsets of properties to include.
		/// </summary>
		public void AppendSelectProperties(out string query) {
			AppendSelectProperties(PropMaps, out query);
		}

		/// <summary>
		/// This is used by child classes to point to subsets of properties to include.
		/// </summary>
		public void AppendSelectProperties(string[] properties, out string query) {
			ArrayList propMapArray = null;
			if (properties == null) {
				propMapArray = PropMaps;
			} else {
				propMapArray = new ArrayList();
				foreach (string s in properties) {
					// Null or empty names are dropped, but an unknown name adds a null map, which
					// becomes a null column.
					if (s != null && s.Length > 0) {
						DBPropertyMap pm = GetPropertyMap(s);
						propMapArray.Add(pm);
					}
				}
			}

			AppendSelectProperties(propMapArray, out query);
		}

		protected void AppendTableName(DBTable dbTable, ref string query) {
			if (dbTable == null || query == null) {
				return;
			}

			query += "[" + dbTable.Name + "] " + dbTable.Alias;
		}

		/// <summary>
		/// This is used by child subclasses to include subsets of tables to include.
		/// </summary>
		/// <param name="query"></param>
		protected void AppendInnerJoinTables(ref string query) {
			bool bFirstTable = true;

			// Tables are listed with commas, so the join itself must come from the WHERE clause; a
			// null table aborts the build.
			foreach (DBTable dbTable in TablesToMap) {
				if (dbTable != null) {
					if (bFirstTable) {
						query += " FROM ";
						bFirstTable = false;
					} else {
						query += ",";
					}
					AppendTableName(dbTable, ref query);
				} else {
					string s = string.Format("dbTable is NULL!");
					throw new DatabaseException("DBEntityMapCriteria.AppendTableNames()", s);
				}
			}
		}

		protected DBTable GetInternalTable() {
			DBTable dbInternalTable = null;
			foreach (DBTable dbTable in TablesToMap) {
				if (dbTable != null && dbTable.IsBuildable()) {
					dbInternalTable = dbTable;
					break;
				}
			}

			return dbInternalTable;
		}

		protected DBTable GetExternalTable() {
			DBTable dbExternalTable = null;
			foreach (DBTable dbTable in TablesToMap) {
				if (dbTable != null && dbTable.IsPrimary()) {
					dbExternalTable = dbTable;
					break;
				}
			}

			return dbExternalTable;
		}

		protected string GetTableAlias(ArrayList tablesToMap, int iTableIndex, bool fAddSuffix) {
			string alias = null;
			// Indexes into the list given, not into this mapper's own tables, so index 0 and 1
			// follow the caller's ordering.
			if (tablesToMap != null && iTableIndex < tablesToMap.Count) {
				DBTable dbTable = tablesToMap[iTableIndex] as DBTable;
				if (dbTable != null) {
					// don't rely on tablesToMap being in the same order as PropMaps / dbem.TablesToMap. i.e. Table1 might not be the External table.
					// Also don't rely on first join table being specified 'non-Primary'.
					alias = dbTable.Alias;
					if (alias != null) {
						if (fAddSuffix) {
							alias += DBEntityMapCriteria.SubLevelQuerySuffix;
						}
					}
				}
			}

			return alias;
		}

		public string GetExternalTableAlias(ArrayList tablesToMap) {
			return GetExternalTableAlias(tablesToMap, false);
		}

		public string GetExternalTableAlias(ArrayList tablesToMap, bool fAddSuffix) {
			return GetTableAlias(tablesToMap, DBEntityMapCriteria.iExternalTableIndex, fAddSuffix);
		}

		public string GetInternalTableAlias(ArrayList tablesToMap) {
			return GetInternalTableAlias(tablesToMap, false);
		}

		public string GetInternalTableAlias(ArrayList tablesToMap, bool fAddSuffix) {
			return GetTableAlias(tablesToMap, DBEntityMapCriteria.iInternalTableIndex, fAddSuffix);
		}

		protected void AppendExternalOuterJoinTables(ref string query) {
			query += " FROM ";
			AppendTableName(GetInternalTable(), ref query);
			// Leaves the derived-table subquery open; the caller has to close it and add the ON
			// condition.
			query += " RIGHT OUTER JOIN ( SELECT * FROM ";
			AppendTableName(GetExternalTable(), ref query);
			query += DBEntityMapCriteria.SubLevelQuerySuffix;
		}

		protected void AppendInternalOuterJoinTables(ref string query) {
			query += " FROM ";
			AppendTableName(GetExternalTable(), ref query);
			query += " RIGHT OUTER JOIN ( SELECT * FROM ";
			AppendTableName(GetInternalTable(), ref query);
			query += DBEntityMapCriteria.SubLevelQuerySuffix;
		}

		protected string GetJoinClause() {
			if (this._dbem == null) {
				return null;
			}

			string joinClause;
			if (SearchProperty == null) {
				joinClause = _dbem.OuterJoinClause;
			} else {
				DBPropertyMap propMap = GetPropertyMap(this.SearchProperty);
				if (propMap == null) {
					string s = string.Format("GetPropertyMap() failed for SearchProperty={0}", this.SearchProperty.ToString());
					throw new InvalidPropertyException("DBEntityMapCriteria.GetJoinClause()", "{NullPropMap}", _dbem, s);
				}
				if (propMap.Field == null) {
					string s = string.Format("GetPropertyMap() returned Null Field for SearchProperty={0}", this.SearchProperty.ToString());
					throw new InvalidPropertyException("DBEntityMapCriteria.GetJoinClause()", "{NullPropMapField}", _dbem, s);
				}
				// Single quotes in the value are doubled so it stays inside its string literal;
				// the column is not escaped this way.
				joinClause = propMap.Table.Alias + ".[" + propMap.Field.Name + "]='" + Convert.ToString(this.SearchValue).Replace("'", "''") + "'";

				// With one table there is nothing to join, so only the search condition is used.
				if (TablesToMap.Count > 1) {
					if (propMap.Table.IsPrimary()) {
						// use simplified Outer join version.  Only one extra join necessary to join Main parent object with OR'ed conditions for all join tables.
						joinClause += " AND " + _dbem.OuterJoinClause;
					} else {
						// Remember SearchProperty is bound by SearchValue as restriction factor and typically includes a Parent FK.
						joinClause += " AND " + _dbem.JoinClause;
					}
				}
			}

			return joinClause;
		}

		protected void AppendJoinClause(string JoinKeyword, string joinClause, ref string query) {
			if (query != null && joinClause != null) {
				query = query + JoinKeyword + joinClause;
			}
		}

		protected void AppendOrderClause(ref string query) {
			if (query == null || this.OrderProperty == null) {
				return;
			}

			DBPropertyMap propMap = GetPropertyMap(this.OrderProperty);
			if (propMap == null) {
				throw new InvalidPropertyException("DBEntityMapCriteria.AppendOrderClause()", null, _dbem, OrderProperty);
			}
			// Uses the field name qualified by its table alias.
			query = query + " ORDER BY " + propMap.Table.Alias + ".[" + propMap.Field.Name + "]";
		}

		/// <summary>
		/// Overridable in subclasses to provide other JOIN mechanisms.
		/// </summary>
		/// <param name="query"></param>
		public virtual void AppendTableNames(ref string query) {
			AppendTableNames(QueryType.InnerJoin, ref query);
		}

		public enum QueryType {InnerJoin, ExternalOuterJoin, InternalOuterJoin}

		public void AppendTableNames(QueryType qt, ref string query) {
			// Skipped when the select list came out empty, so no FROM is added to a null query.
			if (query == null) {
				return;
			}

			switch (qt) {
				case QueryType.InnerJoin:
					AppendInnerJoinTables(ref query);
					break;
				case QueryType.ExternalOuterJoin:
					AppendExternalOuterJoinTables(ref query);
					break;
				case QueryType.InternalOuterJoin:
					AppendInternalOuterJoinTables(ref query);
					break;
			}
		}

		public void AppendInnerJoinClause(string JoinKeyword, ref string query) {
			string joinClause = _dbem.JoinClause;
			AppendJoinClause(JoinKeyword, joinClause, ref query);
		}

		/// <summary>
		/// Handles the Inner Join Case where JoinClause for _dbem is used with it's standard WHERE...+AND notation.
		/// </summary>
		public string BuildSelectStatement() {
			// But we can override for other cases and define our own JOIN Clause.
			string joinClause = GetJoinClause();
			return BuildSelectStatement(joinClause);
		}
		public string BuildSelectStatement(string[] properties) {
			// But we can override for other cases and define our own JOIN Clause.
			string joinClause = GetJoinClause();
			return BuildSelectStatement(joinClause, properties);
		}
		public string BuildSelectStatement(string joinClause) {
			return BuildSelectStatement(joinClause, null);
		}
		public virtual void AppendSearchClause(ref string query) {}

		/// <summary>
		/// Order matters: columns, tables, WHERE join, subclass search terms, then ORDER BY.
		/// </summary>
		public virtual string BuildSelectStatement(string joinClause, string[] properties) {
			string query;
			AppendSelectProperties(properties, out query);
			AppendTableNames(ref query);
			AppendJoinClause(DBEntityMapCriteria.WhereKeyword, joinClause, ref query);
			AppendSearchClause(ref query);
			AppendOrderClause(ref query);

			return query;
		}

		public string BuildSelectCountStatement(string joinClause) {
			// PageSize and PageNum are not applied here or in the select builder.
			string query = "SELECT COUNT(*)";
			AppendTableNames(ref query);
			AppendJoinClause(DBEntityMapCriteria.WhereKeyword, joinClause, ref query);
			if (SearchProperty != null)
			{
				// If no join clause was added, the search condition has to begin the WHERE itself.
				string keyword = (joinClause != null) ? " and" : " where";
				// Closing brackets are doubled in the column name and quotes doubled in the value.
				DBPropertyMap propMap = GetPropertyMap(SearchProperty);
				query += string.Format("{0} {1}.[{2}] = '{3}'", keyword, propMap.Table.Alias, propMap.Field.Name.Replace("]", "]]"), Convert.ToString(SearchValue).Replace("'", "''"));
			}
			return query;
		}

		/// <summary>
		/// Ctor for Subclasses
		/// </summary>
		/// <param name="dbem"></param>
		public DBEntityMapCriteria(DBEntityMapper dbem) : this(dbem, null, null) {}
		/// <summary>
		/// Ctor for Subclasses
		/// </summary>
		public DBEntityMapCriteria(DBEntityMapper dbem, string searchProperty, object searchValue) : this(dbem, searchProperty, searchValue, null) {}

		private int pageSize=0;
		private int pageNum=0;

		/// <summary>
		/// The mapper is used without a null check by most builders; only GetJoinClause tolerates
		/// it.
		/// </summary>
		public DBEntityMapCriteria(DBEntityMapper dbem, string searchProperty, object searchValue, string orderProperty) {
			_dbem = dbem;
			_searchProperty = searchProperty;
			_searchValue = searchValue;
			_orderProperty = orderProperty;
		}
	}
}
