using System.Collections;
using System.Data.SqlClient;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using GARLAVEX.Platform.DB;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	///		Defines the Data Mapper object for the Location
	///	</summary>	
	public class LocationMapper : DBEntityMapper, ILocationQuery
	{
		//
		// constructors
		//
		public LocationMapper() : base(typeof(GARLAVEX.Entities.Location))
		{}

		//
		// public instance methods inherited from ILocationQuery
		// 
		public ArrayList QueryShipToLocations(int customerId)
		{
			// Returns every matching row rather than the first; the list is empty when the
			// customer has no ship-to locations.
			ShipToCriteria criteria               = new ShipToCriteria(this, customerId);
			ArrayList      locationEntities       = this.Search(criteria);
			return locationEntities;
		}
		
		//
		// inner classes
		// 
		////////////////////////////////////////////////////////////////////////////////////
		///		<summary>
		///				Ship To Criteria
		///		</summary>
		public class ShipToCriteria : DBEntityMapCriteria
		{
			private int _customerId;

			public override void AppendSearchClause(ref string query)
			{			
				if ( query != null )
				{
					// The customer id is an int, so it is formatted straight into the clause
					// without quoting.
					query += string.Format(" AND ( a.CustomerID={0} )", _customerId);
				}
			}

			//
			// constructors
			//
			public ShipToCriteria(DBEntityMapper dbem, int customerId) 
				: base(dbem){ this._customerId = customerId; }
		}
	}
}
