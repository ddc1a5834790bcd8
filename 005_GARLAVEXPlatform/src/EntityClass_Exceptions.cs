/*
 * Defines two exception types for entity code. BusinessException keeps a reason, a type name, an
 * id and an optional system message in public fields and passes no message to
 * ApplicationException. InvalidPropertyException builds its whole message from its arguments,
 * using a brace-wrapped placeholder for each null.
 */
using System;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Entity/Location Exception
	/// </summary>
	public class BusinessException : ApplicationException
	{
		public string Reason;
		public string TypeName;
		public int EntityId;
		public string EntityInfo;
		public string SystemMessage;

		public BusinessException (string reason, Type entityType, int entityId) 
		{
			Reason = reason;
			// entityType must not be null; Type.ToString gives the full type name.
			TypeName = entityType.ToString();
			EntityId = entityId;
			SystemMessage = "";
		}

		public BusinessException (string reason, Type entityType, int entityId, string systemMessage) 
		{
			Reason = reason;
			TypeName = entityType.ToString();
			EntityId = entityId;
			SystemMessage = systemMessage;
		}
	}

	/// <summary>
	/// Exception for accessing invalid entity property
	/// </summary>
	public class InvalidPropertyException : ApplicationException
	{
		/// <summary>
		/// Example: fct "Load", null context, obj "Person", propName "Age" and null e give "Load -
		/// Invalid Property - 'Age' for Object Person {NullException}!".
		/// </summary>
		public InvalidPropertyException(string fct, string context, object obj, string propName, Exception e) :
			base((fct == null ? "{NullFunction}" : fct) + 
			(context == null? "" : " "+context) +
			" - Invalid Property - '" + (propName == null? "{NullProperty}" : propName) + "' for Object " + (obj == null? "{NullObject}" : obj.ToString()) +
			" " + ((e == null)? "{NullException}" : e.ToString())+"!")
		{
		}

		public InvalidPropertyException(string fct, string context, object obj, string propName) :
			this(fct, context, obj, propName, null)
		{
		}

	}
}
