using System;
using System.Collections;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the ProductSupplier
	///	</summary>	
	public class ProductSupplierMapper : DBEntityMapper, IProductSupplierQuery
	{
		//
		// constructors
		//
		public ProductSupplierMapper() : base(typeof(GARLAVEX.Entities.ProductSupplier))
		{}

		//
		// public instance methods inherited from IProductSupplierQuery
		// 
		/// <summary>
		///		<p>Queries for a product supplier</p>
		/// <param name="SupplierId">Supplier to lookup</param>
		/// <param name="ItemId">Which item to lookup for</param>
		/// <returns>A product supplier record, null if not found.</returns>
		///	</summary>
		public GARLAVEX.Platform.Entity QueryProductSupplierByProductId(BusinessId SupplierId, BusinessId ItemId)
		{
			// Filters by supplier and item id; returns null when nothing is found.
			ProductSupplierItemSearchCriteria criteria = new ProductSupplierItemSearchCriteria(this, SupplierId, ItemId);
			GARLAVEX.Platform.Entity productSupplier = null;

			ArrayList list = Search(criteria);
			if ( list.Count > 0 )
				productSupplier = (GARLAVEX.Platform.Entity)list[0];
						
			return productSupplier;
		}

		/// <summary>
		///		<p>Queries for a product supplier</p>
		/// <param name="SupplierId">Supplier to lookup</param>
		/// <param name="LookupCode">Which item to lookup for</param>
		/// <returns>A product supplier record, null if not found.</returns>
		///	</summary>
		public GARLAVEX.Platform.Entity QueryProductSupplierByLookup(BusinessId SupplierId, BusinessString LookupCode)
		{
			// Filters by supplier and item lookup code; Item is joined only for this form.
			ProductSupplierItemSearchCriteria criteria = new ProductSupplierItemSearchCriteria(this, SupplierId, LookupCode);
			GARLAVEX.Platform.Entity productSupplier = null;

			ArrayList list = Search(criteria);
			if ( list.Count > 0 )
				productSupplier = (GARLAVEX.Platform.Entity)list[0];
						
			return productSupplier;
		}

		
		//
		// inner classes
		//
		////////////////////////////////////////////////////////////////////////////////////
		///		<summary>
		///				Product Supplier Item Search Criteria
		///		</summary>
		protected class ProductSupplierItemSearchCriteria : DBEntityMapCriteria
		{
			private BusinessString _lookupCode;
			private BusinessId     _itemId;
			
			public BusinessString LookupCode
			{
				set{_lookupCode = value;}
				get{return _lookupCode;}
			}
			public BusinessId ItemId
			{
				set{_itemId = value;}
				get{return _itemId;}
			}

			public override void AppendTableNames(ref string query)
			{
				base.AppendTableNames (ref query);

				// Item is joined only when there is a lookup code and no item id; otherwise the
				// "i." reference in the search clause would have no table.
				if ( this._itemId == null && this._lookupCode != null )
				{
					DBTable t2 = new DBTable("Item");
					t2.Alias = "i";
					query += ",";
					this.AppendTableName(t2, ref query);
				}
			}

			public override void AppendSearchClause(ref string query)
			{	
				if ( query != null )
				{
					if ( this._itemId != null ) 
					{
						// The item id value is concatenated without quotes.
						query += " AND (sl.ItemID=" + this._itemId.Value + ")";
					}
					if ( this._lookupCode != null ) 
					{
						// Quotes are doubled; a null value gives ItemLookupCode=''.
						string lookupCode = this._lookupCode.Value == null ? null : this._lookupCode.Value.Replace("'", "''");
						query += " AND (sl.ItemID=i.ID) AND (i.ItemLookupCode='" + lookupCode + "')";
					}
				}
			}

			//
			// constructors
			//
			public ProductSupplierItemSearchCriteria(DBEntityMapper dbem, BusinessId SupplierId, BusinessId ItemId) 
				: base(dbem, "SupplierId", SupplierId.Value, null)
			{
				// Exactly one of the two fields is set, so only one join path is used.
				this._lookupCode = null;
				this._itemId = ItemId;
			}
			public ProductSupplierItemSearchCriteria(DBEntityMapper dbem, BusinessId SupplierId, BusinessString LookupCode) 
				: base(dbem, "SupplierId", SupplierId.Value, null)
			{
				this._lookupCode = LookupCode;
				this._itemId = null;
			}
		}
	}
}
