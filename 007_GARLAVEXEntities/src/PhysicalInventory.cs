using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Physical Inventory is a snapshot count of inventory before the inventory occured.
	/// </summary>
	public class PhysicalInventory : Entity
	{
		#region Fields

		private BusinessString _reference;
		private BusinessString _description;
		private BusinessDateTime _openedDate;
		private BusinessDateTime _closedDate;
		private Status _status;
		private EntityCollection _entries;
		public BusinessId ProductId;

		#endregion //Fields

		#region Construction

		/// <summary>
		/// Constructs a new PhysicalInventory object
		/// </summary>
		public PhysicalInventory()
		{
			// Starts with an empty entry collection so it is never null after construction.
			_entries = new EntityCollection();
		}

		#endregion //Construction

		#region enums

		/// <summary>
		/// Lifecycle of the count, in the order a count moves through.
		/// </summary>
		public enum Status
		{
			Open,
			Calculated,
			Closed
		};

		#endregion //enums

		#region Properties

		/// <summary>
		/// Query object to facilitate searches for a physical inventory
		/// </summary>
		/// <returns></returns>
		public IPhysicalInventoryQuery Query
		{
			get
			{
				// The query comes from the installed entity mapper and is cached after the first
				// successful cast.
				if (_query == null)
					_query = EntityMapper as IPhysicalInventoryQuery;

				// Throws rather than returning null when the connector has no physical inventory
				// query support.
				if (_query == null)
				{
					string message = string.Format("Physical Inventory query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
			}
		}
		private IPhysicalInventoryQuery _query = null;

		/// <summary>
		/// A unique reference ID/Number for this inventory
		/// </summary>
		public BusinessString Reference
		{
			set{ _reference = value;}
			get{ return _reference;}
		}

		/// <summary>
		/// Some additional description for this inventory
		/// </summary>
		public BusinessString Description
		{
			set{ _description = value;}
			get{ return _description;}
		}

		/// <summary>
		/// The date the inventory was opened
		/// </summary>
		public BusinessDateTime OpenedDate
		{
			set{ _openedDate = value;}
			get{ return _openedDate;}
		}

		/// <summary>
		/// The date the inventory was closed
		/// </summary>
		public BusinessDateTime ClosedDate
		{
			set{ _closedDate = value;}
			get{ return _closedDate;}
		}

		/// <summary>
		/// The status of this inventory (Open, Calculated, or Closed) 
		/// </summary>
		public Status InventoryStatus
		{
			set{ _status = value;}
			get{ return _status;}
		}

		#endregion //Properties
	}
}
