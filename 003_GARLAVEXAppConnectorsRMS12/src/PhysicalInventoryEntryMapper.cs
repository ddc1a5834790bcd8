/*
 * Reads the counted entries of one physical inventory in three ways. It can return a paged DataSet
 * joined to Item for lookup code and description, a full list of entities, or a single entry found
 * by the item's lookup code or alias. The single-entry queries use nested criteria that pass the
 * inventory id to the base filter. They add a second table, Item aliased i or Alias aliased al, to
 * the FROM list and join it to the entry alias a in the search clause. Single quotes in the lookup
 * code or alias are doubled before the value goes into the SQL text.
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
	///		Defines the Data Mapper object for the PhysicalInventoryEntry
	///	</summary>	
	public class PhysicalInventoryEntryMapper : DBEntityMapper, IPhysicalInventoryEntryQuery
	{
		//
		// constructors
		//
		public PhysicalInventoryEntryMapper() : base(typeof(GARLAVEX.Entities.PhysicalInventoryEntry))
		{}

		//
		// public instance methods inherited from IPhysicalInventoryEntryQuery
		// 
		public DataSet QueryEntriesForPhysicalInventoryId(BusinessId id, string[] properties, int pageNum, int pageSize)
		{			
			// The criteria carries the inventory id filter, the ordering column and the page size
			// and number into PerformQuery alongside the explicit SQL built below.
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "PhysicalInventoryId", id.Value, "PhysicalInventoryId");
			criteria.PageSize = pageSize;
			criteria.PageNum = pageNum;
			
			// The join to Item adds ItemLookupCode and Description to each row, and the rows are
			// sorted by lookup code.
			string query=string.Format("SELECT a.[ID],a.[PhysicalInventoryID],a.[StoreID],a.[ItemID],a.[BinLocation],a.[Price],a.[Cost],a.[QuantityCounted],b.[ItemLookupCode],b.[Description] FROM [PhysicalInventoryEntry] a join [Item] b on a.ItemId = b.Id WHERE a.[PhysicalInventoryID]='{0}' ORDER BY b.ItemLookupCode",
				id.Value);
			return this.PerformQuery(query, null, criteria);
		}

		
		public ArrayList QueryEntriesForPhysicalInventoryId(BusinessId id)
		{			
			// This overload returns every entry of the inventory as entities, with no paging.
			ArrayList list = this.Search("PhysicalInventoryId", id.Value);			
			return list;
		}
		
		public GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode)
		{
			PhysicalInventoryByLookupCodeCriteria criteria = new PhysicalInventoryByLookupCodeCriteria(this, id, lookupCode);
			GARLAVEX.Platform.Entity entity = null;
			
			ArrayList list = this.Search(criteria);
			// Only the first match is returned, or null when there is none.
			if ( list.Count > 0 )
				entity = (GARLAVEX.Platform.Entity)list[0];
			
			return entity;
		}

		public GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromAlias(BusinessId id, BusinessString alias)
		{			
			PhysicalInventoryByAliasCriteria criteria = new PhysicalInventoryByAliasCriteria(this, id, alias);
			GARLAVEX.Platform.Entity entity = null;
			ArrayList list = this.Search(criteria);
			if ( list.Count > 0 )
				entity = (GARLAVEX.Platform.Entity)list[0];
			return entity;
		}
	
		
		//
		// inner classes
		//
		protected class PhysicalInventoryByLookupCodeCriteria : DBEntityMapCriteria
		{
			private BusinessString _lookupCode;

			public BusinessString LookupCode
			{
				set{_lookupCode = value; }
				get{return _lookupCode; }
			}

			/// <summary>
			/// The Item table is appended after the base tables with a comma. The a.ItemID=i.ID
			/// test in AppendSearchClause completes the join, so the alias i here must match that
			/// clause.
			/// </summary>
			public override void AppendTableNames(ref string query)
			{
				DBTable t2 = new DBTable("Item");
				t2.Alias = "i";
				
				base.AppendTableNames(ref query);

				query += ",";
				this.AppendTableName(t2, ref query);
			}
			
			public override void AppendSearchClause(ref string query)
			{
				if(query != null)
				{
					// Example: O'Brien becomes O''Brien. A null Value concatenates as an empty
					// string, so the test becomes ItemLookupCode=''.
					string lookupCode = LookupCode.Value == null ? null : LookupCode.Value.Replace("'", "''");
					query += " AND (a.ItemID=i.ID) AND ( i.ItemLookupCode='" + lookupCode + "' )";
				}
			}
		
			//
			// constructors
			//
			public PhysicalInventoryByLookupCodeCriteria(DBEntityMapper dbem, BusinessId id, BusinessString lookupCode) 
				: base(dbem, "PhysicalInventoryId", id.Value, null){this.LookupCode = lookupCode; }
		
		}
	
		protected class PhysicalInventoryByAliasCriteria : DBEntityMapCriteria
		{
			private BusinessString _alias;

			public BusinessString Alias
			{
				set{_alias = value; }
				get{return _alias; }
			}

			/// <summary>
			/// Works like the lookup-code criteria, but adds the Alias table as al, which
			/// AppendSearchClause joins on a.ItemID=al.ItemID.
			/// </summary>
			public override void AppendTableNames(ref string query)
			{
				DBTable t2 = new DBTable("Alias");
				t2.Alias = "al";
				
				base.AppendTableNames(ref query);

				query += ",";
				this.AppendTableName(t2, ref query);
			}
			
			public override void AppendSearchClause(ref string query)
			{
				if(query != null)
				{
					string alias = Alias.Value == null ? null : Alias.Value.Replace("'", "''");
					query += " AND (a.ItemID=al.ItemID) AND ( al.Alias='" + alias + "' )";
				}
			}
			
			//
			// constructors
			//
			public PhysicalInventoryByAliasCriteria(DBEntityMapper dbem, BusinessId id, BusinessString alias) 
				: base(dbem, "PhysicalInventoryId", id.Value, null){this.Alias = alias; }
		
		}
	}
}
