using System;
using System.IO;
using System.Text;

namespace GARLAVEX.Platform
{
	public class Helpers
	{
		public static int GetRnd(int Lo, int Hi)
		{
			Random r = new Random();
			// Random.Next excludes its upper bound, so Hi + 1 makes Hi itself reachable: GetRnd(1,
			// 6) returns 1 to 6.
			int i = r.Next(Lo, Hi + 1);
			return i;
		}

		/// <summary>
		/// Returns the position of the name in declaration order, compared without case, or -1 when
		/// no name matches. This equals the enum value only for enums numbered 0, 1, 2 in order.
		/// </summary>
		public static int GetValue(Type EnumType, string sValue)
		{
			string[] saList = Enum.GetNames(EnumType);
			for (int i=0; i<saList.GetLength(0); i++)
			{
				if (sValue.ToLower() == saList[i].ToLower())
				{
					return i;
				}
			}
			return -1;
		}

		public static void PutHexStr(ref string HexStr, out byte[] Bytes)
		{
			//////////
			// METHOD:
			// Convert the given string of Hex values (ex: 0A) to an array of Hex numbers.
			// NOTE: May fail due to malformed data.
			int iLen = HexStr.Length;
			// Two characters form one byte, so "0AFF" gives the two bytes 0x0A and 0xFF.
			Bytes = new byte[iLen/2];
			System.Globalization.NumberStyles hexStyle = System.Globalization.NumberStyles.HexNumber;
			for (int i=0; i < iLen; i+=2)
			{
				Bytes[i/2] = System.Byte.Parse(HexStr.Substring(i, 2), hexStyle);
			}
		}

		public static void GetHexStr(ref byte[] Bytes, out string HexStr)
		{
			//////////
			// METHOD:
			// Convert the given array of Hex numbers to a string of Hex values (ex: 0A).
			StringBuilder sbHex = new StringBuilder(3 * Bytes.Length);
			for (int i=0; i < Bytes.Length; i++)
			{
				// Two upper-case digits per byte, so PutHexStr can read the output back.
				sbHex.AppendFormat("{0:X2}", Bytes[i]);
			}
			HexStr = sbHex.ToString(0, sbHex.Length);
		}

		#region Path Name Helpers

		public static void AddPathNode(ref string Path, string Format, params object[] Values)
		{
			AddPathNode(ref Path, string.Format(Format, Values));
		}

		public static void AddPathNode(ref string Path, string Node)
		{
			AddPathDelimiter(ref Path);
			// Only one leading separator is dropped, so the joined path gets exactly one
			// delimiter: "C:\Logs" plus "\Main" gives "C:\Logs\Main".
			if (Node.StartsWith("\\") || Node.StartsWith("/"))
			{
				Node = Node.Substring(1);
			}
			Path += Node;
		}

		public static void AddPathDelimiter(ref string Path)
		{
			if (!Path.EndsWith("\\") && !Path.EndsWith("/"))
			{
				Path += "\\";
			}
		}

		public static void RemovePathDelimiter(ref string Path)
		{
			// TrimEnd removes every trailing copy of the separator, not just the last one.
			if (Path.EndsWith("\\"))
			{
				Path = Path.TrimEnd('\\');
			}
			else if (Path.EndsWith("/"))
			{
				Path = Path.TrimEnd('/');
			}
		}
		#endregion

		#region String Extraction
		public static bool StrExtract(string Source, string DelimLo, string DelimHi, out string TextIn)
		{
			//////////
			// METHOD:
			// Given a lower bounding text delimiter in DelimLo and an upper bounding delimiter
			// in DelimHi, locate the text that exists between the two.  Returns the data in the
			// passed out parameter "TextIn".
			// NOTE:
			// 1) If a match is not found, returns false.
			// 2) If a match is found, returns true.
			// 3) Returns an empty string (no data) if the pattern was effectively an exact match
			//    and no text existed within the parameters provided.
			string TextLo, TextHi;
			return StrExtract(Source, DelimLo, DelimHi, out TextLo, out TextIn, out TextHi);
		}

		public static bool StrExtract(string Source, string DelimLo, string DelimHi, out string TextLo, out string TextIn, out string TextHi)
		{
			//////////
			// METHOD:
			// Given a lower bounding text delimiter in DelimLo and an upper bounding delimiter
			// in DelimHi, locate the text that exists between the two.  Returns three distinct
			// sets of text:
			// TextLo == All text existing to the lower delimiter
			// TextIn == All text existing between the parameters
			// TextHi == All text existing above the upper delimiter
			// NOTE:
			// 1) If a match is not found, returns false.
			// 2) If a match is found, returns true.
			// 3) Will return an empty string (no data) if the pattern was effectively an exact
			//    match and no text existed within the parameters provided.
			TextLo = ""; TextIn = ""; TextHi = "";
			int i = Source.IndexOf(DelimLo);
			if (i < 0)
				return false;
			TextLo = Source.Substring(0, i);		// For lower bounding text
			TextHi = Source.Substring(i);
			// The search starts after the lower delimiter, so a DelimHi equal to DelimLo does not
			// match itself.
			i = TextHi.IndexOf(DelimHi, DelimLo.Length);
			if (i < 0)
				return false;
			// For "a[b]c" with "[" and "]" this gives TextLo "a", TextIn "b" and TextHi "c".
			TextIn = TextHi.Substring(DelimLo.Length, i-DelimLo.Length);
			TextHi = TextHi.Substring(i+DelimHi.Length);

			return (true);
		}
		#endregion
	}
}
