using System;
using System.Collections.Specialized;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// GARLAVEX Collection which provides a hashtable type collection that uses NameObjectCollectionBase so the names are case-insensitive.
	/// Modeled after ConfigurationSettings class.
	/// </summary>
	public class ObjectCollection : NameObjectCollectionBase
	{
		public bool IsNull(string key)
		{
			if (BaseGet(key) == null)
			{
				return true;
			}
			return false;
		}

		public bool IsNull(Enum key)
		{
			return IsNull(key.ToString());
		}

		public object this[string key]
		{
			get 
			{ 
				// A stored null and a missing key both read as null.
				if (this.IsNull(key) == true)
				{
					return null;
				}
				return this.BaseGet(key);
			}
			set 
			{ 
				this.BaseSet(key, value); 
			}
		}

		public object this[int key]
		{
			get 
			{ 
				// Integer keys are stored as their decimal text, so this[5] and this["5"] are the
				// same entry.
				return this.BaseGet(key.ToString()); } 
			set 
			{ 
				this.BaseSet(key.ToString(), value); 
			}
		}

		public object this[Enum key]
		{
			get 
			{ 
				// Enum keys use the member name, so members with the same name in different enum
				// types share an entry.
				return this[key.ToString()]; 
			}
			set 
			{ 
				this[key.ToString()] = value; 
			}
		}
		public Object[] Objects
		{
			get
			{
				return this.BaseGetAllValues(typeof(System.Object));
			}
		}
	}
}
