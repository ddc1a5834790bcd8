/*
 * Looks up products through the inherited GetDataSet and Search. It can return all products as a
 * DataSet, the products with a given lookup code as a DataSet, or the first product with that code
 * as an entity. The column name comes from Properties.LookupCode.ToString().
 */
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
	///		Defines the Data Mapper object for the Product
	///	</summary>	
	public class ProductMapper : DBEntityMapper, IProductQuery
	{
		//
		// constructors
		//
		public ProductMapper() : base(typeof(GARLAVEX.Entities.Product))
		{}

		//
		// public instance methods inherited from IProductQuery
		// 
		public DataSet QueryAllProducts(string[] properties)
		{			
			return this.GetDataSet(properties);
		}
	
		public DataSet QueryProductByLookupCode(string lookupCode, string[] properties)
		{
			// The lookup-code column is both the filter and the ordering column.
			return this.GetDataSet(properties, Properties.LookupCode.ToString(), lookupCode, Properties.LookupCode.ToString());
		}
	
		public GARLAVEX.Platform.Entity QueryProductByLookupCode(string lookupCode)
		{
			GARLAVEX.Platform.Entity entity = null;
			ArrayList list = this.Search(Properties.LookupCode.ToString(), lookupCode);
			// The as cast yields null if the first element is not an Entity. The method also
			// returns null when no product matches.
			if ( list.Count > 0 )
				entity = list[0] as GARLAVEX.Platform.Entity;
			return entity;
		}
	
	}
}
