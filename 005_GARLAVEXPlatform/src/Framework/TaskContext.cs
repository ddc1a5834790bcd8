using System;
using System.Collections;

namespace GARLAVEX.Platform.Framework
{
	/// <summary>
	/// Current task state information.
	/// </summary>
	public class TaskContext : BusinessObject
	{
		/// <summary>
		/// Member names, not their numbers, become the keys in the context table. Renaming a member
		/// changes its key. ClearHashWithException also keeps every key that matches one of these
		/// names.
		/// </summary>
		protected enum ContextType	{
													CurrEntities = 0,
													TaskStateStack = 1,
													TaskReturnPage = 2,
													TaskState = 3,
													TaskController = 4,
													UIException = 5,
													Message = 6,
													ContextUIMessage = 7,
													ContextStack = 8,
													SelectAllState = 9,
												}
													


		private Hashtable _context;
		private ArrayList _exceptions;

		/// <summary>
		/// Accessor method for Context Values
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		protected object this[ContextType ct]
		{
			// The key is the member name, for example "TaskStateStack", not its numeric value.
			get	{	return this[ct.ToString()];}
			set	{	this[ct.ToString()] = value;}
		}

		/// <summary>
		/// Accessor method for Context Values
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		protected object this[System.Type type]
		{
			// The key is Type.ToString(), the namespace-qualified type name. A null type reads as
			// null, and a write with a null type is ignored.
			get	{ if (type != null) return this[type.ToString()];
					else return null;
				}
			set { if (type != null) this[type.ToString()] = value; }
		}

		/// <summary>
		/// Accessor method for Context Values
		/// </summary>
		/// <param name="contextType"></param>
		/// <returns></returns>
		protected object this[string contextType]
		{
			get	{
				// With no backing table, or with a null or empty key, reads return null and writes
				// are dropped without error.
				if (_context == null || contextType == null || contextType.Length < 1)
					return null;
				else
					return _context[contextType];}
			set	{ 
				if (_context != null && contextType != null && contextType.Length > 0)
					_context[contextType] = value;}
		}


		/// <summary>
		/// Read only access to Task Context data
		/// </summary>
		public Hashtable Context
		{
			// This returns the live table, so changes made through it change this context.
			get { return _context;}
		}

		/// <summary>
		/// Access all selections for a given entity type
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns>Hashtable - Key: EntityId, Value: EntityValue </returns>
		public Hashtable GetEntitySelections(Type entityType)
		{
			// Returns null when nothing was ever selected or the type was cleared. Keys are boxed
			// int ids and values are EntitySelection objects.
			return (Hashtable)this[entityType];
		}

		/// <summary>
		/// Clear all selections for a given entity type
		/// </summary>

		public void ClearEntitySelections(Type entityType)
		{
			// Stores null rather than removing the key. The current selection for the type is left
			// in place.
			this[entityType] = null;
		}

		/// <summary>
		/// Clear all selections even if the user has navigated away from the control screen
		/// </summary>
		public void ClearAllSelections()
		{
			ClearAllWithException(null);
		}

		/// <summary>
		/// Clear all selections even if the user has navigated away from the control screen,
		/// but not clear selection of a given type
		/// </summary>
		/// <param name="entityType"></param>
		public void ClearAllWithException(Type entityType)
		{
			// The top-level pass keeps CurrEntities because its key is a context name. The second
			// pass then empties CurrEntities except for the excepted type. Every key in both
			// tables must be a string, or the foreach cast throws.
			ClearHashWithException(_context, entityType);
			ClearHashWithException((Hashtable)this[ContextType.CurrEntities], entityType);
		}

		/// <summary>
		/// Linear, case-sensitive comparison against the names of all ContextType members.
		/// </summary>
		private bool IsContextType(string key)
		{
			bool fContextType = false;
			if (key != null)
			{
				foreach(ContextType ctType in Enum.GetValues(typeof(ContextType)))
				{
					if (ctType.ToString() == key)
					{
						fContextType = true;
						break;
					}
				}
			}
			return fContextType;
		}

		/// <summary>
		/// A null exception type never matches, so nothing is spared.
		/// </summary>
		private bool IsExceptionType(string type, string key)
		{
			if (type != null && key != null && type == key)
				return true;

			return false;
		}

		private void ClearHashWithException(Hashtable hash, Type entityType)
		{
			if (hash == null)
			return;

			string strExceptionType = (entityType == null ?  null : entityType.ToString());

			// Removal walks a clone, because removing from a Hashtable while enumerating its own
			// keys throws.
			Hashtable entClone = (Hashtable)hash.Clone();
			if (entClone != null && entClone.Keys != null)
			{   
				// foreach child
				foreach (string strKey in entClone.Keys)
				{
					if (strKey != null && !IsContextType(strKey) && !IsExceptionType(strExceptionType, strKey))
						hash.Remove(strKey);
				}
			}

		}

		/// <summary>
		/// Number of items selected / that have this entity type.
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns></returns>
		public int GetEntitySelectionCount(Type entityType)
		{
			// A cleared type is stored as null, so it counts as 0, the same as a type that was
			// never set.
			Hashtable selection = (Hashtable)this[entityType];
			if (selection != null)
			{
				return selection.Count;
			}

			return 0;
		}

