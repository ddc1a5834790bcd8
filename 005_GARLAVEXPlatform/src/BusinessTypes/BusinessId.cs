/*
 * Wraps an int id with value equality; 0 counts as "no id" for NullId and IsEqual but not for the
 * operators.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;

	public class BusinessId : BusinessType {
		private int _value;

		public int Value {
			get { return _value; }
			set { _value = value; }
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
				// Convert.ToInt32 turns null into 0 and rounds a fractional number to the nearest
				// even int, so 2.5 becomes 2.
				this.Value = Convert.ToInt32(value);
			}
		}

		/// <summary>
		/// A missing id and the id 0 both stand for "no id".
		/// </summary>
		public static bool NullId(BusinessId bId) {
			return bId == (object)null || bId.Value == 0;
		}

		public static bool IsEqual(BusinessId bId1, BusinessId bId2) {
			if (NullId(bId1) || NullId(bId2)) {
				// Example: IsEqual(new BusinessId(0), null) is true, while new BusinessId(0) ==
				// null is false.
				return NullId(bId1) && NullId(bId2);
			}
			return bId1.Value == bId2.Value;
		}

		public static string DisplayId(BusinessId bId) {
			if (bId == (object)null)	return "{null}";
			return bId.Value.ToString();
		}

		public static BusinessId Copy(BusinessId bIdFrom) {
			BusinessId toId = null;
			if (bIdFrom != (object)null) {
				toId = new BusinessId(bIdFrom.Value);
			}
			return toId;
		}

		public static explicit operator int(BusinessId bId) {
			// A null id throws here.
			return bId.Value;
		}

		public static explicit operator BusinessId(int id) {
			return new BusinessId(id);
		}

		// Ids compare by value; two null ids are equal.
		public static bool operator ==(BusinessId bId1, BusinessId bId2) {
			// The casts to object compare references, so the overloaded operator is not called
			// again.
			if ((object)bId1 == null || (object)bId2 == null) {
				return (object)bId1 == (object)bId2;
			}
			return bId1.Value == bId2.Value;
		}

		public static bool operator !=(BusinessId bId1, BusinessId bId2) {
			return !(bId1 == bId2);
		}

		// A null id equals no number.
		public static bool operator ==(BusinessId bId, int id) {
			return (object)bId != null && bId.Value == id;
		}

		public static bool operator !=(BusinessId bId, int id) {
			return !(bId == id);
		}

		public override bool Equals(object obj) {
			BusinessId other = obj as BusinessId;
			// Matches ==: equal values are equal, and null or a non-id object never is;
			// GetHashCode uses the same value.
			return other != (object)null && other.Value == this.Value;
		}

		public override int GetHashCode() {
			return Value.GetHashCode();
		}

		public override string ToString() {
			return Value.ToString();
		}

		public BusinessId(int Value) : base(typeof(int)) {
			_value = Value;
		}

		public BusinessId() : base(typeof(int)) {
			// A new id with no value reads as "no id" to NullId.
			_value = 0;
		}
	}
}
