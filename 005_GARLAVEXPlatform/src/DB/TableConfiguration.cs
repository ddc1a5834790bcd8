/*
 * Defines the XML shape of table schemas: a TableConfig root with a DBVersion and Table entries,
 * each holding fields that may carry a Constraint element. ReadTableConfiguration deserializes one
 * file and returns null after logging any failure. FieldDefinition.CreateFieldConstraint asks
 * ConstraintDefinition.GetConstraint for a column suffix such as "NOT NULL DEFAULT (0)". It wraps
 * the result in a DBConstraint with identity and null-allowed flags. GetConstraint first fills any
 * missing constraint type and default from the field type and stores them back into the
 * definition.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Serialized Database Table Configuration
	/// </summary>
	[XmlTypeAttribute("TableConfig")]
	public class TableConfiguration
	{ //Begin Class TableConfiguration
		/// <summary>
		/// Serialized as a child element because it has no attribute marker; it stays null when
		/// absent.
		/// </summary>
		public string DBVersion;
		[XmlArrayAttribute("Tables")]
		[XmlArrayItemAttribute("Table", typeof(TableDefinition))]
		public TableDefinition[] Tables;

		#region Static Initializers

		public static TableConfiguration ReadTableConfiguration(string strFile)
		{ //Begin ReadTableConfiguration()
			// A null or empty path returns null without logging.
			if ((strFile == null) || (strFile.Length < 1)) { return null; }

			TableConfiguration dbTableConfig = null;
			try
			{
				object dbTableConfigObj = null;
				if (Serialize.ReadFile(strFile, out dbTableConfigObj, typeof(TableConfiguration), "TableConfig"))
				{
					// A result of another type becomes null here and is turned into an exception,
					// so both failure paths are logged by the single catch.
					dbTableConfig = dbTableConfigObj as TableConfiguration;
					if (dbTableConfig == null) 
					{ 
						string msg = string.Format("Failed to Convert Table Configuration File to TableConfiguration: {0}", strFile);
						throw new Exception(msg);
					}
				}
				else
				{
					string msg = string.Format("Failed to Deserialize Table Configuration File: {0}", strFile);
					throw new Exception(msg);
				}
			}
			catch (Exception e) { Logger.LogError(Logger.Logs.DB, "TableConfiguration.ReadTableConfiguration()", strFile, dbTableConfig, e); }
			// Still null whenever an exception was caught.
			return dbTableConfig;
		} //End ReadTableConfiguration()

		#endregion Static Initializers

	} //End Class TableConfiguration

	/// <summary>
	/// Serialized Database Table Definition
	/// </summary>
	[XmlTypeAttribute("Table")]
	public class TableDefinition
	{ //Begin TableDefinition

		#region Serialized Properties

		[XmlAttribute("Name")]
		public string Name { get {return _name;} set {_name = value;} }

		[XmlAttribute("Type")]
		public TableTypes Type { get {return _type;} set {_type = value;} }

		/// <summary>
		/// Stays null when the table has no Fields element.
		/// </summary>
		[XmlArrayAttribute("Fields")]
		[XmlArrayItemAttribute("Field", typeof(FieldDefinition))]
		public FieldDefinition[] Fields { get {return _fields;} set {_fields = value;} }

		#endregion Serialized Properties

		#region Private Fields

		private string _name = null;
		private TableTypes _type = TableTypes.None;
		private FieldDefinition[] _fields = null;

		#endregion Private Fields
	} //End Class TableDefinition

	/// <summary>
	/// Serialized Database Field Definition
	/// </summary>
	[XmlTypeAttribute("Field")]
	public class FieldDefinition
	{ //Begin Field Definition

		#region Public Methods

		public DBConstraint CreateFieldConstraint()
		{ //Begin CreateFieldConstraint()
			DBConstraint dbFieldConstraint = null;

			// A field without a Constraint element gets a temporary definition so the type
			// defaults still apply; it is not stored back, so Constraint itself stays null.
			ConstraintDefinition dbFieldConstraintDefinition = Constraint;
			if (dbFieldConstraintDefinition == null) { dbFieldConstraintDefinition = new ConstraintDefinition(); }

			// Null means no constraint text, for example a field type not listed in
			// SetDefaultConstraints with no Type or Default attribute; no DBConstraint is created
			// then.
			string dbFieldConstraintIdentity = dbFieldConstraintDefinition.GetConstraint(Type);
			if (dbFieldConstraintIdentity != null)
			{ 
				dbFieldConstraint = new DBConstraint(dbFieldConstraintIdentity);
				// These flags are read after GetConstraint has filled in the default type, so a
				// Key field with no Type attribute is already Identity at this point.
				if (dbFieldConstraintDefinition.IsConstraintIdentity()) { dbFieldConstraint.Identity = true; }
				if (dbFieldConstraintDefinition.IsConstraintNullAllowed()) { dbFieldConstraint.NullAllowed = true; }
			}
			return dbFieldConstraint;
		} //End CreateFieldConstraint()

		#endregion Public Methods

		#region Serialized Properties

		[XmlAttribute("Name")]
		public string Name { get {return _name;} set {_name = value;} }

		[XmlAttribute("Type")]
		public FieldTypes Type { get {return _type;} set {_type = value;} }

		[XmlAttribute("Length")]
		public int Length { get {return _length;} set {_length = value;} }

		[XmlElementAttribute("Constraint")]
		public ConstraintDefinition Constraint { get {return _constraint;} set {_constraint = value;} }

		#endregion Serialized Properties

		#region Private Fields

		private string _name = null;
		private FieldTypes _type = FieldTypes.Null;
		private int _length = 0;
		private ConstraintDefinition _constraint = null;

		#endregion Private Fields
	} //End Class FieldDefinition

	/// <summary>
	/// Serialized Database Constraint Definition
	/// </summary>
	[XmlTypeAttribute("Constraint")]
	public class ConstraintDefinition
	{ //Begin ConstraintDefinition

		#region Protected Methods

		/// <summary>
		/// Writes its results into _type and _default, so the serialized Type and Default
		/// properties show the filled values afterwards.
		/// </summary>
		protected void SetDefaultConstraints(FieldTypes fieldType)
		{ //Begin SetDefaultConstraints()
			// Key fields always lose any configured Default.
			if (fieldType == FieldTypes.Key) { _default = null; }

			// Fills a type only when none was given; an explicit Type attribute is kept as it is.
			if (_type == ConstraintTypes.None)
			{
				switch (fieldType)
				{
					case FieldTypes.Key:	_type = ConstraintTypes.Identity; break;
					case FieldTypes.String:
					case FieldTypes.Text:
					case FieldTypes.Time:
					case FieldTypes.Image:	_type = ConstraintTypes.Null; break;
					case FieldTypes.Boolean:
					case FieldTypes.Int:
					case FieldTypes.Byte:
					case FieldTypes.Short:
					case FieldTypes.Long:
					case FieldTypes.Float:
					case FieldTypes.Double:
					case FieldTypes.Money:
					case FieldTypes.Date:	_type = ConstraintTypes.NotNull; break;
					default:				break;
				}
			}

			// Adds a default only for NotNull without a Default attribute; for example, an Int
			// with no Constraint becomes NotNull with "(0)", giving "NOT NULL DEFAULT (0)".
			if ((_default == null) && (_type == ConstraintTypes.NotNull))
			{
				switch (fieldType)
				{
					case FieldTypes.String:
					case FieldTypes.Text:	_default = "('')"; break;
					// Reached only when a Key field was explicitly given NotNull; it is switched
					// to IdentityNotNull instead of receiving a default value.
					case FieldTypes.Key:	_type = ConstraintTypes.IdentityNotNull; break;
					case FieldTypes.Boolean:
					case FieldTypes.Int:
					case FieldTypes.Byte:
					case FieldTypes.Short:
					case FieldTypes.Long:
					case FieldTypes.Float:
					case FieldTypes.Double:
					case FieldTypes.Money:	_default = "(0)"; break;
					// Date columns default to the SQL Server getdate() function; Time is not
					// listed, so it gets no default.
					case FieldTypes.Date:	_default = "(getdate())"; break;
					default:				break;
				}
			}
		} //End SetDefaultConstraints()

		#endregion Protected Methods

		#region Public Methods

		public string GetConstraint(FieldTypes fieldType)
		{ //Begin GetConstraint()
			SetDefaultConstraints(fieldType);

			string constraintString = "";
			switch (_type)
			{
				// Identity writes an explicit seed of 1 and an increment of 1, while
				// IdentityNotNull writes IDENTITY with no seed.
				case ConstraintTypes.Identity:	constraintString = "IDENTITY(1,1) NOT NULL"; break;
				case ConstraintTypes.IdentityNotNull:	constraintString = "IDENTITY NOT NULL"; break;
				case ConstraintTypes.Null:		constraintString = "NULL"; break;
				case ConstraintTypes.NotNull:	constraintString = "NOT NULL"; break;
				case ConstraintTypes.None: break;
				default: break;
			}

			string clusterString = "";

			string defaultString = "";
			// A Default of "None" suppresses the DEFAULT clause; for example, a String field with
			// Type NotNull and Default "None" gives just "NOT NULL".
			if ((_default != null) && (_default != "None")) { defaultString = " DEFAULT " + _default; }

			string constraint = constraintString + clusterString + defaultString;
			// Returns null rather than an empty string when there is no constraint text at all.
			if (constraint.Length == 0) { constraint = null; }

			return constraint;
		} //End GetConstraint()

		#endregion Public Methods

		#region Public Methods

		/// <summary>
		/// Both identity variants count as identity.
		/// </summary>
		public bool IsConstraintIdentity() { return ((_type == ConstraintTypes.Identity) || (_type == ConstraintTypes.IdentityNotNull)); }
		public bool IsConstraintNullAllowed() { return (_type == ConstraintTypes.Null); }
		#endregion Public Methods

		#region Serialized Properties

		[XmlAttribute("Type")]
		public ConstraintTypes Type { get {return _type;} set {_type = value;} }

		[XmlAttribute("References")]
		public string References { get {return _references;} set {_references = value;} }

		[XmlAttribute("Default")]
		public string Default { get {return _default;} set {_default = value;} }

		[XmlAttribute("Clustered")]
		public bool Clustered { get {return _clustered;} set {_clustered = value;} }

		#endregion Serialized Properties

		#region Private Fields

		/// <summary>
		/// None means no Type attribute was given; SetDefaultConstraints replaces it for the field
		/// types it lists.
		/// </summary>
		private ConstraintTypes _type = ConstraintTypes.None;
		private string _references = null;
		private string _default = null;
		private bool _clustered = false;

		#endregion Private Fields
	} //End Class ConstraintDefinition
} //End Namespace GARLAVEX.Platform.DB
