/*
 * Stores an e-mail address as a BusinessString whose Label is empty for null.
 */
namespace GARLAVEX.Platform.BusinessTypes {
	public class Email : BusinessString {
		public override string Label {
			get {
				if (Value != null) {
					return Value;
				}
				return "";
			}
		}

		public static Email Copy(Email emailFrom) {
			Email toEmail = null;
			// A null source and a null address both yield a null copy.
			if (emailFrom != null && emailFrom.Value != null) {
				toEmail = new Email(emailFrom.Value);
			}
			return toEmail;
		}

		public Email(string emailAddress) : base(emailAddress) {
		}

		public Email() {
		}
	}
}
