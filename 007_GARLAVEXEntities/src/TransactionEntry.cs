/*
 * Carries one counted line: a physical inventory id, location and bin, product id, price, cost,
 * quantity counted and an optional Product object. Query casts the entity mapper to
 * IPhysicalInventoryEntryQuery and throws when the mapper does not implement it.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;

namespace GARLAVEX.Entities
{
	public class TransactionEntry : Entity
	{
		private BusinessId _physicalInventoryId;
		private BusinessId _locationId;
		private BusinessString _binLocation;
		private BusinessId _productId;
		private BusinessMoney _price;
		private BusinessMoney _cost;
		private int _quantityCounted;
		private Product _inventoryProduct;
	
		private IPhysicalInventoryEntryQuery _query = null;

		public IPhysicalInventoryEntryQuery Query
		{
			get 
			{ 
				if (_query == null) 
				{
					_query = this.EntityMapper as IPhysicalInventoryEntryQuery;
				}
				if (_query == null) 
				{
					string errMsg = string.Format("Physical Inventory Entry query type is not supported by the installed Application Connector");
					throw new Exception(errMsg);
				}							
				return _query;
			}
		}

		public TransactionEntry() : base()
		{
		}

		public BusinessId PhysicalInventoryId
		{
			get {return _physicalInventoryId;}
			set {_physicalInventoryId = value;}
		}		

		public BusinessId LocationId
		{
			get {return _locationId;}
			set {_locationId = value;}
		}
		
		public BusinessString BinLocation
		{
			get {return _binLocation;}
			set {_binLocation = value;}
		}

		/// <summary>
		/// An int starting at 0, so an entry that was never counted looks the same as a count of
		/// zero.
		/// </summary>
		public int QuantityCounted
		{
			get {return _quantityCounted;}
			set {_quantityCounted = value;}
		}
		
		public BusinessId ProductId
		{
			get {return _productId;}
			set {_productId = value;}
		}

		public BusinessMoney Price
		{
			get {return _price;}
			set {_price = value;}
		}

		public BusinessMoney Cost
		{
			get {return _cost;}
			set {_cost = value;}
		}

		/// <summary>
		/// A plain stored reference, not loaded from ProductId. Setting either one does not change
		/// the other, so callers must keep them matching.
		/// </summary>
		public Product InventoryProduct
		{
			get {return _inventoryProduct;}
			set {_inventoryProduct = value;}
		}
	}
}
