using System.Collections;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the ProductAlias
	///	</summary>	
	public class ProductAliasMapper : DBEntityMapper, IProductAliasQuery
	{
		//
		// constructors
		//
		public ProductAliasMapper() : base(typeof(GARLAVEX.Entities.ProductAlias))
		{}

		//
		// public instance methods inherited from IProductAliasQuery
		// 
		/// <summary>
		///		<p>Queries for a product alias</p>
		/// <param name="Alias">Alias to query for</param>
		/// <returns>A product alias record, null if not found.</returns>
		///	</summary>
		public GARLAVEX.Platform.Entity QueryProductAliasByAlias(BusinessString Alias)
		{
			// A lookup on Alias only; returns null when none is found and the first row when
			// several match.
			DBEntityMapCriteria criteria = new DBEntityMapCriteria(this, "Alias", Alias.Value);
			GARLAVEX.Platform.Entity productAlias = null;

			ArrayList list = Search(criteria);
			if ( list.Count > 0 )
				productAlias = (GARLAVEX.Platform.Entity)list[0];
						
			return productAlias;
		}
	}
}