		/// <summary>
		/// Set a given entity id value pair as the for the entity type with no value.
		/// </summary>
		public void SetMultiSelection(Type entityType, int entityId)
		{
			// The value defaults to a boxed 0.
			SetMultiSelection(entityType, entityId, 0, true);
		}

		/// <summary>
		/// Set a given entity id value pair as the for the entity type with no value.
		/// </summary>
		public void SetMultiSelection(Type entityType, int entityId, bool fSelected)
		{
			SetMultiSelection(entityType, entityId, 0, fSelected);
		}

		/// <summary>
		/// Set a given entity id value pair as the for the entity type.
		/// </summary>
		public void SetMultiSelection(Type entityType, int entityId, object value)
		{
			SetMultiSelection(entityType, entityId, value, true);
		}

		/// <summary>
		/// Set a given entity id value pair as the for the entity type.
		/// </summary>
		public void SetMultiSelection(Type entityType, int entityId, object value, bool fSelected)
		{
			Hashtable selection = (Hashtable)this[entityType];
			if (selection == null)
			{
				selection = new Hashtable();
			}

            // The old entry is removed first, so a deselect drops the id. On a deselect the table
            // is not written back and the current selection is unchanged.
            selection.Remove(entityId);
			if (fSelected)
			{
				EntitySelection item = new EntitySelection(entityId, value);
				selection[entityId] = item;
				// The write-back is needed when the table was created just above.
				this[entityType] = selection;
				// Every select also makes this entity the current one for its type.
				SetCurrentSelection(entityType, item);
			}
		}


		/// <summary>
		/// Toggle Selection for given entity type and id.  If not selected, it will be removed.
		/// If no value passed in, one will be explicity created.
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="entityId"></param>
		public void ToggleSingleSelection(Type entityType, int entityId)
		{
			Hashtable selection = this.GetEntitySelections(entityType);
			if (selection == null || selection[entityId] == null)
			{
				this.SetSingleSelection(entityType, entityId, 0);
			}
			else
			{
				// Drops every id of this type, not only entityId. The current selection is kept.
				this.ClearEntitySelections(entityType);
			}
		}


		/// <summary>
		/// Depricated
		/// Toggle Selection for given entity type and id.  If not selected, it will be removed.
		/// If there are overlapping selections, it will add it to the hashtable for this entity type
		/// without removing the others.
		/// If no value passed in, one will be explicity created.
		/// </summary>
		public bool ToggleMultiSelection(Type entityType, int entityId)
		{
			return ToggleMultiSelection(entityType, entityId, 0);
		}

		/// <summary>
		/// Depricated
		/// Toggle Selection for given entity type and id.  If not selected, it will be removed.
		/// If there are overlapping selections, it will add it to the hashtable for this entity type
		/// without removing the others.
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="entityId"></param>
		/// <param name="value"></param>
		/// <returns>true if selected</returns>
		public bool ToggleMultiSelection(Type entityType, int entityId, object value)
		{
			Hashtable selection = this.GetEntitySelections(entityType);
			// Returns the new state: true when the id was added, false when it was removed.
			bool fAdd = true;
			if (selection != null && selection[entityId] != null)
			{
				// This entityType has already been selected
				fAdd = false;
			}
			
			this.SetMultiSelection(entityType, entityId, value, fAdd);
			return fAdd;
		}

		/// <summary>
		/// Clears all selections for that entity and sets one
		/// </summary>
		public void SetSingleSelection(Type entityType, int entityId)
		{
			SetSingleSelection(entityType, entityId, 0);
		}

		/// <summary>
		/// Sets a selection for this entity type, removing anying else.
		/// </summary>
		public void SetSingleSelection(Type entityType, int entityId, object value)
		{
			EntitySelection item = new EntitySelection(entityId, value);
			// A fresh table replaces the old one, so earlier ids of this type are dropped.
			Hashtable newSelection = new Hashtable();
			newSelection[entityId] = item;
			this[entityType] = newSelection;
			SetCurrentSelection(entityType, item);
		}

		/// <summary>
		/// Set the entity id current, not selected
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="entityId"></param>
		public void SetCurrentSelection(Type entityType, int entityId)
		{
			SetCurrentSelection(entityType, entityId, 0);
		}

		/// <summary>
		/// Set the entity id current, not selected
		/// </summary>
		/// <param name="entityType"></param>
		/// <param name="entityId"></param>
		public void SetCurrentSelection(Type entityType, int entityId, object value)
		{
			SetCurrentSelection(entityType, new EntitySelection(entityId, value));
		}

		/// <summary>
		/// Set the entity id current, not selected
		/// </summary>
		public void SetCurrentSelection(Type entityType, EntitySelection selection)
		{
			Hashtable curr = (Hashtable)this[ContextType.CurrEntities];
			if (curr == null)
			{
				curr = new Hashtable();
				this[ContextType.CurrEntities] = curr;
			}

			// With a null type, CurrEntities is still created but nothing is stored.
			if (entityType != null)
				curr[entityType.ToString()] = selection;
		}

