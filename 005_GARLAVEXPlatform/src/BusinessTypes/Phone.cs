/*
 * Holds a phone number as a plain string BusinessType whose Label is an empty string for null. It
 * converts implicitly to and from string. SplitPhone cuts the Label at hyphens into at most three
 * parts.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	using System;
	using System.Xml.Serialization;

	public class Phone : BusinessType {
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

		public static Phone Copy(Phone phoneFrom) {
			Phone toPhone = null;
			// A null number yields a null copy, not an empty Phone.
			if (phoneFrom != null && phoneFrom.Value != null) {
				toPhone = new Phone(phoneFrom.Value);
			}
			return toPhone;
		}

		#region Implicit Conversions

		[XmlIgnoreAttribute]
		public override object ObjectValue {
			get {
				return this.Value;
			}
			set {
				Value = (string) value;
			}
		}

		/// <summary>
		/// Example: "555-123-4567" gives "555", "123" and "4567"; "555123" gives "555123", "", "";
		/// any fourth part is dropped.
		/// </summary>
		public void SplitPhone(out string phone1, out string phone2, out string phone3) {
			phone1 = ""; phone2 = ""; phone3 = "";
			string phone = this.Label;
			if (phone != null && phone.Length > 0) {
				string[] phoneSplit = phone.Split('-');
				if (phoneSplit != null) {
					if (phoneSplit.Length > 0) {
						phone1 = phoneSplit[0];
					}
					if (phoneSplit.Length > 1) {
						phone2 = phoneSplit[1];
					}
					if (phoneSplit.Length > 2) {
						phone3 = phoneSplit[2];
					}
				}
			}
		}

		/// <summary>
		/// A null Phone converts to an empty string rather than null.
		/// </summary>
		public static implicit operator string(Phone phone) {
			if (phone != null)	return phone.Label;
			return "";
		}

		public static implicit operator Phone(string str) {
			return new Phone(str);
		}
		#endregion

		#region Ctors

		public Phone(string number) : base(typeof(string)) {
			_value = number;
		}

		public Phone() : base(typeof(string)) {
	
		}
		#endregion
	}
}
