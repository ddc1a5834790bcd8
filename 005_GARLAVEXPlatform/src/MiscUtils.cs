/*
 * Converts arbitrary objects to int, float, decimal or an enum type, returning a default value or
 * null instead of throwing when conversion fails. All three numeric helpers go through
 * ConvertType, which wraps Convert.ChangeType and logs a failure only when the Utility log is
 * enabled. ConvertEnum logs its failures at Error level regardless of configuration.
 */
namespace GARLAVEX.Platform
{
	using System;

	public class MiscUtils
	{
		public static Object ConvertType(Object obj, Type type)
		{
			// A null object or type returns null without logging, so the numeric helpers return
			// their default for null input.
			if (obj == null || type == null)
				return null;

			Object objReturn = null;
			try
			{
				// "12" converts to 12 and 3.7 converts to Int32 as 4, while "abc" throws a
				// FormatException that is caught here and leads to a null result.
				objReturn = Convert.ChangeType(obj, type);
			}
			catch (Exception e)
			{
				if (Logger.IsLoggingEnabled(Logger.Logs.Utility))
				{
					String Msg = String.Format("Failed to convert {0} to type {1}!",
						obj.ToString(), type.ToString());
					Logger.Log(Logger.Logs.Utility, "MiscUtils.ConvertType()", Msg, null, e);
				}
			}
			return objReturn;
		}

		//////////////////////////////////////////////////////////////////////////////////
		// Integer Helpers
		//////////////////////////////////////////////////////////////////////////////////
		public static int ConvertInteger(Object objIn)
		{
			// Int32.MinValue marks a failed conversion; float.MinValue plays the same role below.
			return ConvertInteger(objIn, Int32.MinValue);
		}

		public static int ConvertInteger(Object objIn, int iDefault)
		{
			Object objCheck = ConvertType(objIn, typeof(System.Int32));
			int ReturnVal = iDefault;
			if (objCheck != null) {
				ReturnVal = (int)objCheck;
			}
			return ReturnVal;
		}

		//////////////////////////////////////////////////////////////////////////////////
		// Float Helpers
		//////////////////////////////////////////////////////////////////////////////////
		public static float ConvertFloat(Object objIn)
		{
			return ConvertFloat(objIn, float.MinValue);
		}

		public static float ConvertFloat(Object objIn, float fltDefault)
		{
			Object objCheck = ConvertType(objIn, typeof(System.Single));
			float ReturnVal = fltDefault;
			if (objCheck != null) {
				ReturnVal = (float)objCheck;
			}
			return ReturnVal;
		}

		//////////////////////////////////////////////////////////////////////////////////
		// Decimal Helpers
		//////////////////////////////////////////////////////////////////////////////////
		public static decimal ConvertDecimal(Object objIn)
		{
			// Here the default is 0, so a failed conversion looks the same as a real zero.
			return ConvertDecimal(objIn, 0);
		}

		public static decimal ConvertDecimal(Object objIn, decimal decDefault)
		{
			Object objCheck = ConvertType(objIn, typeof(System.Decimal));
			decimal ReturnVal = decDefault;
			if (objCheck != null) {
				ReturnVal = (decimal)objCheck;
			}
			return ReturnVal;
		}
		
		//////////////////////////////////////////////////////////////////////////////////
		// Enum Helpers
		//////////////////////////////////////////////////////////////////////////////////
		public static Object ConvertEnum(Object obj, Type type)
		{
			if (obj == null || type == null)
				return null;

			Object objReturn = null;

			// Only an exact String type takes the name lookup; other values go to Enum.ToObject,
			// which takes integral values, so 2 with typeof(Logger.Levels) gives Levels.Warning,
			// and a non-integral value such as a double throws, is logged and returns null.
			if (obj.GetType() == typeof(String))
			{
				// Special case where they passed in a string - we need to look up the index of the value
				objReturn = StrUtil.StringToEnum(type, (String)obj);
			}
			else
			{
				try
				{
					objReturn = Enum.ToObject(type, obj);
				}
				catch (Exception e)
				{
					String Msg = String.Format("Failed to convert {0} to enum type {1}!",
						obj.ToString(), type.ToString());
					Logger.LogError(Logger.Logs.Utility, "MiscUtils.ConvertEnum()", Msg, null, e);
				}
			}
			return objReturn;
		}
	} // class
} // namespace
