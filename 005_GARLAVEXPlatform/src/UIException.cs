/*
 * Wraps a UI failure in an ApplicationException whose message joins the page, the message and the
 * inner exception's text, using placeholders such as {NullPage} for null parts.
 */
using System;

namespace GARLAVEX.Platform
{
	public class UIException : ApplicationException
	{
		public UIException(int code, string page, string msg, Exception e) : base(
			(page == null ? "{NullPage}" : page) + 
			" - UI Exception - '" + 
			(msg == null ? "{NullMessage}" : msg) + 
			"' with Exception " + 
			((e == null) ? "{NullException}" : e.ToString()) + "!")
		{
		}

		public UIException(int code, string page, string msg) : this (code, page, msg, null)
		{
		}
	}
}
