using System;
using System.Collections;
using System.IO;
using System.Text;
using GARLAVEX.Platform;
using GARLAVEX.Platform.IO;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Engines;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform.Framework
{
	 /// <summary>
	 /// DTO for sending entire rulesets across the wire. Sends between JSRB and
	 /// VSF servers as well as between Designer and JSRB server.
	 /// </summary>
	 [DTOXmlMap(typeof(Condition), null, "LeftProperty","LeftProperty")]
	 [DTOXmlMap(typeof(Condition), null, "intValue","intValue")]
	 [DTOXmlMap(typeof(Condition), null, "Operator","Operator")]
	 [DTOXmlMap(typeof(Condition), null, "strValue","strValue")]
	 [DTOXmlMap(typeof(Condition), null, "RightProperty","RightProperty")]
	 [DTOXmlNamespace()]
	 [DTOXmlElement("BusinessRule", "Conditions", typeof(ArrayList),"Conditions")]
	 [DTOXmlElement("Conditions", "[]", typeof(Condition), "Condition")]
	 [DTOXmlElement("BusinessRules", null, typeof(BusinessRule), "BusinessRule")]
	 [DTOXmlElement(null, null, null, "BusinessRules")]
	 [DTOXmlElement("Actions", "[]", typeof(ArrayList), "Actions")]
	 public class BusinessRuleDTO : DTO
	 {
		  public BusinessRuleDTO()
		  {
		  }
	 }

	 /// <summary>
	 /// BusinessRule class.
	 /// </summary>
	 public class BusinessRule : Entity
	 {
		  public BusinessRule(string name)
		  {
				Name = new BusinessString(name);

				Conditions = new ArrayList();
				Actions = new ArrayList();
		  }

		  public BusinessRule() : this(null)
		  {
		  }

		  public BusinessRule(string name,RuleAction action)
		  {
				Name = new BusinessString(name);

				Conditions = new ArrayList();
				Actions = new ArrayList();
				AddAction(action);
		  }

		  public static BusinessRule LoadFromXML(string xml)
		  {
				// Null or empty input gives null without trying to deserialize.
				if (xml == null || xml == "")
					 return null;

				BusinessRule rule = null;
				try
				{
					 BusinessRuleDTO dto = new BusinessRuleDTO();
					 Stream stream = new CustomStream();
					 StrUtil.StringToStream(xml,stream);
					 dto.BeginDeserialization(stream);
					 // A parse failure is logged as a warning and null is returned, the same as
					 // when the XML holds no BusinessRule.
					 rule = dto.DeserializeNextObject() as BusinessRule;
				}
				catch (Exception e)
				{
					 Logger.LogWarning(Logger.Logs.Entity,"BusinessRule.LoadFromXML()","",null,e.Message);
				}
				return rule;
		  }

		  public string SerializeToXML()
		  {
				BusinessRuleDTO dto = new BusinessRuleDTO();
				try
				{
					 Stream stream = new CustomStream();
					 if (stream != null)
					 {
						  dto.BeginSerialization(stream, null);
						  dto.SerializeObject(this);
						  dto.EndSerialization();
						  StringBuilder sb = new StringBuilder();
						  StrUtil.StreamToString(stream,sb);
						  return sb.ToString();
					 }
				}
				catch (Exception e)
				{
					 Logger.LogError(Logger.Logs.Entity,"BusinessRule.SerializeToXML()","",this,e.Message);
				}
				// Serialization errors are logged and null is returned, so callers must handle
				// null.
				return null;
		  }

		  /// <summary>
		  /// Convenience method to add a constant as a condition
		  /// </summary>
		  /// <param name="conditionState"></param>
		  public void AddCondition(bool conditionState)
		  {
				// A false argument adds nothing rather than a failing condition.
				if (conditionState)
				{
					 // add conditionState "true"
					 Condition cond = new Condition("true"); 
					 Conditions.Add(cond);
				}
		  }

		  public void AddCondition(Condition condition)
		  {
				Conditions.Add(condition);
		  }

		  /// <summary>
		  /// Add a delegate-based condition to the list
		  /// </summary>
		  public void AddCondition(DomainProposition proposition)
		  {
				Conditions.Add(new Condition(proposition));
		  }

		  public void AddCondition(string property, OpType op, BusinessString value)
		  {
				Conditions.Add(new Condition(property, op, value));
		  }

		  public void AddCondition(string property, OpType op, string rightProperty)
		  {
				Conditions.Add(new Condition(property, op, rightProperty));
		  }

		  /// <summary>
		  /// Evaluate the list of conditions against the given event context arg
		  /// </summary>
		  /// <param name="eventContext">the context of the fired event</param>
		  /// <returns>Returns true/false indicating whether or not to invoke the actions</returns>
		  public bool Evaluate(EventContext eventContext)
		  {
				bool bolResult = true;
				// Conditions combine with AND; a constant "true" PredicateValue leaves the result
				// as it is.
				foreach (Condition cond in Conditions)
				{
					 switch (cond.Type)
					 {
						  case ConditionType.Proposition: 
								bolResult &= cond.Proposition(eventContext);
								break;
						  case ConditionType.Predicate:
								// A missing property reads as null, and the condition fails.
								object lval = eventContext.GetProperty(cond.LeftProperty);
								object rval = eventContext.GetProperty(cond.RightProperty);
								bolResult &= cond.Evaluate(lval, rval);
								break;
						  case ConditionType.PredicateValue:
								if (cond.LeftProperty == "true")
									 bolResult &= true;
								else
								{
									 object val = eventContext.GetProperty(cond.LeftProperty);
									 bolResult &= cond.Evaluate(val);
								}
								break;
					 }
				}
				return bolResult;
		  }

		  public void AddAction(RuleAction action)
		  {
				Actions.Add(action);
		  }

		  public void RunAction(EventContext context)
		  {
		  }

		  /// <summary>
		  /// Class member variables
		  /// </summary>
		  public ArrayList     Conditions;     // A condition must check a specific property of the
		  //   context, so it needs a property name.  For more
		  //   complex conditions, we can have a 'IF' property
		  //   followed by a Condition and another property, or
		  //   alternatively, a delegate/proposition combination
		  // <A:B,="A=B",C notC,="A!=B",D notD,="A=B|A=D">

		  public ArrayList    Actions;        // The Action is a delegate that is linked to the event's
		  // runner at subscription time for processing
	 }

	 /// <summary>
	 /// Condition class, holds a single predicate (e.g. name == "abc") or a compound condition
	 /// A compound condition is either a proposition (delegat/method call) or an IF expression
	 /// </summary>
	 public class Condition : Entity
	 {
		  public Condition()
		  {
		  }

		  public Condition(DomainProposition proposition) 
		  {
				Proposition = proposition;
		  }

		  /// <summary>
		  /// Create a condition based on a string value
		  /// </summary>
		  public Condition(string property, OpType op, BusinessString value)
		  {
				LeftProperty = property;
				Operator = op;
				// Throws if value is null, since Value is read straight away.
				strValue = value.Value;
		  }

		  /// <summary>
		  /// Create a condition based on another object's property
		  /// </summary>
		  public Condition(string property, OpType op, string rightProperty)
		  {
				LeftProperty = property;
				Operator = op;
				RightProperty = rightProperty;
		  }

		  /// <summary>
		  /// Create a condition based on an int value
		  /// </summary>
		  public Condition(string property, OpType op, int value)
		  {
				LeftProperty = property;
				Operator = op;
				intValue = value;
		  }

		  /// <summary>
		  /// Create a condition based on an predicate (bool true/false)
		  /// </summary>
		  public Condition(string property)
		  {
				LeftProperty = property;
				RightProperty = null;
		  }

		  /// <summary>
		  /// The condition's type is calculated based on members, currently there are three
		  /// Here are the cases:
		  ///  Proposition is set                Proposition
		  ///  RightProperty is set              Predicate
		  ///  otherwise                         PredicateValue
		  /// </summary>
		  public ConditionType Type
		  {
				get 
				{
					 // Order matters: a proposition beats RightProperty, and anything with neither
					 // becomes PredicateValue, including int-valued conditions.
					 if (Proposition != null)
						  return ConditionType.Proposition;
					 if (RightProperty != null)
						  return ConditionType.Predicate;
					 return ConditionType.PredicateValue;
				}
		  }

		  /// <summary>
		  /// Evaluates the condition against the leftValue, rightValue objects
		  /// </summary>
		  /// <param name="leftValue">An object value, right now only strings are supported</param>
		  /// <param name="rightValue">An object value, right now only strings are supported</param>
		  /// <returns>Returns a result of the evaluation</returns>
		  public bool Evaluate(object leftValue, object rightValue)
		  {
				bool result = false;
				// Only strings are compared; any other type throws, and a null leftValue (a
				// property the context lacks) fails the condition.
				if (leftValue == null)
					 result = false;
				else if (leftValue.GetType() == typeof(string))
					 result = EvaluateString((string)leftValue, (string)rightValue);
				else throw (new Exception(string.Format("Condition object type {0} is not supported at this time", leftValue.GetType().ToString())));
				return result;
		  }

		  /// <summary>
		  /// Evaluates the condition against the leftValue, rightValue objects
		  /// </summary>
		  /// <param name="leftValue">Evaluates the leftValue against the constant set for this condition class.</param>
		  /// <returns></returns>
		  public bool Evaluate(object leftValue)
		  {
				bool result = false;
				// A condition made with an int value (no strValue) compares the left value as a
				// number.
				if (leftValue == null)
					 result = false;
				else if (leftValue.GetType() == typeof(string))
					 result = (strValue == null) ? EvaluateInt(Int32.Parse((string)leftValue)) : EvaluateString((string)leftValue, strValue);
				else throw (new Exception(string.Format("Condition object type {0} is not supported at this time", leftValue.GetType().ToString())));
				return result;
		  }

		  /// <summary>
		  /// Internal method called by the public overloads to specifically compare strings
		  /// </summary>
		  private bool EvaluateString(string leftValue, string rightValue)
		  {
				bool result = false;
				switch (Operator)
				{
					 // EQ is ordinal equality while the other operators use culture-aware
					 // CompareTo. Operators not listed here evaluate to false.
					 case OpType.EQ: result = leftValue == rightValue;
						  break;
					 case OpType.LT: result = leftValue.CompareTo(rightValue) < 0;
						  break;
					 case OpType.GT: result = leftValue.CompareTo(rightValue) > 0;
						  break;
					 case OpType.LTEQ: result = leftValue.CompareTo(rightValue) <= 0;
						  break;
					 case OpType.GTEQ: result = leftValue.CompareTo(rightValue) >= 0;
						  break;
				}
				return result;
		  }

		  /// <summary>
		  /// Internal method called by Evaluate to compare a number against intValue
		  /// </summary>
		  private bool EvaluateInt(int leftValue)
		  {
				bool result = false;
				switch (Operator)
				{
					 case OpType.EQ: result = leftValue == intValue;
						  break;
					 case OpType.LT: result = leftValue < intValue;
						  break;
					 case OpType.GT: result = leftValue > intValue;
						  break;
					 case OpType.LTEQ: result = leftValue <= intValue;
						  break;
					 case OpType.GTEQ: result = leftValue >= intValue;
						  break;
				}
				return result;
		  }

		  /// <summary>
		  /// Class properties
		  /// </summary>
		  public DomainProposition Proposition = null;

		  public string LeftProperty = null;
		  public string RightProperty = null;

		  public string strValue = null; // right now only strings are supported
		  public int    intValue = 0;

		  public OpType Operator;
	 }

	 /// <summary>
	 /// RuleLibrary is used to group related rules together, giving the opportunity
	 /// to organize groups of rules to manage a single object or facility.
	 /// </summary>
	 public class RuleLibrary : Entity
	 {
		  public ArrayList Rules;

		  public void AddRule(BusinessRule rule)
		  {
				Rules.Add(rule);
		  }

		  /// <summary>
		  /// Constructor, always pass the library name
		  /// </summary>
		  public RuleLibrary(string name)
		  {
				Name = new BusinessString(name);
				Rules = new ArrayList();
		  }
	 }

	 /// <summary>
	 /// EntitySelection is a simple data class to help providers select records
	 /// based on an Id, and allows for flexible criteria like &gt; or &lt; to be used.
	 /// It is used when creating the selection arg passed to provider calls to
	 /// load a collection of objects.
	 /// </summary>
	 [Serializable]
	 public class EntitySelection
	 {
		  /// <summary>
		  /// The constructor.
		  /// </summary>
		  /// <param name="entityId">A valid property of the entity, e.g. "Id", or "ExternalId"</param>
		  /// <param name="value">A value such as a string like "Id &lt; 10" to use in the query.</param>
		  public EntitySelection(int entityId, object value)
		  {
				// Id and Value are stored without being checked.
				Id = entityId;
				Value = value;
		  }

		  public int Id;
		  public object Value;
	 }
}
