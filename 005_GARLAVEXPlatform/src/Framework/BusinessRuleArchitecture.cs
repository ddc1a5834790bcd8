using System;
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Platform.Engines;
using GARLAVEX.Platform.Data;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Platform.Framework
{
	 /// <summary>
	 /// BusinessEvent class.  Used for handling business rule events.
	 /// </summary>
	 public class BusinessEvent
	 {
		  public BusinessEvent(int eventId) 
		  {
				Id = eventId;
				Subscriptions = new ArrayList();
		  }

		  /// <summary>
		  /// The rules engine class is instantiated with the GlobalRegistry.
		  ///	Fire is a convenience method for invoking the RulesEngine to
		  ///	evaluate and run the rules as they are contained in Subscriptions.
		  /// </summary>
		  public void Fire(EventContext eventContext, EventArgs args)
		  {
				// Rules run through the one engine held by GlobalRegistry; the args parameter is
				// not passed on.
				GlobalRegistry.RulesEngine.EvaluateAndRun(this, eventContext, Subscriptions);
		  }

		  public void Subscribe(BusinessRule rule)
		  {
				// Rules are kept in subscription order, and subscribing the same rule twice makes
				// it run twice.
				Subscriptions.Add(rule);
		  }

		  /// <summary>
		  /// Class properties
		  /// </summary>
		  public int            Id;						// Business Event ID

		  public ArrayList    Subscriptions;    // The list of rules each having two
		  //   declarative parts: a condition which
		  //   checks the context for some specific
		  //   criteria, and an 1 or many actions that
		  //   are invoked when the condition is true.
	 }

	 /// <summary>
	 /// EventContext class.  This is used as the ArgType to BusinessEvent.Fire()
	 /// </summary>
	 public class EventContext
	 {
		  public Hashtable entities;
		  public Hashtable dictionary;

		  public EventContext()
		  {
				entities = new Hashtable();
				dictionary = new Hashtable();
		  }

		  /// <summary>
		  /// The class dictionary maintains a list of "Properties" that any client
		  /// can use to store values outside of the Entity object.  This would be
		  /// used when an entity property is not available (getter/setter), or to store 
		  /// any other arbitrary value that is not related to the rules processing.
		  /// </summary>
		  public Hashtable Dictionary
		  {
				get { return dictionary; }
				set { dictionary = value; }
		  }

		  /// <summary>
		  /// This class stores a list of entities to use as context, used by the rules and processes
		  /// This method gets the entity for the given type.
		  /// </summary>
		  public Entity GetEntity(Type entityType)
		  {
				// Entities are keyed by full type name, so lookup must use the exact runtime type;
				// a base type finds nothing.
				return (Entity)entities[entityType.ToString()];
		  }

		  /// <summary>
		  /// This class stores a list of entities to use as context, used by the rules and processes
		  /// This method stores the specified entity under its type name.
		  /// </summary>
		  public void SetEntity(Entity entity)
		  {
				// Only one entity per type is held; setting another of the same type replaces the
				// first.
				entities[entity.GetType().ToString()] = entity;
		  }

		  /// <summary>
		  /// Get the UNDERLYING value only without checking to allow for nulls
		  /// </summary>
		  public object GetPropertyUnderlyingValue(string property)
		  {
				if (property == null)
					 throw new ArgumentNullException();

				object val = null;
				// The first entity that claims the property wins; Hashtable order is not fixed, so
				// when several types share a property name the result can vary.
				foreach (Entity entity in entities.Values)
				{
					 if (entity != null && entity.IsEntityProperty(property))
					 {
						  // get the BusinessType object
						  val = entity.GetNamespaceProperty(property);
						  // if null, done
						  if (val == null || !(val is BusinessType))
								break;
						  // not null, get the object value
						  val = ((BusinessType)val).ObjectValue;
						  break;
					 }
				}
				// return the underlying value
				return val;
		  }

		  public string GetProperty(string property)
		  {
				if (property == null)
					 throw new ArgumentNullException();

				string ret = null;
				foreach (Entity ent in entities.Values)
				{
					 // Unlike GetPropertyUnderlyingValue, a null entity here throws, and an entity
					 // whose value is null does not stop the search.
					 if (ent.IsEntityProperty(property))
					 {
						  object val = ent.GetNamespaceProperty(property);
						  if (val != null)
						  {
								ret = val.ToString();
								break;
						  }
					 }
				}

				return ret;
		  }
	 }

	 /// <summary>
	 /// EventLibrary class - this class declares a library of events, 
	 /// and allows subscription and invocation of such events.  Used by
	 /// EventLibraryManager (the GARLAVEX Factory singleton interface).
	 /// </summary>
	 public class EventLibrary
	 {
		  public string   Name;
		  public VSFLayer Layer;

		  protected Hashtable   _events;

		  public EventLibrary(string name, VSFLayer layer) 
		  {
				Name = name;
				Layer = layer;
				_events = new Hashtable();
		  }
		  
		  public void AddEvent(BusinessEvent bizEvent)
		  {
				// Adding an event with an existing Id replaces the earlier event together with its
				// subscriptions.
				_events[bizEvent.Id] = bizEvent;
		  }

		  public void Subscribe(int eventId, BusinessRule rule)
		  {
				BusinessEvent bizEvent = (BusinessEvent)_events[eventId];
				// Unknown ids throw instead of being ignored, both when subscribing and when
				// firing.
				if (bizEvent == null)
					 throw new Exception(string.Format("Business Event ({0}) not found in Event Library - {1}", eventId.ToString(), Name));
				bizEvent.Subscribe(rule);
		  }

		  public void FireEvent(int eventId, EventContext context)
		  {
				BusinessEvent bizEvent = (BusinessEvent)_events[eventId];
				if (bizEvent == null)
					 throw new Exception(string.Format("Business Event ({0}) not found in Event Library - {1}", eventId.ToString(), Name));
				bizEvent.Fire(context,null);
		  }
	 }

	 /// <summary>
	 /// BusinessProcess: abstract base for processes. In addition to providing for events of
	 /// various types, a BusinessProcess is structured with 'hook' methods to allow the 
	 /// manager class (e.g. ProcessScheduler in InfoMgr namespace) to manage a process.
	 /// </summary>
	 public abstract class BusinessProcess
	 {
		  public BusinessProcess()
		  {
		  }

		  /// <summary>
		  /// Subclasses override these hooks; the defaults make a process run once and count as
		  /// done.
		  /// </summary>
		  public virtual bool IsProcessReady()
		  {
				// by default, a process is always ready
				return true;
		  }

		  public virtual bool IsProcessComplete()
		  {
				// by default, a process is always complete (e.g. single shot)
				return true;
		  }

		  public virtual int  Execute(out ArrayList exceptions)
		  {
				exceptions = new ArrayList();
				return 0;
		  }

		  public virtual bool Execute(EventContext context)
		  {
				return true;
		  }

		  public virtual void Execute()
		  {
		  }
	 }
}
