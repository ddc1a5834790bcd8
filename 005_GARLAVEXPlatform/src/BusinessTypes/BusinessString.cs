/*
 * Wraps a string that may be null; Label turns null into an empty string, while ToString and the
 * string cast return it unchanged.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;

	public class BusinessString : BusinessType {
		private string _value;

		public string Value {
			get { return _value; }
			set { _value = value; }
		}

		public override string Label {
			get {
				if (Value != null) {
					return Value;
				}
				return "";
			}
		}

		[XmlIgnoreAttribute]
		public override object ObjectValue {
			get {
				return this.Value;
			}
			set {
				// Any object is stored through its ToString, so 42 becomes "42", and null stays
				// null.
				this.Value = (value == null) ? null : value.ToString();
			}
		}

		public static bool IsNullOrEmpty(BusinessString bString) {
			// True for a missing wrapper, a null value or a zero-length value.
			return bString == null || bString.Value == null || bString.Value.Length == 0;
		}

		public static BusinessString Copy(BusinessString bStringFrom) {
			BusinessString toString = null;
			if (bStringFrom != null) {
				// Copy returns a new wrapper, or null for a null one.
				toString = new BusinessString(bStringFrom.Value);
			}
			return toString;
		}

		public static explicit operator string(BusinessString bString) {
			if (bString != null)	return bString.Value;
			return null;
		}

		public static explicit operator BusinessString(string str) {
			return new BusinessString(str);
		}

		public override string ToString() {
			return Value;
		}

		public BusinessString(string Value) : base(typeof(string)) {
			_value = Value;
		}

		public BusinessString() : base(typeof(string)) {
			_value = null;
		}
	}
}
