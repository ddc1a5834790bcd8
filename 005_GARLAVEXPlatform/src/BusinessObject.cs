/*
 * Reads, writes and inspects public instance members of the running object by name through
 * reflection. GetPropValue and SetPropValue resolve a name against both properties and fields, and
 * turn any reflection failure into an InvalidPropertyException that carries the member name.
 * GetPropType logs and returns null instead of throwing. IsPropertyExist checks public properties
 * only, so a public field that get and set accept is reported as absent.
 */
namespace GARLAVEX.Platform {
	using System;
	using System.Reflection;
	using Util = GARLAVEX.Platform.MiscUtils;

	public class BusinessObject {
		#region Ctors

		public BusinessObject() {}
		#endregion

		#region Public Properties

		// CONTRACT: Explicitly only public properties are allowed to be set
		// Note: InvokeMember not thread safe (object level concurrency)
		public virtual object GetPropValue(string propName) {
			try {
				// Property and field flags are combined, so a public field of this name is read
				// like a property; a non-public or unknown name ends in the catch.
				return GetType().InvokeMember(propName, BindingFlags.Public | BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.Instance, null, this, null);
			}
			catch(Exception e) {
				throw new InvalidPropertyException("BusinessObject.GetPropValue()", null, this, propName, e);
			}
		}

		// CONTRACT: Explicitly only public properties are allowed to be set
		public virtual void SetPropValue(string propName, object propValue) {
			// InvokeMember takes the new value as a one-element argument array.
			object[] args = new object[1];
			args[0] = propValue;
			try {
				// Note: InvokeMember not thread safe (object level concurrency)
				GetType().InvokeMember(propName,
					BindingFlags.Public
					| BindingFlags.SetProperty
					| BindingFlags.SetField
					| BindingFlags.Instance,
					null,
					this,
					args );
			}
			catch( Exception e ) {
				// The value's text goes into the exception; a null value is shown as a fixed
				// placeholder because null has no ToString.
				string strPropVal = (propValue == null) ? "{NullPropertyValue}" : propValue.ToString();
				throw new InvalidPropertyException("BusinessObject.SetPropValue()", strPropVal, this, propName, e);
			}
		}

		public virtual System.Type GetPropType(string propName) {
			System.Type propType = null;
			string msg;
			if (propName == null || propName.Length < 0) {
				msg = String.Format("Null or Blank Property Name Parameter!");
				Logger.LogError(Logger.Logs.BusinessType, "BusinessObject.GetPropType()", "{NullPropName}", this, msg);
				return null;
			}

			Type t = GetType();
			// Properties win; a field is looked up only when no public property of that name
			// exists.
			PropertyInfo p = t.GetProperty(propName);
			if (p != null) {
				propType = p.PropertyType;
			}
			else {
				FieldInfo f = t.GetField(propName);
				if (f != null) {
					propType = f.FieldType;
				}
			}
			if (propType == null) {
				msg = String.Format("Get Property Type Failed for Property Name {0}!", propName);
				Logger.LogError(Logger.Logs.BusinessType, "BusinessObject.GetPropType()", "{NullPropName}", this, msg);
				return null;
			}
			return propType;
		}

		public virtual bool IsPropertyExist(string property) {
			Type objType = GetType();
			PropertyInfo p = objType.GetProperty(property);
			if (p == null) {
				return false;
			}
			return true;
		}
		#endregion
	}
}
