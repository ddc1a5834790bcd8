/*
 * Holds a numeric quantity as a float paired with a UnitOfMeasure, while Label and ObjectValue
 * expose only the number. Copy and the typed constructors carry just the value, so a copy's UofM
 * stays null.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System.Xml.Serialization;

	public class BusinessQuantity : BusinessType {

		private float _value;
		private UnitOfMeasure _uofM;

		public float Value {
			get { return _value; }
			set { _value = value; }
		}

		public UnitOfMeasure UofM {
			get { return _uofM; }
			set { _uofM = value; }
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
				// Converts any boxed numeric (float, int, ...) to float, so fractional quantities
				// can come in through this setter.
				Value = System.Convert.ToSingle(value);
			}
		}

		public BusinessQuantity(float value) : base(typeof(float)) {
			_value = value;
		}

		public static BusinessQuantity Copy(BusinessQuantity bQtyFrom) {
			BusinessQuantity toQty = null;
			if (bQtyFrom != null) {
				toQty = new BusinessQuantity(bQtyFrom.Value);
			}
			return toQty;
		}

		/// <summary>
		/// The int is widened to float, which above 2^24 can round, e.g. 16777217 is stored as
		/// 16777216.
		/// </summary>
		public BusinessQuantity(int value) : base(typeof(float)) {
			_value = (float) value;
		}

		public BusinessQuantity() : base(typeof(float)) {
			_value = 0;
		}
	}
}
