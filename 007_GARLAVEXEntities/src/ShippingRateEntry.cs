using System;
using GARLAVEX.Platform;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// The order that ShippingRateEntries are stored in the ShippingRateSchedule.RatesArray is 
	/// the order in which the UpToValues are entered through the Administration Console.  
	/// The first entry in the RatesArray has to be GT 0 or it will be interpreted 
	/// as a default/fall- thru entry.
	/// </summary>
	public class ShippingRateEntry : Entity
	{
		private float _upToValue;
		private decimal _shipping;
		private decimal _handling;


		/// <summary>
		/// Thresholds are kept in the order entered, not sorted, so callers must not assume
		/// ascending UpToValue.
		/// </summary>
		public ShippingRateEntry(float upToValue, decimal shipping, decimal handling)
		{
			// UpToValue is a float while the amounts are decimal, so threshold comparisons are
			// subject to float rounding.
			_upToValue = upToValue;
			_shipping = shipping;
			_handling = handling;
		}

		/// <summary>
		/// A constructor that is only here for backward compatability.  It needs to be passed into 
		/// the SOAPRouter so it can deserialize old messages.  
		/// </summary>
		public ShippingRateEntry()
		{
		}


		public float UpToValue
		{
			get { return _upToValue; }
			set { _upToValue = value; }
		}

		public decimal Shipping
		{
			get { return _shipping; }
			set { _shipping = value; }
		}

		public decimal Handling
		{
			get { return _handling; }
			set { _handling = value; }
		}

	}
}
