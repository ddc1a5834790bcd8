/*
 * Stores entities in a NameObjectCollectionBase keyed by strings, so an int key and a BusinessId
 * key reach the same entry whenever their ToString results match. Add assigns the next free
 * integer key. The property lookups scan the entities in stored order and use the first entity
 * that has the property.
 */
using System;
using System.Collections.Specialized;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// EntityCollection Class - loosely type collection of entities, may not all be the same type
	/// </summary>
	public class EntityCollection : NameObjectCollectionBase
	{
		// test for entity being null
		public bool IsNull(BusinessId id)
		{
			// Also returns true when the key is absent.
			if (base.BaseGet(id.ToString()) == null)
				return true;
			return false;
		}

		public void TryGetValue(BusinessId key, out Entity entity)
		{
			// There is no found flag; a missing key simply leaves entity null.
			entity = (Entity)base.BaseGet(key.ToString());
		}

		public void Remove(BusinessId key)
		{
			base.BaseRemove(key.ToString());
		}

		public Entity this[int key]
		{ 
			get { return base.BaseGet(key.ToString()) as Entity; }
			set { base.BaseSet(key.ToString(), value); }
		}

		public Entity this[BusinessId key]
		{ 
			get { return base.BaseGet(key.ToString()) as Entity; }
			set { base.BaseSet(key.ToString(), value); }
		}

		public Entity[] Entities
		{
			// Copies all values into a new array on each call.
			get { return (Entity[])base.BaseGetAllValues(typeof(Entity)); }
		}

		public object GetPropertyUnderlyingValue(string property)
		{
			if (property == null)
				throw new ArgumentNullException();
			object val = null;
			foreach (Entity e in Entities)
			{
				if (e != null && e.IsEntityProperty(property))
				{
					val = e.GetNamespaceProperty(property);
					// BusinessType values are unwrapped to ObjectValue, and the search stops at
					// the first entity that has the property even if its value is null.
					if (val != null && val is BusinessType)
						val = ((BusinessType)val).ObjectValue;
					break;
				}
			}
			return val;
		}

		public string GetProperty(string property)
		{
			if (property == null)
				throw new ArgumentNullException();
			string val = null;
			foreach (Entity e in Entities)
			{
				if (e != null && e.IsEntityProperty(property))
				{
					object o = e.GetNamespaceProperty(property);
					// Unlike GetPropertyUnderlyingValue, a null value does not stop the search, so
					// the next entity with the property is tried.
					if (o != null)
					{
						val = o.ToString();
						break;
					}
				}
			}
			return val;
		}

		public int Add(object value)
		{
			lock (this)
			{
				// check for null, must be Entity
				if (value == null)
					throw new ArgumentNullException("value");
				if (!(value is Entity))
					throw new ArgumentException("value must derive from the Entity class");
				string[] keys = base.BaseGetAllKeys();
				int key = keys.Length;
				// Example: with keys "0", "1" and "3", the count 3 is already taken, so the key
				// becomes 4. The lock covers this scan and the add together.
				while (Array.IndexOf(keys, key.ToString()) >= 0)
					key++;
				base.BaseAdd(key.ToString(), value);
				return key;
			}
		}
	};
}
