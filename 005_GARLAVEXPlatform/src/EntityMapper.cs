using System;
using System.Reflection;

using GARLAVEX.Platform.DB;

namespace GARLAVEX.Platform {
	/// <summary>
	/// EntityMapper is an abstract class that must be inherited to implement an EntityMapper class for an GARLAVEX.Entities.Entity.
	/// </summary>
	public abstract class EntityMapper {
	
		private Type _entityType = null;

		/// <summary>
		/// The Entity Type that this Mapper instance encapsulates.
		/// </summary>
		public Type EntityType {
			get {
				return _entityType;
			}
			set {
				_entityType = value;
			}
		}

		public EntityMapper(Type entityType) {
			_entityType = entityType;
		}

		/// <summary>
		/// A Virtual Function that calls the correct EntityFactory() based upon whether an Entity has an EntityMapper.
		/// </summary>
		public virtual Entity EntityFactory() {
			return null;
		}
		
		/// <summary>
		/// Handles the case where the Entity has an EntityMapper as well as the case where the Entity has a Creator.  Calls the appropriate one.
		/// </summary>
		/// <param name="objType"></param>
		public static Entity EntityFactory(Type objType) {
			Entity eObj = null;
			try {
				bool fHasMapper=true;
				//This is so that we don't get into infinite loop with the few EntityMapper constructor calls that call EntityFactory()
				if (objType.FullName == "GARLAVEX.Entities.NoteHistory" || objType.FullName == "GARLAVEX.Entities.ShippingRateEntry" || objType.FullName == "GARLAVEX.Platform.Entities.Location") {
					fHasMapper=false;
				}
				DBEntityMapper dbem=null;
				if (fHasMapper) {
					dbem = GlobalRegistry.AppConnector.EntityMapperFactory(objType);
				}
				if (dbem != null) {
					eObj = dbem.EntityFactory();	// Uses CreateInstance to create a new Entity, given a Type and no params.
				} else {
					// Invoke function on Entity to make a new instance.
					// We'll try to find a constructor that takes no parameters.
					Type[] types = new Type[0];
					ConstructorInfo ctor = objType.GetConstructor(types);
					// Throws if there is no public parameterless constructor; the catch logs it
					// and the finally then throws.
					eObj = (Entity)ctor.Invoke(null);
				}
			} catch (Exception e) {
				string s = string.Format("EntityMapper - Unable to create Entity.  Type={0}, e={1}", objType.ToString(), e.Message);
				Logger.LogError(Logger.Logs.DataMapper, "EntityMapper.EntityFactory()", null, null, s);
			} finally {
				// Should have an Entity created by now!!!
				if (eObj == null) {
					string s = string.Format("EntityMapper - Unable to create Entity.  Type={0}", objType.ToString());
					throw new Exception(s);
				}
			}

			return eObj;
		}

		/// <summary>
		/// Sets a property value on the entity, or on one of its nested objects.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="propName"></param>
		/// <param name="nestedProp"></param>
		/// <param name="propValue"></param>
		protected void SetPropValue(Entity obj, string propName, string nestedProp, object propValue) {
			if (obj == null) {
				string s = (propName == null || propName.Length < 1) ? "{NoPropName}" : propName;
				string message = string.Format("Entity Object Parameter for Property {0} is NULL!", s);
				Logger.LogError(Logger.Logs.Entity, "EntityMapper.SetPropValue()", "{NullEntity}", this, message);
				return;
			}

			Type nestedEntityType;
			BusinessObject entity = obj;
			
			if (nestedProp != null) {
				// if there is a nested object, get it first.
				entity = (BusinessObject)obj.GetPropValue(nestedProp);
				if (entity == null) {
					// only create an instance when we're going to set a property on it.
					nestedEntityType = obj.GetPropType(nestedProp);
					if (nestedEntityType != null) {
						Type[] types = new Type[0];
						ConstructorInfo ctor = nestedEntityType.GetConstructor(types);
						object[] nestedObj = new object[0];
						entity = (BusinessObject)ctor.Invoke(nestedObj);
						// now store back the newly created object to the original 'obj'
						obj.SetPropValue(nestedProp, entity);	
					}
				}
			}

			// Reached when the nested property's type could not be found, so there is nothing to
			// set the value on.
			if (entity == null) {
				throw new InvalidPropertyException("EntityMapper.SetPropValue()", null, obj, propName);
			}

			entity.SetPropValue(propName, propValue);
		}

		/// <summary>
		/// Gets a property value from the entity, or from one of its nested objects.
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="propName"></param>
		/// <param name="nestedProp"></param>
		protected object GetPropValue(Entity entity, string propName, string nestedProp) {
			object propValue=null;
			Entity nestedObj = null;

			// we have a nested object we need to access instead.
			if (nestedProp != null) {
				// A missing nested object yields null rather than being created, unlike
				// SetPropValue.
				nestedObj = (Entity)entity.GetPropValue(nestedProp);
				if (nestedObj != null) {
					propValue = nestedObj.GetPropValue(propName);
				}
			} else {
				// otherwise we use the 'base' object.
				propValue = entity.GetPropValue(propName);
			}

			return propValue;
		}
	}
}
