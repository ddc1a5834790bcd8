/*
 * Names a unit as a string BusinessType; Label turns a null name into an empty string, while
 * ObjectValue still returns null.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System.Xml.Serialization;

	public class UnitOfMeasure : BusinessType {
		private string _value;

		public string Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}

		public override string Label {
			get {
				if (this.Value == null) {
					return "";
				}
				return this.Value.ToString();
			}
		}

		public override object ObjectValue {
			get {
				return this.Value;
			}
			set {
				// The cast accepts null but throws for a non-string value.
				Value = (string) value;
			}
		}

		public UnitOfMeasure(string Value) : base(typeof(string)) {
			_value = Value;
		}

		public UnitOfMeasure() : base(typeof(string)) {
		}
	}
}
