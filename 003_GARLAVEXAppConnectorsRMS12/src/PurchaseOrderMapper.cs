using System.Data;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the PurchaseOrder
	///	</summary>	
	public class PurchaseOrderMapper : DBEntityMapper, IPurchaseOrderQuery
	{
		//
		// constructors
		//
		public PurchaseOrderMapper() : base(typeof(GARLAVEX.Entities.PurchaseOrder))
		{}

		//
		// public instance methods inherited from IPurchaseOrderQuery
		// 
		public DataSet QueryOpenPurchaseOrders(string[] properties)
		{	
			// Open means Status 0 or 1, set in OpenPurchaseOrderSearch.
			OpenPurchaseOrderSearch criteria = new OpenPurchaseOrderSearch(this);
			return this.GetDataSet(properties, criteria);
		}

		public DataSet QueryClosedPurchaseOrders(string[] properties, string order)
		{			
			// Closed orders are those with POStatus 2, sorted by the given order column.
			return this.GetDataSet(properties, "POStatus", 2, order);
		}

		public DataSet QueryPurchaseOrderData(string[] properties, BusinessId purchaseOrderId, int detailLevel)
		{
			// We do not have to worry of SQL injection because we are dealing with ints
			string query = string.Format("SELECT sum(poe.price * poe.QuantityReceivedToDate) as Price{0}{1} FROM PurchaseOrderEntry poe JOIN item i ON i.[id] = poe.ItemId WHERE poe.PurchaseOrderID = {2} group by poe.PurchaseOrderID{0}{1}",
				(detailLevel >= 1 ? ", i.departmentId"    : ""), 
				(detailLevel >= 2 ? ", i.categoryId"      : ""), 
				purchaseOrderId.Value);

			// Price is the sum of price times quantity received to date; for example, 2 lines of
			// 3×4 and 1×5 give 17.
			return PerformQuery(query, properties);
		}
		
		//
		// inner classes
		//
		////////////////////////////////////////////////////////////////////////////////////
		///		<summary>
		///				Open Purchase Order Search
		///		</summary>
		protected class OpenPurchaseOrderSearch : DBEntityMapCriteria
		{
			public OpenPurchaseOrderSearch(DBEntityMapper dbem) : base(dbem){}

			public override void AppendSearchClause(ref string query)
			{	
				if ( query != null )
				{
					// Statuses 0 and 1 are both counted as open.
					query += " AND (po.Status in (0,1))";
				}
			}
		}
	}
}
