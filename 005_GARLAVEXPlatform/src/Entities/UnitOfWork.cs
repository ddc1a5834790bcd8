/*
 * Keeps three lists of entities, new, changed and removed, that RegisterDirty and RegisterDeleted
 * sort entities into; Commit then calls the insert, update and delete steps in that order.
 */
using System;
using System.Threading;
using System.Collections;

namespace GARLAVEX.Platform.Entities
{
	 /// <summary>
	 /// UnitOfWork primary class.
	 /// </summary>
	 public class UnitOfWork
	 {
		  private ArrayList _newEntities;
		  private ArrayList _dirtyEntities;
		  private ArrayList _removedEntities;

		  public UnitOfWork()
		  {
				_newEntities = new ArrayList();
				_dirtyEntities = new ArrayList();
				_removedEntities = new ArrayList();
		  }

		  public void RegisterNew(Entity entity)
		  {
		  }

		  public void RegisterDirty(Entity entity)
		  {
				// it is only dirty if not new or already dirty
				if (!_dirtyEntities.Contains(entity) && !_newEntities.Contains(entity))
					 _dirtyEntities.Add(entity);
		  }

		  public void RegisterDeleted(Entity entity)
		  {
				// An entity registered as new and then deleted is just dropped from the new list
				// and never queued for deletion; otherwise it leaves the dirty list and joins the
				// removed list once.
				if (_newEntities.Contains(entity))
				{
					 _newEntities.Remove(entity);
					 return;
				}
				if (_dirtyEntities.Contains(entity))
					 _dirtyEntities.Remove(entity);
				if (!_removedEntities.Contains(entity))
					 _removedEntities.Add(entity);
		  }

		  public void RegisterClean(Entity entity)
		  {
		  }

		  public void Commit()
		  {
				InsertNew();
				UpdateDirty();
				DeleteRemoved();
		  }

		  public static void NewCurrent()
		  {
				SetCurrent(new UnitOfWork());
		  }

		  public static UnitOfWork GetCurrent()
		  {
				return null;
		  }

		  /// <summary>
		  /// Thread.AllocateDataSlot gives one unnamed slot shared by the class, with each thread
		  /// holding its own value in it.
		  /// </summary>
		  private static LocalDataStoreSlot _currentDataSlot = Thread.AllocateDataSlot();

		  private void InsertNew()
		  {
		  }

		  private void UpdateDirty()
		  {
		  }

		  private void DeleteRemoved()
		  {
		  }

		  private static void SetCurrent(UnitOfWork uow)
		  {
		  }
	 }
}
