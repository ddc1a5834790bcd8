/*
 * Holds any enum value as a BusinessType whose DataType is System.Enum; a null value gives an
 * empty Label and a null ObjectValue.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;


	public class BusinessEnum : BusinessType {
		private Enum _value;

		public Enum Value {
			get { return _value; }
			set { _value = value; }
		}

		public override string Label {
			get {
                if (Value != null) {
                    return Value.ToString();
                }
                else {
                    return "";
                }
			}
		}

		[XmlIgnoreAttribute]
		public override object ObjectValue {
			get {
				return Value;
			}
			set {
				// The cast lets null through but throws for a value that is not an enum.
				_value = (Enum) value;
			}
		}

		public BusinessEnum(Enum value) : base(typeof(Enum)) {
			_value = value;
		}

		public BusinessEnum() : base(typeof(Enum)) {}
	}
}
