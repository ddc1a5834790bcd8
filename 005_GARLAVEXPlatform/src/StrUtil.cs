/*
 * Static string helpers: null-safe copy and case-insensitive compare, character counting and
 * filtering, CR-LF trimming, separator appending, enum parsing, stream/string transfer, full-name
 * joining and splitting, and country-name normalizing. Most filters return null or empty input
 * unchanged; otherwise they rebuild the string with a StringBuilder that keeps only the wanted
 * characters. The name and country helpers build on the others: CreateFullName uses
 * AddTrailingSpace, and ConvertCountry uses RemoveNonAlpha and Compare. The enum helpers log
 * through Logger and throw on a non-enum type, while a failed parse falls back to a default value.
 */
#region Using
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using GARLAVEX.Platform.com.beldavex.www;
using GARLAVEX.Platform;
#endregion Using

namespace GARLAVEX.Platform
{
	public class StrUtil
	{
		#region Trim Methods

		public const string strSpaceCharacter = " ";
		public const string strCommaCharacter = ",";
		public const char ZeroDigit = '0';
		public const char NineDigit = '9';
		public const string EmptyString = "";

		#region SafeString()

		public static string SafeString(string str) 
		{
			// Maps null to the empty string; any other value, empty included, is returned as is.
			return ((str != null) ? str : string.Empty);
		}

		#endregion SafeString()

		#region Copy()

		public static string Copy(string strFrom) 
		{ // Return a copy of the passed String.
		
			string strCopy = null;

			// Null in gives null out; otherwise String.Copy returns a new string instance with the
			// same characters.
			if (strFrom != null) 
			{
				strCopy = String.Copy(strFrom);
			}

			return strCopy;
		}

		#endregion Copy()

		#region Compare()

		public static bool Compare(string str1, string str2) 
		{
			// Empty strings are turned into null first, so "" and null compare as equal.
			if (str1 != null && str1.Length < 1) 
			{
				str1 = null;
			}

			if (str2 != null && str2.Length < 1) 
			{
				str2 = null;
			}

			if (str1 != null && str2 != null) 
			{
				// Both sides are upper-cased and compared with the current culture's rules, so
				// "abc" and "ABC" match.
				string str1Upper = str1.ToUpper();
				string str2Upper = str2.ToUpper();
				if (str1Upper.CompareTo(str2Upper) == 0) 
				{
					return true;
				} 
				else 
				{
					return false;
				}
			} 
			else if (str1 == null && str2 == null) 
			{ // Both null
				return true;
			} 
			else 
			{ // One of them is null
				return false;
			}
		}

		#endregion Compare()

		#region CountChar()

		public static int CountChar(string str, char chCount) 
		{
			int nCount = 0;

			// A null string counts as zero occurrences.
			if (str != null) 
			{
				foreach(char c in str)
				{
					if (c == chCount) 
					{
						nCount++;
					};
				}
			}

			return nCount;
		}

		#endregion CountChar()

		#region RemoveNonDigits()

		public static string RemoveNonDigits(string str)
		{
			if (str == null || str.Length < 1) 
			{
				return str;
			};

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in str)
			{
				// Keeps only ASCII '0' through '9': "(555) 12-34" becomes "5551234".
				if (ZeroDigit <= c && c <= NineDigit) 
				{
					sb.Append(c);
				};
			}

			return sb.ToString();
		}

		#endregion RemoveNonDigits()

		#region RemoveWhiteSpace()

		public static string RemoveWhiteSpace(string str)
		{
			if (str == null || str.Length < 1) 
			{
				return str;
			};

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in str)
			{
				// Keeps only ASCII letters and digits, so punctuation is dropped along with
				// spaces, tabs and line breaks: "a-b c" becomes "abc".
				if ((
					('a' <= c && c <= 'z') ||
					('A' <= c && c <= 'Z') ||
					(ZeroDigit <= c && c <= NineDigit)))
				{
					sb.Append(c);
				};
			}

