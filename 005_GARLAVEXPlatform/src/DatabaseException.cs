/*
 * Wraps a database failure in an ApplicationException whose message joins the function name, the
 * message and the inner exception's text, using placeholders such as {NullMessage} for null parts.
 */
using System;

namespace GARLAVEX.Platform
{
	public class DatabaseException : ApplicationException
	{
		public DatabaseException(string fct, string msg, Exception e) : base(
			(fct == null ? "{NullFunction}" : fct) + 
			" - Database Exception - '" + 
			(msg == null ? "{NullMessage}" : msg) + 
			"' with Exception " + 
			((e == null) ? "{NullException}" : e.ToString()) + "!")
		{
		}

		public DatabaseException(string fct, string msg) : this (fct, msg, null)
		{
		}
	}
}
