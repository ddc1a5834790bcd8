namespace GARLAVEX.Platform.BusinessTypes {
	using System.Xml.Serialization;

	public class BusinessPercent : BusinessType {
		private decimal _value;

		public decimal Value {
			get { return _value; }
			set { _value = value; }
		}

		public override string Label {
			get {
				return this.Value.ToString();
			}
		}

		public override object ObjectValue {
			get {
				return this.Value;
			}
			set {
				// Unboxes as int, so only a boxed int is accepted here; a boxed decimal throws.
				Value = (decimal) (int) value;
			}
		}

		public BusinessPercent(decimal Value) : base(typeof(decimal)) {
			_value = Value;
		}

		public BusinessPercent() : base(typeof(decimal)) {
			_value = 0;
		}
	}
}
