using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform.DB
{
	#region DBMap Configuration

	#region MapBuilder/Arial definition
	public class MapBuilder
	{
		/// <summary>
		/// Locates an EntityMap/Arial based on its name
		/// </summary>
		/// <param name="dbMaps"></param> Map database
		/// <param name="mapName"></param> Arial name
		public static EntityMapDefinition FindMap(ArrayList dbMaps, string mapName)
		{
			EntityMapDefinition map = null;
			// The first map with a matching name wins; a null or empty list returns null.
			if ( dbMaps != null && dbMaps.Count > 0 )
			{
				foreach ( EntityMapDefinition mapDef in dbMaps)
				{
					if ( mapDef != null && mapDef.Name == mapName)
					{
						map = mapDef;
						break;
					}
				}
			}

			return map;
		}

		/// <summary>
		/// Locates a property entry for the specified EntityMap/Arial
		/// </summary>
		public static FieldPropertyMap FindFieldPropertyMap(EntityMapDefinition emd, string property)
		{
			if ( emd == null || property == null || property.Length < 1) 		
			{
				return null;
			}

			// Walk the specified map searching for the Property.
			FieldPropertyMap map = null;
			if (emd.PropertyMaps != null && emd.PropertyMaps.FieldMaps != null)
			{
				foreach (FieldPropertyMap fieldMap in emd.PropertyMaps.FieldMaps)
				{
					if (fieldMap != null && fieldMap.Property == property)
					{
						map = fieldMap;
						break;
					}
				}
			}

			return map;
		}

		/// <summary>
		/// Builds an array of EntityMaps based on a "Non-merged" MapConfiguration.
		/// 
		/// Building from a merged configuration (as a result of  .MapIncludes
		/// processing) will result in an error.  Please use the 2-arg .BuildMaps
		/// call if you wish to make use of MapIncludes processed by the 
		/// MapConfigurationReader.
		/// </summary>
		public static void BuildMaps(ref ArrayList dbMaps, MapConfiguration mapConfiguration)
		{
			MapBuilder.BuildMaps(ref dbMaps, mapConfiguration, false);
		}

		/// <summary>
		/// Builds an array of EntityMaps based on a non-merged or merged MapConfiguration.
		/// 
		/// A merged MapConfiguration (i.e. one with MapIncludes that have been fully processed
		/// with no conflicts) will build the complete set of maps with a MergeMaps being set to
		/// true.  Please pay particular attention when using MergeMaps if you need to
		/// avoid two Maps with the same EntityMap.Name (i.e. Arial designations)
		/// </summary>
		/// <param name="dbMaps"></param> EntityMap Database
		/// <param name="mapConfiguration"></param> Current configuration object
		public static void BuildMaps(ref ArrayList dbMaps, MapConfiguration mapConfiguration, bool fMergeMaps)
		{
			// Without merging, any existing list is discarded and rebuilt from scratch; with
			// merging, new maps are appended and any map whose name already exists is skipped with
			// a warning.
			if ( !fMergeMaps ) 
			{
				dbMaps = null;
			}

			// If the configuration has no maps and merging is off, dbMaps is left null instead of
			// an empty list.
			if ( mapConfiguration != null && 
				 mapConfiguration.EntityMaps != null && mapConfiguration.EntityMaps.Length > 0 )
			{
				if ( dbMaps == null ) 
				{
					dbMaps = new ArrayList();
				}

				string strMsg;
				foreach ( EntityMapDefinition map in mapConfiguration.EntityMaps )
				{
					if ( map != null )
					{
						// Skip duplicate merges if needed
						if ( fMergeMaps && MapBuilder.FindMap(dbMaps, map.Name) != null )
						{
							strMsg = String.Format("Skipping Map Merge for Map {0}!", map.Name);
							Logger.LogWarning(Logger.Logs.DB, "MapBuilder.BuildMaps()", null, null, strMsg);
							continue;
						}

						dbMaps.Add(map);
					}
				}
			}
		}

		/// <summary>
		/// <para>Builds a Verbose Report containing all
		/// EntityMaps coalesced into a SQL-like "Map Structure."
		/// </para>
		/// <para>
		/// Note: Intended for Console/Text Output!
		/// </para>
		/// </summary>
		public static string ViewMapStructures(ArrayList dbMaps)
		{
			// Exit loop if no Maps to report
			if ( dbMaps == null )
			{
				string strMsg = String.Format("No Map Structures to View!");
				Logger.LogError(Logger.Logs.DB, "MapBuilder.ViewMapStructures()", null, null, strMsg);
				return(null);
			}

			string strStructures = null;
			StringBuilder sb = new StringBuilder();
			foreach ( EntityMapDefinition map in dbMaps )
			{
				if (map != null)
				{
					map.ViewMapStructure( sb );
					sb.Append("\r\n\r\n");
				}
			}
			// Returns null, not an empty string, when no map is written.
			if (sb.Length > 0)
				strStructures = sb.ToString();

			return strStructures;
		}

	}
	#endregion

	#region Object Model

	/// <summary>
	/// Subset of Arial, supporting just EntityMaps.
	/// </summary>
	[XmlTypeAttribute("MapConfig")]
	public class MapConfiguration
	{
		[XmlArray("EntityMaps")]
		[XmlArrayItem("EntityMap")]
		public EntityMapDefinition[]	EntityMaps;			// Tables that support this Object Type


		/// <summary>
		/// Read configuration from a file
		/// </summary>
		static public MapConfiguration ReadMapConfiguration(string strFile)
		{
			// Returns null on an empty path or on any read or conversion failure; errors are
			// logged, not thrown.
			if (strFile == null || strFile.Length < 1)
			{
				return null;
			}

			MapConfiguration config = null;
			try
			{
				object obj = null;
				if ( Serialize.ReadFile(strFile, out obj, typeof(MapConfiguration), "MapConfig") )
				{
					config = obj as MapConfiguration;
					if ( config == null )
					{
						string strMsg = String.Format("Failed to Convert Map Configuration File to MapConfiguration!");
						throw new Exception(strMsg);
					}
				}
				else
				{
					string strMsg = String.Format("Failed to Deserialize Map Configuration File!");
					throw new Exception(strMsg);
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(Logger.Logs.DB, "MapConfiguration.ReadTableConfiguration()", strFile, config, ex);
			}

			return config;
		}
		
	}

	[XmlTypeAttribute("EntityMap")]
	public class EntityMapDefinition
	{
		private const string EntityMapperSuffix = "Mapper";

		private string							_name = null;
		private string							_entity = null;

		[XmlElement("PropertyMaps")]
		public  PropertyMapDefinition			PropertyMaps
		{
			get {
				return this._propertyMaps;
			}
			set {
				this._propertyMaps = value;
			}
		}
		private PropertyMapDefinition			_propertyMaps = null;

		[XmlArray("Tables")]
		[XmlArrayItem("Table")]
		public TableMapDefinition[]				TableMaps;			// Tables that support this Object Type

		[XmlArray("Joins")]
		[XmlArrayItem("Join")]
		public JoinMapDefinition[]				JoinMaps;			// Table Joins fir this Object Type

		[XmlArray("Procedures")]
		[XmlArrayItem("Procedure")]
		public ProcedureMapDefinition[]			ProcedureMaps;		// Procedures supported for this Object Type

		#region Properties
		[XmlAttribute("Name")]
		public string Name 
		{
			// If no Name is set, it is derived from Entity, for example Entity "Order" gives
			// "OrderMapper". This matches the naming that EntityAssociationMap.EntityMapper
			// expects.
			get {
				if ( this._name == null && this._entity != null && this._entity.Length > 0 )
				{
					this._name = this._entity + EntityMapperSuffix;
				}
				return this._name;
			}
			set {
				this._name = value;
			}
		}

		[XmlAttribute("Entity")]
		public string Entity
		{
			get {
				return this._entity;
			}
			set {
				this._entity = value;
			}
		}
		#endregion

		#region Map Viewer Tool
		// We use this to grab/display our serialization data
		private StringBuilder					_sb = null;

		private void StreamXMLToString(Stream stream)
		{
			StrUtil.StreamToString(stream, this._sb);
		}

		/// <summary>
		/// <para>Appends to a StringBuilder a 
		/// "Map Structure" which is very similar to a SQL statement.
		/// </para>
		/// <para>
		/// To view, be sure that the StringBuilder appears in the correct order and
		/// that is it well-formed.  A Format Document command is provided in Textpad.
		/// </para>
		/// 
		/// Note: If called from a Console or Text operation be sure to translate the
		/// newlines/LFs in a manner suited to your output format!
		/// </summary>
		public void ViewMapStructure(StringBuilder sb)
		{
			// Keeps the builder in a field so the stream callback can append to it; this makes
			// concurrent calls on the same instance unsafe.
			this._sb = sb;
			Stream stream = new MemoryStream();

			// Convert the map definition to an Xml-formatted Map Structure
			Serialize.CreateXMLStream(stream, this, typeof(EntityMapDefinition), "EntityMap", new Serialize.StreamCallback(this.StreamXMLToString));
			return;
		}
		#endregion

	}

	[XmlTypeAttribute("Table")]
	public class TableMapDefinition
	{
		private string	_name = null;
		private string	_alias = null;

		#region Properties
		[XmlAttribute("Name")]
		public string Name 
		{
			get {
				return this._name;
			}
			set {
				this._name = value;
			}
		}

		[XmlAttribute("Alias")]
		public string Alias
		{
			get {
				return this._alias;
			}
			set {
				this._alias = value;
			}
		}
		#endregion
	}

	[XmlTypeAttribute("Join")]
	public class JoinMapDefinition
	{
		private string	_field1 = null;
		private string	_field2 = null;

		#region Properties
		[XmlAttribute("Field1")]
		public string Field1 
		{
			get {
				return this._field1;
			}
			set {
				this._field1 = value;
			}
		}

		[XmlAttribute("Field2")]
		public string Field2
		{
			get {
				return this._field2;
			}
			set {
				this._field2 = value;
			}
		}
		#endregion
	}

	[XmlTypeAttribute("Procedure")]
	public class ProcedureMapDefinition
	{
		private string			_name = null;
		private ProcedureTypes	_type = ProcedureTypes.Null;

		#region Properties
		[XmlAttribute("Name")]
		public string Name 
		{
			get {
				return this._name;
			}
			set {
				this._name = value;
			}
		}

		[XmlAttribute("Type")]
		public ProcedureTypes Type
		{
			get {
				return this._type;
			}
			set {
				this._type = value;
			}
		}
		#endregion
	}


	[XmlTypeAttribute("PropertyMaps")]
	public class PropertyMapDefinition
	{
		[XmlArray("FieldMaps")]
		[XmlArrayItem("FieldMap")]
		public FieldPropertyMap[]				FieldMaps;		// Property Mappings for this Arial

		[XmlArray("AssociationMaps")]
		[XmlArrayItem("AssociationMap")]
		public AssociationPropertyMap[]			AssociationMaps;

		[XmlArray("ComponentMaps")]
		[XmlArrayItem("ComponentMap")]
		public ComponentPropertyMap[]			Components;
	}

	[XmlTypeAttribute("FieldMap")]
	public class FieldPropertyMap
	{
		private string				_property = null;		// Member Variable name
		private string				_field = null;			// DB or DTO Field name
		private FieldDirections		_fieldDirection = FieldDirections.Both;	// Deserialization (DB/DTO --> Object etc.) and/or Serialization (Object --> DB/DTO)
		private string				_entity = null;			// Member variable package in an Entity object 

		[XmlAttribute("Property")]
		public string Property 
		{
			get {
				return this._property;
			}
			set {
				this._property = value;
			}
		}

		[XmlAttribute("Field")]
		public string Field
		{
			get {
				return this._field;
			}
			set {
				this._field = value;
			}
		}

		[XmlAttribute("Direction")]
		public FieldDirections FieldDirection
		{
			get {
				return this._fieldDirection;
			}
			set {
				this._fieldDirection = value;
			}
		}

		[XmlAttribute("Entity")]
		public string Entity
		{
			get {
				return this._entity;
			}
			set {
				this._entity = value;
			}
		}
	}

	[XmlTypeAttribute("AssociationMap")]
	public class AssociationPropertyMap
	{
		private string				_property = null;				// AssociationProperty
		private string				_mapper = null;					// Name of the Mapper used
		/// <summary>
		/// Defaults to "Id", which makes EntityAssociationMap.GetLockValue use the entity's own Id.
		/// </summary>
		private string				_associationLock = EntityAssociationMap.DefaultAssociationLock;			// Ids or Index to identify this association
		private string				_associationKey = null;			// Index to order associations
		private string				_associationIndex = null;		// Index property in Association

		[XmlAttribute("Property")]
		public string Property 
		{
			get {
				return this._property;
			}
			set {
				this._property = value;
			}
		}

		[XmlAttribute("Mapper")]
		public string Mapper
		{
			get {
				return this._mapper;
			}
			set {
				this._mapper = value;
			}
		}

		[XmlAttribute("Lock")]
		public string AssociationLock
		{
			get {
				return this._associationLock;
			}
			set {
				this._associationLock = value;
			}
		}

		[XmlAttribute("Key")]
		public string AssociationKey
		{
			get {
				return this._associationKey;
			}
			set {
				this._associationKey = value;
			}
		}

		[XmlAttribute("Index")]
		public string AssociationIndex
		{
			get {
				return this._associationIndex;
			}
			set {
				this._associationIndex = value;
			}
		}
	}

	#endregion

	#endregion

}
