/*
 * Maps one entity type onto one or more SQL Server tables and performs its loads, searches,
 * counts, saves, deletes and data-sync passes with SQL text built from that map. The constructor
 * reads a named map definition from the global libraries through LoadMap, which fills the table
 * list, join clauses, sync procedure names, property-to-column maps, association maps and
 * component maps in that order; every later operation reads those fields. Saves stage entity
 * values in each mapped field's FieldStorage, build an INSERT or UPDATE per table from those
 * staged values, and clear them again, so staging and statement building share that scratch state.
 * Most database methods open their own connection and, under interactive logon, run inside the
 * stored impersonation context, which is reverted in finally. Data sync is a three-call sequence:
 * BeginDataSync fills a held data set, GetNextDataSyncEntity walks it, and EndDataSync records the
 * times and drops it.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform.DB
{
#region DBEntityMapper
  /// <summary>
  /// Instances are bound to one entity type; all map state is built during construction from the
  /// global table and map libraries, and the same mapper object is handed to every entity it
  /// creates through EntityFactory.
  /// </summary>
  public class DBEntityMapper : EntityMapper
  {
    /// <summary>
    /// Used both to double quotes in external id values (one quote becomes two) and to wrap field
    /// values that need quoting in INSERT and UPDATE text.
    /// </summary>
    private const string SingleQuote = "'";
    /// <summary>
    /// Joins column names, values and SET pairs when statements are built; the first item gets no
    /// separator.
    /// </summary>
    private const string CommaSeparator = ",";
    private const string EqualsOperator = "=";
    private const string SemiColonSeparator = ";";

    /// <summary>
    /// Key used to find this type's map definition: the entity type name with Mapper appended, so a
    /// type named Order looks for a definition named OrderMapper.
    /// </summary>
    private string _mapName;
    /// <summary>
    /// Ordered list of DBPropertyMap entries; the first one added becomes _entityIdMap, and
    /// component field references may append extra field-only entries after the entity properties.
    /// </summary>
    private ArrayList _propMaps;
    /// <summary>
    /// Association maps built by SetPropertyMaps; null when the definition has none, which
    /// LoadAssociations, SaveAssociations and DeleteAssociations all treat as nothing to do.
    /// </summary>
    private EntityAssociationMap[] _entityAssocMaps;
    /// <summary>
    /// Component definitions kept from the map definition; their field references are resolved
    /// during loading, and null disables both component load and component save.
    /// </summary>
    private ComponentPropertyMap[] _componentMaps;
    /// <summary>
    /// Property map used as the entity id: Load builds its WHERE clause from it,
    /// GetNextDataSyncEntity reads the id column by its property name, and DeleteAssociationQuery
    /// takes its table.
    /// </summary>
    private DBPropertyMap _entityIdMap;
    /// <summary>
    /// Mapped tables in definition order; positions 0 and 1 decide which table is on the left and
    /// on the right of the join clauses and of the external-entity queries, so reordering the
    /// definition changes their meaning.
    /// </summary>
    private ArrayList _tablesToMap = null;
    /// <summary>
    /// Bare column names for the single join: index 0 belongs to the first table, index 1 to the
    /// second.
    /// </summary>
    private string[] _joinFields;
    /// <summary>
    /// Inner join condition appended by LoadById and passed to count statements; null for
    /// single-table maps.
    /// </summary>
    private string _joinClause;
    /// <summary>
    /// Outer-join variant used by LoadById when the id field lives in the primary table.
    /// </summary>
    private string _outerJoinClause;
    /// <summary>
    /// Stored procedure that fills _syncDataSet in BeginDataSync; null turns that method into a
    /// no-op returning 0.
    /// </summary>
    private string _entitySyncProc;
    /// <summary>
    /// Stored procedure read by IsDataSyncNeeded; null makes it return 0 without touching the
    /// database.
    /// </summary>
    private string _isSyncNeededProc;
    /// <summary>
    /// Stored procedure run by EndDataSync to record sync times; assigned by the constructor and
    /// not changed afterwards.
    /// </summary>
    private string _updateDataSyncTimeProp;
    /// <summary>
    /// Current component directive; the Is*Component checks compare against it to decide which
    /// component maps run during load and save.
    /// </summary>
    private ExecuteDirectives _componentMapDirective;
    /// <summary>
    /// Rows produced by the entity sync procedure, held between BeginDataSync and EndDataSync.
    /// </summary>
    private DataSet _syncDataSet = null;
    /// <summary>
    /// Cursor into the first table of _syncDataSet; advanced by GetNextDataSyncEntity and reset by
    /// BeginDataSync and EndDataSync.
    /// </summary>
    private int _iSyncDataSet = 0;
    /// <summary>
    /// Site time returned through the output parameter of the sync procedure and written back by
    /// EndDataSync.
    /// </summary>
    private DateTime _currentSiteSyncTime;

    public string MapName { get { return _mapName; } }
    /// <include file="Doc.xml" path="Docs/PropMaps/*" />
    public ArrayList PropMaps { get { return _propMaps; } }
    /// <include file="Doc.xml" path="Docs/TablesToMap/*" />
    public ArrayList TablesToMap { get { return _tablesToMap; } }
    public string JoinClause { get { return _joinClause; } }
    public string OuterJoinClause { get { return _outerJoinClause; } }
    public string EntitySyncProc { get { return _entitySyncProc; } set { _entitySyncProc = value; } }
    public string IsSyncNeededProc { get { return _isSyncNeededProc; } set { _isSyncNeededProc = value; } }
    public ExecuteDirectives ComponentMapDirective { get { return _componentMapDirective; } set { _componentMapDirective = value; } }

    #region constructor
    /// <include file="Doc.xml" path="Docs/DBEntityMapper/*" />
    public DBEntityMapper(Type entityType) : base (entityType)
    {
      // No sync procedures until LoadMap reads procedure maps or SetCommonProcs supplies names.
      _entitySyncProc = null;
      _isSyncNeededProc = null;
      _updateDataSyncTimeProp = "garlavex_UpdateDataSyncTime";
      _componentMaps = null;
      // Always makes every Is*Component check return true until one of the Set*Component methods
      // narrows it.
      _componentMapDirective = ExecuteDirectives.Always;
      _propMaps = null;

      // Example: an entity type named Customer looks up the definition CustomerMapper.
      _mapName = entityType.Name + "Mapper";
      // Reads the shared table and map libraries, so they have to be populated before the first
      // mapper is created. LoadMap logs and returns false on a missing or inconsistent definition;
      // that result is not checked, so the constructor still completes and any state LoadMap did
      // not reach keeps the null values set above.
      LoadMap(_mapName, GlobalRegistry.AppConnector.TableLibrary.Tables,
              GlobalRegistry.AppConnector.MapLibrary.Maps);
    }
    #endregion

    #region Component Processing
    /// <include file="Doc.xml" path="Docs/IsAlwaysComponent/*" />
    public bool IsAlwaysComponent()
    {
      // Always acts as a wildcard for the three checks below.
      return (_componentMapDirective == ExecuteDirectives.Always);
    }

    /// <include file="Doc.xml" path="Docs/IsImportComponent/*" />
    public bool IsImportComponent()
    {
      // Example: with the directive at Import this returns true while IsAlwaysComponent returns
      // false; with Always, the import, export and search checks all return true.
      return IsAlwaysComponent() || (_componentMapDirective == ExecuteDirectives.Import);
    }

    /// <include file="Doc.xml" path="Docs/SetImportComponent/*" />
    public void SetImportComponent()
    {
      // Replaces the directive outright, including Always, so afterwards only the import check of
      // the three returns true.
      _componentMapDirective = ExecuteDirectives.Import;
    }

    /// <include file="Doc.xml" path="Docs/IsExportComponent/*" />
    public bool IsExportComponent()
    {
      return IsAlwaysComponent() || (_componentMapDirective == ExecuteDirectives.Export);
    }

    /// <include file="Doc.xml" path="Docs/SetExportComponent/*" />
    public void SetExportComponent()
    {
      // Same replacement rule: afterwards only the export check passes, which is what
      // SaveComponentFields tests for Export components.
      _componentMapDirective = ExecuteDirectives.Export;
    }

    /// <include file="Doc.xml" path="Docs/IsSearchComponent/*" />
    public bool IsSearchComponent()
    {
      return IsAlwaysComponent() || (_componentMapDirective == ExecuteDirectives.Search);
    }

    /// <include file="Doc.xml" path="Docs/SetSearchComponent/*" />
    public void SetSearchComponent()
    {
      // Afterwards only the search check passes; LoadComponentProperties tests this for Search
      // components.
      _componentMapDirective = ExecuteDirectives.Search;
    }
    #endregion    // Component Processing

    #region Map Loading
    /// <summary>
    /// Resolves each table definition by name in the table library, gives the found DBTable the
    /// definition's alias and appends it to _tablesToMap in definition order. Null definitions are
    /// skipped, so they make the final count disagree: three definitions with one null add two
    /// tables and the method returns false. Repeated calls keep appending to the same list.
    /// </summary>
    protected bool SetTableMaps(string name, ArrayList tables, TableMapDefinition[] tableMaps)
    {
      int nExpectedTables = tableMaps.Length;
      foreach (TableMapDefinition tableMap in tableMaps)
      {
        if (tableMap != null)
        {
          DBTable dbTable = TableBuilder.FindTable(tables, tableMap.Name);
          if (dbTable != null)
            dbTable.Alias = tableMap.Alias;
          AddTable(dbTable);
        }
      }
      int nActualTables = _tablesToMap.Count;
      if (nExpectedTables != nActualTables)
      {
        string msg = string.Format("Table Count mismatch ({0}!={1}) for Load of Map {2}!", 
                      nExpectedTables, nActualTables, name);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetTableMaps()", "{TableCountMismatch}", this, msg);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Accepts exactly one dot with text on both sides. "c.Name" gives alias c and field Name;
    /// "Name", "a.b.c" and ".Name" fail with a log entry. The outputs are null when the dot count
    /// is wrong, but hold the split parts when only one side is empty.
    /// </summary>
    public bool SplitNamespaceField(string namespaceField,
                                    out string tableAlias, out string fieldName)
    {
      if (namespaceField == null) throw new ArgumentNullException("namespaceField");

      // Out parameters must be assigned on every path; null is what a caller sees after a wrong
      // dot count.
      tableAlias = null;
      fieldName = null;

      string[] a = namespaceField.Split('.');
      if ((a == null) || (a.Length != 2))
      {
        string msg = string.Format("Failed Split of Namespace Field {0}!", namespaceField);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SplitNamespaceField()", "{BadNamespaceSplit}", this, msg);
        return false;
      }

      tableAlias = a[0];
      fieldName = a[1];

      if ((tableAlias == null) || (tableAlias.Length < 1))
      {
        string msg = string.Format("Table Alias after Split of Field Namespace {0} is Empty!", namespaceField);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SplitNamespaceField()", "{NoTableAlias}", this, msg);
        return false;
      }
      if ((fieldName == null) || (fieldName.Length < 1))
      {
        string msg = string.Format("Field Name after Split of Field Namespace {0} is Empty!", namespaceField);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SplitNamespaceField()", "{NoFieldName}", this, msg);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Convenience overload for callers that only need the field, not the table it was found in.
    /// </summary>
    protected DBField FindNamespaceField(string mapName,
      ArrayList tables, TableMapDefinition[] tableMaps, string fieldNameSpace)
    {
      DBTable dbTable;
      return FindNamespaceField(mapName, tables, tableMaps, fieldNameSpace, out dbTable);
    }

    /// <summary>
    /// Turns an alias-qualified name into a DBField in three steps: split into alias and field, map
    /// the alias to a table name through the definitions, then look the field up in that table.
    /// Example: "a.City" with definitions {Customer as c, Address as a} resolves to field City of
    /// table Address. Any failure logs and returns null, with dbTable left null, or set to the
    /// table when only the field was missing.
    /// </summary>
    protected DBField FindNamespaceField(string mapName,
      ArrayList tables, TableMapDefinition[] tableMaps, string fieldNameSpace,
      out DBTable dbTable)
    {
      dbTable = null;

      // A null or empty table list or definition array cannot resolve anything, so these are
      // rejected before any lookup.
      if ((fieldNameSpace == null) || (tables == null) || (tables.Count < 1) ||
          (tableMaps == null) || (tableMaps.Length < 1))
      {
        string msg = string.Format("Unexpected Parameters for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindNamespaceField()", "{InvalidParameter}", this, msg);
        return null;
      }

      string tableAlias, fieldName;
      if (!SplitNamespaceField(fieldNameSpace, out tableAlias, out fieldName))
      {
        string msg = string.Format("Failed Namespace Field Split of {0} during Load of Map {1}!",
                                   fieldNameSpace, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindNamespaceField()", "{BadFieldNamespace}", this, msg);
        return null;
      }

      string tableName = null;
      // Aliases compare with case-sensitive string equality, and the first definition carrying the
      // alias wins if two share it.
      foreach (TableMapDefinition tableMap in tableMaps)
      {
        if ((tableMap != null) && (tableMap.Alias == tableAlias))
        {
          tableName = tableMap.Name;
          break;
        }
      }

      if (tableName == null)
      {
        string msg = string.Format("Failed to Find Table Alias {0} for Load of Map {1}!",
                                   tableAlias, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindNamespaceField()", "{NoTableAlias}", this, msg);
        return null;
      }

      // Missing fields are always logged on this path; only the duplicate scan asks FindTableField
      // to stay quiet.
      return FindTableField(mapName, tables, tableName, fieldName, out dbTable, true);
    }

    /// <summary>
    /// Looks the table up by name and the field by name inside it. dbTable is returned even when
    /// the field is missing, so a caller can tell an unknown table (null table) from an unknown
    /// column (table set, null field). fLogError silences only the missing-field log; bad
    /// parameters and unknown tables are always logged.
    /// </summary>
    protected DBField FindTableField(string mapName,
      ArrayList tables, string tableName, string fieldName,
      out DBTable dbTable, bool fLogError)
    {
      dbTable = null;
      if ((tableName == null) || (tableName.Length < 1) ||
          (fieldName == null) || (fieldName.Length < 1) ||
          (tables == null) || (tables.Count < 1))
      {
        string msg = string.Format("Unexpected Parameters for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindTableField()", "{InvalidParameter}", this, msg);
        return null;
      }

      dbTable = TableBuilder.FindTable(tables, tableName);
      if (dbTable == null)
      {
        string msg = string.Format("Failed to Find Table {0} for Load of Map {1}!",
                                   tableName, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindTableField()", "{FindTableFailed}", this, msg);
        return null;
      }

      DBField dbField = dbTable.GetDBField(fieldName);
      if (dbField == null)
      {
        if (fLogError)
        {
          string msg = string.Format("Failed to Find Field {0} for Load of Map {1}!",
                                      fieldName, mapName);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindTableField()", "{FieldNotFound}", this, msg);
        }
      }

      return dbField;
    }

    /// <summary>
    /// Builds the two join columns from the single join definition and hands them to SetJoinFields.
    /// The names are stored without aliases; SetJoinFields attaches the alias of _tablesToMap[0] to
    /// Field1 and of _tablesToMap[1] to Field2 by position, so Field1 has to be a column of the
    /// first table definition and Field2 of the second. Any missing field returns false with the
    /// join clauses untouched.
    /// </summary>
    protected bool SetJoinMaps(string mapName, ArrayList tables, 
      TableMapDefinition[] tableMaps, JoinMapDefinition[] joinMaps)
    {
      if (joinMaps == null)
      {
        string msg = string.Format("Null Join Maps for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetJoinMaps()", "{NullJoinMaps}", this, msg);
        return false;
      }

      int nExpectedJoinMaps = joinMaps.Length;

      // Together with LoadMap's rule of one join per extra table, this restricts join maps to
      // exactly two tables: three tables need two joins and are refused here.
      if (nExpectedJoinMaps != 1)
      {
        string msg = string.Format("Currently only support Single Join Map for {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetJoinMaps()", "{IncorrectJoinCount}", this, msg);
        return false;
      }
      // Each join contributes its two columns, giving an array of two entries for the single
      // supported join.
      int nFieldsPerJoin = 2;
      int nExpectedJoinFields = nExpectedJoinMaps * nFieldsPerJoin;
      string[] joinFields = new string[nExpectedJoinFields];
      int nActJoinFields = 0;
      // A null join entry is skipped, which leaves the count at zero and fails the check after the
      // loop.
      foreach (JoinMapDefinition joinMap in joinMaps)
      {
        if (joinMap != null)
        {
          string namespaceField1 = joinMap.Field1;
          DBField dbField1 = FindNamespaceField(mapName, tables, tableMaps, namespaceField1);
          if (dbField1 == null)
          {
            string msg = string.Format(
                "Failed to Find Join Field1 Named {0} in Table for Load of Map {1}!",
                                  namespaceField1, mapName);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetJoinMaps()", "{BadJoinField1}", this, msg);
            return false;
          }

          // The bound check keeps the writes inside the array; with one join there is always room
          // for both fields.
          if (nActJoinFields < nExpectedJoinFields)
            joinFields[nActJoinFields++] = dbField1.Name;

          string namespaceField2 = joinMap.Field2;
          DBField dbField2 = FindNamespaceField(mapName, tables, tableMaps, namespaceField2);
          if (dbField2 == null)
          {
            string msg = string.Format(
                "Failed to Find Join Field2 Named {0} in Table for Load of Map {1}!",
                namespaceField2, mapName);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetJoinMaps()", "{BadJoinField2}", this, msg);
            return false;
          }

          if (nActJoinFields < nExpectedJoinFields)
            joinFields[nActJoinFields++] = dbField2.Name;
        }
      }

      // Confirms both sides were found before any clause is built.
      if (nActJoinFields != nExpectedJoinFields)
      {
        string msg = string.Format("Join Count mismatch ({0}!={1}) for Load of Map {2}!", 
                                    nActJoinFields, nExpectedJoinFields, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetJoinMaps()", "{JoinCountMismatch}", this, msg);
        return false;
      }
      // Only this success path sets the join clauses; every failure above returns with them
      // unchanged.
      SetJoinFields(joinFields);
      return true;
    }

    /// <summary>
    /// Picks the sync procedure names out of the procedure definitions. A null array is reported
    /// through the ordinary log rather than the error log. Entries with no name or an unrecognised
    /// type are ignored, and a later entry of the same type overwrites an earlier one.
    /// </summary>
    protected bool SetProcedureMaps(string mapName, ProcedureMapDefinition[] procedureMaps)
    {
      if (procedureMaps == null)
      {
        if (Logger.IsLoggingEnabled(Logger.Logs.DB))
        {
          // Placeholder text keeps the message readable when the map name is missing.
          string strMapName = (mapName == null) || (mapName.Length < 1) ? "{NoMapName}" : mapName;
          string msg = string.Format("Null Procedure Maps for Load of Map {0}!", strMapName);
          Logger.Log(Logger.Logs.DB, "DBEntityMapper.SetProcedureMaps()", "{NullProcedureMaps}", this, msg);
        }
        return false;
      }

      foreach (ProcedureMapDefinition procMap in procedureMaps)
      {
        if ((procMap != null) && (procMap.Name != null))
        {
          switch (procMap.Type)
          {
            case ProcedureTypes.IsSyncNeeded : _isSyncNeededProc = procMap.Name; break;
            case ProcedureTypes.SyncUpdate : _entitySyncProc = procMap.Name; break;
            default : break;  /* Do Nothing */
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Adds an entry for a column that no entity property maps to, built from a FieldParameter
    /// definition with no property or nested entity. It goes through CreateMapEntry, so the column
    /// is resolved and checked like any mapped field, and it is appended at the end of _propMaps,
    /// which SetPropertyMaps must already have created.
    /// </summary>
    protected bool AddFieldToPropertyMap(string mapName,
          ArrayList tables, TableMapDefinition[] tableMaps, string fieldName)
    {
      if (mapName == null) throw new ArgumentNullException("mapName");

      FieldPropertyMap fieldOnlyPropMap = new FieldPropertyMap();
      fieldOnlyPropMap.Field = fieldName;
      // FieldParameter maps to only the FieldParmFlag direction in CreateMapEntry, so the entry
      // has neither the read-into-property nor the write-from-property flag.
      fieldOnlyPropMap.FieldDirection = FieldDirections.FieldParameter;
      fieldOnlyPropMap.Property = null;
      fieldOnlyPropMap.Entity = null;

      DBPropertyMap dbFieldPropMap = CreateMapEntry(mapName,
                                                  tables, tableMaps, fieldOnlyPropMap);
      if (dbFieldPropMap == null)
      {
        string msg = string.Format("Failed to Create Map Entry for Field Property {0} in Load of Map {1}!",
                       fieldName, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.AddFieldToPropertyMap()", "{FailedCreateMapEntry}", this, msg);
        return false;
      }
      _propMaps.Add(dbFieldPropMap);
      return true;
    }

    /// <summary>
    /// Resolves a component's field reference and makes sure the column is marked as a field
    /// parameter in _propMaps: an existing entry for that DBField gets the flag added, otherwise a
    /// new field-only entry is appended. The DBField is returned whether or not the append
    /// succeeded.
    /// </summary>
    protected DBField GetNamespaceField(
                string mapName, ArrayList tables, TableMapDefinition[] tableMaps,
                                         string fieldName)
    {
      if (mapName == null) throw new ArgumentNullException("mapName");

      DBTable dbTable = null;
      DBField dbField = FindNamespaceField(mapName,
                                    tables, tableMaps, fieldName, out dbTable);
      if (dbField == null)
      {
        string msg = string.Format("Failed to Find Field {0} in Load of Map {1}!",
                                   fieldName, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetNamespaceField()", "{FailedFieldFind}", this, msg);
        return null;
      }

      // FindPropertyMap compares DBField objects by reference, so this finds an entry only when
      // the table hands back the same field object it gave CreateMapEntry.
      DBPropertyMap dbPropMap = FindPropertyMap(dbField);
      if (dbPropMap == null)
      {
        AddFieldToPropertyMap(mapName, tables, tableMaps, fieldName);
      }
      else
      {
        dbPropMap.SetFieldParmFlag();
      }

      return dbField;
    }

    /// <summary>
    /// Walks every component definition, resolving its own field reference when it is field-typed
    /// and the reference of every parameter marked as a field parameter, and stores each DBField on
    /// the definition object for use at load and save time. The array is stored even when null,
    /// which disables component processing.
    /// </summary>
    protected void SetComponentMaps(string mapName,
                  ArrayList tables, TableMapDefinition[] tableMaps,
                  ComponentPropertyMap[] componentMaps)
    {
      if (componentMaps != null)
      {
        foreach (ComponentPropertyMap componentMap in componentMaps)
        {
          if (componentMap != null)
          {
            if (componentMap.IsFieldType())
            {
              DBField dbField = GetNamespaceField(mapName, 
                                    tables, tableMaps, componentMap.Field);
              componentMap.FieldReference = dbField;
            }

            ComponentParameter[] componentParms = componentMap.ComponentParameters;
            if (componentParms != null)
            {
              foreach (ComponentParameter componentParm in componentParms)
              {
                if ((componentParm != null) && componentParm.IsFieldParameter())
                {
                  DBField dbField = GetNamespaceField(mapName, 
                                      tables, tableMaps, componentParm.Field);
                  componentParm.FieldReference = dbField;
                }
              }
            }
          }
        }
      }

      // Kept after resolution so LoadComponentProperties and SaveComponentFields see the resolved
      // references.
      this._componentMaps = componentMaps;
    }

    /// <summary>
    /// Diagnostic for one newly mapped field, run only in database debug mode; it writes warnings
    /// and never changes the map. Three checks run: an earlier entry with the same alias and
    /// column, the same column name on another mapped table's definition, and a table-level search
    /// flagging the column in a different table or its absence from its own. Example: mapping
    /// "c.Id" when table Address also has an Id column warns in both the second and third checks.
    /// </summary>
    protected void WarnForDuplicateFieldName(string mapName, ArrayList tables, 
                                    TableMapDefinition[] tableMaps, 
                                    DBTable dbTable, DBField dbField)
    {
      if ((_propMaps == null) || (tables == null) || (tableMaps == null) ||
          (dbTable == null) || (dbField == null))
        return;

      DBPropertyMap dbDuplicatePropertyMap = null;
      // Only entries created before this field are in _propMaps, so the first mapping of a column
      // never warns here and a second mapping of it does.
      foreach (DBPropertyMap propMap in _propMaps)
      {
        if ((propMap != null) && (propMap.Table != null) && (propMap.Field != null) &&
            (propMap.Table.Alias == dbTable.Alias) && (propMap.Field.Name == dbField.Name))
        {
          dbDuplicatePropertyMap = propMap;
          break;
        }
      }

      if (dbDuplicatePropertyMap != null)
      {
        string tableName = (dbDuplicatePropertyMap.Table == null) ||
                           (dbDuplicatePropertyMap.Table.Name == null) ||
                           (dbDuplicatePropertyMap.Table.Name.Length < 1) ? 
          "{NoCurrentTable}" : dbDuplicatePropertyMap.Table.Name;
        string dupTableName = (dbTable.Name == null) || (dbTable.Name.Length < 1) ? 
                            "{NoDuplicateTable}" : dbTable.Name;
        string fieldName = (dbField.Name == null) || (dbField.Name.Length < 1) ? 
                            "{NoFieldName}" : dbField.Name;
        string msg = string.Format("Field {0} for Table {1} already exists in Property Map in Table {2} for Mapper {3}!",
          fieldName, dupTableName, tableName, mapName);
        Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.WarnForDuplicateFieldName()", "{DuplicatePropertyMap}", this, msg);
      }

      foreach (TableMapDefinition tableMap in tableMaps)
      {
        if ((tableMap != null) && (tableMap.Name != null) && (tableMap.Name.Length > 0))
        {
          DBTable duplicateTable = null;
          // Quiet lookup: a missing field is expected here and must not add error logs.
          DBField duplicateField = FindTableField(mapName, tables, 
                                                  tableMap.Name, dbField.Name,
                                                  out duplicateTable, false);
          // Table objects compare by reference, so the field's own table is excluded from the
          // report.
          if ((duplicateField != null) && (duplicateTable != dbTable))
          { 
            string duplicateTableName = ((duplicateTable == null) ||
                    (duplicateTable.Name == null) || (duplicateTable.Name.Length < 1)) ?
                  "{NoTableFound}" : duplicateTable.Name;
            string tableName = ((dbTable == null) ||
                  (dbTable.Name == null) || (dbTable.Name.Length < 1)) ?
                  "{NoTableName}" : dbTable.Name;
            string fieldName = (dbField.Name == null) || (dbField.Name.Length < 1) ? 
                  "{NoFieldName}" : dbField.Name;
            string msg = string.Format("Field {0} for Table {1} already mapped to Table {2} for Mapper {3}!",
              fieldName, tableName, duplicateTableName, mapName);
            Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.WarnForDuplicateFieldName()", "{DuplicateMapField}", this, msg);
          }
        }
      }

      foreach (TableMapDefinition tableMap in tableMaps)
      {
        if ((tableMap != null) && (tableMap.Name != null) && (tableMap.Name.Length > 0))
        {
          DBTable databaseTable = TableBuilder.FindTable(tables, tableMap.Name);
          if (databaseTable != null)
          {
            // Asks the table definition itself, independent of any mapping, whether it has the
            // column.
            bool fFoundDatabaseField = databaseTable.FieldSearch(dbField.Name);
            // Names are compared here, not aliases, so each definition is checked against the
            // table the field actually belongs to.
            if ((dbTable.Name != tableMap.Name) && fFoundDatabaseField)
            {
              string databaseTableName = ((databaseTable == null) ||
                      (databaseTable.Name == null) || (databaseTable.Name.Length < 1)) ?
                      "{NoTableCheck}" : databaseTable.Name;
              string tableName = ((dbTable == null) ||
                      (dbTable.Name == null) || (dbTable.Name.Length < 1)) ?
                      "{NoTableName}" : dbTable.Name;
              string fieldName = (dbField.Name == null) || (dbField.Name.Length < 1) ? 
                      "{NoFieldName}" : dbField.Name;
              string msg = string.Format("Field {0} for Table {1} already within Database Table {2} for Mapper {3}!",
                fieldName, tableName, databaseTableName, mapName);
              Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.WarnForDuplicateFieldName()",
                                       "{DuplicateDatabaseField}", this, msg);
            }
            else if ((dbTable.Name == tableMap.Name) && !fFoundDatabaseField)
            {
              string tableName = ((dbTable == null) ||
                  (dbTable.Name == null) || (dbTable.Name.Length < 1)) ?
                  "{NoTableName}" : dbTable.Name;
              string fieldName = (dbField.Name == null) || (dbField.Name.Length < 1) ? 
                  "{NoFieldName}" : dbField.Name;
              string msg = string.Format("Field {0} for Table {1} not found within Database for Mapper {2}!",
                fieldName, tableName, mapName);
              Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.WarnForDuplicateFieldName()",
                                     "{NoDatabaseField}", this, msg);
            }
          }
          else
          {
            string msg = string.Format("Table {0} not found within Database Table Configuration for Mapper {1}!",
              tableMap.Name, mapName);
            Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.WarnForDuplicateFieldName()",
                                      "{NoTableFound}", this, msg);
          }
        }
      }
    }

    /// <summary>
    /// Converts one field definition into a DBPropertyMap: validates the name, resolves alias and
    /// column, optionally runs the duplicate diagnostics, maps the definition's direction onto
    /// MapDirection flags, and reads the property and nested entity names only when that direction
    /// needs a property. Returns null after logging on any failure; callers drop such entries.
    /// </summary>
    protected DBPropertyMap CreateMapEntry(string mapName, ArrayList tables, 
                          TableMapDefinition[] tableMaps, 
                          FieldPropertyMap fieldPropertyMap)
    {
      if (mapName == null) throw new ArgumentNullException("mapName");
      if (fieldPropertyMap == null) throw new ArgumentNullException("fieldPropertyMap");

      string namespaceField = fieldPropertyMap.Field;
      if ((namespaceField == null) || (namespaceField.Length < 1))
      {
        string msg = string.Format("Invalid Field Name in Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.CreateMapEntry()", "{InvalidFieldName}", this, msg);
        return null;
      }

      DBTable dbTable;
      DBField dbField = FindNamespaceField(mapName, tables,
                                           tableMaps, namespaceField,
                                           out dbTable);
      // Both must be set: a resolved table with a missing column is still a failure.
      if ((dbTable == null) || (dbField == null))
      {
        string msg = string.Format("Failed to Find Field Named {0} in Table for Load of Map {1}!",
                                    namespaceField, mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.CreateMapEntry()", "{BadField}", this, msg);
        return null;
      }

      // The duplicate scan walks every mapped table and field for each entry, so it is limited to
      // debug configurations.
      if (GlobalRegistry.MachineConfig.DebugDatabase)
      {
        WarnForDuplicateFieldName(mapName, tables, tableMaps, dbTable, dbField);
      }

      // An unrecognised direction leaves None, which carries no read or write flag.
      DBPropertyMap.MapDirection mapDirection = DBPropertyMap.MapDirection.None;
      switch (fieldPropertyMap.FieldDirection)
      {
        // Both sets the two transfer flags together, so the column is read into the property on
        // load and written from it on save.
        case FieldDirections.Both: mapDirection = 
                                    DBPropertyMap.MapDirection.PropertyToField |
                                    DBPropertyMap.MapDirection.FieldToProperty;
                                   break;
        case FieldDirections.ToField: mapDirection = 
                                 DBPropertyMap.MapDirection.PropertyToField;  
                                 break;
        case FieldDirections.ToProperty: mapDirection = 
                                 DBPropertyMap.MapDirection.FieldToProperty;  
                                 break;
        // OR-ing into None is the same as assigning the flag alone; field-parameter entries carry
        // no transfer direction.
        case FieldDirections.FieldParameter: mapDirection |=
                                 DBPropertyMap.MapDirection.FieldParmFlag;  
                                 break;
      }

      string property = null, nestedObj = null;
      // IsPropertyRequired decides from the flags whether a property name is needed; when it is
      // not, both names stay null, which is how field-only entries get through.
      if (DBPropertyMap.IsPropertyRequired(mapDirection))
      {
        property = fieldPropertyMap.Property;
        if ((property == null) || (property.Length < 1))
        {
          string msg = string.Format("Invalid Property Name in Load of Map {0}!", mapName);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.CreateMapEntry()", "{InvalidPropertyName}", this, msg);
          return null;
        }

        nestedObj = fieldPropertyMap.Entity;
      }

      // The map keeps the resolved table and the column name together with the property, nested
      // entity name and direction flags.
      DBPropertyMap propMap = new DBPropertyMap(dbTable, dbField.Name, 
                                          nestedObj, property, mapDirection);
      return propMap;
    }

    /// <summary>
    /// Rebuilds _propMaps from the field definitions, then builds the association maps and finally
    /// resolves the components. Unlike LoadMap, null arguments throw here. Field entries that fail
    /// are logged and dropped, and the first entry that succeeds becomes _entityIdMap, so the id
    /// field has to be listed first: with ["c.Id", "c.Name"] the id map is c.Id, but if c.Id fails
    /// to resolve, c.Name takes its place.
    /// </summary>
    protected bool SetPropertyMaps(string mapName, ArrayList tables, 
      ArrayList maps, TableMapDefinition[] tableMaps, 
      PropertyMapDefinition propertyMapDefinition)
    {
      if (mapName == null) throw new ArgumentNullException("mapName");
      if (tables == null) throw new ArgumentNullException("tables");
      if (tableMaps == null) throw new ArgumentNullException("tableMaps");
      if (propertyMapDefinition == null) throw new ArgumentNullException("propertyMapDefinition");

      FieldPropertyMap[] fieldPropertyMaps = propertyMapDefinition.FieldMaps;
      if (fieldPropertyMaps == null)
      {
        string msg = string.Format("Field Map Property Array is NULL for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NullFieldMaps}", this, msg);
        return false;
      }

      // A fresh list replaces any earlier entries, so reloading does not accumulate maps.
      _propMaps = new ArrayList();
      bool fHaveId = false;
      foreach (FieldPropertyMap fieldPropertyMap in fieldPropertyMaps)
      {
        if (fieldPropertyMap != null)
        {
          DBPropertyMap dbPropMap = CreateMapEntry(mapName, 
              tables, tableMaps, fieldPropertyMap);
          if (dbPropMap != null)
          {
            _propMaps.Add(dbPropMap);

            if (!fHaveId)
            {
              _entityIdMap = dbPropMap;
              fHaveId = true;
            }
          }
        }
      }

      AssociationPropertyMap[] assocPropertyMaps = propertyMapDefinition.AssociationMaps;
      if (assocPropertyMaps != null)
      {
        // Sized for every definition; entries skipped by the checks below are trimmed off after
        // the loop.
        int nAssocEntities = assocPropertyMaps.Length;
        _entityAssocMaps = new EntityAssociationMap[nAssocEntities];
        int iActual = 0;
        foreach (AssociationPropertyMap assocPropertyMap in assocPropertyMaps)
        {
          if (assocPropertyMap != null)
          {
            // Each association needs five names: property, referenced mapper, lock, key and index.
            // A missing one logs and skips the entry with continue.
            string propertyName = assocPropertyMap.Property;
            if ((propertyName == null) || (propertyName.Length < 1))
            {
              string msg = string.Format("No Property Name for Association Map in Map {0}!", mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationProperty}", this, msg);
              continue;
            }

            string refMapper = assocPropertyMap.Mapper;
            if ((refMapper == null) || (refMapper.Length < 1))
            {
              string msg = string.Format("No Mapper Name for Assocation Map Property {0} in Map {1}!", propertyName, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationMapper}", this, msg);
              continue;
            }

            string localLock = assocPropertyMap.AssociationLock;
            if ((localLock == null) || (localLock.Length < 1))
            {
              string msg = string.Format("No Association Lock for Association Map Property {0} in Map {1}",
                                         propertyName, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationLock}", this, msg);
              continue;
            }

            string refKey = assocPropertyMap.AssociationKey;
            if ((refKey == null) || (refKey.Length < 1))
            {
              string msg = string.Format("No Association Key for Association Map Property {0} in Map {1}",
                                         propertyName, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationKey}", this, msg);
              continue;
            }

            string refIndex = assocPropertyMap.AssociationIndex;
            if ((refIndex == null) || (refIndex.Length < 1))
            {
              string msg = string.Format("No Association Index for Association Map Property {0} in Map {1}!",
                                         propertyName, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationIndex}", this, msg);
              continue;
            }

            EntityMapDefinition localMapDef;
            // The cross-checks from here down only log; the association is created even when a
            // lookup fails, so these messages are the only sign of a broken reference.
            localMapDef = MapBuilder.FindMap(maps, mapName);
            if (localMapDef == null)
            {
              string msg = string.Format("No Entity Mapper Named '{0}' Defined for Association Map Creation!", mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoThisMapper}", this, msg);
            }
            // The lock is looked up as a field property in this type's own definition.
            FieldPropertyMap localFieldProp = MapBuilder.FindFieldPropertyMap(localMapDef, localLock);
            if (localFieldProp == null)
            {
              string msg = string.Format("No Association Lock Named '{0}' for Association Map {1} Creation of Mapper {2}!",
                          localLock, refMapper, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationLock}", this, msg);
            }

            EntityMapDefinition refMapDef;
            refMapDef = MapBuilder.FindMap(maps, refMapper);
            if (refMapDef == null)
            {
              string msg = string.Format("No Entity Mapper Named '{0}' Defined for Association Map Creation for Mapper {1}!",
                         refMapper, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoMapper}", this, msg);
            }
            // Key and index are looked up in the referenced mapper's definition.
            FieldPropertyMap refKeyFieldMap = MapBuilder.FindFieldPropertyMap(refMapDef, refKey);
            if (refKeyFieldMap == null)
            {
              string msg = string.Format("No Association Key Named '{0}' for Association Map {1} Creation of Mapper {2}!",
                        refKey, refMapper, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationKey}", this, msg);
            }
            FieldPropertyMap refIndexFieldMap = MapBuilder.FindFieldPropertyMap(refMapDef, refIndex);
            if (refIndexFieldMap == null)
            {
              string msg = string.Format("No Association Index Property Named '{0}' for Association Map {1} Creation of Mapper {2}!",
                        refIndex, refMapper, mapName);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetPropertyMaps()", "{NoAssociationIndex}", this, msg);
            }

            // Only names are stored; the referenced mapper and the property values are reached
            // through EntityAssociationMap when associations are loaded, saved or deleted.
            _entityAssocMaps[iActual] = 
                      new EntityAssociationMap(refMapper, localLock, refKey, 
                                                  refIndex, propertyName);
            ++iActual;
          }
        }
        // Example: three definitions with one missing its mapper name give iActual 2, so a
        // two-element copy replaces the three-slot array and no null slots remain for the foreach
        // loops elsewhere.
        if (iActual < nAssocEntities)
        {
          EntityAssociationMap[] actualMaps = new EntityAssociationMap[iActual];
          Array.Copy(_entityAssocMaps, actualMaps, iActual);
          _entityAssocMaps = actualMaps;
        }
      }

      // Components go last because GetNamespaceField looks up and appends to the _propMaps list
      // built above.
      SetComponentMaps(mapName, tables, tableMaps, propertyMapDefinition.Components);

      return true;
    }

    /// <summary>
    /// Loads the named definition in a fixed order: tables first, because SetJoinMaps reads
    /// _tablesToMap through SetJoinFields; then joins when there is more than one table; then
    /// procedure names; then property, association and component maps. Only a missing definition,
    /// an empty table list or a wrong join count stop the load; the results of the individual Set*
    /// steps are not checked, so a failing step leaves its part empty while later steps still run.
    /// </summary>
    private bool LoadMap(string mapName, ArrayList tables, ArrayList maps)
    {
      if (mapName == null) throw new ArgumentNullException("mapName");
      if (tables == null) throw new ArgumentNullException("tables");
      if (maps == null) throw new ArgumentNullException("maps");

      EntityMapDefinition mapDefinition = MapBuilder.FindMap(maps, mapName);
      if (mapDefinition == null)
      {
        string msg = string.Format("No Entity Map Definition for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadMap()", "{NullMapDefinition}", this, msg);
        return false;
      }

      // A map with no tables has nothing to query, so loading stops here.
      if ((mapDefinition.TableMaps == null) || (mapDefinition.TableMaps.Length < 1))
      {
        string msg = string.Format("No Table Maps for Load of Map {0}!", mapName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadMap()", "{NullTableMaps}", this, msg);
        return false;
      }
      int nTableMaps = mapDefinition.TableMaps.Length;

      SetTableMaps(mapName, tables, mapDefinition.TableMaps);

      if (nTableMaps > 1)
      { 
        if ((mapDefinition.JoinMaps == null) || (mapDefinition.JoinMaps.Length < 1))
        {
          string msg = string.Format("No Join Maps for Load of Map {0}!", mapName);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadMap()", "{NullJoinMaps}", this, msg);
          return false;
        }
        int nJoinMaps = mapDefinition.JoinMaps.Length;

        // One join per table after the first: two tables need one join. With a single table the
        // join definitions are ignored and both clauses stay null.
        int nExpectedJoinMaps = nTableMaps - 1;
        if (nJoinMaps != nExpectedJoinMaps)
        {
          string msg = string.Format("Join Count {0} does not match expected Join Count {1} for Load of Map {2}!",
                                     nJoinMaps, nExpectedJoinMaps, mapName);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadMap()", "{TableJoinMismatch}", this, msg);
          return false;
        }
        
        SetJoinMaps(mapName, tables, mapDefinition.TableMaps, mapDefinition.JoinMaps);  
      }

      SetProcedureMaps(mapName, mapDefinition.ProcedureMaps);

      SetPropertyMaps(mapName, tables, maps, mapDefinition.TableMaps, mapDefinition.PropertyMaps);
      return true;
    }
#endregion

    #region Entity Factory
    /// <include file="Doc.xml" path="Docs/EntityFactory/*" />
    public sealed override Entity EntityFactory()
    {
      object[] args = null;
      // Creates the entity through reflection with no arguments, so the entity type needs a
      // parameterless constructor; NonPublic lets that constructor be private or protected.
      object obj = EntityType.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Instance
        | BindingFlags.Public | BindingFlags.NonPublic
        | BindingFlags.CreateInstance, null, null, args);
      // The cast gives null for a type that is not an Entity, and the next line then throws.
      Entity entity = obj as Entity;
      // Every entity this mapper creates carries a reference back to it.
      entity.EntityMapper = this;
      return entity;
    }
    #endregion // Entity Factory

    #region Property
    /// <include file="Doc.xml" path="Docs/GetPropertyMap/*" />
    public DBPropertyMap GetPropertyMap(string propertyName)
    {
      // Logs when the property is missing; callers that can tolerate that use the overload with
      // false.
      return GetPropertyMap(propertyName, true);
    }

    /// <include file="Doc.xml" path="Docs/GetPropertyMap/*" />
    public DBPropertyMap GetPropertyMap(string propertyName, bool fLogNotFoundError)
    {
      // A null or empty name is always logged, whatever the flag.
      if ((propertyName == null) || (propertyName.Length < 1))
      {
        string msg = string.Format("Property Name is NULL or Empty!");
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetPropertyMap()", "{NoPropertyName}", this, msg);
        return null;
      }

      if (PropMaps == null)
      {
        string msg = string.Format("Null Property Maps searching for Property {0}!", propertyName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetPropertyMap()", null, this, msg);
        return null;
      }

      DBPropertyMap resultProperty = null;
      // Linear search with case-sensitive equality; the first entry with the name wins.
      foreach (DBPropertyMap propMap in PropMaps)
      {
        if ((propMap != null) && (propMap.PropertyName == propertyName))
        {
          resultProperty = propMap;
          break;
        }
      }

      if (resultProperty == null)
      {
        // The flag only affects logging; the result is null either way.
        if (fLogNotFoundError)
        {
          string msg = string.Format("Property Map for Property {0} Not Found!", propertyName);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetPropertyMap()", "{PropMapNotFound}", this, msg);
        }
      }

      return resultProperty;
    }
#endregion    // Property

    #region Configuration
    /// <include file="Doc.xml" path="Docs/SetTables/*" />
    public void SetTables(DBTable dbTable)
    {
      // Single-table configuration without a definition: adds the table and clears both join
      // clauses, since SetJoinFields(null) resets them and returns.
      AddTable(dbTable);
      SetJoinFields(null);
    }

    /// <include file="Doc.xml" path="Docs/AddTable/*" />
    public void AddTable(DBTable dbTable)
    {
      // Created on first use, so _tablesToMap stays null until a table is added.
      if (_tablesToMap == null)
        _tablesToMap = new ArrayList();
      _tablesToMap.Add(dbTable);
    }

    /// <include file="Doc.xml" path="Docs/SetJoinFields/*" />
    public void SetJoinFields(string[] joinFields)
    {
      // Clauses are cleared first, so every early return below leaves the mapper with no join.
      _joinClause = null;
      _outerJoinClause = null;
      if (joinFields == null)
        return;
      // Clauses are built only for exactly two tables; any other count leaves both null.
      if (_tablesToMap.Count != 2)
        return;

      DBTable table1 = _tablesToMap[0] as DBTable;
      DBTable table2 = _tablesToMap[1] as DBTable;
      if ((table1 == null) || (table2 == null))
        return;
      // Example: tables aliased c and a with fields ["Id", "CustomerId"] give "(c.Id =
      // a.CustomerId)" and the outer form "(c.Id *= a.CustomerId)", the older SQL Server operator
      // that keeps every row of the left table.
      _joinClause = string.Format("({0}.{1} = {2}.{3})", 
                                    table1.Alias, joinFields[0],
                                    table2.Alias, joinFields[1]);
      _outerJoinClause = string.Format("({0}.{1} *= {2}.{3})", 
                          table1.Alias, joinFields[0],
                          table2.Alias, joinFields[1]);
      // Stored only after both clauses are built; the external-entity queries read it by position.
      _joinFields = joinFields;  
    }

    /// <include file="Doc.xml" path="Docs/SetKeyField/*" />
    public void SetKeyFields(DBTable table, string fieldName)
    {
    }
    #endregion  // Configuration

    #region ADO Helper Methods (Private)
    /// <include file="Doc.xml" path="Docs/SetCommonProcs/*" />
    public void SetCommonProcs(string isSyncNeededProc, string entitySyncProc)
    {
      // Overrides any procedure names taken from the map definition; passing null disables the
      // corresponding sync step.
      _isSyncNeededProc = isSyncNeededProc;
      _entitySyncProc = entitySyncProc;
    }
    #endregion  // ADO Helper Methods

    #region DB Public GetXxx
    /// <include file="Doc.xml" path="Docs/Load/*" />
    public virtual bool Load(Entity entity, int id)
    {
      // Zero means no id, so nothing is queried and false is returned.
      if (id == 0) return false;

      // Missing when no field map was created during loading.
      if (_entityIdMap == null)
      {
        string msg = string.Format("_entityIdMap Property Map is NULL for Id={0}!", id);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Load()", null, this, msg);
        return false;
      }

      // The id goes through the first property map; LoadById quotes it as text, so id 7 on alias c
      // becomes c.Id='7'.
      return LoadById(entity,_entityIdMap, id.ToString());
    }

    /// <include file="Doc.xml" path="Docs/LoadByGarlavexId/*" />
    public virtual bool LoadByGarlavexId(Entity entity, int id)
    {
      if (id == 0) return false;

      // If the mapper has no such property, GetPropertyMap logs and returns null and LoadById then
      // throws ArgumentNullException.
      DBPropertyMap idField = GetPropertyMap("GarlavexId");
      return LoadById(entity, idField, id.ToString());
    }

    /// <include file="Doc.xml" path="Docs/LoadByExternalId/*" />
    public virtual bool LoadByExternalId(Entity entity, 
                                         string searchProperty, int id)
    {
      if (id == 0) return false;

      // Same lookup by a caller-supplied property; an unknown property ends in
      // ArgumentNullException from LoadById.
      DBPropertyMap idField = GetPropertyMap(searchProperty);
      return LoadById(entity, idField, id.ToString());
    }

    /// <include file="Doc.xml" path="Docs/LoadByExternalId/*" />
    public virtual bool LoadByExternalId(Entity entity, 
                                         string searchProperty, string strId)
    {
      if (entity == null) throw new ArgumentNullException("entity");
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");
      if (strId == null) throw new ArgumentNullException("strId");

      // Only the exact text "0" counts as no id; "00" or " 0" still query.
      if (strId == "0") return false;

      DBPropertyMap idField = GetPropertyMap(searchProperty);
      // Single quotes are doubled so the value stays one literal inside LoadById's quotes: O'Neil
      // becomes O''Neil. The integer overloads need no escaping because their text holds only
      // digits and a sign.
      return LoadById(entity, idField, strId.Replace(SingleQuote, "''"));
    }

    /// <include file="Doc.xml" path="Docs/LoadAssociations/*" />
    public virtual bool LoadAssociations(Entity entity, bool loadSubTree, bool fCheckDependentEntities)
    {
      // For each association, reads the parent's lock value, searches the child mapper for
      // entities whose id property equals it, and stores the result in the parent property
      // according to that property's declared type: an EntityCollection keyed by each child's
      // index, an ArrayList as returned, or otherwise the first child alone. An empty result
      // leaves the property untouched. Returning false stops at once, leaving properties already
      // set on the entity in place.
      if (entity == null) throw new ArgumentNullException("entity");

      if (_entityAssocMaps == null)
        return true;     /* Its legitimate to be no associations */

      foreach (EntityAssociationMap assocMap in _entityAssocMaps)
      {
        /* Get Associated Entity Lock Value */
        int lockValue = assocMap.GetLockValue(entity);

        // Example: lock value 42 leads to Search(IdProperty, 42) on the child mapper, and children
        // with index values 1 and 2 end up under BusinessId(1) and BusinessId(2).
        ArrayList alAssocEntities = assocMap.EntityMapper.Search(assocMap.IdProperty, lockValue);

        if ((alAssocEntities != null) && (alAssocEntities.Count > 0))
        {
          if (entity.GetPropType(assocMap.PropertyName) == typeof(EntityCollection))
          {
            EntityCollection eCollection = new EntityCollection();

            foreach (Entity assocEntity in alAssocEntities)
            {
              // The dependent-entity check runs only on the collection path.
              if (fCheckDependentEntities && !(assocEntity.DependentEntitiesOk()))
                return false;

              object oIndex = assocEntity.GetPropValue(assocMap.IndexProperty);
              if (oIndex != null)
              {
                // Unboxing to int requires the index property to hold an int; another numeric type
                // throws InvalidCastException.
                int index = (int)(oIndex);
                eCollection[new BusinessId(index)] = assocEntity;

                // Children in a collection load their own associations with loadSubTree false, so
                // the collection path descends only one more level.
                if (loadSubTree)
                {
                  if (!assocEntity.LoadAssociations(false, fCheckDependentEntities))
                  return false;
                }
              }
              else
              {
                string entityName = (assocEntity.EntityName == null) ? "{NullEntityName}" : assocEntity.EntityName;
                string indexName = (assocMap.IndexProperty == null) ? "{NullIndexProperty}" : assocMap.IndexProperty;
                string msg = string.Format("Association Entity {0} does not have Property Value for {1}!",
                                                   entityName, indexName);
                Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.LoadAssociations()", "NullPropValue", this, msg);
              }
            }

            // Assigned once after the loop; children without an index value are left out with a
            // warning.
            entity.SetPropValue(assocMap.PropertyName, eCollection);
          }
          else
          {
            // On this path loadSubTree is passed on unchanged, so the whole tree below is loaded
            // before the list or single entity is stored.
            if (loadSubTree)
            {
              foreach (Entity assocEntity in alAssocEntities)
              {
                if (!(assocEntity.LoadAssociations(loadSubTree, fCheckDependentEntities)))
                  return false;
              }
            }

            if (entity.GetPropType(assocMap.PropertyName) == typeof(ArrayList))
            {
              entity.SetPropValue(assocMap.PropertyName, alAssocEntities);
            }
            else
            {
              // More than one child for a single-valued property is only a warning; the first
              // result returned by the search is kept.
              if (alAssocEntities.Count > 1)
              {
                string entityName = (entity.EntityName == null) ? "{NullEntityName}" : entity.EntityName;
                string propName = (assocMap.PropertyName == null) ? "{NullPropertyName}" : assocMap.PropertyName;
                string msg = string.Format("Entity {0} has associated map for property {1} with {2} entries [1 expected]!",
                            entityName, propName, alAssocEntities.Count);
                Logger.LogWarning(Logger.Logs.DB, "DBEntityMapper.LoadAssociations()", "UnexpectedEntityCount", this, msg);
              }

              entity.SetPropValue(assocMap.PropertyName,
                                  alAssocEntities[0] as Entity);
            }
          }
        }
      }

      return true;
    }

    /// <include file="Doc.xml" path="Docs/SaveAssociations/*" />
    public void SaveAssociations(Entity entity, bool isEntitySync)
    {
      // Saves the child entities of every association through the child's own mapper, passing
      // isEntitySync through. List-valued properties are saved child by child; any other non-null
      // value is cast to a single Entity and saved.
      if (entity == null) throw new ArgumentNullException("entity");

      if (_entityAssocMaps == null)
        return;

      foreach (EntityAssociationMap assocMap in _entityAssocMaps)
      {
        object obj = entity.GetPropValue(assocMap.PropertyName);
        if (obj != null)
        {
          /* Child Entities are in an List or Collection */
          System.Collections.IList entities = EntitySupport.GetEntitiesList(obj); 
          if (entities != null)
          {
            foreach (Entity childEntity in entities)
            {
              // A child with no value in the id property is linked to this parent by setting its
              // lock value; a child that already has a value keeps it.
              if (childEntity.GetPropValue(assocMap.IdProperty) == null)
              {
                int lockValue = assocMap.GetLockValue(entity);
                childEntity.SetPropValue(assocMap.IdProperty, lockValue);
              }
              // Each child save is a separate Save call on its own connection.
              assocMap.EntityMapper.Save(childEntity, isEntitySync);
            }
          }
          else
          {
            /* Child Entity is a single Property on an Entity */
            assocMap.EntityMapper.Save((Entity) obj, isEntitySync);
          }
        }
      }
    }

    /// <include file="Doc.xml" path="Docs/SearchProcedure/*" />
    public Entity SearchProcedure(string procName, params object[] parmNameValuePairs)
    {
      // Loads every entity via GetAll and compares name/value pairs against property values by
      // their formatted text. The first entity matching all pairs is returned; failing that, the
      // first entity whose first pair matched; failing that, the first entity in the list. Null
      // comes back only for an odd argument count or when there are no entities.
      if (procName == null) throw new ArgumentNullException("procName");
      if (parmNameValuePairs == null) throw new ArgumentNullException("parmNameValuePairs");
      // Pairs are flattened, so an odd length means a name without a value.
      if ((parmNameValuePairs.Length % 2) != 0)
      {
        int nParms = (parmNameValuePairs == null) ? 0 : parmNameValuePairs.Length;
        string msg = string.Format("Incorrect Number of Name Value Pairs {0}!", nParms);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SearchProcedure()", null, this, msg);
        return null;
      }

      Entity matchEntity = null;
      ArrayList alAllEntities = GetAll();
      if ((alAllEntities != null) && (alAllEntities.Count > 0))
      {
        // A full match means every pair matched.
        int nMaxMatches = parmNameValuePairs.Length / 2;

        foreach (Entity checkEntity in alAllEntities)
        {
          int nPropMatches = 0;
          // Pairs are checked in order and the loop stops at the first miss, so nPropMatches
          // counts leading matches only. Example pairs (Name, Acme, City, Oslo): an entity with
          // Name Acme in Bergen scores 1, while one matching both scores 2 and is returned at
          // once.
          for (int i=0; i < parmNameValuePairs.Length; i+=2)  
          {
            bool fMatch = false;
            string strPropName = parmNameValuePairs[i] as string;
            object oPropValue = parmNameValuePairs[i+1];

            // A pair with a null name or value never matches.
            if ((strPropName != null) && (oPropValue != null))
            {
              // Both sides are formatted with {0}, so an int 5 and the string "5" compare equal,
              // and a null property value formats as empty text.
              string strNameValue = string.Format("{0}", oPropValue);
              object oCheckValue = checkEntity.GetPropValue(strPropName);
              if ((strNameValue != null) && (oPropValue != null))
              {
                string strCheckValue = string.Format("{0}", oCheckValue);

                if (strNameValue == strCheckValue)
                {
                  ++nPropMatches;
                  fMatch = true;
                }
              }
            }

            if (!fMatch)
              break;
          }

          if (nPropMatches == nMaxMatches)
          {
            matchEntity = checkEntity;
            break;
          }

          // Only the first partial match is remembered; a later full match still replaces it
          // through the break above.
          if ((nPropMatches > 0) && (matchEntity == null))
            matchEntity = checkEntity;
        }

        // Falling back to the first entity means a non-empty list always yields an entity, even
        // when nothing matched.
        if (matchEntity == null)
          matchEntity = alAllEntities[0] as Entity;
      }

      return matchEntity;
    }

    /// <include file="Doc.xml" path="Docs/Search/*" />
    public ArrayList Search(string searchProperty, object searchValue)
    {
      // Builds equality criteria and returns fully loaded entities through the protected Search.
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, searchProperty, searchValue);
      return Search(criteria);
    }

    /// <include file="Doc.xml" path="Docs/Search/*" />
    public ArrayList Search(string searchProperty, object searchValue, string orderProperty)
    {
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, searchProperty, searchValue, orderProperty);
      return Search(criteria);
    }

    /// <include file="Doc.xml" path="Docs/Search/*" />
    public DataSet Search(string[] properties, string orderProperty)
    {
      // DataSet variant: returns only the listed properties' columns, with no filter.
      return GetDataSet(properties, null, null, orderProperty);
    }

    /// <include file="Doc.xml" path="Docs/Search/*" />
    public DataSet Search(string searchProperty, object searchValue,
      string[] properties, string orderProperty)
    {
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");

      // Filtered DataSet variant; no entities are created.
      return GetDataSet(properties, searchProperty, searchValue, orderProperty);
    }

    /// <include file="Doc.xml" path="Docs/GetCount/*" />
    public int GetCount(string searchProperty, object searchValue)
    {
      // Counts matching rows with a count statement that includes the join clause. Follows the
      // same pattern as the other database calls: impersonate when the connector uses interactive
      // logon, run on a fresh connection, and wrap any failure in a DatabaseException after
      // logging.
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, searchProperty, searchValue);

      // switchDirective is disposed in the finally block once the count has been read.
      SwitchDirective switchDirective = new SwitchDirective(this, ExecuteDirectives.Search);
      string query = criteria.BuildSelectCountStatement(_joinClause);
      ImpersonationContext context = null;
      // With interactive logon every query runs under the stored impersonation context; a missing
      // context is an error raised before any connection is opened.
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No impersonation context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.GetCount()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetCount()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }

      int count = 0;
      using (SqlConnection sqlConn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
      {
        SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
        try
        {
          sqlConn.Open();
          using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
          {
            // Every row overwrites count, so a single-row result gives its value and an empty
            // result gives 0. GetInt32 needs the first column to be an int.
            while (sqlReader.Read())
            {
              count = sqlReader.GetInt32(0);
            }
          }
          sqlConn.Close();
        }
        catch (Exception e)
        {
          SqlException sqlException = e as SqlException;
          if (sqlException != null)
          {
            if (sqlException.Number == 18456)  // SQL NT Login Failure
            {
              // Clearing the shared context means later interactive-logon calls throw the
              // missing-context error until a context is set again.
              GlobalRegistry.AppConnector.ImpersonationContext = null;
              // This probably won't happen because we would become a failed Broker without an context
            }
          }
          string msg = "Failed for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException dbException = new DatabaseException("DBEntityMapper.GetCount()", msg, e);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetCount()", null, this, dbException);
          throw dbException;       
        }
        finally
        {
          // Reverting in finally ends the impersonation on both success and failure.
          if (context != null)
            context.Revert();
          switchDirective.Dispose();
        }
      }

      return count;
    }

    /// <summary>
    /// Runs the criteria's select and turns each row of the requested page into an entity. Paging
    /// is done client-side by reading and skipping rows: PageSize 10 and PageNum 2 give pageStart
    /// 20 and pageEnd 29, so rows 0 to 19 are read and discarded, rows 20 to 29 become entities,
    /// and reading stops once count reaches 30. PageSize 0 returns every row.
    /// </summary>
    protected virtual ArrayList Search(DBEntityMapCriteria criteria)
    {
      if (criteria == null) throw new ArgumentNullException("criteria");

      /* Want to set this here and only here because opnly things involved with search should cause this! */
      SwitchDirective switchDirective = new SwitchDirective(this, ExecuteDirectives.Search);

      ArrayList entities = new ArrayList();

      // -1 marks the no-paging case, which the row loop treats as taking every row.
      int pageStart = -1;
      int pageEnd = 0;
      if (criteria.PageSize > 0)
      {
        // PageNum is zero-based: page 0 starts at row 0.
        pageStart = criteria.PageSize * criteria.PageNum;
        pageEnd = pageStart + criteria.PageSize - 1;
      }

      string query = criteria.BuildSelectStatement();

      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No impersonation context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.Search()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Search()", null, this, eException);
          throw eException;
        }
        context.Impersonate();
      }

      try
      {
        using (SqlConnection sqlConn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
        {
          SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
          int count = 0;

          sqlConn.Open();
          using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
          {
            while (sqlReader.Read())
            {
              // Rows before pageStart are still read from the reader, only not turned into
              // entities.
              if ((criteria.PageSize == 0) || (pageStart == -1) || (count >= pageStart))
              {
                // Each row also runs the load-direction components inside
                // LoadEntityFromDataReader, while the switch directive created above is still in
                // effect.
                Entity entity = EntityFactory();
                LoadEntityFromDataReader(sqlReader, entity);
                entities.Add(entity);
              }

              ++count;
              // count has already been incremented, so the break fires right after row pageEnd has
              // been taken.
              if ((criteria.PageSize > 0) && (count > pageEnd))
                break;
            }
          }
        }
      }
      catch (Exception e)
      {
        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }
        string msg = "No Impersonation Context for Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.Search()", msg);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Search()", null, this, eException);
        throw eException;
      }
      finally
      {
        // Impersonation ends here on every path out of the query.
        if (context != null)
          context.Revert();
        // Disposed here on every outcome of the try block.
        switchDirective.Dispose();
      }

      return entities;
    }

    /// <include file="Doc.xml" path="Docs/GetAll/*" />
    public ArrayList GetAll()
    {
      // No search property or value: the criteria select every row.
      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
      return Search(criteria);
    }

    /// <include file="Doc.xml" path="Docs/GetAll/*" />
    public ArrayList GetAll(string orderProperty)
    {
      // Same unfiltered select, ordered by the property.
      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, null, null, orderProperty);
      return Search(criteria);
    }

    /// <include file="Doc.xml" path="Docs/GetAll/*" />
    public DataSet GetAll(string[] properties)
    {
      // Column-only variant; rows stay as DataSet rows instead of entities.
      return GetDataSet(properties);
    }

    /// <include file="Doc.xml" path="Docs/GetAll/*" />
    public virtual DataSet GetAll(string[] properties, string orderProperty)
    {
      return GetDataSet(properties, null, null, orderProperty);
    }

    /// <include file="Doc.xml" path="Docs/GetNewExternalEntityIds/*" />
    public DataSet GetNewExternalEntityIds()
    {
      // Finds values in the first table's join column with no counterpart in the second table's
      // join column, i.e. rows present only on the first side. Example: join fields [ExtId, ExtId]
      // on tables Ext and Local give "select ExtId from [Ext] where ExtId NOT IN (select ExtId
      // from [Local])", with the result column renamed Id. Needs _joinFields from a successful
      // SetJoinFields; fewer than two tables returns null.
      if (_tablesToMap.Count < 2) return null;
      DBTable table1 = _tablesToMap[0] as DBTable;
      DBTable table2 = _tablesToMap[1] as DBTable;

      string query = string.Format("select {0} from [{1}] where {0} NOT IN ",
      _joinFields[0], table1.Name);
      query += string.Format("(select {0} from [{1}])",
      _joinFields[1], table2.Name);
      // PerformQuery renames result columns by position, so this single name labels the one
      // selected column.
      string[] properties = new string[] {"Id"};
      return PerformQuery(query, properties);
    }

    /// <include file="Doc.xml" path="Docs/GetDeletedExternalEntities/*" />
    public DataSet GetDeletedExternalEntities()
    {
      // Reverse direction: rows of the second table whose join value no longer appears in the
      // first, selected with two further fixed columns and renamed Id plus those two names by
      // position.
      if (_tablesToMap.Count < 2) return null;
      DBTable table1 = _tablesToMap[0] as DBTable;
      DBTable table2 = _tablesToMap[1] as DBTable;
      // Only a buildable second table is accepted; anything else throws before a query is built.
      if (!table2.IsBuildable())
      {
        throw new Exception("Unable to process deleted external entities.  There is likely something wrong with the Entity Map.");
      }

      string query = string.Format("select {0}, GarlavexId, GlobalId from [{1}] where {0} NOT IN ",
        _joinFields[1], table2.Name);
      query += string.Format("(select {0} from [{1}])",
        _joinFields[0], table1.Name);
      string[] properties = new string[] {"Id", "GarlavexId", "GlobalId"};
      return PerformQuery(query, properties);
    }

    /// <include file="Doc.xml" path="Docs/LoadByName/*" />
    public virtual Entity LoadByName(string name)
    {
      // Returns the first entity whose Name property equals the value, or null. No order property
      // is given, so with several matches the first is whatever row the database returns first.
      if (name == null) throw new ArgumentNullException("name");

      ArrayList al =  Search("Name", name);
      if (al.Count > 0)
      {
        Entity entity = (Entity) al[0];
        return entity;
      }
      else
        return null;
    }

    /// <include file="Doc.xml" path="Docs/GetDataSet/*" />
    public virtual DataSet GetDataSet(string[] properties)
    {
      // These overloads funnel into the criteria form; a null search property and value mean no
      // filter.
      return GetDataSet(properties, null, null, null);
    }

    /// <include file="Doc.xml" path="Docs/GetDataSet/*" />
    public virtual DataSet GetDataSet(string[] properties, string orderProperty)
    {
      return GetDataSet(properties, null, null, orderProperty);
    }

    /// <include file="Doc.xml" path="Docs/GetDataSet/*" />
    public virtual DataSet GetDataSet(string[] properties,
      string searchProperty, object searchValue,
      string orderProperty)
    {
      if (properties == null) throw new ArgumentNullException("properties");

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this,
        searchProperty, searchValue, orderProperty);
      return GetDataSet(properties, criteria);
    }

    /// <include file="Doc.xml" path="Docs/GetDataSet/*" />
    public virtual DataSet GetDataSet(string[] properties,
      DBEntityMapCriteria criteria)
    {
      if (properties == null) throw new ArgumentNullException("properties");
      if (criteria == null) throw new ArgumentNullException("criteria");

      // The select lists exactly these properties in this order, which PerformQuery relies on when
      // it renames columns.
      string query = criteria.BuildSelectStatement(properties);
      return PerformQuery(query, properties, criteria);
    }

    /// <include file="Doc.xml" path="Docs/PerformQuery/*" />
    public virtual DataSet PerformQuery(string query)
    {
      return PerformQuery(query, null);
    }

    /// <include file="Doc.xml" path="Docs/PerformQuery/*" />
    public virtual DataSet PerformQuery(string query, string[] properties)
    {
      return PerformQuery(query, properties, null);
    }

    /// <include file="Doc.xml" path="Docs/PerformQuery/*" />
    public virtual DataSet PerformQuery(string query, string[] properties, DBEntityMapCriteria emc)
    {
      // Fills a new DataSet from arbitrary query text, under the same impersonation and
      // error-wrapping pattern. With criteria whose PageSize is not -1, the adapter skips
      // PageSize*PageNum records and keeps at most PageSize into a table named Inventory: PageSize
      // 25 and PageNum 3 skip 75 and keep up to 25. PageSize 0 keeps everything, since ADO.NET
      // treats a zero maximum as no limit and the start is then 0.
      if (query == null) throw new ArgumentNullException("query");

      DataSet ds = new DataSet();

      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No impersonation context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.PerformQuery()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.PerformQuery()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }

      try
      {
        using (SqlConnection conn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
        {
          SqlCommand cmd = new SqlCommand(query, conn);
          conn.Open();
          SqlDataAdapter dataAdapter = new SqlDataAdapter();
          dataAdapter.SelectCommand = cmd;
          // Here -1, not 0, is the marker for unpaged; the entity Search treats 0 as unpaged
          // instead.
          if (emc != null && emc.PageSize != -1)
            dataAdapter.Fill(ds, emc.PageSize*emc.PageNum, emc.PageSize, "Inventory");
          else
            dataAdapter.Fill(ds);

          if (properties != null)
          {
            // Columns are renamed by position in the first result table, so properties[i] has to
            // describe the i-th selected column; more names than columns throws inside the try and
            // is wrapped.
            for (int i=0; i < properties.Length; ++i)
              ds.Tables[0].Columns[i].ColumnName = properties[i];
          }
        }
      }
      catch (Exception e)
      {
        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }
        string msg = "Failed for Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.PerformQuery()", msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.PerformQuery()", null, this, eException);
        throw eException;              
      }
      finally
      {
        // Impersonation ends here whether or not the fill succeeded.
        if (context != null)
          context.Revert();
      }

      return ds;
    }

    /// <summary>
    /// Resets the per-field scratch value used during saves. Save calls it before copying the
    /// entity in and again in its finally, so a value staged for one entity is never picked up by
    /// the next save.
    /// </summary>
    protected void ClearPropertyMapStorage()
    {
      if (_propMaps == null)
        return;

      foreach (DBPropertyMap propMap in _propMaps)
      {
        if (propMap.Field != null)
          propMap.Field.FieldStorage = null;
      }
    }

    /// <summary>
    /// Stages the entity's property values into each DBField's FieldStorage for the insert and
    /// update builders. Only property-to-field maps take part, and identity and constant columns
    /// are skipped. A null property value is stored as null, which later leaves that column out of
    /// the statement.
    /// </summary>
    protected void SaveEntityToFieldStorage(Entity entity)
    {
      if (entity == null) throw new ArgumentNullException("entity");

      if (_propMaps == null)
        return;

      foreach (DBPropertyMap propMap in _propMaps)
      {
        if ((propMap.Field != null) &&
            propMap.IsPropertyToField() &&
            !propMap.Field.IsIdentity() &&
            !propMap.Field.IsConstant())
        {
          object propertyValue = GetPropValue(entity, propMap.PropertyName, propMap.NestedObj);
          // Enum values are stored as their number, so an enum member with value 2 is stored as 2;
          // the unboxing cast needs an int-based enum.
          if ((propertyValue != null) && (propertyValue.GetType().BaseType == typeof(System.Enum)))
          {
            propertyValue = (int) propertyValue;
          }
          propMap.Field.FieldStorage = propertyValue;
        }
      }
    }

    /// <summary>
    /// Overwrites staged values for every writable entry of the property, so statements built after
    /// a key is read back use the new key. SetKeyPropValue relies on this.
    /// </summary>
    protected void UpdateFieldStorage(
                string propertyName, object propValue)
    {
      if (propertyName == null) throw new ArgumentNullException("propertyName");

      if (_propMaps != null)
      {
        foreach (DBPropertyMap propMap in _propMaps)
        {
          if ((propMap != null) && (propMap.PropertyName == propertyName) 
               && propMap.IsFieldWriteProperty() && (propMap.Field != null))
          {
            propMap.Field.FieldStorage = propValue; 
          }
        }
      }
    }

    /// <summary>
    /// Builds the INSERT for one table from its staged values: columns mapped to this table that
    /// are writable, not identity, not constant and have a non-null value, each cleaned and quoted
    /// when the column needs quotes. The second statement returns the affected row count and, for
    /// keyed tables, the new identity for Save to read back. query stays null when no column
    /// qualifies.
    /// </summary>
    protected void CreateInsertQuery(Entity entity, 
          DBTable dbTable, out string query)
    {
      if (entity == null) throw new ArgumentNullException("entity");

      query = null;
      string columns = null, values = null;

      // Columns are listed in _propMaps order; a property staged as null is simply absent.
      foreach (DBPropertyMap propMap in _propMaps)
      {
        if ((propMap.Field != null) && (dbTable == propMap.Table)
              && propMap.IsFieldWriteProperty()
              && !propMap.Field.IsIdentity()
              && !propMap.Field.IsConstant())
        {
          object fieldValue = propMap.Field.FieldStorage;

          if (fieldValue != null)
          {
            string columnName = propMap.Field.Name;
            string fieldString = DBStringField.Clean(fieldValue.ToString(), propMap.Field);
            string value;
            if (propMap.Field.QuotesNeeded())
              value = SingleQuote + fieldString + SingleQuote;
            else
              value = fieldString;

            string separator = CommaSeparator;
            // The first column opens both lists with no separator; later ones are prefixed with a
            // comma.
            if (columns == null)
            {
              columns = "";
              values = "";
              separator = "";
            }

            columns = columns + separator + "[" + columnName + "]";
            values = values + separator + value;
          }
        }
      }

      // Example: table Customer with key Id and staged Name Acme and Age 5 gives "INSERT INTO
      // [Customer] ([Name],[Age]) VALUES ('Acme',5); Select @@RowCount, CAST(@@Identity as Int) as
      // Id".
      if (columns != null)
      {
        /* following will test for purpose of Identity field - if there is one */
        if (dbTable.Key != null)
        {
          query = "INSERT INTO [" + dbTable.Name + "] (" + columns +
              ") VALUES (" + values + "); Select @@RowCount, CAST(@@Identity as Int) as " + dbTable.Key.Name;
        }
        else
        {
          // Without a key there is no identity to return, so the second column is null and Save
          // leaves the entity's key alone.
          query = "INSERT INTO [" + dbTable.Name + "] (" + columns +
              ") VALUES (" + values + "); Select @@RowCount, null";
        }
      }
    }

    /// <summary>
    /// Builds the UPDATE for one table from the staged values of dirty properties only. A property
    /// named Updated gets the server's GetDate() except during entity sync, where the staged value
    /// is written. A dirty property staged as null adds nothing, so the statement never sets a
    /// column to NULL. query stays null when nothing qualifies, which Save turns into an exception.
    /// </summary>
    protected void CreateUpdateQuery(Entity entity, bool isEntitySync,
          DBTable dbTable, int keyValue, out string query)
    {
      if (entity == null) throw new ArgumentNullException("entity");

      query = null;
      string columns = null;

      foreach (DBPropertyMap propMap in _propMaps)
      {
        if ((propMap.Field != null) && (dbTable == propMap.Table)
              && propMap.IsFieldWriteProperty()
              && entity.IsPropDirty(propMap.PropertyName) 
              && !propMap.Field.IsIdentity()
              && !propMap.Field.IsConstant())
        {
          object fieldValue = null;
          string columnValue = null;
          // During entity sync the timestamp carried by the incoming entity is written instead of
          // the current server time.
          if ((propMap.PropertyName == "Updated") && !isEntitySync)
          {
            columnValue = propMap.Field.Name + "=GetDate()";
          }
          else
          {
            fieldValue = propMap.Field.FieldStorage;
            if (fieldValue != null)
            {
              string fieldString = DBStringField.Clean(fieldValue.ToString(), propMap.Field);
              columnValue = "[" + propMap.Field.Name + "]=";
              if (propMap.Field.QuotesNeeded())
                columnValue += SingleQuote + fieldString + SingleQuote;
              else
                columnValue += fieldString;
            }
          }

          if (columnValue != null)
          {
            string separator = CommaSeparator;
            if (columns == null)
            {
              columns = "";
              separator = "";
            }
            columns = columns + separator + columnValue;
          }
        }
      }

      if (columns != null)
      {
        // Example: key 7 with dirty Name Acme and Updated mapped to a column of the same name
        // gives "UPDATE [Customer] SET [Name]='Acme',Updated=GetDate() WHERE Id=7; Select
        // @@RowCount, null"; the null second column tells Save there is no new key.
        query = string.Format("UPDATE [{0}] SET {1} WHERE {2}={3}; Select @@RowCount, null",
                              dbTable.Name, columns, dbTable.Key.Name, keyValue.ToString());
      }
    }

    /// <summary>
    /// Confirms that every mapped table holds exactly one row for the entity, throwing otherwise.
    /// Buildable tables are matched on the fixed id column using its staged FieldStorage value, so
    /// the check depends on what is staged at call time; other tables are matched on their key from
    /// GetTableKeyValue, which gives 0 when the entity's key is not in the table, and key 0 then
    /// counts zero rows and throws.
    /// </summary>
    public void ValidateSingleDatabaseEntityRow(Entity entity)
    {
      if (entity == null) throw new ArgumentNullException("entity");

      if (_tablesToMap == null)
        return;

      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No impersonation context for Entity";
          DatabaseException eException = new DatabaseException(
                 "DBEntityMapper.ValidateSingleDatabaseEntityRow()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.ValidateSingleDatabaseEntityRow()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }

      // The connection is opened only for GetTableKeyValue; the counts run through
      // DBRowCountQuery.
      SqlConnection sqlConn = new SqlConnection();
      sqlConn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
      try  
      { 
        sqlConn.Open();

        foreach (DBTable dbTable in _tablesToMap)
        {
          if (dbTable == null)
          {
            string msg = string.Format("dbTable is NULL within Table Map!");
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Save()", "{NullDBTable}", this, msg);
            continue;
          }

          string tableName = dbTable.Name;

          string whereClause = "[NoWhereClause]";
          if (dbTable.IsBuildable())
          {
            DBPropertyMap localMap = FindPropertyMap(dbTable, "GarlavexId");
            if (localMap != null)
            {
              DBField field = localMap.Field;
              if (field != null)
              {
                string strFieldName = ((field.Name == null) || (field.Name.Length < 1)) ? 
                   "[NoFieldName]" : field.Name;
                int nFieldValue = MiscUtils.ConvertInteger(field.FieldStorage);
                whereClause = string.Format(" WHERE {0}={1}", strFieldName, nFieldValue);
              }
            }
          }
          else
          {
            int keyValue = GetTableKeyValue(sqlConn, null, dbTable, entity);
            whereClause = string.Format(" WHERE {0}={1}", dbTable.Key.Name, keyValue);
          }

          using (DBRowCountQuery rowCount = new DBRowCountQuery())
          {
            int actualRowCount = rowCount.GetRowCount(tableName, whereClause);
            // Zero rows and duplicate rows are both reported.
            if (actualRowCount != 1)
            {
              string entityName = ((entity == null) || (entity.EntityName.Length < 1)) ?
                              "{NoEntity}" : entity.EntityName;
              string entityId = ((entity == null) || (entity.Id == null)) ?
                              "{NoId}" : entity.Id.Label;
              string msg = string.Format(
                "Row Count {0} in Table {1} for WhereClause of {2} incorrect for Entity {3} with Id={4}!",
                              actualRowCount, tableName, whereClause, entityName, entityId);
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.ValidateSingleDatabaseEntity()",
                                      "{WrongRowCount}", this, msg);
              throw new Exception(msg);
            }
          }
        }
      }
      catch (Exception e)
      {
        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }

        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.ValidateSingleDatabaseEntity()", null, this, e);
        throw e;
      }
      finally
      {
        if (sqlConn != null)
        {
          sqlConn.Close();
          sqlConn = null;
        }
        if (context != null)
          context.Revert();
      }
    }

    /// <include file="Doc.xml" path="Docs/Save/*" />
    public virtual void Save(Entity entity)
    {
      // Ordinary save, so an Updated property is stamped with server time.
      Save(entity, false);
    }

    /// <include file="Doc.xml" path="Docs/Save/*" />
    public virtual void Save(Entity entity, bool isEntitySync)
    {
      // Writes the entity to every mapped table, then saves its associations. Values are staged
      // into field storage, save components add theirs, then for each table an INSERT is chosen
      // when GetTableKeyValue finds no existing row and an UPDATE otherwise, exactly one affected
      // row is required, and finally a missing global id is assigned. With more than one table all
      // of this runs in one transaction, so a failure on the second table undoes the first.
      if (entity == null) throw new ArgumentNullException("entity");

      if (_tablesToMap == null)
      {
        string msg = string.Format("_tablesToMap is NULL!");
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Save()", "{NullTablesToMap}", this, msg);
        return;
      }

      // The Export directive is created for the whole save and disposed in finally; isEntitySync
      // is passed along with it.
      SwitchDirective switchDirective = new SwitchDirective(this, ExecuteDirectives.Export, isEntitySync);

      string query = null;
      SqlTransaction sqlTran = null;
      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No security context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.Save()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Save()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }
      try
      {
        // Storage is cleared first so nothing staged by an earlier save survives; components run
        // after the plain copy so their values are in place before any statement is built.
        ClearPropertyMapStorage();
        SaveEntityToFieldStorage(entity);
        SaveComponentFields(entity);

        using (SqlConnection sqlConn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
        {
          sqlConn.Open();

          // A single table gets no transaction because only one statement writes its row.
          if (_tablesToMap.Count > 1)
          {
            sqlTran = sqlConn.BeginTransaction();
          }

          foreach (DBTable dbTable in _tablesToMap)
          {
            if (dbTable == null)
            {
              string msg = string.Format("dbTable is NULL within Table Map!");
              Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Save()", "{NullDBTable}", this, msg);
              continue;
            }

            // 0 means insert: either the entity's key is 0 or no row with that key exists.
            // Example: an entity with key 7 whose row was deleted is inserted again and receives a
            // new identity.
            int keyValue = GetTableKeyValue(sqlConn, sqlTran, dbTable, entity);

            if (keyValue == 0)
              CreateInsertQuery(entity, dbTable, out query);
            else
              CreateUpdateQuery(entity, isEntitySync, dbTable, keyValue, out query);

            if (query == null)
            {
              string entityName = (entity.EntityName.Length < 1) ? "{NoEntity}" : entity.EntityName;
              string entityId = (entity.Id == null) ? "{NoId}" : entity.Id.Label;
              string msg = string.Format("No Query for Entity {0} with Id={1}!", 
                                         entityName, entityId);
              throw new Exception(msg);
            }

            SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
            if (sqlTran != null)
              sqlCmd.Transaction = sqlTran;

            int nRows = 0;
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
              // The second column is the new identity after an insert and null after an update, so
              // only inserts change the key.
              if (sqlReader.Read())
              {
                nRows = sqlReader.GetInt32(0);
                if ((nRows == 1) && (sqlReader.IsDBNull(1) == false))
                {
                  keyValue = sqlReader.GetInt32(1);
                  // The new key goes into both the entity and field storage, so later statements
                  // of this save see it.
                  SetKeyPropValue(dbTable, entity, keyValue);
                }
              }
              sqlReader.Close();
            }

            // Anything other than one row aborts and rolls back the transaction.
            if (nRows != 1)
            {
              throw new Exception("EntityMapper - Save should affect one and only one row.  nRows=" + nRows);
            }
          }

          // Runs on the same connection and transaction, so a new global id commits or rolls back
          // with the rows.
          UpdateGlobalId(entity, sqlConn, sqlTran);

          if (sqlTran != null)
          {
            sqlTran.Commit();
            // Nulling the committed transaction keeps the catch block from rolling it back if
            // anything after this point throws.
            sqlTran = null;
          }
        }
      }
      catch (Exception e)
      {
        // A transaction whose connection is already gone cannot be rolled back, so that case is
        // skipped.
        if ((sqlTran != null) && (sqlTran.Connection != null))
          sqlTran.Rollback();
        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }
        string msg = "Failed for Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.Save()", msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Save()", null, this, eException);
        throw eException;              
      }
      finally
      {
        if (context != null)
          context.Revert();
        switchDirective.Dispose();
        // Staged values are cleared even after a failure.
        ClearPropertyMapStorage();
      }

      // Associations are saved after the entity's own transaction has committed, in separate
      // database calls, so a failing child does not undo the parent's rows.
      entity.SaveAssociations();
    }

    /// <summary>
    /// Builds a single-table DELETE by key, e.g. "DELETE FROM [Customer] WHERE Id=7". When the key
    /// value cannot be read GetKeyPropValue returns 0, and the statement targets key 0.
    /// </summary>
    protected void CreateDeleteQuery(Entity entity, DBTable dbTable, 
      out string delQuery)
    {
      if (entity == null) throw new ArgumentNullException("entity");
      if (dbTable == null) throw new ArgumentNullException("dbTable");

      delQuery = null;
      string tableName = dbTable.Name;

      string keyName = dbTable.Key.Name;
      int keyValue = GetKeyPropValue(dbTable, entity);
      if ((keyName != null) && (keyName.Length > 0))
      {
        delQuery = "DELETE FROM [" + tableName + "] WHERE " + keyName + "=" + keyValue.ToString();
      }
    }

    /// <include file="Doc.xml" path="Docs/DeleteEntity/*" />
    public virtual void DeleteEntity(Entity entity, bool fMarkDeletedEntity)
    {
      // Deletes association rows first in their own batch, then all mapped tables in one batch
      // joined by semicolons, run in a single transaction by PerformNonQuery. The entity is marked
      // deleted only after the batch succeeds. When no table yields a statement the null query
      // makes PerformNonQuery throw, and that arrives wrapped as a DatabaseException.
      if (entity == null) throw new ArgumentNullException("entity");

      // Runs outside the try block, so its failures reach the caller with the message from
      // PerformNonQuery rather than this method's.
      DeleteAssociations(entity, fMarkDeletedEntity);

      string query = null;
      try
      {
        foreach (DBTable dbTable in _tablesToMap)
        {
          if ((dbTable == null) || (dbTable.Name == null) || (dbTable.Name.Length == 0))
            continue;

          string delQuery;
          CreateDeleteQuery(entity, dbTable, out delQuery);
          if (delQuery != null)
          {
            string separator = ";";
            if (query == null)
            {
              query = "";
              separator = "";
            }
            // Example with two tables: "DELETE FROM [A] WHERE Id=7;DELETE FROM [B] WHERE Id=3".
            query = query + separator + delQuery;
          }
        }

        PerformNonQuery(query);
        if (fMarkDeletedEntity)
          entity.MarkDeleted();
      }
      catch (Exception e)
      {
        string msg = "Failed for Delete Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.DeleteEntity()",
                                                            msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.DeleteEntity()", null, this, eException);
        throw eException;              
      }
    }

    /// <include file="Doc.xml" path="Docs/DeleteEntities/*" />
    public void DeleteEntities(string searchProperty, object searchValue)
    {
      // Loads every matching entity in full and lets each one delete itself through its own
      // Delete, instead of issuing one bulk statement.
      if (searchProperty == null) throw new ArgumentNullException("searchProperty");

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, searchProperty, searchValue);
      ArrayList entities = Search(criteria);
      if (entities != null)
      {
        foreach (Entity entity in entities)
        {
          entity.Delete();
        }
      }
    }

    /// <include file="Doc.xml" path="Docs/DeleteTableRows/*" />
    public virtual void DeleteTableRows()
    {
      // Empties every mapped table with one batch of unconditional DELETE statements run in a
      // single transaction, so either all tables are emptied or none.
      string query = null;
      try
      {
        foreach (DBTable dbTable in _tablesToMap)
        {

          if ((dbTable == null) || (dbTable.Name == null) || (dbTable.Name.Length == 0))
            continue;

          string delQuery;
          delQuery = "DELETE FROM [" + dbTable.Name + "]";
          if (delQuery != null)
          {
            string separator = ";";
            if (query == null)
            {
              query = "";
              separator = "";
            }
            query = query + separator + delQuery;
          }
        }

        PerformNonQuery(query);
      }
      catch (Exception e)
      {
        string msg = "Failed for Delete Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.DeleteTableRows()",
                                                            msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.DeleteTableRows()", null, this, eException);
        throw eException;              
      }
    }

    /// <include file="Doc.xml" path="Docs/PerformNonQuery/*" />
    public virtual void PerformNonQuery(string query)
    {
      // Executes a statement or batch inside a transaction it always opens itself, committing on
      // success and rolling back on any failure, so a multi-statement batch applies completely or
      // not at all.
      if (query == null) throw new ArgumentNullException("query");

      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No security context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.PerformNonQuery()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.PerformNonQuery()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }

      SqlTransaction sqlTran = null;
      try
      {
        using (SqlConnection sqlConn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
        {
          sqlConn.Open();
          sqlTran = sqlConn.BeginTransaction();
          SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
          if (sqlTran != null)
            sqlCmd.Transaction = sqlTran;
          sqlCmd.ExecuteNonQuery();
          if (sqlTran != null)
            sqlTran.Commit();
          sqlConn.Close();
        }
      }
      catch (Exception e)
      {
        if ((sqlTran != null) && (sqlTran.Connection != null))
          sqlTran.Rollback();

        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }
        string msg = "Failed for Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.ExecuteNonQuery()", msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.ExecuteNonQuery()", null, this, eException);
        throw eException;              
      }
      finally
      {
        if (context != null)
          context.Revert();
      }
    }

    /// <summary>
    /// Called on the child mapper: appends a DELETE against the table of this mapper's id map,
    /// matching two columns, and ends it with a semicolon so calls accumulate into one batch in
    /// query. Example: (ProductId, 5, OrderId, 42) on a mapper whose id table is OrderLine appends
    /// "DELETE FROM [OrderLine] WHERE ProductId=5 AND OrderId=42;".
    /// </summary>
    protected void DeleteAssociationQuery(string groupField, int groupId, 
      string customerField, int customerId, ref string query)
    {
      DBPropertyMap idMap = _entityIdMap;
      string currentQuery = "DELETE FROM [" + idMap.Table.Name + "] WHERE " +
        groupField + "=" + groupId.ToString() + " AND " +
        customerField + "=" + customerId.ToString() + ";";

      if (query == null)
        query = currentQuery;
      else
        query += currentQuery;
    }

    /// <include file="Doc.xml" path="Docs/DeleteAssociations/*" />
    public void DeleteAssociations(Entity entity, bool fMarkDeletedEntity)
    {
      // Collects delete statements for every list-valued association into one batch and runs it
      // once. For each child with a non-zero index, the child mapper adds a statement matching the
      // index property's column to the child's index and the id property's column to this entity's
      // lock value, so those property names must also be column names in the child table.
      // Single-entity associations produce no list and are skipped.
      if (entity == null) throw new ArgumentNullException("entity");

      if (_entityAssocMaps == null)
        return;

      string query = null;
      foreach (EntityAssociationMap assocMap in _entityAssocMaps)
      {
        object entityObj = entity.GetPropValue(assocMap.PropertyName);
        if (entityObj != null)
        {
          System.Collections.IList entityList = EntitySupport.GetEntitiesList(entityObj);
          if (entityList != null)
          {
            int groupId = assocMap.GetLockValue(entity); 
            foreach (Entity childEntity in entityList)
            {
              object oIndex = childEntity.GetPropValue(assocMap.IndexProperty);
              if (oIndex != null)
              {
                // Unconvertible or zero index values give 0 and are skipped.
                int customerId = MiscUtils.ConvertInteger(oIndex, 0);
                if (customerId != 0)
                {
                  assocMap.EntityMapper.DeleteAssociationQuery(assocMap.IndexProperty,
                    customerId, assocMap.IdProperty, groupId, ref query);
                  if (fMarkDeletedEntity)
                    childEntity.MarkDeleted();
                }
              }
            }
          }
        }
      }

      // The batch is logged before it runs.
      if (query != null)
      {
        string msg = string.Format("Delete Association Query: {0}...", query);
        Logger.Log(Logger.Logs.DB, "DBEntityMapper.DeleteAssociations()", null, this, msg);

        PerformNonQuery(query);
      }
      else
      {
        string msg = string.Format("Delete Association Null Query!");
        Logger.Log(Logger.Logs.DB, "DBEntityMapper.DeleteAssociations()", null, this, msg);
      }
    }

    /*
     * If a last sync date/time is not supplied, that means its a First Time Data Transfer, so
     * we want to retrieve all the records.  Otherwise, we get the records that have changed since
     * the supplied time.
     *
     * If there is even one entity that has never been synchronized with this site, the count of wrong entities
     * will be non zero and the Entity Sync should be done with the type set to EntityFirstTimeSync for 
     * that entity type.  Otherwise, processing the entity would still work but the Data Transfer Service
     * requesting the entities will have no way of knowing which entities are actually new to it.
     */
    /// <include file="Doc.xml" path="Docs/IsDataSyncNeeded/*" />
    public virtual int IsDataSyncNeeded(out DateTime lastCentralSyncDate)
    {
      // Runs the sync-needed procedure with no parameters and reads one row: the first column is
      // the count returned, the second the last central sync time, where DB null becomes the early
      // date. With no procedure configured or no row returned, the result is 0 and the date stays
      // NullDate. Example: a row (3, null) returns 3 with the early date.
      int nWrongEntities = 0;
      SqlConnection sqlConn = null;
      SqlDataReader sqlReader = null;
      lastCentralSyncDate = Timeline.NullDate;
      if (_isSyncNeededProc != null)
      {
        sqlConn = new SqlConnection();
        sqlConn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
        SqlCommand sqlCmd = new SqlCommand(_isSyncNeededProc, sqlConn);
        sqlCmd.CommandType = CommandType.StoredProcedure;

        ImpersonationContext context = null;
        if (GlobalRegistry.AppConnector.InteractiveLogon)
        {
          context = GlobalRegistry.AppConnector.ImpersonationContext;
          if (context == null)
          {
            string msg = "No security context for Query";
            DatabaseException eException = new DatabaseException("DBEntityMapper.IsDataSyncNeeded()", msg);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.IsDataSyncNeeded()", null, this, eException);
            throw eException;              
          }
          context.Impersonate();
        }
        try
        {
          sqlConn.Open();
          sqlReader = sqlCmd.ExecuteReader();
          // Only the first row is read.
          if (sqlReader.Read())
          {
            nWrongEntities = sqlReader.GetInt32(0);
            if (sqlReader.IsDBNull(1))
            {
              lastCentralSyncDate = Timeline.GetEarlyDate();
            }
            else
            {
              lastCentralSyncDate = sqlReader.GetDateTime(1);
            }
            if (Logger.IsLoggingEnabled(Logger.Logs.StoredProcs))
            {
              string strLastCentralSync = (lastCentralSyncDate == Timeline.NullDate) ? "{NullDate}" :
                  string.Format("{0:G}", lastCentralSyncDate);
              string msg = string.Format(
                "Sync Needed Procedure {0} returned {1} Entities and LastCentralSyncDate {2}.", 
                       _isSyncNeededProc, nWrongEntities, strLastCentralSync);
              Logger.Log(Logger.Logs.StoredProcs, 
                      "DBEntityMapper.IsDataSyncNeeded()", null, this, msg);
            }
          }
        }
        catch (Exception e)
        {
          SqlException sqlException = e as SqlException;
          if (sqlException != null)
          {
            if (sqlException.Number == 18456)  // SQL NT Login Failure
            {
              GlobalRegistry.AppConnector.ImpersonationContext = null;
              // This probably won't happen because we would become a failed Broker without an context
            }
          }
          string msg = "Failed for SQL Stored Procedure " + _isSyncNeededProc;
          DatabaseException eException = new DatabaseException("DBEntityMapper.IsDataSyncNeeded()", msg, e);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.IsDataSyncNeeded()", null, this, eException);
          throw eException;              
        }
        finally
        {
          // Reader and connection are closed before the impersonation is reverted.
          if (sqlReader != null)
            sqlReader.Close();
          if (sqlConn != null)
            sqlConn.Close();
          if (context != null)
            context.Revert();
        }
      }

      return nWrongEntities;
    }

    /// <include file="Doc.xml" path="Docs/BeginDataSync/*" />
    public virtual int BeginDataSync(DataSyncType synctype, DateTime sinceCentralDateTime)
    {
      // Starts a sync pass: clears the previous result and cursor, runs the entity sync procedure
      // with the sync type, the since-time (DB null for a full sync) and an output parameter for
      // the site's current time, and fills _syncDataSet with every row. Returns the row count, or
      // 0 without any query when no procedure is configured. The data set stays in memory after
      // the connection closes, for GetNextDataSyncEntity and EndDataSync.
      int nRowCount = 0;
      SqlConnection sqlConn = null;

      // The reset happens even when no procedure is configured, so a stale pass never carries
      // over.
      _syncDataSet = null;
      _iSyncDataSet = 0;
      if (_entitySyncProc != null)
      {
        ImpersonationContext context = null;
        if (GlobalRegistry.AppConnector.InteractiveLogon)
        {
          context = GlobalRegistry.AppConnector.ImpersonationContext;
          if (context == null)
          {
            string msg = "No security context for Query";
            DatabaseException eException = new DatabaseException("DBEntityMapper.BeginDataSync()", msg);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.BeginDataSync()", null, this, eException);
            throw eException;              
          }
          context.Impersonate();
        }
        sqlConn = new SqlConnection();
        sqlConn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
        SqlCommand sqlCmd = new SqlCommand(_entitySyncProc, sqlConn);
        sqlCmd.CommandType = CommandType.StoredProcedure;

        SqlParameter parm;
        parm = sqlCmd.Parameters.Add("@SyncType", SqlDbType.Int);
        parm.Value = synctype;

        parm = sqlCmd.Parameters.Add("@SinceCentralDateTime", SqlDbType.DateTime);
        // A full sync ignores the since-time entirely.
        if (synctype == DataSyncType.Full)
        {
          parm.Value = DBNull.Value;
        }
        else
        {
          parm.Value = sinceCentralDateTime;
        }

        parm = sqlCmd.Parameters.Add("@CurrentSiteDateTime", SqlDbType.DateTime);
        parm.Direction = ParameterDirection.Output;

        try
        {
          if (Logger.IsLoggingEnabled(Logger.Logs.StoredProcs))
          {
            string sDateTimeValue = (parm.Value == DBNull.Value) ? "{DBNull}" :
                                    (sinceCentralDateTime == Timeline.NullDate) ? "{NullDate}" :
                                    string.Format("{0:G}", sinceCentralDateTime);
            string msg = string.Format(
              "Entity Sync Procedure {0} with SyncType {1} and SinceCentralDateTime {2}.", 
                     _entitySyncProc, ((DataSyncType) synctype).ToString(), sDateTimeValue);
            Logger.Log(Logger.Logs.StoredProcs, 
                     "DBEntityMapper.BeginDataSync()", null, this, msg);
          }
          sqlConn.Open();

          int maxEntitiesPerBatch = GlobalRegistry.MachineConfig.MaxEntitiesPerSync;

          SqlDataAdapter sqlDa = new SqlDataAdapter();
          sqlDa.SelectCommand = sqlCmd;
          _syncDataSet = new DataSet();

          // Fill returns the number of rows added, which becomes the count returned to the caller.
          nRowCount = sqlDa.Fill(_syncDataSet);

          // The output parameter is read after Fill has consumed the results; the DateTime cast
          // throws if the procedure leaves it null, and that failure is wrapped like any other.
          _currentSiteSyncTime = (DateTime) sqlCmd.Parameters["@CurrentSiteDateTime"].Value;
          if (Logger.IsLoggingEnabled(Logger.Logs.StoredProcs))
          {
            string strLastSiteSync = (_currentSiteSyncTime == Timeline.NullDate) ? "{NullDate}" :
              string.Format("{0:G}", _currentSiteSyncTime);
            string msg = string.Format(
              "Entity Sync Procedure {0} returned {1} Entities with Current Site Time of {2}.", 
                     _entitySyncProc, nRowCount, strLastSiteSync);
            Logger.Log(Logger.Logs.StoredProcs, 
                       "DBEntityMapper.BeginDataSync()", null, this, msg);
          }
        }
        catch (Exception e)
        {
          SqlException sqlException = e as SqlException;
          if (sqlException != null)
          {
            if (sqlException.Number == 18456)  // SQL NT Login Failure
            {
              GlobalRegistry.AppConnector.ImpersonationContext = null;
              // This probably won't happen because we would become a failed Broker without an context
            }
          }
          string msg = "Failed for SQL Parameter " + ((parm == null) ? "{NullSqlParameter}" :
                                                     parm.ToString());
          DatabaseException eException = new DatabaseException("DBEntityMapper.BeginDataSync()", msg, e);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.BeginDataSync()", null, this, eException);
          throw eException;              
        }
        finally
        {
          if (sqlConn != null)
          {
            sqlConn.Close();
            sqlConn = null;
          }
          if (context != null)
            context.Revert();
        }
      }

      return nRowCount;
    }

    /// <include file="Doc.xml" path="Docs/GetNextDataSyncEntity/*" />
    public virtual Entity GetNextDataSyncEntity()
    {
      // Cursor over the rows of the last BeginDataSync: each call takes the next row, reads its id
      // from the column named like the id map's property, and loads a fresh entity by that id with
      // a separate query. Returns null after the last row or when no pass has started. Example:
      // three rows give three entities, then null.
      Entity entity = null;

      DataRow dataRow = null;
      if ((_syncDataSet != null) && (_syncDataSet.Tables.Count > 0) &&
          (_iSyncDataSet < _syncDataSet.Tables[0].Rows.Count))
      {
        dataRow = _syncDataSet.Tables[0].Rows[_iSyncDataSet++];
        entity = EntityFactory();

        // The id column must hold an int, since it is unboxed directly.
        entity.Load(new BusinessId((int) dataRow[_entityIdMap.PropertyName]));
      }

      return entity;
    }

    /// <include file="Doc.xml" path="Docs/EndDataSync/*" />
    public virtual void EndDataSync(string entitySyncName, DateTime centralDateTime)
    {
      // Closes a sync pass by recording the entity name, the site time captured by BeginDataSync
      // and the caller's central time through the update procedure, which must affect exactly one
      // row. Nothing is written unless BeginDataSync filled a data set, and the data set is
      // dropped before the call, so after a failed update a second EndDataSync does nothing until
      // a new pass begins.
      if (entitySyncName == null) throw new ArgumentNullException("entitySyncName");

      int nRows = 0;
      _iSyncDataSet = 0;
      if (_syncDataSet != null)
      {
        _syncDataSet = null;
        ImpersonationContext context = null;
        if (GlobalRegistry.AppConnector.InteractiveLogon)
        {
          context = GlobalRegistry.AppConnector.ImpersonationContext;
          if (context == null)
          {
            string msg = "No security context for Query";
            DatabaseException eException = new DatabaseException("DBEntityMapper.EndDataSync()", msg);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.EndDataSync()", null, this, eException);
            throw eException;              
          }
          context.Impersonate();
        }

        SqlConnection sqlConn = new SqlConnection();
        sqlConn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
        SqlCommand sqlCmd = new SqlCommand(_updateDataSyncTimeProp, sqlConn);
        sqlCmd.CommandType = CommandType.StoredProcedure;

        SqlParameter parm;
        parm = sqlCmd.Parameters.Add("@EntityType", SqlDbType.VarChar, 50);
        parm.Value = entitySyncName;

        parm = sqlCmd.Parameters.Add("@SiteDateTime", SqlDbType.DateTime);
        parm.Value = _currentSiteSyncTime;

        parm = sqlCmd.Parameters.Add("@CentralDateTime", SqlDbType.DateTime);
        parm.Value = centralDateTime;

        try
        {
          if (Logger.IsLoggingEnabled(Logger.Logs.StoredProcs))
          {
            string strCurSiteSync = (_currentSiteSyncTime == Timeline.NullDate) ? "{NullDate}" :
              string.Format("{0:G}", _currentSiteSyncTime);
            string strCentSync = (centralDateTime == Timeline.NullDate) ? "{NullDate}" :
              string.Format("{0:G}", centralDateTime);
            string msg = string.Format(
              "Update Sync Procedure {0} with SyncType {1} SiteDateTime {2} CentralDateTime {3}.",
                      _entitySyncProc, entitySyncName, strCurSiteSync, strCentSync);
            Logger.Log(Logger.Logs.StoredProcs, 
                       "DBEntityMapper.EndDataSync()", null, this, msg);
          }
          sqlConn.Open();
          nRows = sqlCmd.ExecuteNonQuery();
          if (nRows != 1)
          {
            throw new Exception("DBEntityMapper - Error updating the DataSync site time");
          }
        }
        catch (Exception e)
        {
          SqlException sqlException = e as SqlException;
          if (sqlException != null)
          {
            if (sqlException.Number == 18456)  // SQL NT Login Failure
            {
              GlobalRegistry.AppConnector.ImpersonationContext = null;
              // This probably won't happen because we would become a failed Broker without an context
            }
          }
          string msg = "Failed for SQL Parameter " + ((parm == null) ? "{NullSqlParameter}" :
                                                     parm.ToString());
          DatabaseException eException = new DatabaseException("DBEntityMapper.EndDataSync()", msg, e);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.EndDataSync()", null, this, eException);
          throw eException;              
        }
        finally
        {
          if (sqlConn != null)
            sqlConn.Close();
          if (context != null)
            context.Revert();
        }
      }
    }

    /// <summary>
    /// Static; deletes every row of the two tables named in the statements below through a separate
    /// DBQuery, independent of any mapper state.
    /// </summary>
    public static void ResetEntitySyncStatus()
    {
      DBQuery dbQuery = new DBQuery();
      string query = "Delete from garlavex_entitysyncstatus";
      dbQuery.ExecuteSqlCommand(query);
      query = "Delete from garlavex_brokeroperation";
      dbQuery.ExecuteSqlCommand(query);
      dbQuery.Close();
    }

    /// <summary>
    /// Builds the property map list directly instead of from a definition, replacing any existing
    /// list; the first argument becomes _entityIdMap, so the id map goes first. Example:
    /// CreatePropertyMap(idMap, nameMap) makes idMap the id.
    /// </summary>
    protected void CreatePropertyMap(params DBPropertyMap[] propertyMaps)
    {
      if (propertyMaps == null) throw new ArgumentNullException("propertyMaps");

      _propMaps = new ArrayList();
      bool fHaveId = false;
      foreach (DBPropertyMap propMap in propertyMaps)
      { 
        // Entries, including null ones, are added as given.
        _propMaps.Add(propMap);
        if (!fHaveId)
        {
          _entityIdMap = propMap;
          fHaveId = true;
        }
      }
    }
    #endregion    // DB Public Functions

    #region Find
    /// <summary>
    /// Finds the entry holding this exact DBField object; reference equality, first match wins,
    /// null when none.
    /// </summary>
    public DBPropertyMap FindPropertyMap(DBField dbField)
    {
      if (dbField == null) throw new ArgumentNullException("dbField");

      if (_propMaps != null)
      {
        foreach (DBPropertyMap propMap in _propMaps)
        {
          if ((propMap != null) && (propMap.Field == dbField))
          {
            return propMap;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Lookup by "alias.field": the alias is matched against each entry's table alias and the field
    /// against its column name, so "c.Id" finds the Id column of the table aliased c. An
    /// unsplittable name logs and returns null.
    /// </summary>
    public DBPropertyMap FindPropertyMap(string namespaceFieldName)
    {
      if (namespaceFieldName == null) throw new ArgumentNullException("namespaceFieldName");

      DBPropertyMap propertyMap = null;
      string tableAlias, fieldName;
      if (!SplitNamespaceField(namespaceFieldName, out tableAlias, out fieldName))
      {
        string msg = string.Format("Namespace Field Name {0} could not be split properly!",
                                   namespaceFieldName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindPropertyMap()", null, this, msg);
        return null;
      }

      if (_propMaps != null)
      {
        foreach (DBPropertyMap propMap in _propMaps)
        {
          if ((propMap != null) && (propMap.Table != null) && (propMap.Table.Alias == tableAlias) &&
              (propMap.Field != null) && (propMap.Field.Name == fieldName))
          {
            propertyMap = propMap;
            break;
          }
        }
      }

      return propertyMap;
    }

    /// <summary>
    /// Lookup by table object and column name, used to find the property that carries a table's
    /// key.
    /// </summary>
    public DBPropertyMap FindPropertyMap(DBTable dbTable, string keyName)
    {
      if (dbTable == null) throw new ArgumentNullException("dbTable");
      if (keyName == null) throw new ArgumentNullException("keyName");

      if (_propMaps == null)
      {
        string msg = string.Format("Table, Property Maps, or Key Name is NULL!");
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.FindPropertyMap()", null, this, msg);
        return null;
      }

      DBPropertyMap propMap = null;
      foreach (DBPropertyMap tpm in _propMaps)
      {
        if ((tpm != null) && (dbTable == tpm.Table) && (tpm.Field.Name == keyName))
        {
          propMap = tpm;
          break;
        }
      }

      return propMap;
    }
    #endregion    // Find

    #region Private Properties
    /// <summary>
    /// A table without a key cannot be read or written by key, so callers log and fall back to key
    /// 0 or skip setting the key.
    /// </summary>
    private bool VerifyKeyParameters(DBTable dbTable, Entity entity)
    {
      if (dbTable.Key == null)
      {
        string entityName = (entity.EntityName == null) ? "{NoEntityName}" : entity.EntityName;
        string tableName = (dbTable.Name == null) ? "{NoTable}" : dbTable.Name;
        string msg = string.Format("Key is NULL for Table {0} and Entity {1}!", tableName, entityName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.VerifyKeyParameters()", null, this, msg);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Reads the entity's value for the table's key column: key column name, then its property map,
    /// then the property. Any failed step, or a null value, gives 0, which Save reads as a new row.
    /// The property must hold a boxed int.
    /// </summary>
    private int GetKeyPropValue(DBTable dbTable, Entity entity)
    {
      if (!VerifyKeyParameters(dbTable, entity))
      {
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetKeyPropValue()",
                                         null, this, "Failed Verify Key Parameters!");
        return 0;
      }

      string keyName = dbTable.Key.Name;
      DBPropertyMap keyMap = FindPropertyMap(dbTable, keyName);
      if (keyMap == null)
      {
        string strKeyName = (keyName == null) || (keyName.Length < 1) ? "{NoKeyName}" : keyName;
        string strTableName = (dbTable == null) || (dbTable.Name == null) || (dbTable.Name.Length < 1) ?
                              "{NoTableName}" : dbTable.Name;
        string strEntityName = (entity == null) || (entity.EntityName == null) || (entity.EntityName.Length < 1) ?
                               "{NoEntityName}" : entity.EntityName;
        string msg = string.Format("Property Map for Key {0} on Table {1} and Entity {2} is NULL!",
                                   strKeyName, strTableName, strEntityName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.GetKeyPropValue()", null, this, msg);
        return 0;
      }

      object propObj = GetPropValue(entity, keyMap.PropertyName, keyMap.NestedObj);
      return (propObj != null) ? (int) propObj : 0;
    }

    /*
     * NOTE - Key Property Assumes Non Nested and Int 
     */
    private void SetKeyPropValue(DBTable dbTable, Entity entity, object propValue)
    {
      // Sets the new key on the entity and in staged field storage for every entry of that
      // property.
      if (!VerifyKeyParameters(dbTable, entity))
      {
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetKeyPropValue()", null, this, "Failed Verify Key Parameters!");
        return;
      }

      string keyName = dbTable.Key.Name;
      DBPropertyMap keyMap = FindPropertyMap(dbTable, keyName);
      if (keyMap == null)
      {
        string strKeyName = (keyName == null) || (keyName.Length < 1) ? "{NoKeyName}" : keyName;
        string strTableName = (dbTable == null) || (dbTable.Name == null) || (dbTable.Name.Length < 1) ?
                              "{NoTableName}" : dbTable.Name;
        string strEntityName = (entity == null) || (entity.EntityName == null) || (entity.EntityName.Length < 1) ?
                               "{NoEntityName}" : entity.EntityName;
        string msg = string.Format("Property Map for Key {0} on Table {1} and Entity {2} is NULL!",
                                   strKeyName, strTableName, strEntityName);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.SetKeyPropValue()", null, this, msg);
        return;
      }

      SetPropValue(entity, keyMap.PropertyName, keyMap.NestedObj, propValue);
      UpdateFieldStorage(keyMap.PropertyName, propValue);
    }
    #endregion  // Private Properties

    #region Private DB Functions
    /// <summary>
    /// Checks whether the entity's key already exists in the table: returns the key when a row is
    /// found, and 0 when the key is 0 or no row matches. Example: key 7 runs "SELECT Id FROM
    /// [Customer] WHERE Id=7".
    /// </summary>
    private int GetTableKeyValue(SqlConnection sqlConn, SqlTransaction sqlTran, 
      DBTable dbTable, Entity entity)
    {
      string query = null;
      int keyValue = 0;

      int key = GetKeyPropValue(dbTable, entity);
      if (key != 0)
      {
        query = string.Format("SELECT {0} FROM [{1}] WHERE {0}={2}", 
                              dbTable.Key.Name, dbTable.Name, key.ToString());
        SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
        // A command on a connection with an open transaction must be enlisted in it, otherwise
        // SqlClient rejects it; enlisting also lets it see rows written earlier in the same save.
        if (sqlTran != null)
          sqlCmd.Transaction = sqlTran;
        SqlDataReader sqlReader = sqlCmd.ExecuteReader();
        try
        {
          if (sqlReader.Read() == true)
          {
            keyValue = sqlReader.GetInt32(0);
          }
        }
        finally
        {
          // The reader is closed before the caller issues its next command on the same connection.
          sqlReader.Close();
        }
      }

      return keyValue;
    }

    /// <summary>
    /// Loads one entity by matching a column against a value quoted as text. With two or more
    /// tables a join is added: the outer join when the id column belongs to the primary table,
    /// otherwise the inner join. Example: "c.Id='7' AND (c.Id *= a.CustomerId)". Only the first
    /// returned row is used; no row gives false.
    /// </summary>
    protected virtual bool LoadById(Entity entity, DBPropertyMap idField, string idValue)
    {
      if (entity == null) throw new ArgumentNullException("entity");
      if (idField == null) throw new ArgumentNullException("idField");
      if (idValue == null) throw new ArgumentNullException("idValue");

      bool retVal = false;

      string whereClause = idField.Table.Alias + "." + idField.Field.Name +
        "='" + idValue + "'";
      if (_tablesToMap.Count > 1)
      {
        if (idField.Table.IsPrimary())
          whereClause = whereClause + " AND " + _outerJoinClause;
        else
          whereClause = whereClause + " AND " + _joinClause;
      }

      DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
      string query = criteria.BuildSelectStatement(whereClause);

      ImpersonationContext context = null;
      if (GlobalRegistry.AppConnector.InteractiveLogon)
      {
        context = GlobalRegistry.AppConnector.ImpersonationContext;
        if (context == null)
        {
          string msg = "No security context for Query " + ((query == null) ? "{NullQuery}" : query);
          DatabaseException eException = new DatabaseException("DBEntityMapper.LoadById()", msg);
          Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadById()", null, this, eException);
          throw eException;              
        }
        context.Impersonate();
      }

      SqlConnection sqlConn = null;
      SqlDataReader sqlReader = null;

      sqlConn = new SqlConnection();
      sqlConn.ConnectionString = GlobalRegistry.MachineConfig.ConnectionString;
      SqlCommand sqlCmd = new SqlCommand(query, sqlConn);

      try
      {
        sqlConn.Open();
        sqlReader = sqlCmd.ExecuteReader();
        // LoadEntityFromDataReader returns true after a load; failures there throw instead.
        if (sqlReader.Read() == true)
        {
          retVal = LoadEntityFromDataReader(sqlReader, entity);
        }
      }
      catch (Exception e)
      {
        SqlException sqlException = e as SqlException;
        if (sqlException != null)
        {
          if (sqlException.Number == 18456)  // SQL NT Login Failure
          {
            GlobalRegistry.AppConnector.ImpersonationContext = null;
            // This probably won't happen because we would become a failed Broker without an context
          }
        }
        string msg = "Failed for Query " + ((query == null) ? "{NullQuery}" : query);
        DatabaseException eException = new DatabaseException("DBEntityMapper.Load()", msg, e);
        Logger.LogError(Logger.Logs.DB, "DBEntityMapper.Load()", null, this, eException);
        throw eException;              
      }
      finally
      {
        // Reader before connection, then impersonation, on every path.
        if (sqlReader != null)
          sqlReader.Close();
        if (sqlConn != null)
          sqlConn.Close();
        if (context != null)
          context.Revert();
      }

      return retVal;
    }
    #endregion  // Private DB Functions

    #region Component Methods
    /// <summary>
    /// Runs each load-direction component whose own directive is Always, or is Import or Search
    /// while the mapper's current directive allows it. Example: with the mapper set to Search,
    /// Search and Always components run and Import ones do not; with the mapper at Always all of
    /// them run. Export-directive components never run on load.
    /// </summary>
    private void LoadComponentProperties(Entity entity, LoadDataHandler loadDataHandler)
    {
      if (_componentMaps == null)
        return;

      // One factory serves every component of this load.
      ComponentFactory componentFactory = new ComponentFactory();
      foreach (ComponentPropertyMap componentMap in _componentMaps)
      {
        if (componentMap.IsLoadDirection())
        {
          if (componentMap.IsAlwaysDirective() || 
              (componentMap.IsImportDirective() && IsImportComponent()) ||
              (componentMap.IsSearchDirective() && IsSearchComponent()))
          {
            componentFactory.ExecuteComponent(ComponentDirections.Load, 
                                         componentMap, entity, this, loadDataHandler);
          }
        }
      }
    }

    /// <summary>
    /// Save counterpart: Always components, plus Export components when the mapper's directive
    /// allows export. Import and Search components never run on save.
    /// </summary>
    protected void SaveComponentFields(Entity entity)
    {
      if (_componentMaps == null)
        return;

      ComponentFactory componentFactory = new ComponentFactory();
      foreach (ComponentPropertyMap componentMap in _componentMaps)
      {
        if (componentMap.IsSaveDirection())
        {
          if (componentMap.IsAlwaysDirective() || 
              (componentMap.IsExportDirective() && IsExportComponent()))
          {
            componentFactory.ExecuteComponent(ComponentDirections.Save,
                                              componentMap, entity, this, null);
          }
        }
      }
    }
    #endregion // Component Methods

    #region Load From Db
    /// <summary>
    /// Reads every field-readable entry through the handler, assigning the value to the entity only
    /// for field-to-property entries, then gives the entity a new global id when it has none, then
    /// runs load components. The handler hides whether values come from a data reader or a data
    /// row. Returns true; any failure is logged and rethrown.
    /// </summary>
    private bool LoadEntityFromDatabase(Entity entity, LoadDataHandler loadDataHandler)
    {
      object fieldValue = null;

      foreach (DBPropertyMap propMap in _propMaps)
      {
        if (propMap.IsFieldReadProperty())
        {
          try
          {
            fieldValue = loadDataHandler.LoadDataFieldCallback(propMap.Field);
            // Entries without the field-to-property flag are fetched but not assigned here.
            if (propMap.IsFieldToProperty())
            {
              SetPropValue(entity, propMap.PropertyName, propMap.NestedObj, fieldValue);
            }
          }
          catch (Exception e)
          {
            string msg = string.Format("Failed Load Callback or Property Value Set for Field {0}!", 
                              propMap.Field.Name);
            Logger.LogError(Logger.Logs.DB, "DBEntityMapper.LoadEntityFromDatabase()", null, this, e);
            throw e;
          }
        }
      }

      // Nothing is written to the database here; the new id is only set on the entity.
      if (BusinessString.IsNullOrEmpty(entity.GlobalId))
      {
        entity.SetNewGlobalId();
      }

      LoadComponentProperties(entity, loadDataHandler);

      return true;
    }

    /// <summary>
    /// Both load entry points share one path, differing only in the handler that supplies field
    /// values.
    /// </summary>
    protected bool LoadEntityFromDataReader(SqlDataReader sqlReader, Entity entity)
    {
      return LoadEntityFromDatabase(entity, new LoadDataReaderHandler(sqlReader));
    }

    protected bool LoadEntityFromDataRow(DataRow dataRow, Entity entity)
    {
      return LoadEntityFromDatabase(entity, new LoadDataRowHandler(dataRow));
    }
    #endregion  // Load 

    #region Update
    /// <summary>
    /// Gives an entity whose global id is empty or "0" a new one and writes it through the first
    /// entry that maps GlobalId to a field, on the save's connection and transaction. Deleted
    /// entities are left alone. The UPDATE matches that entry's table key against entity.Id.
    /// </summary>
    private void UpdateGlobalId(Entity entity, SqlConnection sqlConn, SqlTransaction sqlTran)
    {
      if (!BusinessString.IsNullOrEmpty(entity.GlobalId) &&
          (((string) entity.GlobalId) != "0"))
        return;

      /* Deleted entities can't get a new Global Id */
      if (entity.GetType() == typeof(DeletedEntity))
        return;

      string query;
      foreach (DBPropertyMap propMap in _propMaps)
      {
        // Only the first matching entry is updated because of the break.
        if ((propMap.PropertyName == "GlobalId") && propMap.IsPropertyToField())
        {
          entity.SetNewGlobalId();
          // Shape of the statement: "UPDATE [Customer] SET GlobalId=<new id> WHERE Id=<entity id>"
          // for a table Customer keyed on Id.
          query = string.Format("UPDATE [{0}] SET {1}={2} WHERE {3}={4}",
                                propMap.Table.Name, propMap.Field.Name, (string) entity.GlobalId,
                                propMap.Table.Key.Name, entity.Id);
          SqlCommand sqlCmd = new SqlCommand(query, sqlConn);
          if (sqlTran != null)
            sqlCmd.Transaction = sqlTran;
          sqlCmd.ExecuteNonQuery();
          break;
        }
      }
    }
    #endregion   // Update
  }
  #endregion    // DBEntityMapper
}
