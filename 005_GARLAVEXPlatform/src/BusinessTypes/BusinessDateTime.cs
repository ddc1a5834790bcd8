/*
 * Wraps a DateTime as a BusinessType and treats Timeline.NullDate as "no value", so Label then
 * gives an empty string and ObjectValue gives null. Both implicit conversions map a null wrapper
 * to NullDate. Copy returns a fresh NullDate wrapper rather than null when the source is null or
 * empty.
 */
namespace GARLAVEX.Platform.BusinessTypes {

	using System;
	using System.Xml.Serialization;

	public class BusinessDateTime : BusinessType {
		private DateTime _value;

		public DateTime Value {
			get { return _value; }
			set { _value = value; }
		}

		public override string Label {
			get {
				if (Value != Timeline.NullDate) {
					return Value.ToString();
				}
				return "";
			}
		}

		[XmlIgnoreAttribute]
		public override object ObjectValue {
			get {
				if (Value != Timeline.NullDate) {
					return Value;
				}
				else {
					return null;
				}
			}
			set {
				// Unboxing cast: a null value or a non-DateTime value throws here.
				this.Value = (DateTime) value;
			}
		}

		public static implicit operator DateTime(BusinessDateTime bdt) {
			if (bdt != null)	return bdt.Value;
			return Timeline.NullDate;
		}

		public static implicit operator BusinessDateTime(DateTime dt) {
			return new BusinessDateTime(dt);
		}

		public static BusinessDateTime Copy(BusinessDateTime bDateFrom) {
			BusinessDateTime toDate = (BusinessDateTime)Timeline.NullDate;
			if (bDateFrom != null && bDateFrom.Value != Timeline.NullDate) {
				toDate = new BusinessDateTime(bDateFrom.Value);
			}
			return toDate;
		}

		public BusinessDateTime(DateTime typeValue) : base(typeof(DateTime)) {
			this._value = typeValue;
		}

		public BusinessDateTime() : this(Timeline.NullDate) { }
	}
}
