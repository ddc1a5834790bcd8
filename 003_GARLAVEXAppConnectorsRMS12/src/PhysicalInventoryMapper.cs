/*
 * Returns paged DataSets of physical inventories, either all of them or only those whose
 * InventoryStatus is 0, with the requested properties as columns. Each method builds a criteria,
 * sets its page size and number, and hands it to the inherited GetDataSet.
 */
using System.Data;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the PhysicalInventory
	///	</summary>	
	public class PhysicalInventoryMapper : DBEntityMapper, IPhysicalInventoryQuery
	{
		//
		// constructors
		//
		public PhysicalInventoryMapper() : base(typeof(GARLAVEX.Entities.PhysicalInventory))
		{}

		//
		// public instance methods inherited from IPhysicalInventoryQuery
		// 
		public DataSet QueryAllPhysicalInventories(string[] properties, int pageNum, int pageSize)
		{			
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this);
			criteria.PageSize = pageSize;
			criteria.PageNum = pageNum;
			return this.GetDataSet(properties, criteria);
		}
		
		public DataSet QueryOpenPhysicalInventories(string[] properties, int pageNum, int pageSize)
		{			
			// Filters on InventoryStatus equal to 0 and also uses InventoryStatus as the ordering
			// column.
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "InventoryStatus", 0, "InventoryStatus");
			criteria.PageSize = pageSize;
			criteria.PageNum = pageNum;
			return this.GetDataSet(properties, criteria);
		}
	}
}