			return sb.ToString();
		}

		#endregion RemoveWhiteSpace()

		#region RemoveNonAlpha()

		public static string RemoveNonAlpha(string str)
		{
			if (str == null || str.Length < 1) 
			{
				return str;
			};

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in str)
			{
				// Keeps ASCII letters and the plain space only; digits, punctuation and tabs are
				// dropped, so "U.S.A." becomes "USA".
				if ((
					c == ' ' ||
					('a' <= c && c <= 'z') ||
					('A' <= c && c <= 'Z')))
				{
					sb.Append(c);
				};
			}

			return sb.ToString();
		}

		#endregion RemoveNonAlpha()

		#region RemoveChar()

		public static string RemoveChar(string str, char chRemove)
		{
			if (str == null || str.Length < 1) 
			{
				return str;
			};

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(char c in str)
			{
				// Every occurrence of the character is dropped, not just the first.
				if (c != chRemove)
				{
					sb.Append(c);
				};
			}

			return sb.ToString();
		}

		#endregion RemoveChar()

		#region RemoveTrailingNewLine()

		public static void RemoveTrailingNewLine(ref string xmlString)
		{
			// Strips one trailing CR-LF pair only; a lone "\n" at the end, or a second pair before
			// it, stays in place.
			if (xmlString != null && xmlString.EndsWith("\r\n")) 
			{
				int len = xmlString.Length - "\r\n".Length;
				xmlString = xmlString.Substring(0, len);
			};
		}

		#endregion RemoveTrailingNewLine()

		#region AddTrailingSpace()

		public static string AddTrailingSpace(string str)
		{
			return AddTrailingSpace(str, null);
		}

		public static string AddTrailingSpace(string str, string strSeparator)
		{
			// Null or empty input becomes "" with no separator or space added. Otherwise the
			// separator, if one is given, then one space is appended: ("Smith", ",") gives "Smith,
			// ".
			if (str != null && str.Length > 0) 
			{
				if (strSeparator != null)
				{
					str += strSeparator;
				};

				str += StrUtil.strSpaceCharacter;
			} 
			else 
			{
				str = StrUtil.EmptyString;
			};

			return str;
		}

		#endregion AddTrailingSpace()

		#region StringToEnum()

		public static object StringToEnum(Type eType, string name)
		{
			// A null or non-enum type is logged and then rejected with an exception; it never
			// falls back to a default.
			if (eType == null || !eType.IsEnum)
			{
				string strType = (eType == null) ? "{NullEnum}" : eType.ToString();
				string strMessage2 = string.Format("Enum Type {0} is not an enumeration!", strType);
				Logger.LogError(Logger.Logs.ServiceBroker,
					"StrUtil.StringToEnum([NoDefault])", "{BadEnum}",
					null,
					strMessage2);
				throw new Exception(strMessage2);
			};

			// If we did not pass in a default we'll grab the first element in the enumeration
			object objDefaultValue = System.Enum.GetValues(eType).GetValue(0);

			// call the polymorphic method
			return StringToEnum(eType, name, objDefaultValue);
		}

		public static object StringToEnum(Type eType, string name, object objDefaultValue)
		{
			if (eType == null || !eType.IsEnum)
			{
				string strType = (eType == null) ? "{NullEnum}" : eType.ToString();
				string strMessage2 = string.Format("Enum Type {0} is not an enumeration!", strType);
				Logger.LogError(Logger.Logs.ServiceBroker,
					"StrUtil.StringToEnum()", "{BadEnum}",
					null,
					strMessage2);
				throw new Exception(strMessage2);
			};

			// Just in case of failure, set return value to default
			object objReturnValue = objDefaultValue;

			// A null or empty name returns the default after a warning, and Enum.Parse is not
			// attempted.
			if (name == null || name.Length < 1)
			{
				string strWarning = string.Format("No Operation Name specified for Type {0} conversion!", eType.ToString());
				Logger.LogWarning(Logger.Logs.Utility,
					"StrUtil.StringToEnum()", null, null, strWarning);
				return objReturnValue;
			};

			try 
			{
				// Enum.Parse here is case-sensitive and also accepts numeric strings and
				// comma-joined names. If it rejects the name, the default stays in place and only
				// a warning is logged.
				objReturnValue = System.Enum.Parse(eType, name);
			}
			catch (Exception e) 
			{
				string strError = string.Format("Failed to convert Name {0} to Enum of Type {1}!", name, eType.ToString());
				Logger.LogWarning(Logger.Logs.Utility, "StrUtil.StringToEnum()",
					strError, null, e);
			};

			return objReturnValue;
		}

		#endregion StringToEnum()

		#region MaxEnumIndex()

		public static int MaxEnumIndex(Type eType)
		{
			if (eType == null || !eType.IsEnum)
			{
				string strType = (eType == null) ? "{NullEnum}" : eType.ToString();
				string strMessage2 = string.Format("Enum Type {0} is not an enumeration!", strType);
				Logger.LogError(Logger.Logs.ServiceBroker,
					"StrUtil.MaxEnumIndex()", null, null, strMessage2);

				throw new Exception(strMessage2);
			}

			// Starts at zero, so an enum whose values are all negative yields 0.
			int nMax = 0;

			Array arrayOpNames = System.Enum.GetValues(eType);
			foreach (int nValue in arrayOpNames)
			{
				if (nValue > nMax)
				{
					nMax = nValue;
				}
			};

			return nMax;
		}

		#endregion MaxEnumIndex()

		#region StreamToString(Stream,StringBuilder):void

		public static void StreamToString(System.IO.Stream stream, System.Text.StringBuilder sb)
		{
			if (stream != null && sb != null)
			{
				// Rewind the existing memory stream
				stream.Seek(0, System.IO.SeekOrigin.Begin);
			
				// Each line is re-appended with CR-LF whatever its original ending, so a last line
				// without one gains one. Closing the reader also closes the stream, so the caller
				// cannot use the stream afterward.
				System.IO.StreamReader sr = new System.IO.StreamReader(stream);
				string sLine;
				while ((sLine = sr.ReadLine()) != null)
				{
					sb.Append(sLine);
					sb.Append("\r\n");
				}
				sr.Close();
			}
		}

		#endregion StreamToString(Stream,StringBuilder):void

		#region StringToStream(String,Stream):void

		public static void StringToStream(string str, System.IO.Stream stream)
		{
			if (str != null && stream != null)
			{
				// Writing starts at the stream's current position. The writer is flushed but left
				// open so the stream stays usable, and the final rewind lets a reader such as
				// StreamToString start at the beginning.
				System.IO.StreamWriter sw = new System.IO.StreamWriter(stream);
				sw.Write(str);
				sw.Flush();

				stream.Seek(0, System.IO.SeekOrigin.Begin);
			}
		}

		#endregion StringToStream(String,Stream):void

		#region StringToStream(StringBuilder,Stream):void

		public static void StringToStream(System.Text.StringBuilder sb, System.IO.Stream stream)
		{
			if (sb != null && stream != null)
			{
				// Delegates to the string overload, so the same rewind and open-stream behaviour
				// applies.
				StringToStream(sb.ToString(), stream);
			}
		}

		#endregion StringToStream(StringBuilder,Stream):void
		#endregion Trim Methods

		#region Full Name Catenation

		public static BusinessTypes.BusinessString CreateFullName(BusinessTypes.BusinessString first, BusinessTypes.BusinessString last)
		{
			// AddTrailingSpace yields "" for an empty first name, so no leading space appears:
			// "Ann" and "Lee" give "Ann Lee", while "" and "Lee" give "Lee".
			string strFirst = StrUtil.AddTrailingSpace((string)first);
			strFirst += (string)last;
			return new BusinessTypes.BusinessString(strFirst);
		}

		public static void SplitFullName(BusinessTypes.BusinessString fullName,
			out BusinessTypes.BusinessString first,
			out BusinessTypes.BusinessString last)
		{ // If there is just one word it is an orphan and should be returned in the last BusinessString.
		  // afterwards first= "" and last="Name".
			first = new BusinessTypes.BusinessString(StrUtil.EmptyString);
			// These defaults, an empty first name and the whole input as the last name, stand when
			// the name has one word or none.
			last = new BusinessTypes.BusinessString((fullName == null || fullName.Value == null) ? 
				StrUtil.EmptyString : fullName.Value);

			if (fullName != null && fullName.Value != null && fullName.Value.Length > 0)
			{
				// Splits on single spaces, so repeated spaces produce empty pieces, which are
				// skipped when rebuilding the first name: "Mary Ann  Lee" gives "Mary Ann" and
				// "Lee". A trailing space makes the final piece empty, so the last name becomes
				// "".
				string[] arrayStr = fullName.Value.Split(' ');
				if (arrayStr != null && arrayStr.Length > 1)
				{ // last word should be the last name, everything before is the first name.
					int nLen = arrayStr.Length;
					int iLast = nLen - 1;

					last = new BusinessTypes.BusinessString(arrayStr[iLast]);

					string strFirst = string.Empty;
					int i = 0;
					foreach (string strName in arrayStr)
					{
						if (i == iLast)
						{ // Skip the Last Name
							break;
						}

						if (strName != null && strName.Length > 0)
						{
							if (strFirst != StrUtil.EmptyString)
							{
								strFirst += StrUtil.strSpaceCharacter;
							}
							strFirst += strName;
						}
						// Counts every piece, empty ones too, so i stays equal to the array index
						// compared with iLast.
						i++;
					}

					first = new BusinessTypes.BusinessString(strFirst);
				}
			}
		}

		#endregion Full Name Catenation

		#region Mapping Methods (Country)

		public static string ConvertCountry(string orgCountry)
		{ // Change composite forms of country names into the single form by
		  // removing non-alphabet characters.
			string strCountry = orgCountry;
			if (orgCountry != null)
			{
				// RemoveNonAlpha lets "U.S.A." match "USA", and Compare ignores case. Any other
				// input is returned exactly as passed, punctuation included, because strCountry
				// still holds the original.
				orgCountry = StrUtil.RemoveNonAlpha(orgCountry);
				if (StrUtil.Compare(orgCountry, "United States of America") ||
					StrUtil.Compare(orgCountry, "USA") ||
					StrUtil.Compare(orgCountry, "US"))
				{
					strCountry = "United States";
				};
			}
			return strCountry;
		}

		#endregion Mapping Methods
	}
}
