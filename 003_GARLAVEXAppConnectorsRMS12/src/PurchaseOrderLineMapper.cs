/*
 * Reads the lines of one purchase order, either all of them as entities or a DataSet, or a single
 * line chosen by item id or by the item's lookup code. PurchaseOrderLineSearchCriteria always
 * filters on PurchaseOrderId through its base class. Its two constructors then decide the extra
 * test. An item id compares poe.ItemID directly. A lookup code adds the Item table aliased i and
 * joins it on poe.ItemID. The single-line queries return the first match or null.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the PurchaseOrderLine
	///	</summary>	
	public class PurchaseOrderLineMapper : DBEntityMapper, IPurchaseOrderLineQuery
	{
		//
		// constructors
		//
		public PurchaseOrderLineMapper() : base(typeof(GARLAVEX.Entities.PurchaseOrderLine))
		{}

		//
		// public instance methods inherited from IPurchaseOrderLineQuery
		// 
		public DataSet QueryLinesForPurchaseOrderId(BusinessId id, string[] properties)
		{			
			// The DataSet is built from the entities already loaded by the overload below instead
			// of from its own SQL query, so it holds every line of the order with no paging.
			ArrayList list = QueryLinesForPurchaseOrderId(id);
			return EntitySupport.EntitiesToDataSet(list, properties);
		}
		
		public ArrayList QueryLinesForPurchaseOrderId(BusinessId id)
		{			
			// Filters on PurchaseOrderId only.
			ArrayList list = this.Search("PurchaseOrderId", id.Value);			
			return list;
		}

		public GARLAVEX.Platform.Entity QueryPurchaseOrderLineFromItemId(BusinessId id, BusinessId ItemId)
		{
			PurchaseOrderLineSearchCriteria criteria = new PurchaseOrderLineSearchCriteria(this, id, ItemId);
			GARLAVEX.Platform.Entity entity = null;
			
			ArrayList list = this.Search(criteria);
			if ( list.Count > 0 )
				entity = (GARLAVEX.Platform.Entity)list[0];
			
			return entity;
		}
	
		public GARLAVEX.Platform.Entity QueryPurchaseOrderLineFromLookupCode(BusinessId id, BusinessString lookupCode)
		{
			PurchaseOrderLineSearchCriteria criteria = new PurchaseOrderLineSearchCriteria(this, id, lookupCode);
			GARLAVEX.Platform.Entity entity = null;
			
			ArrayList list = this.Search(criteria);
			if ( list.Count > 0 )
				entity = (GARLAVEX.Platform.Entity)list[0];
			
			return entity;
		}
	
		
		//
		// inner classes
		//
		////////////////////////////////////////////////////////////////////////////////////
		///		<summary>
		///				Purchase Order Line Search Criteria
		///		</summary>
		protected class PurchaseOrderLineSearchCriteria : DBEntityMapCriteria
		{
			private BusinessId     _itemId;
			private BusinessString _lookupCode;
			
			public BusinessId ItemId
			{
				set{_itemId = value;}
				get{return _itemId;}
			}
			public BusinessString LookupCode
			{
				set{_lookupCode = value;}
				get{return _lookupCode;}
			}

			public override void AppendTableNames(ref string query)
			{
				base.AppendTableNames (ref query);

				// The Item table is added only when matching by lookup code. An item id needs no
				// join, and an extra table with no join condition would repeat each line once per
				// item.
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
					// Example: item id 42 appends " AND (poe.ItemID=42)". Each constructor sets
					// only one of the two fields, so only one branch runs unless a property setter
					// fills the other.
					if ( this._itemId != null ) 
					{
						query += " AND (poe.ItemID=" + this._itemId.Value + ")";
					}
					if ( this._lookupCode != null ) 
					{
						// Single quotes are doubled, and a null Value concatenates as an empty
						// string, which gives ItemLookupCode=''.
						string lookupCode = this._lookupCode.Value == null ? null : this._lookupCode.Value.Replace("'", "''");
						query += " AND (poe.ItemID=i.ID) AND (i.ItemLookupCode='" + lookupCode + "')";
					}
				}
			}

			//
			// constructors
			//
			public PurchaseOrderLineSearchCriteria(DBEntityMapper dbem, BusinessId id, BusinessString lookupCode) 
				: base(dbem, "PurchaseOrderId", id.Value, null){this._lookupCode = lookupCode; }
			/// <summary>
			/// The lookup code stays null here, so no Item table is added and only the direct
			/// ItemID test is written.
			/// </summary>
			public PurchaseOrderLineSearchCriteria(DBEntityMapper dbem, BusinessId id, BusinessId itemId) 
				: base(dbem, "PurchaseOrderId", id.Value, null){this._itemId = itemId; }
		
		}
	}
}
