namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;

	// NOTE: The real reason we wrap things like BusinessMoney (Decimal)
	// with an object is so that we can have meta data associated.

	public class BusinessMoney : BusinessType {
		private decimal _value;

		public decimal Value {
			get { return _value; }
			set { _value = value; }
		}

		public static bool IsPositive(BusinessMoney bMoney) {
			// Null counts as not positive, as does zero.
			if (bMoney != null && bMoney.Value > 0) {
				return true;
			}
			return false;
		}

		public override string Label {
			get {
				return this.Value.ToString();
			}
		}

		[XmlIgnoreAttribute]
		public override object ObjectValue {
			get {
				return this.Value;
			}
			set {
				// Converts any boxed numeric value, such as int, decimal or double, to decimal.
				Value = Convert.ToDecimal(value);
			}
		}

		public static BusinessMoney Copy(BusinessMoney bMoneyFrom) {
			// Unlike the date Copy, a null source returns null.
			BusinessMoney toMoney = null;
			if (bMoneyFrom != null) {
				toMoney = new BusinessMoney(bMoneyFrom.Value);
			}
			return toMoney;
		}

		public BusinessMoney(decimal Value) : base(typeof(decimal)) {
			_value = Value;
		}

		public BusinessMoney() : base(typeof(decimal)) {
			_value = 0;
		}
	}
}
