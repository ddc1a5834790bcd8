using System;

namespace GARLAVEX.Platform.DB {
	/// <summary>
	/// Wraps one column's raw constraint text and derives the fragments used when building a Create
	/// Table statement.
	/// </summary>
	public class DBConstraint {
	
		private string _dbaseConstraint = null;
		private bool _identity = false;
		private bool _nullAllowed = false;

		public DBConstraint(string dbaseConstraint) {
			_dbaseConstraint = dbaseConstraint;
		}

		/// <summary>
		/// This is the full string constraint retrieved from the database.
		/// </summary>
		public string DbaseConstraint {
			// Never returns null, so the IndexOf calls below need no null check.
			get {
				if (_dbaseConstraint != null) {
					return _dbaseConstraint;
				}
				return "";
			}
		}
		
		/// <summary>
		/// Is this an Identity constraint?
		/// </summary>
		public bool Identity {
			get {
				return _identity;
			}
			set {
				_identity = value;
			}
		}

		public bool NullAllowed {
			get {
				return _nullAllowed;
			}
			set {
				_nullAllowed = value;
			}
		}

		/// <summary>
		/// String representation of Nullability for this column in a Create Table statement.
		/// </summary>
		public string NullConstraint {
			get {
				if (!NullAllowed) {
					return "NOT NULL";
				}
				return "NULL";
			}
		}

		/// <summary>
		/// String representation for identity constraint in a Create Table statement.
		/// </summary>
		public string IdentityConstraint {
			get {
				string constraint = "";
				// Empty unless Identity is set, even when the raw text contains IDENTITY.
				if (_identity) {
					
					// Now we have something like "IDENTITY (12345, 1)"
					int idPos = DbaseConstraint.IndexOf("IDENTITY");
					if (idPos >= 0) {
						string constr = DbaseConstraint.Substring(idPos);

						int spacePos = constr.IndexOf(" ");
						int closePos = constr.IndexOf(")");
						bool hasArgs = constr.Substring("IDENTITY".Length).TrimStart().StartsWith("(");
						// Keeps the text through the closing parenthesis, so "IDENTITY (12345, 1)"
						// keeps its seed and increment; otherwise up to the first space.
						if (hasArgs && closePos > 0) {
							constraint = constr.Substring(0, closePos + 1);
						} else if (spacePos > 0) {
							constraint = constr.Substring(0, spacePos);
						} else {
							constraint = constr;
						}
					}
				}
				return constraint;
			}
		}

		/// <summary>
		/// String representation for a Default constraint in a Create Table statement.
		/// </summary>
		public string DefaultConstraint {
			get {
				// Returns everything from DEFAULT to the end of the raw text, or null when there
				// is none.
				int iPos = DbaseConstraint.IndexOf("DEFAULT");
				if (iPos < 0) {
					return null;
				}
				return DbaseConstraint.Substring(iPos);
			}
		}

	}
}
