/*
 * Looks up one item-to-account mapping row for a POS account plus a department, category and item
 * id. GetAccountMap builds an ItemAccountSearchCriteria and passes it to the inherited Search. The
 * criteria filters on PosAcctId through its base class. It then appends equality tests on the iam
 * alias for the department, category and item ids. The first row found is returned, or null when
 * nothing matches. A null department, category or item id is written into the SQL as 0, so it
 * matches rows stored with 0 instead of acting as a wildcard.
 */
using System.Collections;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the ItemAccountMap
	///	</summary>	
	public class ItemAccountMapMapper : DBEntityMapper, IItemAccountMapQuery
	{
		//
		// constructors
		//
		public ItemAccountMapMapper() : base(typeof(GARLAVEX.Entities.ItemAccountMap))
		{}

		//
		// public instance methods inherited from IItemAccountMapQuery
		// 
		public GARLAVEX.Entities.ItemAccountMap GetAccountMap(BusinessId posAcctId, BusinessId departmentId, BusinessId categoryId, BusinessId itemId)
		{
			ItemAccountMap map = null;
			// The four-id constructor sets all three extra filters. posAcctId.Value is read while
			// the criteria is built, so posAcctId itself must not be null.
			ItemAccountSearchCriteria criteria = new ItemAccountSearchCriteria(this, posAcctId, departmentId, categoryId, itemId);
			ArrayList list = this.Search(criteria);
			// When several rows match, only the first one Search returns is used.
			if ( list.Count > 0 )
				map = (ItemAccountMap)list[0];

			return map;
		}
		
		//
		// inner classes
		// 
		////////////////////////////////////////////////////////////////////////////////////
		///		<summary>
		///				ItemAccountSearchCriteria
		///		</summary>
		protected class ItemAccountSearchCriteria : DBEntityMapCriteria
		{
			/// <summary>
			/// The constructors hand the account id to the base criteria as the PosAcctId filter
			/// instead of storing it here, so these fields carry only the optional ids used by
			/// AppendSearchClause.
			/// </summary>
			private BusinessId _posAcctId;
			private BusinessId _departmentId;
			private BusinessId _categoryId;
			private BusinessId _itemId;
			
			public BusinessId PosAcctId
			{
				set{_posAcctId = value;}
				get{return _posAcctId;}
			}
			public BusinessId DepartmentId
			{
				set{_departmentId = value;}
				get{return _departmentId;}
			}
			public BusinessId CategoryId
			{
				set{_categoryId = value;}
				get{return _categoryId;}
			}
			public BusinessId ItemId
			{
				set{_itemId = value;}
				get{return _itemId;}
			}

			public override void AppendTableNames(ref string query)
			{
				base.AppendTableNames (ref query);
			}
			public override void AppendSearchClause(ref string query)
			{	
				if ( query != null )
				{
					// Example: department 5, category null and item 12 append " AND (iam.DeptId=5)
					// AND (iam.CategoryId=0) AND (iam.ItemId=12)". A null query is left untouched.
					query += " AND (iam.DeptId="  + (this._departmentId == null ? 0 : this._departmentId.Value) + ")";
					query += " AND (iam.CategoryId=" + (this._categoryId == null ? 0 : this._categoryId.Value) + ")";
					query += " AND (iam.ItemId=" + (this._itemId == null ? 0 : this._itemId.Value) + ")";
				}
			}

			//
			// constructors
			//
			public ItemAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId) 
				: base(dbem, "PosAcctId", posAcctId.Value){}
			/// <summary>
			/// The shorter constructors leave the remaining ids null. AppendSearchClause still
			/// writes each of them as a comparison with 0.
			/// </summary>
			public ItemAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId, BusinessId posDepartmentId) 
				: base(dbem, "PosAcctId", posAcctId.Value)
			{
				this._departmentId = posDepartmentId;
			}
			public ItemAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId, BusinessId posDepartmentId, BusinessId posCategoryId) 
				: base(dbem, "PosAcctId", posAcctId.Value)
			{
				this._departmentId = posDepartmentId;
				this._categoryId = posCategoryId;
			}
			public ItemAccountSearchCriteria(DBEntityMapper dbem, BusinessId posAcctId, BusinessId posDepartmentId, BusinessId posCategoryId, BusinessId posItemId) 
				: base(dbem, "PosAcctId", posAcctId.Value)
			{
				this._departmentId = posDepartmentId;
				this._categoryId = posCategoryId;
				this._itemId = posItemId;
			}
		}
	}
}
