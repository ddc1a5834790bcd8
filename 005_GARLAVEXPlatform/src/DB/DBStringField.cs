using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using GARLAVEX.Platform;

namespace GARLAVEX.Platform.DB {
	/// <summary>
	/// Summary description for StringField.
	/// </summary>

	public class DBStringField : DBField
	{
		/// <summary>
		/// Reads return this for DB NULL, so callers see null rather than an empty string.
		/// </summary>
		public const string NullString = null;
		
		private int _maxChars = 0;
		
		/// <summary>
		/// Max Chars to be Stored in the Database Value
		/// </summary>
		public int MaxChars {
			get {
				return _maxChars;
			}
			set {
				_maxChars = value;
			}
		}
		
		public DBStringField() {}

		public DBStringField (string name, DBConstraint constraint) : base (name, constraint) {}
		
		public DBStringField (string name, int len, DBConstraint constraint) : base (name, constraint) {
			_maxChars = len;
		}

		public override FieldTypes FieldType {
			get { return FieldTypes.String; }
		}

		public override string DbType {
			get {
				// A MaxChars of 0 yields "nvarchar(0)".
				return ("nvarchar(" + MaxChars.ToString() + ")");
			}
		}

		public override Type DotNetType {
			get { return typeof(string); }
		}
		
		public override int SqlType {
			get { return (int)System.Data.SqlDbType.NVarChar; }
		}
		
		public override bool QuotesNeeded() {
			return true;
		}
		
		/// <summary>
		/// Given a SqlDataReader, return the converted Row Value
		/// </summary>
		public override object GetValue(SqlDataReader dbRead) { 
			string val = NullString;
			// Looks up the ordinal by name because reader columns may come back in any order.
			int colIdx = dbRead.GetOrdinal(Name);
			if(!dbRead.IsDBNull(colIdx)) {
				val = dbRead.GetString(colIdx);
			} 
			return val;
		}
		
		/// <summary>
		/// Given a DataRow, return the converted Row Value
		/// </summary>
		public override object GetValue(DataRow row) { 
			string val = NullString;
			if(!row.IsNull(Name)) {
				val = (string)row[Name];
			}
			return val;
		}

		/// <summary>
		/// Returns "" (not null) for null or empty input; the result is meant to sit inside single
		/// quotes in SQL.
		/// </summary>
		public static string Clean(string str, DBField field) {
			// Return Empty String if Null or Empty
			if(str == null || str.Length < 1) return "";
			
			// Clean String in Case of Too Long of String - Limit to MaxSize if MaxSize > 0
			string strClean = str;
			// Stays 0 for non-string fields, which disables both truncation steps.
			int maxSize = 0;
			DBStringField dsf = (field as DBStringField);
			if (dsf != null)
			{
				maxSize = dsf.MaxChars;
				// Truncation happens before quote doubling, so doubling can push the length past
				// maxSize again.
				if(maxSize > 0 && str.Length > maxSize) {
					strClean = str.Substring(0, maxSize);
				}
			}
			// String Too Long - Reduce Length to Max Limit if not 0
			string ret = strClean.Replace("'", "''");  
			
			// 4/28/2017 - NOTE: Some Time when we get too many quotes (i.e. an odd number) for larger sql queries
			// Sql returns a Syntax Error - Unclosed Quote in Label
			// So Need to Check that we have an Even Number of Quotes - If Not, Remove a Character and Try Again!
			if(maxSize > 0 && ret != null && ret.Length > maxSize)
			{
				// Check to see if we have an Even Number of Single Quotes on this string (Must Account for 2 for Each)
				string retRestr = ret.Substring(0, maxSize);
				
				// Do this first since Clean is Called a Lot
				if(retRestr != null) 
				{
					// An odd count means the cut split a doubled quote pair. Example: maxSize 3,
					// "ab'c" doubles to "ab''c", the first 3 chars "ab'" hold one quote, so only
					// "ab" is kept.
					int numQuotes = StrUtil.CountChar(retRestr, '\'');
					if(numQuotes % 2 == 1) 
					{
						// Cuts from the full escaped string at one less than maxSize, dropping the
						// lone trailing quote.
						retRestr = ret.Substring(0, maxSize - 1);
					}
				}
				ret = retRestr;
			}
			
			return ret; 
		}
		
	}
}
