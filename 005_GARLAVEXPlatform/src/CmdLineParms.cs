using System;
using System.Collections.Specialized;
using System.Web;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Command Line Parameter base class 
	/// </summary>
	public class CmdLineParms
	{
		/// <summary>
		/// Keys are compared after HtmlEncode, so strName must be given in its encoded form when
		/// the key contains characters such as &amp; or &lt;. A key sent more than once
		/// (?id=1&amp;id=2) yields null, as if it were absent.
		/// </summary>
		protected object SearchCmdLineParm(HttpServerUtility svr, HttpRequest req, string strName)
		{
			object  Value = null;

			NameValueCollection collection = req.QueryString;

			String[] keys = collection.AllKeys;

			for (int i = 0; i < keys.Length; i++)
			{
				string strKey = svr.HtmlEncode(keys[i]);
				if (strKey != null && strKey.Equals(strName))
				{
					String[] svalue = collection.GetValues(keys[i]);

					// no duplicates allowed for the HTML parms we're processing
					if (svalue.Length != 1)
						break;

					// have to refcheck it as the HTMLEncode return value
					// can change it so it doesn't match the parameter name
					Value = svr.HtmlEncode(svalue[0]);
					break;
				}
			}

			return Value;
		}

		/// <summary>
		/// A missing parameter returns iMin. A present value is clamped to the range, e.g. iMin 1,
		/// iMax 10, "25" gives 10.
		/// </summary>
		public int GetIntParameter(HttpServerUtility svr, HttpRequest req, string strName, int iMin, int iMax)
		{
			object objValue = SearchCmdLineParm(svr, req, strName);
			int   iValue = iMin;

			if (objValue != null)
			{
				iValue = MiscUtils.ConvertInteger(objValue, iMin);
				if (iValue < iMin)
					iValue = iMin;
				if (iValue > iMax)
					iValue = iMax;
			}
			return iValue;
		}

		/// <summary>
		/// The result is HTML-encoded; an empty value comes back as null.
		/// </summary>
		public string GetStringParameter(HttpServerUtility svr, HttpRequest req, string strName)
		{
			object objValue = SearchCmdLineParm(svr, req, strName);
			string strValue = null;

			if (objValue != null)
			{
				try
				{
					strValue = System.Convert.ToString(objValue);
					if (strValue.Length == 0)
						strValue = null;
				}
				catch
				{
					strValue = null;
				}
			}
			return strValue;
		}
	}
}
