using System;
using System.Xml;
using System.Xml.Serialization;

namespace GARLAVEX.Platform.Data
{
	/// <summary>
	/// DBXmlElement attribute defines the C# Class Member names and corresponding database storage information
	/// and is used to create new entities in a local database. One or more attributes are defined for each class
	/// which supports persistance.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Class, AllowMultiple=true)]
	public class DTOXmlElementAttribute : System.Attribute
	{
		/// <summary>
		/// AllowMultiple lets one class carry an entry per mapped member. Reading them back needs
		/// GetCustomAttributes, as a single-attribute lookup throws when several are present.
		/// </summary>
		private string _parentElement;
		private string _propName; // same as GARLAVEX.Platform.Data.DTOXmlMapAttribute.PropertyName
		private System.Type _childType; // same as XmlElementAttribute.Type
		private string _xmlElement; // same as GARLAVEX.Platform.Data.DTOXmlMapAttribute.ElementName

		public DTOXmlElementAttribute(string propName, int level)
		{
		}
		
		public DTOXmlElementAttribute(string parentElement, string propName, System.Type childType, string xmlElement)
		{
			// At this time, map level is not being defined nor implemented!
			_parentElement = parentElement;
			_propName = propName;
			_childType = childType;
			_xmlElement = xmlElement;
		}

		public string ParentElement
		{
			get {return _parentElement;}
			set {_parentElement = value;}
		}
		public string PropName
		{
			get {return _propName;}
			set {_propName = value;}
		}
		public System.Type ChildType
		{
			get {return _childType;}
			set {_childType = value;}
		}
		/// <summary>
		/// ElementName is not to be used with ChildType.
		/// </summary>
		public string ElementName
		{
			get {return _xmlElement;}
			set {_xmlElement = value;}
		}
	}

	/// <summary>
	/// DBXmlMap attribute defines the C# Class Member names and corresponding database storage information
	/// and is used to create new entities in a local database. One or more attributes are defined for each class
	/// which supports persistance.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Class, AllowMultiple=true)]
	public class DTOXmlMapAttribute : System.Attribute
	{
		private Type _objType = null;
		private string _nestedObj = null;
		private string _propName = null;
		private string _xmlElement = null;

		/// <summary>
		/// Each map ties one property of ObjectType, optionally inside NestedObject, to an XML
		/// element name.
		/// </summary>
		public DTOXmlMapAttribute(Type objType, string nestedObj, string propName, string xmlElement)
		{
			_objType = objType;
			_nestedObj = nestedObj;
			_propName = propName;
			_xmlElement = xmlElement;
		}

		public Type ObjectType
		{
			get {return _objType;}
			set {_objType = value;}
		}
		public string NestedObject
		{
			get {return _nestedObj;}
			set {_nestedObj = value;}
		}
		public string PropertyName
		{
			get {return _propName;}
			set {_propName = value;}
		}
		/// <summary>
		/// ElementName must be peered with a corresponding DTOXmlElementAttribute.ChildType.
		/// </summary>
		public string ElementName
		{
			get {return _xmlElement;}
			set {_xmlElement = value;}
		}
	}

	/// <summary>
	/// The Transport Data Object (DTO) framework defines a relatively easy way for Data Entity Types
	/// to be marked as serializable to XML and can be re-constituted at runtime through use of the Attribute.
	/// The framework must assure mappings from Serializable data entity types to C# classes are in place before
	/// serializing the object to be returned by remote method.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Class, AllowMultiple=false)]
	public class DTOXmlNamespace : System.Xml.Serialization.XmlTypeAttribute
	{
		/// <summary>
		/// Deriving from XmlTypeAttribute lets a marked class take this fixed namespace without one
		/// being passed at each use. AllowMultiple=false permits one per class, so every marked
		/// type shares the same Data namespace.
		/// </summary>
		public DTOXmlNamespace() 
		{
			// Xml namespace must not be at the Data.Common_1_0 level . . . at the least, Data . . .
			this.Namespace = "http://schemas.example/2005/1/Data"; 
		}
	}
}
