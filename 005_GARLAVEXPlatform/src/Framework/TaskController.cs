using System;
using System.Collections;

namespace GARLAVEX.Platform.Framework
{

	/// <summary>
	///Definition of the state transition: Start State & Event -> Response
	/// </summary>
	public class TaskEvent
	{
		public string Name;
		public GuardCheck Guard;

		/// <summary>
		/// Evaluate to see if this event is currently valid given the task context
		/// </summary>
		/// <param name="context"></param>
		/// <returns> true is guard null or current context meets guard conditions </returns>
		public bool IsGuardTrue(TaskContext context)
		{
			// No guard means the event is always allowed.
			if (this.Guard == null)
				return true;

			return Guard(context);
		}

		public  TaskEvent(string name, GuardCheck guard)
		{
			Name = name;
			Guard = guard;
		}
		public  TaskEvent(string name)
		{
			Name = name;
			Guard = null;
		}
	}


	/// <summary>
	/// Definition of the state transition: Start State & Event -> Response
	/// </summary>
	public class EventResponse
	{
		public DomainCommand Command;
		public string NewState;
		public TaskControllerFactory ControllerFactory;

		/// <summary>
		/// Only one of NewState and ControllerFactory is set by each constructor; the other stays
		/// null.
		/// </summary>
		public  EventResponse(DomainCommand command, string newState)
		{
			Command = command;
			NewState = newState;
			ControllerFactory = null;
		}
		public  EventResponse(DomainCommand command, TaskControllerFactory contollerFactory)
		{
			Command = command;
			ControllerFactory = contollerFactory;
			NewState = null;
		}
		public  EventResponse(DomainCommand command)
		{
			Command = command;
			NewState = null;
			ControllerFactory = null;
		}
		
	}


	/// <summary>
	/// Definition of the state transition
	/// </summary>
	public struct StateTransition
	{
		/// <summary>
		/// A value type: AddStateTransition stores a boxed copy in the table.
		/// </summary>
		public string StateName;
		public TaskEvent	TaskEvent;
		public EventResponse Response;


		public  StateTransition(string stateName, TaskEvent taskEvent, EventResponse response) 
		{
			StateName = stateName;
			TaskEvent = taskEvent;
			Response = response;
		}
	}

	/// <summary>
	/// Task Controller is state machine to drive pages for a task
	/// In the task framework, the user interface
	/// is initially created,  the context will then show existing state, or the initial state:
	/// The user interface will call the Event method on the controller for user initiated action
	/// The Event will get the current state.  It will calculate and run the action method of the
	/// command object for the current state (or a sub class of it), and retrieve the next state from the current
	/// state.
	///  The user can run a number of defined actions without leaving the UI.
	/// </summary>
	public abstract class TaskController : BusinessObject
	{
		/// <summary>
		/// A transition added with this state name supplies the controller's initial state through
		/// its NewState.
		/// </summary>
		public static string StartState = "";
		public static string NullState = null;
		private string _initialState;
		private TaskContext _taskContext;

		// array of StateTransition(State, Event, domainCommand, newState)
		private ArrayList _stateTable;


		/// <summary>
		/// The Initial state from which to start.
		/// </summary>
		/// <returns></returns>
		public virtual string GetInitialState()
		{
			return _initialState;
		}

		/// <summary>
		/// Verify that a given event has a response defined, return true if exists
		/// </summary>
		/// <param name="stateName"></param>
		/// <param name="eventName"></param>
		/// <returns></returns>
		public bool IsEventDefined(string stateName, string eventName)
		{
			// Guards are evaluated at call time, so the answer can change as the context changes.
			if (GetResponse(stateName, eventName) != null)
				return true;
			
			return false;
		}

		/// <summary>
		/// Set the available commands with an Action State, Event, DomainCommand and the New State
		/// </summary>
		/// <param name="taskState"></param>
		/// <param name="taskEvent"></param>
		/// <param name="response"></param>
		protected void AddStateTransition(string taskState, TaskEvent taskEvent, EventResponse response)
		{
			StateTransition transition = new StateTransition(taskState, taskEvent, response);
			_stateTable.Add(transition);

			// Set the initial state if this is the first one
			if (taskState == "")
			{
				// Each transition added with an empty state overwrites this, so the last one added
				// wins. A null response throws here.
				_initialState = response.NewState;
			}
		}


		/// <summary>
		/// Return the response that holds the DomainCommand to be executed and the new state that will be achieved after the execution.
		/// </summary>
		/// <param name="currState"></param>
		/// <param name="eventName"></param>
		/// <returns>EventResponse(DomainCommand and New State)</returns>
		public EventResponse GetResponse(string currState, string eventName)
		{
			// Transitions are searched in insertion order and the first match wins. A row for the
			// state with no TaskEvent matches any event name, including null, and hides later rows
			// for that state.
			foreach (StateTransition item in _stateTable)
			{
				if (item.StateName == currState)
				{
					// encountered defineded states are just performing actions (or
					// exiting)
					if (item.TaskEvent == null)
					{	
						return item.Response;
					}

					// state name matches and we're reacting to this event
					else if (item.TaskEvent.Name == eventName && item.TaskEvent.IsGuardTrue(_taskContext)) 
					{
						return item.Response;
					}
				}
			}


			return null;
		}
		
		/// <summary>
		/// Return the response that holds the DomainCommand to be executed and the new state that will be achieved after the execution.
		/// </summary>
		/// <param name="currState"></param>
		/// <returns>EventResponse(DomainCommand and New State)</returns>
		public EventResponse GetResponse(string currState)
		{
			// A null event matches only rows with no TaskEvent, or rows whose event name is null
			// and whose guard passes.
			return GetResponse(currState, null);
		}


		public TaskController(TaskContext taskContext) : base()
		{
			_taskContext = taskContext;
			_stateTable = new ArrayList();
		}

	}
}
