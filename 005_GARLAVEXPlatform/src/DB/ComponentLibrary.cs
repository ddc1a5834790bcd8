/*
 * Describes, in XML-serialized form, how a data property or field maps onto a component method
 * call and that call's parameter list. ComponentPropertyMap names either a property or a field,
 * plus a target library, namespace, class, method and object. Library, namespace and class fall
 * back to built-in defaults when the XML omits them. Its predicates fold the Both direction into
 * Load and Save, and the Always directive into Import, Export and Search. ComponentParameter keeps
 * a single type tag and a single data string. Whichever of its Constant, Field or Property
 * attributes is set decides the type, and the other two then read back as null.
 */
using System;
using System.Xml.Serialization;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Data Component Property Map
	/// </summary>
	[XmlTypeAttribute("ComponentMap")] 
	public class ComponentPropertyMap 
	{ //Begin Class ComponentPropertyMap

		#region Public Fields

		/// <summary>
		/// Deserialized from a Parameters element of Parameter items; the array stays null when the
		/// XML has no Parameters element.
		/// </summary>
		[XmlArrayAttribute("Parameters")]
		[XmlArrayItemAttribute("Parameter")]
		public ComponentParameter[] ComponentParameters;
		/// <summary>
		/// Not read from or written to XML; it starts null and must be assigned in code.
		/// </summary>
		[XmlIgnore] public DBField FieldReference { get {return _fieldReference;} set {_fieldReference = value;} } //DBField Reference for Validation

		#endregion Public Fields

		#region Public Methods

		/// <summary>
		/// The two checks are independent, so a map that sets both Property and Field answers true
		/// to both.
		/// </summary>
		public bool IsPropertyType() { return (_property != null); }
		public bool IsFieldType() { return (_field != null); }
		/// <summary>
		/// A direction of Both counts as both Load and Save; the field starts as Both.
		/// </summary>
		public bool IsLoadDirection() { return ((_componentDirection == ComponentDirections.Both) || (_componentDirection == ComponentDirections.Load)); }
		public bool IsSaveDirection() { return ((_componentDirection == ComponentDirections.Both) || (_componentDirection == ComponentDirections.Save)); }
		public bool IsAlwaysDirective() { return (_executeDirective == ExecuteDirectives.Always); }
		/// <summary>
		/// Always satisfies every one of the Import, Export and Search checks; for example,
		/// Execute="Export" makes IsExportDirective true and IsImportDirective false.
		/// </summary>
		public bool IsImportDirective() { return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Import)); }
		public bool IsExportDirective() { return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Export)); }
		public bool IsSearchDirective() { return (IsAlwaysDirective() || (_executeDirective == ExecuteDirectives.Search)); }
		#endregion Public Methods

		#region Serialized Properties

		/// <summary>
		/// Property, Field, Method and Object default to null when their attributes are missing,
		/// while Library, Namespace and Class default to the constants below.
		/// </summary>
		[XmlAttribute("Property")] public string Property { get {return _property;} set {_property = value;} }
		[XmlAttribute("Field")] public string Field { get {return _field;} set {_field = value;} }
		[XmlAttribute("Library")] public string Library { get {return _library;} set {_library = value;} }
		[XmlAttribute("Namespace")] public string Namespace { get {return _namespace;} set {_namespace = value;} }
		[XmlAttribute("Class")] public string Class { get {return _class;} set {_class = value;} }
		[XmlAttribute("Method")] public string Method { get {return _method;} set {_method = value;} }
		[XmlAttribute("Object")] public string Object { get {return _object;} set {_object = value;} }
		[XmlAttribute("Direction")] public ComponentDirections Direction { get {return _componentDirection;} set {_componentDirection = value;} }
		[XmlAttribute("Execute")] public ExecuteDirectives Execute { get {return _executeDirective;} set {_executeDirective = value;} }

		#endregion Serialized Properties

		#region Private Fields

		/// <summary>
		/// Used only as initial values, so an explicit Library, Namespace or Class attribute
		/// replaces them.
		/// </summary>
		const string DefaultComponentLibrary = "GARLAVEXPlatform.dll";
		const string DefaultComponentNamespace = "GARLAVEX.Platform.Components";
		const string DefaultComponentClass = "Component";
		private DBField _fieldReference = null;
		private string _property = null;
		private string _field = null;
		private string _library = DefaultComponentLibrary;
		private string _namespace = DefaultComponentNamespace;
		private string _class  = DefaultComponentClass;
		private string _method = null;
		private string _object = null;
		private ComponentDirections _componentDirection = ComponentDirections.Both;
		private ExecuteDirectives _executeDirective = ExecuteDirectives.Always;

		#endregion Private Fields
	} //End Class ComponentPropertyMap

	/// <summary>
	/// Data Component Method Parameter
	/// </summary>
	[XmlTypeAttribute("Parameter")] 
	public class ComponentParameter 
	{ //Begin Class ComponentParameter

		#region Public Fields

		/// <summary>
		/// Neither is serialized directly; the XML carries one of the Constant, Field or Property
		/// attributes, whose setters fill both Type and Data.
		/// </summary>
		[XmlIgnore] public ParameterTypes Type { get {return _type;} set {_type = value;} }
		[XmlIgnore] public string Data { get {return _data;} set {_data = value;} }
		[XmlIgnore] public DBField FieldReference { get {return _fieldReference;} set {_fieldReference = value;} } //DBField Reference for Field Parameters

		#endregion Public Fields

		#region Public Methods

		public bool IsConstantParameter() { return (Type == ParameterTypes.Constant); }
		public bool IsFieldParameter() { return (Type == ParameterTypes.Field); }
		public bool IsPropertyParameter() { return (Type == ParameterTypes.Property); }
		#endregion Public Methods

		#region Serialized Properties

		[XmlAttribute("Constant")] 
		public string Constant 
		{ 
			get 
			{
				// Returning null when the type differs keeps the serializer from writing the other
				// two attributes, because null string attributes are omitted.
				if (Type != ParameterTypes.Constant) { return null; }
				return _data; 
			}
			set
			{
				// Null is the only type that lets a setter run without logging; if an element
				// carries two of these attributes, the one set last decides the type and the data.
				if (Type != ParameterTypes.Null)
				{
					// A null or empty value is shown as {NullData} in the log message only; the
					// stored value stays null or empty.
					string data = ((value == null) || (value.Length < 1)) ? "{NullData}" : value;
					string msg = string.Format("Constant overwriting previously defined parameter type {0} with {1}!", _type, data);
					Logger.LogError(Logger.Logs.Component, "ComponentParameter.Constant.set()", "{ConstantOverwrite}", this, msg);
				}
				_type = ParameterTypes.Constant; 
				_data = value; 
			}
		}

		[XmlAttribute("Field")] 
		public string Field	
		{ 
			get 
			{
				if (Type != ParameterTypes.Field) { return null; }
				return _data; 
			}
			set
			{
				if (Type != ParameterTypes.Null)
				{
					string data = ((value == null) || (value.Length < 1)) ? "{NullData}" : value;
					string msg = string.Format("Field overwriting previously defined parameter type {0} with {1}!", _type, data);
					Logger.LogError(Logger.Logs.Component, "ComponentParameter.Field.set()", "{FieldOverwrite}", this, msg);
				}
				_type = ParameterTypes.Field;
				_data = value; 
			}
		}

		[XmlAttribute("Property")] 
		public string Property 
		{ 
			get 
			{
				if (Type != ParameterTypes.Property) { return null; }
				return _data; 
			}
			set
			{
				if (Type != ParameterTypes.Null)
				{
					string data = ((value == null) || (value.Length < 1)) ? "{NullData}" : value;
					string msg = string.Format("Property overwriting previously defined parameter type {0} with {1}!", _type, data);
					Logger.LogError(Logger.Logs.Component, "ComponentParameter.Property.set()", "{PropertyOverwrite}", this, msg);
				}
				_type = ParameterTypes.Property;
				_data = value; 
			}
		}

		#endregion Serialized Properties

		#region Private Fields

		/// <summary>
		/// Null marks a parameter whose type has not been set yet.
		/// </summary>
		private ParameterTypes _type = ParameterTypes.Null;
		private string _data = null;
		private DBField _fieldReference = null;

		#endregion Private Fields
	} //End Class ComponentParameter

} //End Namespace GARLAVEX.Platform.DB
