/*
 * Defines the XML shape of stored procedure configuration: a StoredProcConfig root holding
 * StoredProc entries, each with a Name attribute, a Procedure element and Parameter items.
 * ReadStoredProcConfiguration deserializes one file through Serialize.ReadFile. It turns a read
 * failure or a wrong result type into an exception, logs it, and returns null.
 */
using System;
using System.Xml.Serialization;
using GARLAVEX.Platform.Serialization;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Serialized Database Stored Procedure Configuration
	/// </summary>
	[XmlTypeAttribute("StoredProcConfig")]
	public class StoredProcConfiguration
	{ //Begin Class StoredProcConfiguration

		#region Public Fields

		[XmlArrayAttribute("StoredProcs")]
		[XmlArrayItemAttribute("StoredProc", typeof(StoredProcDefinition))]
		public StoredProcDefinition[] StoredProcs;

		#endregion Public Fields

		#region Static Initializers

		/// <summary>
		/// A null or empty path returns null without logging anything.
		/// </summary>
		public static StoredProcConfiguration ReadStoredProcConfiguration(string strFile)
		{ //Begin ReadStoredProcConfiguration()
			if ((strFile == null) || (strFile.Length < 1)) { return null; }

			StoredProcConfiguration dbStoredProcConfig = null;
			try
			{
				object dbStoredProcConfigObj = null;
				// The root name given here matches the class's XmlType name, StoredProcConfig.
				if (Serialize.ReadFile(strFile, out dbStoredProcConfigObj, typeof(StoredProcConfiguration), "StoredProcConfig"))
				{
					dbStoredProcConfig = dbStoredProcConfigObj as StoredProcConfiguration;
					// The as-cast yields null for an object of another type; that case and a
					// failed read both throw, so one catch handles their logging.
					if (dbStoredProcConfig == null) 
					{ 
						string msg = string.Format("Failed to Convert Stored Procedure Configuration File to StoredProcConfiguration: {0}", strFile);
						throw new Exception(msg);
					}
				}
				else
				{
					string msg = string.Format("Failed to Deserialize Stored Procedure Configuration File: {0}", strFile);
					throw new Exception(msg);
				}
			}
			catch (Exception e) { Logger.LogError(Logger.Logs.DB, "StoredProcConfiguration.ReadStoredProcConfiguration()", strFile, dbStoredProcConfig, e); }
			// dbStoredProcConfig is still null whenever an exception was caught, so callers only
			// need to test for null.
			return dbStoredProcConfig;
		} //End ReadStoredProcConfiguration()

		#endregion Static Initializers

	} //End Class StoredProcConfiguration

	/// <summary>
	/// Serialized Database Stored Procedure Definition
	/// </summary>
	[XmlTypeAttribute("StoredProc")]
		public class StoredProcDefinition
	{ //Begin StoredProcDefinition

		#region Public Fields

		/// <summary>
		/// Stays null when the XML has no Parameters element.
		/// </summary>
		[XmlArrayAttribute("Parameters")]
		[XmlArrayItemAttribute("Parameter", typeof(StoredParmDefinition))]
		public StoredParmDefinition[] Parameters = null;


		#endregion Public Fields

		#region Serialized Properties

		[XmlAttribute("Name")]
		public string Name { get {return _name;} set {_name = value;} }

		/// <summary>
		/// An element rather than an attribute, so the procedure body is held as element text.
		/// </summary>
		[XmlElement("Procedure")]
		public string Procedure { get {return _procedure;} set {_procedure = value;} }

		#endregion Serialized Properties

		#region Private Fields

		private string _name = null;
		private string _procedure = null;

		#endregion Private Fields
	} //End Class StoredProcDefinition

	/// <summary>
	/// Serialized Database Stored Procedure Parameter Definition
	/// </summary>
	[XmlTypeAttribute("Parameter")]
	public class StoredParmDefinition
	{ //Begin Class StoredParmDefinition

		#region Serialized Properties

		[XmlAttribute("Name")]
		public string Name { get {return _name;} set {_name = value;} }

		[XmlAttribute("Type")]
		public FieldTypes FieldType { get {return _fieldType;} set {_fieldType = value;} }

		[XmlAttribute("Length")]
		public int Length { get {return _length;} set {_length = value;} }

		[XmlAttribute("Direction")]
		public StoredParmDirection ParmDirection { get {return _parmDirection;} set {_parmDirection = value;} }

		#endregion Serialized Properties

		#region Private Fields

		private string _name;
		/// <summary>
		/// When attributes are omitted, Type defaults to Null, Direction to In and Length to 0.
		/// </summary>
		private FieldTypes _fieldType = FieldTypes.Null;
		private int _length;
		private StoredParmDirection _parmDirection = StoredParmDirection.In;

		#endregion Private Fields
	} //End Class StoredParmDefinition

} //End Namespace GARLAVEX.Platform.DB
