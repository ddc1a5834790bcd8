using System;
using System.IO;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Miscellaneous Utility Methods
	/// </summary>
	public class Utils
	{
		// utility routine to get random values between two boundaries
		public static int GetRnd(int Lo, int Hi)
		{
			Random r = new Random();
			int i = r.Next(Lo, Hi+1);
			// Next's upper bound is exclusive, hence Hi+1, so Hi itself can be returned.
			while (i < Lo || i>Hi)
			{
				i = r.Next(Lo, Hi+1);
			}
			return i;
		}

		// utility routine to get index value of string enum - non-case-sensitive
		public static int GetValue(Type EnumType, string sValue)
		{
			string[] sValues = Enum.GetNames(EnumType);
			for (int index = 0; index < sValues.GetLength(0); index++)
			{
				if (sValue.ToLower() == sValues[index].ToLower()) return index;
			}
			return -1;
		}

		// convert string Hex into Bytes
		public static void PutHexStr(ref string HexStr, out byte[] Bytes)
		{
			int i, len = HexStr.Length;
			System.Globalization.NumberStyles Hex = System.Globalization.NumberStyles.HexNumber;

			Bytes = new Byte[len/2];
			for (i=0; i<len; i+=2)
			{
				Bytes[i/2] = Byte.Parse(HexStr.Substring(i,2), Hex);
			}
		}

		// convert string Bytes into Hex
		public static void GetHexStr(ref byte[] Bytes, out string HexStr)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(3*Bytes.Length);
			for(int i=0;i<Bytes.Length;i++)
			{
				sb.AppendFormat("{0:X2}",Bytes[i]);
			}
			HexStr = sb.ToString(0,sb.Length);
		}

		// Add path node to end of "path" string properly formatted
		public static void AddPathNode(ref string Path, string Format, params object[] Values)
		{
			string Node = String.Format(Format, Values);
			AddPathNode(ref Path, Node);
		}
		
		/// <summary>
		/// Only one leading delimiter is dropped from Node: "C:\data" plus "/logs" gives
		/// "C:\data\logs".
		/// </summary>
		public static void AddPathNode(ref string Path, string Node)
		{
			AddPathDelimiter(ref Path);
			if (Node.StartsWith("\\") || Node.StartsWith("/"))
				Node = Node.Substring(1);
			Path += Node;
		}

		// Add path delimiter to end of "path" string if not already one
		public static void AddPathDelimiter(ref String Path)
		{
			// An empty Path becomes "\".
			if (!Path.EndsWith("\\") && !Path.EndsWith("/"))
				Path += "\\";
		}

		// Remove path delimiter from end of "path" string not a delimiter
		public static void RemovePathDelimiter(ref String Path)
		{
			// Only the kind of delimiter found at the end is trimmed, and all of its repeats:
			// "a\\" gives "a", while "a\/" gives "a\".
			if (Path.EndsWith("\\"))
			{
				Path = Path.TrimEnd(new char[]{'\\'});
				return;
			}
			if (Path.EndsWith("/"))
			{
				Path = Path.TrimEnd(new char[]{'/'});
				return;
			}	
		}

		// Extract delimited string and return string within delimiters
		public static bool StrExtract(string Source, string DelimLo, string DelimHi, out string TextIn)
		{
			string TextLo, TextHi;
			return StrExtract(Source, DelimLo, DelimHi, out TextLo, out TextIn, out TextHi);
		}
		
		// Extract delimited string and return string within delimiters
		public static bool StrExtract(string Source, string DelimLo, string DelimHi, out string TextLo, out string TextIn, out string TextHi)
		{
			// initialize values to null
			TextLo = "";
			TextIn = "";
			TextHi = "";

			// get the string outside Lower delimiter
			int i = Source.IndexOf(DelimLo);
			if (i < 0) return false;
			TextLo = Source.Substring(0,i);
			TextHi = Source.Substring(i);

			// get the string outside Upper delimiter
			i = TextHi.IndexOf(DelimHi, DelimLo.Length);
			if (i < 0) return false;
			TextIn = TextHi.Substring(DelimLo.Length, i - DelimLo.Length);
			TextHi = TextHi.Substring(i+1);
			return true;
		}
	}
}
