/*
 * Models a shipping schedule as up to 15 entries, each pairing an upper value with a charge, kept
 * in an ObjectCollection. The Rate1 to Rate15 properties read and write that collection by
 * position through a private indexer, which bounds-checks every access. Rates exposes the whole
 * collection, and NumRates reports its size.
 */
using System.Net.Sockets;
using GARLAVEX.Platform;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// One band of the schedule: an upper value and the charge that applies up to it.
	/// </summary>
	public class ShippingScheduleEntry : Entity
	{
		private float _upToValue;
		private decimal _charge;

		public ShippingScheduleEntry(float upToValue, decimal charge)
		{
			_upToValue = upToValue;
			_charge = charge;
		}

		/// <summary>
		/// A constructor that is only here for backward compatability.  It needs to be passed into 
		/// the SOAPRouter so it can deserialize old messages.  
		/// </summary>
		public ShippingScheduleEntry()
		{
		}

		public float UpToValue
		{
			get { return _upToValue; }
			set { _upToValue = value; }
		}

		public decimal Charge
		{
			get { return _charge; }
			set { _charge = value; }
		}
	}


	/// <summary>
	/// Summary description for ShippingSchedule.
	/// </summary>
	public class ShippingSchedule : Entity
	{
		public const int MaxRates = 15;

		private ObjectCollection	_rates;

		public ObjectCollection Rates
		{
			get { return _rates; }
			set { _rates = value; }
		}

		public int NumRates
		{
			get
			{
				// Reports the collection's own Count, not the 15 slots, and gives 0 when Rates has
				// been set to null.
				if (_rates != null)
					return _rates.Count;
				return 0;
			}
		}

		// Gateway properties. Allow each enumerated item to set and get the ObjectCollection.

		private ShippingScheduleEntry this[int index]
		{
			get
			{
				// Reads give null for a null collection or an index outside 0 to 14, instead of
				// passing the index on to the collection.
				if (_rates == null || index < 0 || index >= MaxRates)
					return null;
				return (ShippingScheduleEntry) _rates[index];
			}
			set
			{
				// Writes are dropped silently when the collection is null, the index is outside 0
				// to 14, or the entry is null. Assigning null to a RateN property therefore leaves
				// the earlier entry in place.
				if (_rates != null && IsValidRateEntry(index, value))
					_rates[index] = value;
			}
		}

		/// <summary>
		/// Rate1 through Rate15 map one to one onto indexes 0 to 14. For example, Rate4 reads and
		/// writes slot 3.
		/// </summary>
		public ShippingScheduleEntry Rate1
		{
			get { return this[0]; }
			set	{ this[0] = value; }
		}

		public ShippingScheduleEntry Rate2
		{
			get	{ return this[1]; }
			set	{ this[1] = value; }
		}

		public ShippingScheduleEntry Rate3
		{
			get	{ return this[2]; }
			set	{ this[2] = value; }
		}

		public ShippingScheduleEntry Rate4
		{
			get	{ return this[3]; }
			set	{ this[3] = value; }
		}

		public ShippingScheduleEntry Rate5
		{
			get	{ return this[4]; }
			set	{ this[4] = value; }
		}

		public ShippingScheduleEntry Rate6
		{
			get	{ return this[5]; }
			set	{ this[5] = value; }
		}

		public ShippingScheduleEntry Rate7
		{
			get	{ return this[6]; }
			set	{ this[6] = value; }
		}

		public ShippingScheduleEntry Rate8
		{
			get	{ return this[7]; }
			set	{ this[7] = value; }
		}

		public ShippingScheduleEntry Rate9
		{
			get	{ return this[8]; }
			set	{ this[8] = value; }
		}

		public ShippingScheduleEntry Rate10
		{
			get	{ return this[9]; }
			set	{ this[9] = value; }
		}

		public ShippingScheduleEntry Rate11
		{
			get	{ return this[10]; }
			set { this[10] = value; }
		}

		public ShippingScheduleEntry Rate12
		{
			get	{ return this[11]; }
			set	{ this[11] = value; }
		}

		public ShippingScheduleEntry Rate13
		{
			get	{ return this[12]; }
			set	{ this[12] = value; }
		}

		public ShippingScheduleEntry Rate14
		{
			get { return this[13]; }
			set	{ this[13] = value; }
		}

		public ShippingScheduleEntry Rate15
		{
			get	{ return this[14]; }
			set	{ this[14] = value; }
		}

		private bool IsValidRateEntry(int index, ShippingScheduleEntry entry)
		{
			if (index < 0 || index >= MaxRates || entry == null)
				return false;

			return true;
		}

		public ShippingSchedule()
		{
			// Starting with an empty collection lets the Rate setters store entries at once. After
			// Rates is set to null, they are ignored.
			_rates = new ObjectCollection();
		}
	}
}