		/// <summary>
		/// Get the current entity id
		/// </summary>
		public EntitySelection GetCurrentSelection(Type entityType)
		{
			Hashtable curr = (Hashtable)this[ContextType.CurrEntities];
			if (curr != null && entityType != null)
				return  (EntitySelection)curr[entityType.ToString()];
			else 
				return null;
		}

		/// <summary>
		/// Clear the current entity selection
		/// </summary>
		public void ClearCurrentSelection(Type entityType)
		{
			Hashtable curr = (Hashtable)this[ContextType.CurrEntities];
			if (curr != null && entityType != null)
				 curr[entityType.ToString()] = null;
		}

		/// <summary>
		/// Get an entity id from the context.
		/// </summary>
		/// <param name="entityType"></param>
		/// <returns>Set entity id, 0 if not set;</returns>
		public int GetCurrentEntityId(Type entityType)
		{
			Hashtable curr = (Hashtable)this[ContextType.CurrEntities];
			if (curr != null && entityType != null)
			{
				// current objects
				EntitySelection selection = (EntitySelection)curr[entityType.ToString()] ;
				if (selection != null)
				{
					return selection.Id;
				}
			}

			// 0 means "not set", so an entity whose id is 0 cannot be told apart from no
			// selection.
			return 0;
		}

		/// <summary>
		/// The stack is created on first push. Its key is a context name, so ClearAll keeps it.
		/// </summary>
		public void PushTaskState(string taskState)
		{
			Stack stack = (Stack)this[ContextType.TaskStateStack];
			if (stack == null)
			{
				stack = new Stack();
				this[ContextType.TaskStateStack] = stack;
			}

			stack.Push(taskState);
		}

		public string PopTaskState()
		{
			Stack stack = (Stack)this[ContextType.TaskStateStack];
			if (stack != null && stack.Count > 0)
			{
				// Last in, first out. An empty or missing stack gives null.
				return (string)stack.Pop();
			}

			return null;
		}

		public bool TaskStateEmpty()
		{
			Stack stack = (Stack)this[ContextType.TaskStateStack];
			if (stack == null || stack.Count < 1)
				return true;
			
			return false;
		}
						

		/// <summary>
		/// The page the task should go to when it completes (assumes any required
		/// initial forwarding is complete)
		/// </summary>
		public string TaskReturnPage
		{
			get	{	return (string)this[ContextType.TaskReturnPage];}
			set	{	this[ContextType.TaskReturnPage] = value; }
		}

		/// <summary>
		/// Accessor for the task states
		/// </summary>
		public string State
		{
			get	{	return (string)this[ContextType.TaskState];}
			set	{	this[ContextType.TaskState] = value;}
		}

		/// <summary>
		/// Accessor for controller
		/// </summary>
		public TaskControllerFactory ControllerFactory
		{
			get	{	return (TaskControllerFactory)this[ContextType.TaskController];}
			set {this[ContextType.TaskController] = value;}
		}

		/// <summary>
		/// Accessor for UI exception
		/// </summary>
		public UIException UIException
		{
			get	{	return (UIException)this[ContextType.UIException];}
			set	{	this[ContextType.UIException] = value;}
		}

		public ArrayList Exceptions
		{
			// Held outside the context table, so Context does not expose it and the clear methods
			// do not reset it.
			get {return _exceptions;}
			set	{_exceptions = value;}
		}

		/// <summary>
		/// Accessor for message
		/// </summary>
		public string Message
		{
			get	{	return (string)this[ContextType.Message];}
			set	{	this[ContextType.Message] = value;}
		}

		/// <summary>
		/// Accessor for UI Message for Context
		/// </summary>
		public string ContextUIMessage
		{
			get	{	return (string)this[ContextType.ContextUIMessage];}
			set	{	this[ContextType.ContextUIMessage] = value;}
		}


		/// <summary>
		/// Flag is select all checkbox is checked
		/// </summary>
		public bool SelectAllState
		{
			get 
			{
				if (this[ContextType.SelectAllState] == null)
					return false;
				// The unboxing cast expects a bool, which is all the setter stores.
				return (bool)this[ContextType.SelectAllState];
			}
			set	{	this[ContextType.SelectAllState] = value;}
		}


		public void PushContext(Hashtable context)
		{
			Stack stack = (Stack)this[ContextType.ContextStack];
			if (stack == null)
			{
				stack = new Stack();
				this[ContextType.ContextStack] = stack;
			}

			// The table is pushed by reference, so later changes to it show up when it is popped.
			stack.Push(context);
		}

		public Hashtable PopContext()
		{
			Hashtable context = null;
			Stack stack = (Stack)this[ContextType.ContextStack];
			if (stack != null && stack.Count > 0)
			{
				context = (Hashtable)stack.Pop();
			}

			return context;
		}

		public TaskContext(Hashtable collection) : base()
		{
			// The table is used as given, not copied. A null table makes every read return null
			// and every write a no-op.
			_context = collection;
		}

		public TaskContext() : base()
		{
			_context = new Hashtable();
		}
	}
}
