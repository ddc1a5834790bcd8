using GARLAVEX.Platform;
using GARLAVEX.Platform.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// Person or business ultimitately receiving a product purchased in a sales transaction. 
	/// </summary>
	public class DeliveryReceiver : PartySummary
	{
		private BusinessString _instructions;
		private Location _shippingLocation;

		/// <summary>
		/// Instructions for delivery of the product. (delivery or customer pickup, collect or pay, time the customer will be available etc.).
		/// </summary>
		public BusinessString Instructions
		{
			set{ _instructions = value;}
			get{ return _instructions;}
		}

		/// <summary>
		/// The location where the product is to be delivered. 
		/// </summary>
		public Location ShippingLocation
		{
			set{ _shippingLocation = value;}
			get{ return _shippingLocation;}
		}

		public DeliveryReceiver(Person person) : base(person)
		{
			// Prefers the first shipping location and falls back to the billing location, which
			// may be null; person must not be null.
			if (person.ShippingLocations.Count > 0)
			{
				ShippingLocation = (Location)person.ShippingLocations[0];
			}
			else
			{
				ShippingLocation = person.BillingLocation;
			}
		}
		public DeliveryReceiver(PartySummary party) : base(party)
		{
			// A plain summary has no location list, so one is built from its id and address.
			ShippingLocation = new Location(party.Id, party.Address);
		}
		public DeliveryReceiver(Location location) : base(location)
		{
			ShippingLocation = location;
		}

		public DeliveryReceiver(){}
	}
}
