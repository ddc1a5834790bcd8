#region Using Directives

using System;
using System.Reflection;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using GARLAVEX.Platform.Serialization;
using StringWriter=System.IO.StringWriter;
using TextWriter=System.IO.TextWriter;
using StringReader=System.IO.StringReader;
using TextReader=System.IO.TextReader;
using Stream=System.IO.Stream;

#endregion

namespace GARLAVEX.Platform.Data
{
	#region DTO Base Class

	/// <summary>
	/// Maps business objects to and from XML using the DTO element and map attributes.
	/// </summary>
	public class DTO : EntityMapper
	{
		#region Class Data

		private DTOXmlElementAttribute[] _xmlElements;		// Instance copy of Element definition
		private DTOXmlMapAttribute[]     m_xmlMap;			// Instance copy of tag/property mappings

		protected string				m_filename = null;		// Name of file we read/wrote
		protected XmlTextWriter			m_xmlWriter = null;		// Current XML output stream
		protected XmlTextReader			m_xmlReader = null;		// Current XML input stream

		#endregion

		#region Construction

		/// <summary>
		/// Reads the element and map attributes once per instance (inherited ones included) and
		/// throws if either set is empty, so every later lookup may assume both arrays hold at
		/// least one entry.
		/// </summary>
		public DTO() : base(null)
		{
			int nSize;
			MemberInfo classType = GetType();

			// Save the Element Descriptions
			object[] attributes = classType.GetCustomAttributes(typeof(DTOXmlElementAttribute), true);
			nSize = attributes.GetLength(0);
            if (nSize == 0)
			{
				string strMsg = "DTO - The DTO needs an Element attribute";
                Logger.LogError(Logger.Logs.DTO, "DTO.DTO()", "{NoElementAttribute}", this, strMsg);
				throw new Exception(strMsg);
			}
			this._xmlElements = attributes as DTOXmlElementAttribute[];

			// Save the Object->DTO map
			attributes = classType.GetCustomAttributes(typeof(DTOXmlMapAttribute), true);
			if (attributes.GetLength(0) == 0)
			{
				string strMsg = "DTO - The DTO should have mapping table attributes";
                Logger.LogError(Logger.Logs.DTO, "DTO.DTO()", "{NoMappingTable}", this, strMsg);
				throw new Exception(strMsg);
			}
			this.m_xmlMap = attributes as DTOXmlMapAttribute[];
		}

		#endregion

		#region Factory Support

		/// <summary>
		/// Factory for creating a default DTO of the given Type.
		/// </summary>
		/// <param name="dtoType">Type of the DTO you want to create.</param>
		public static DTO Factory(System.Type dtoType)
		{
			// This constructs a default DTO
			object[] args = null;
			// Creates the instance through reflection with no arguments, so dtoType needs a
			// parameterless constructor; a type that is not a DTO comes back as null instead of
			// throwing.
			object obj = dtoType.InvokeMember(null,
				BindingFlags.CreateInstance | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, null, args);

			return obj as DTO;
		}

		#endregion

		#region Serialize

		public virtual void BeginSerialization(Stream writerStream, string[] comments)
		{
			this.BeginSerialization(writerStream, true, comments);
		}

		public virtual void BeginSerialization(Stream writerStream, bool fFormatDocument, string[] comments)
		{
			// Create and Setup XML Writer 
			UTF8Encoding encoding = new UTF8Encoding();
			// Only the formatted path writes the XML declaration and the leading comments; with
			// fFormatDocument false, any comments passed in are dropped.
			if (fFormatDocument)
			{
				this.m_xmlWriter = new XmlIndentTextWriter(writerStream, encoding);
				this.m_xmlWriter.Formatting = Formatting.Indented;
				this.m_xmlWriter.WriteStartDocument();
				if (comments != null)
				{
					foreach (string comment in comments )
					{
						this.m_xmlWriter.WriteComment(comment);
					}
				}
			}
			else 
			{
				this.m_xmlWriter = new XmlTextWriter(writerStream, encoding);
			}

			// Opens the first element that has neither a parent nor a child type as the document
			// root and stops. If no such element is declared, nothing is opened, and
			// EndSerialization then closes one element too many.
			for (int i = 0; i < this._xmlElements.Length; i++)
			{
				if (this._xmlElements[i].ParentElement == null && 
					this._xmlElements[i].ChildType == null)
				{
					this.m_xmlWriter.WriteStartElement(this._xmlElements[i].ElementName);
					return;
				}
			}
		}

