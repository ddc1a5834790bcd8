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
				// Converts the boxed number to decimal, so a boxed int or a boxed decimal is accepted here.
				Value = System.Convert.ToDecimal(value);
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
