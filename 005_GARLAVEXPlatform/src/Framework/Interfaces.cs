/*
 * Declares the signatures for rules and tasks. Boolean predicates and actions take an EventContext
 * or a TaskContext, a factory builds a TaskController from a TaskContext, and an event action
 * takes a context plus arguments. The file also defines condition kinds, comparison operators, and
 * a business-process contract with readiness and completion checks and an Execute step.
 */
using System;
using System.Windows.Forms;

namespace GARLAVEX.Platform.Framework
{
	#region Delegates

	public delegate bool DomainProposition(EventContext context);
	public delegate bool RuleAction(EventContext context);
	
	public delegate bool GuardCheck(TaskContext context);
	public delegate bool DomainCommand(TaskContext context);

	public delegate TaskController TaskControllerFactory(TaskContext context);
	
	public delegate void EventAction(EventContext context, EventArgs args);

	#endregion

	#region Enumerations

	public enum ConditionType
	{
		Proposition,
		Predicate,
		PredicateValue
	}

	public enum OpType
	{
		EQ,
		LT,
		GT,
		LTEQ,
		GTEQ
	}

	#endregion

	#region Interfaces

	public interface IBusinessProcess
	{
		bool IsProcessReady();
		bool IsProcessComplete();
		void Execute();
	}

	#endregion
}