		public virtual void SerializeCollection(EntityCollection collection)
		{
			if ( collection != null )
			{
				foreach ( Entity entity in collection.Entities )
				{
					if ( entity != null )
					{
						this.SerializeObject(entity);
					}
				}
			}
		}


		/// <summary>
		/// Writes one element for obj's exact runtime type, then its mapped properties, then its
		/// declared child elements, recursing into each child. A null obj writes nothing.
		/// </summary>
		public virtual void SerializeObject(BusinessObject obj)
		{
			if (obj == null)
			{
				return;
			}

			Entity pObject = null;

			object val = null;
			Type classType = obj.GetType();

			// Find the Element for the Reference Type
			DTOXmlElementAttribute element = this.GetDTOElementMap(classType);
			if ( element == null )
			{
				string strMsg = String.Format("DTO - Unable to Serialize since Type not in DTO. Type={0}", classType.ToString());
				Logger.LogError(Logger.Logs.DTO, "DTO.SerializeObject()", null, obj, strMsg);
				throw new Exception(strMsg);
			}

			this.m_xmlWriter.WriteStartElement(element.ElementName);

			// Walk the Business Object Property Map, using it to Automate the data transfer process.
			foreach ( DTOXmlMapAttribute map in this.m_xmlMap )
			{
				if (map != null)
				{
					if ( classType == map.ObjectType )
					{
						// A map entry without a property still writes an empty element, so the tag
						// always appears in the output.
						if ( map.PropertyName == null )
						{
							this.m_xmlWriter.WriteElementString(map.ElementName, "");
						}
						else
						{
							try
							{
								// Some standalone data objects are packaged within Entities
								// These entities server the role of a nested Object
								// For example, BOItems objects are packaged within a BOItemsEntity
								// object, which provides database serialization/ deserialization control.
								if ( map.NestedObject != null )
								{
									// When a property lives on a nested entity and that entity is
									// null, the element is still written empty instead of being
									// left out.
									pObject = (Entity) obj.GetPropValue(map.NestedObject);
									if ( pObject == null )
									{
										if (Logger.IsLoggingEnabled(Logger.Logs.DTO))
										{
											string strNested = (map.NestedObject == null) ? "{NullNestedName}" : map.NestedObject;
											string strProp = (map.PropertyName == null) ? "{NullPropName}" : map.PropertyName;
											string strMsg = String.Format("Nested Object '{0}' for Map Entry PropName='{1}' Type='{2}' is NULL!", 
												strNested, strProp, classType.ToString());
											Logger.Log(Logger.Logs.DTO, "DTO.SerializeObject()", map.PropertyName, map, strMsg);
										}
										val = null;
									}
									else 
									{
										val = pObject.GetPropValue(map.PropertyName);
									}
								}
								else
								{
									val = obj.GetPropValue(map.PropertyName);
								}

								// Values go out through ToString(), so their format depends on
								// each type's ToString and the current culture; reading back has
								// to parse the same text.
								if (val == null)
								{
									this.m_xmlWriter.WriteElementString(map.ElementName, "");
								}
								else 
								{
									// This only supports WriteElementString
									this.m_xmlWriter.WriteElementString(map.ElementName, val.ToString());
								}
							}
							catch (Exception ex)
							{
								Logger.LogError(Logger.Logs.DTO, "DTO.SerializeObject()", ((map == null) ? "{NullMapEntry}" : map.PropertyName), val, ex);
								// Rethrowing with "throw ex" resets the stack trace to this frame;
								// the error has already been logged.
								throw ex;
							}
						}
					}
				}
			} // foreach

			Type elementType;
			IList children;
			foreach ( DTOXmlElementAttribute childElement in this._xmlElements )
			{
				// Only elements whose ParentElement matches this element's name are treated as
				// children, so element names have to be unique within their parent.
				if ( childElement.ParentElement == element.ElementName )
				{
					val = obj.GetPropValue(childElement.PropName);
					if (val != null)
					{
						// Handles two different List types:
						// Entity Lists, and the generic Object Collection
						elementType = val.GetType();
						// Entity lists are tried first, then an exact ObjectCollection; anything
						// else is serialized as a single business object, and the cast throws if
						// it is not one.
						children = EntitySupport.GetEntitiesList(val);
						if ( children != null )
						{
							this.m_xmlWriter.WriteStartElement(childElement.ElementName);
							foreach ( Entity entity in children )
							{
								if ( entity != null )
								{
									this.SerializeObject(entity);
								}
							}
							this.m_xmlWriter.WriteEndElement();
						}
						else if (elementType == typeof(ObjectCollection))
						{
							this.m_xmlWriter.WriteStartElement(childElement.ElementName);
							object[] objects = ((ObjectCollection)val).Objects;
							foreach ( BusinessObject o in objects )
							{
								if ( o != null )
								{
									this.SerializeObject(o);
								}
							}
							this.m_xmlWriter.WriteEndElement();
						}
						else							
						{
                            this.SerializeObject((BusinessObject) val);
                        }
                    }
				}
			}

			this.m_xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Closes the root element opened by BeginSerialization and then closes the writer, so this
		/// instance cannot write again until BeginSerialization is called.
		/// </summary>
		public virtual void EndSerialization()
		{
			this.m_xmlWriter.WriteEndElement();
			this.m_xmlWriter.WriteComment("Copyright (c) 2005-2006 Contoso Software, Inc.  All Rights Reserved.");
			this.m_xmlWriter.Close();
		}

		#endregion

		#region Deserialization

		public virtual void BeginDeserialization(Stream readerStream)
		{
			// Create and Setup XML Reader 
			this.m_xmlReader = new XmlTextReader(readerStream);
			// With no resolver, external DTDs and entities are never fetched while reading.
			this.m_xmlReader.XmlResolver = null;
			// Whitespace nodes are dropped, so the depth checks and ReadString calls below only
			// ever see element and text nodes.
			this.m_xmlReader.WhitespaceHandling = WhitespaceHandling.None;

			// Needed to start things off
			this.m_xmlReader.Read();
		}

		/// <summary>
		/// Pulls the next object out of the stream. 
		/// </summary>
		public virtual object DeserializeNextObject()
		{
			int nestingLevel = 0;
			string strParent = null;


			// Go to the root/parent?
			if (!(this.m_xmlReader.EOF) && (this.m_xmlReader.NodeType != XmlNodeType.EndElement || this.m_xmlReader.Depth != 0))
			{
				// Skip to the next start tag
				while (this.m_xmlReader.NodeType != XmlNodeType.Element)
				{
					if (!this.m_xmlReader.Read())
					{
						return null;
					}
				}
			}
			else
			{
				return null;
			}

			// Determine our Parent Name based on the Element we are on.
			for (int i = 0; i < this._xmlElements.Length; i++)
			{
				if (this._xmlElements[i].ElementName == this.m_xmlReader.Name)
				{
					strParent = this._xmlElements[i].ParentElement;
					break;
				}
			}

			nestingLevel = this.m_xmlReader.Depth;

			return this.DeserializeNextObject(strParent, nestingLevel);
		}

		public virtual void EndDeserialization()
		{
			if (this.m_xmlReader != null)
			{
				this.m_xmlReader.Close();
				this.m_xmlReader = null;
			}
		}

		/// <summary>
		/// Reads one element whose position in the element tree is given by parent. An element with
		/// no child type is a wrapper: its start tag is consumed and the object inside it is
		/// returned instead.
		/// </summary>
		protected virtual object DeserializeNextObject(string parent, int nestingLevel)
		{
			BusinessObject obj = null;
			Type objType;

			object val = null;
			string strPropName = null;
			string strNestedObject = null;
			string elementName;
			DTOXmlMapAttribute	map = null;

			// Go to the root/parent?
			if (!(this.m_xmlReader.EOF) && (this.m_xmlReader.NodeType != XmlNodeType.EndElement || this.m_xmlReader.Depth != 0))
			{
				// Skip to the next start tag
				while (this.m_xmlReader.NodeType != XmlNodeType.Element)
				{
					if (!this.m_xmlReader.Read())
					{
						return null;
					}
				}
			}
			else
			{
				return null;
			}

			elementName = this.m_xmlReader.Name;
			DTOXmlElementAttribute element = this.GetDTOElementMap(parent, elementName);
			if ( element == null )
			{
				string strMsg = String.Format("DTO - Unable to deSerialize since Element not in DTO. Element={0}", elementName);
				Logger.LogError(Logger.Logs.DTO, "DTO.DeserializeNextObject()", parent, this, strMsg);
				throw new Exception(strMsg);
			}
			if ( element.ChildType == null )
			{
				// If there is no child object then all other properties belong to the parent
				this.m_xmlReader.ReadStartElement();
				obj = (BusinessObject)this.DeserializeNextObject(elementName, nestingLevel+1);
				return obj;
			}

			objType = element.ChildType;
			obj = EntityMapper.EntityFactory(objType);

			this.m_xmlReader.ReadStartElement();
			bool fSkipRead = false;
			do
			{
				fSkipRead = false;
				// Empty elements are skipped, so properties whose tags are self-closing keep the
				// values set by the entity factory.
				if (this.m_xmlReader.NodeType == XmlNodeType.Element && !(this.m_xmlReader.IsEmptyElement))
				{
					// A property mapping is checked before any child element, so a tag name used
					// for both always ends up as a property.
					map = this.GetDTOMapEntry(objType, this.m_xmlReader.Name);
					if (map != null)
					{
						if (map.PropertyName != null )
						{
							if ( objType == map.ObjectType )
							{
								// ReadString leaves the reader on the closing tag; the Read() in
								// the loop condition then steps past it.
								val = this.m_xmlReader.ReadString();
								strPropName = map.PropertyName;
								strNestedObject = map.NestedObject;
								this.SetPropValue(obj, strPropName, strNestedObject, val);
							}
						}
						else
						{
							string strName = ((this.m_xmlReader.Name == null) ? "{NullName}" : this.m_xmlReader.Name);
							string strMsg = String.Format("Element {0} found in DTO map with no associated Property!", strName);
							Logger.LogWarning(Logger.Logs.DTO, "DTO.DeserializeNextObject()", parent, this, strMsg);
						}
					}
					else
					{
						DTOXmlElementAttribute childElement = this.GetDTOElementMap(elementName, this.m_xmlReader.Name);
						if (childElement != null)
						{
							if (EntitySupport.IsEntitiesList(childElement.ChildType))
							{
								// Old form of serialization, did not support ObjectCollections.  We need
								// to detect the Entity list here.  We already did it above in ChildType.
								val = this.DeserializeObjectCollection(elementName, childElement.ChildType, nestingLevel+1);
							}
							else
							{
								val = this.DeserializeNextObject(elementName, nestingLevel+1);
								// The child already consumed its closing tag, so the reader sits on the next node.
								fSkipRead = true;
							}

							this.SetPropValue(obj, childElement.PropName, null, val);
						}
						else
						{
							string strName = ((this.m_xmlReader.Name == null) ? "{NullName}" : this.m_xmlReader.Name);
							string strMsg = String.Format("Element {0} not found in DTO map!", strName);
							Logger.LogWarning(Logger.Logs.DTO, "DTO.DeserializeNextObject()", parent, this, strMsg);
						}
					}
				}
			} while ((fSkipRead || this.m_xmlReader.Read()) &&
				(this.m_xmlReader.NodeType != XmlNodeType.EndElement ||
				this.m_xmlReader.Depth > nestingLevel));

			// Consumes this object's closing tag, so the reader ends on the following sibling or
			// on the parent's closing tag.
			this.m_xmlReader.ReadEndElement();
			return obj;
		}

		/// <summary>
		/// Builds a list of type listType from the wrapper element the reader is on. Each child is
		/// read one level deeper, and reading stops at the first null child or when the depth falls
		/// back to nestingLevel.
		/// </summary>
		protected virtual object DeserializeObjectCollection(string parent, Type listType, int nestingLevel)
		{
			// Go to the first child, grab name.
			if (this.m_xmlReader.EOF || (this.m_xmlReader.NodeType == XmlNodeType.EndElement && this.m_xmlReader.Depth == 0))
			{
				return null;
			}

			Entity child = null;
			string elementName = this.m_xmlReader.Name;
			DTOXmlElementAttribute element = this.GetDTOElementMap(parent, elementName);
			if ( element == null )
			{
				string strMsg = String.Format("DTO - Unable to deSerialize since Element not in DTO. Element={0}", elementName);
				Logger.LogError(Logger.Logs.DTO, "DTO.DeserializeObjectCollection()", parent, this, strMsg);
				throw new Exception(strMsg);
			}

			// Create the List specified.
			object list = EntitySupport.CreateListCollection(listType);

			// Move past Parent to Child read.
			m_xmlReader.ReadStartElement();

			// While we have children.....
			while ( this.m_xmlReader.Depth > nestingLevel )
			{
				child = (Entity)this.DeserializeNextObject(elementName, nestingLevel+1);
				if ( child == null )
				{
					break;
				}

				// Add the child to the parent.
				EntitySupport.AddEntityToList(list, child);
			}

			return list;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Always returns null. When nestedProp names a property that is null, the nested object is
		/// created through its parameterless constructor before the value is set; if the property
		/// type cannot be found, the value is silently dropped.
		/// </summary>
		private object SetPropValue(BusinessObject obj, string propName, string nestedProp, object propValue)
		{
			if (obj == null)
			{
				string strName = (propName == null || propName.Length < 1) ? "{NoPropName}" : propName;
				string strMsg =	String.Format("Business Object Parameter for Property {0} is NULL!", strName);
				Logger.LogError(Logger.Logs.DTO, "DTO.SetPropValue()", "{NullBusinessObject}", this, strMsg);
				return null;
			}

			object child = null;
			Type childType;
			BusinessObject bo = obj;

			if ( nestedProp != null)
			{
				// Some standalone data objects are packaged within Entities
				// These entities server the role of a nested Object
				// For example, BOItems objects are packaged within a BOItemsEntity
				// object, which provides database serialization/ deserialization control.
				// 
				// In this case, we are setting the values of the member variables of one of these sample BOItems Objects
				bo = (BusinessObject) obj.GetPropValue(nestedProp);
				if (bo == null)
				{
					// Nested entity is not instantiated, which is valid.
					// This occurs when the user does not add an item to a Cart or Selected Category
					// To avoid errors during DTO deserialization we create the Nested entity if the
					// value is not already set.
					childType = obj.GetPropType(nestedProp);
					if ( childType != null )
					{
						Type[] constructorParams = new System.Type[] {};
						// Throws a NullReferenceException here if the nested type has no public
						// parameterless constructor.
						ConstructorInfo constructorInfo = childType.GetConstructor(constructorParams);

						object[] oParams = new object[]{};
						bo = (BusinessObject)constructorInfo.Invoke(oParams);

						bo.SetPropValue(propName, propValue);
						obj.SetPropValue(nestedProp, bo);
					}
				}
				else
				{
					bo.SetPropValue(propName, propValue);
				}
			}
			else if (bo != null)
			{
				// Transfer standalone Data Object's Properties.
				// By contrast, this is setting the value of the BOItems Object itself.
				bo.SetPropValue(propName, propValue);
			}

			return child;
		}

		/// <summary>
		/// The first match wins, so a duplicate parent and name pair in the attributes hides any
		/// later entry.
		/// </summary>
		private DTOXmlElementAttribute GetDTOElementMap(string parent, string xmlElementName)
		{
			for (int i = 0; i < this._xmlElements.Length; i++)
			{
				if (this._xmlElements[i].ParentElement == parent &&
					this._xmlElements[i].ElementName == xmlElementName)
				{
					return this._xmlElements[i];
				}
			}
			return null;
		}

		private DTOXmlElementAttribute GetDTOElementMap(string parent, Type childType)
		{
			for (int i = 0; i < this._xmlElements.Length; i++)
			{
				if (this._xmlElements[i].ParentElement == parent &&
					this._xmlElements[i].ChildType == childType)
				{
					return this._xmlElements[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Ignores the parent, so if one type appears under several parents, the first declared
		/// element is used.
		/// </summary>
		private DTOXmlElementAttribute GetDTOElementMap(Type childType)
		{
			for (int i = 0; i < this._xmlElements.Length; i++)
			{
				if (this._xmlElements[i].ChildType == childType)
				{
					return this._xmlElements[i];
				}
			}
			return null;
		}

		private DTOXmlMapAttribute GetDTOMapEntry(Type objType, string xmlElementName)
		{
			for (int i = 0; i < this.m_xmlMap.Length; i++)
			{
				if (this.m_xmlMap[i].ElementName == xmlElementName &&
					objType == this.m_xmlMap[i].ObjectType)
				{
					return this.m_xmlMap[i];
				}
			}
			return null;
		}
		#endregion
	}

	#endregion
}
