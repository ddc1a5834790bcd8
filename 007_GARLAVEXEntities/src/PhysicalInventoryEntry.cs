using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Summary of the count for each product that was counted in the PhysicalInventory
	/// </summary>
	public class PhysicalInventoryEntry : Entity
	{
		#region Fields

		private BusinessId _physicalInventoryId;
		private BusinessId _locationId;
		private BusinessString _binLocation;
		private BusinessId _productId;
		private BusinessMoney _price;
		private BusinessMoney _cost;
		/// <summary>
		/// Plain int, so an uncounted entry reads as zero rather than missing.
		/// </summary>
		private int _quantityCounted;
		private Product _inventoryProduct;

		#endregion //Fields
		#region Properties

		/// <summary>
		/// Query object to facilitate searches for a products in the inventory
		/// </summary>
		/// <returns></returns>
		public IPhysicalInventoryEntryQuery Query
		{
			get
			{
				// Cached per instance after the first cast of the entity mapper.
				if (_query == null)
					_query = EntityMapper as IPhysicalInventoryEntryQuery;

				// Throws when the installed connector offers no entry query, so callers never get
				// null.
				if (_query == null)
				{
					string message = string.Format("Physical Inventory Entry query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
			}
		}
		private IPhysicalInventoryEntryQuery _query = null;


		/// <summary>
		/// DB ID of the physical inventory this entry belongs to (is a part oft)
		/// </summary>
		public BusinessId PhysicalInventoryId
		{
			set{ _physicalInventoryId = value;}
			get{ return _physicalInventoryId;}
		}

		/// <summary>
		/// DB ID corresponding to the specific store location
		/// </summary>
		public BusinessId LocationId
		{
			set{ _locationId = value;}
			get{ return _locationId;}
		}

		/// <summary>
		/// A description of the Bin Location for this inventory item/location (closet, shelf1, box123 etc.)
		/// </summary>
		public BusinessString BinLocation
		{
			set{ _binLocation = value;}
			get{ return _binLocation;}
		}

		/// <summary>
		/// The quantity that was "counted" for the respective inventory item
		/// </summary>
		public int QuantityCounted
		{
			set{ _quantityCounted = value;}
			get{ return _quantityCounted;}
		}

		/// <summary>
		/// Unique DB ID for the product counted in the inventory
		/// </summary>
		public BusinessId ProductId
		{
			set{ _productId = value;}
			get{ return _productId;}
		}

		/// <summary>
		/// The price for the product at the time of inventory (if we ever need to do inventory price discrepancy reports)
		/// </summary>
		public BusinessMoney Price
		{
			// Price and cost are stored on the entry so they reflect the values at counting time,
			// not current ones.
			set{ _price = value;}
			get{ return _price;}
		}

		/// <summary>
		/// The cost for the product at the time of inventory (if we ever need to do inventory cost totals etc..)
		/// </summary>
		public BusinessMoney Cost
		{
			set{ _cost = value;}
			get{ return _cost;}
		}

		/// <summary>
		/// Full product information object for product
		/// </summary>
		public Product InventoryProduct
		{
			// Kept apart from ProductId; nothing here keeps the two in step.
			set{ _inventoryProduct = value;}
			get{ return _inventoryProduct;}
		}

		#endregion //Properties
	}
}
