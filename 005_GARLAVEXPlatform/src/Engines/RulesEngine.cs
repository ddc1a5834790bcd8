using System.Collections;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Platform.Engines
{
	 /// <summary>
	 /// RulesEngine class.
	 /// </summary>
	 public class RulesEngine
	 {
		  public RulesEngine()
		  {
		  }

		  // <summary>
		  // This method takes in the event that was fired, the context from which
		  // the event was fired, and the list of business rules that are subscribed
		  // to this event.  It correctly evaluates each rule, and executes actions
		  // for those that are successful evaluated.
		  // This is called from BusinessEvent.Fire to actually cause business logic
		  // to get invoked.
		  // </summary>
		  public void EvaluateAndRun(BusinessEvent srcEvent, EventContext context, ArrayList ruleSet) 
		  {
				// Rules run in subscription order, so an action that changes the context can
				// change how later rules evaluate. An exception from Evaluate or Invoke stops the
				// remaining rules.
				foreach (BusinessRule rule in ruleSet) 
				{
					 // Only rules whose conditions all hold run their actions; a rule with no
					 // conditions always runs.
					 if (rule.Evaluate(context)) 
					 {
						  foreach (RuleAction action in rule.Actions)
						  {
								action.Invoke(context);
						  }
					 }
				}
		  }		
	 }
}
