using System;
using System.Collections;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	/// <summary>
	/// This ShippingSchedule entity is different than the GARLAVEX.Entities.ShippingSchedule
	/// entity.  This one tries merges the concept of ShippingService with the 
	/// actually structure of the schedule entity.  
	/// As the admin interface has changed to incorporate Shipping Services, it became
	/// clear that simultaneously a ShippingRateSchedule should not know anything 
	/// about it's ShippingService parent.  The schedule is very simple- just a 
	/// collection of varying rates based on price.  The price at which the rates
	/// change thresholds is defined in the ShippingRateEntry objects in the Rates 
	/// collection.  
	/// </summary>
	[DependsOnEntity(typeof(Zone), "ShipZone")]
	public class ShippingRateSchedule : Entity
	{
		public const int MaxRates = 15;

		public BusinessId ShippingServiceId;
		public Zone ShipZone;
		public BusinessId ZoneId;
		public BusinessId ZoneRemoteId;
		private int _numRates;
		private ArrayList _ratesArray;
		private ObjectCollection _rates;

		public ShippingRateSchedule() : this(null) {}

		public ShippingRateSchedule(Zone zone)
		{
			ShipZone = zone;
			_rates = new ObjectCollection();
		}

		/// <summary>
		/// Reading this rebuilds the list and drops nulls and any later entry with UpToValue at or
		/// below zero; only the first entry may be zero or negative.
		/// </summary>
		public ArrayList RatesArray
		{	
			get 
			{
				// A null collection or null backing array yields null rather than an empty list,
				// so callers must check for null.
				if (_rates == null || (object [])_rates.Objects == null)
					return null;

				ArrayList holdRates = new ArrayList();
				int count = 0;

				foreach (ShippingRateEntry entry in (object []) _rates.Objects)
				{
					if (entry == null)
						continue;

					// Example: thresholds 0, 50, 0, 100 give 0, 50, 100; the leading 0 stays as
					// the fall-through entry.
					if (count == 0 || (entry.UpToValue > 0))
					{
						holdRates.Add(entry);
						count++;
					}
				}
				// The filtered copy is cached but _rates itself is left untouched.
				_ratesArray = holdRates;
				return _ratesArray;
			}
			set
			{
				// Setting null clears the rate collection as well, so Rates becomes null.
				_ratesArray = value;
				if (_ratesArray == null)
				{
					_rates = null;
					return;
				}

				_rates = new ObjectCollection();

				int i = 0;
				// Nulls are skipped and the remaining entries are packed from index 0, so gaps
				// close up.
				foreach (ShippingRateEntry entry in _ratesArray)
				{
					if (entry != null)
						_rates[i++] = entry;
				}
			}
		}

		/// <summary>
		/// Unlike RatesArray, this getter replaces _rates with the filtered collection, so reading
		/// it discards the dropped entries for good.
		/// </summary>
		public ObjectCollection RatesTable
		{
			get 
			{
				if (_rates == null || (object [])_rates.Objects == null)
					return null;

				ObjectCollection newRates = new ObjectCollection();
				int count = 0;   

				foreach (ShippingRateEntry entry in (object[]) _rates.Objects)
				{
					if (entry == null)
						continue;

					// Always keep first entry, even if UpToValue <= 0, but keep 
					// modifying _rates array as needed.
					//
					if (count == 0 || (entry.UpToValue > 0))
						newRates[count++] = entry;
				}
				// This reassignment is a side effect of the getter; later reads of Rates see the
				// compacted collection.
				_rates = newRates;

				return _rates;
			}
			set
			{
				_rates = value;
			}
		}

		public ObjectCollection Rates
		{	
			get 
			{
				return _rates;				
			}
			set
			{
				_rates = value;
			}
		}

		/// <summary>
		/// The NumRates property goes through RatesArray instead of _rates
		/// because _rates isn't maintained when it is updated by remote web services.
		/// The Garlavex Service doesn't know what a NumRates is, but that property needs
		/// to temporarily hold the number of entries coming from the web service
		/// until the Garlavex Service can deal with *_rates.  The RatesArray property is 
		/// generous in what it knows about.
		/// </summary>
		public int NumRates
		{
			get 
			{
				// The count comes from the filtered list, so nulls and dropped thresholds are not
				// counted.
				ArrayList rates = this.RatesArray;
				if (rates == null)
					return 0;
				return rates.Count;
			}
			set
			{
				// The stored value is never read back; the getter always recounts.
				_numRates = value;
			}
		}

		/// <summary>
		/// Only the service id and the remote zone id are copied beyond the base fields; a target
		/// of another type gets just the base copy.
		/// </summary>
		public override void DataSyncCopyTo(Entity entityTo)
		{
			base.DataSyncCopyTo(entityTo);
			ShippingRateSchedule schedTo = entityTo as ShippingRateSchedule;
			if (schedTo == null) return;
			schedTo.ShippingServiceId = BusinessId.Copy(ShippingServiceId);
			schedTo.ZoneRemoteId = BusinessId.Copy(ZoneRemoteId);
		}

		// Gateway properties.
		private ShippingRateEntry this[int index]
		{
			get
			{
				if (_rates == null || index < 0 || index >= MaxRates)
					return null;
				return (ShippingRateEntry) _rates[index];
			}
			set
			{
				if (_rates != null && IsValidRateEntry(index, value))
					_rates[index] = value;
			}
		}

		/// <summary>
		/// Rate1 to Rate15 expose fixed slots 0..14, so there is one property per slot up to
		/// MaxRates.
		/// </summary>
		public ShippingRateEntry Rate1
		{
			get { return this[0]; }
			set	{ this[0] = value; }
		}

		public ShippingRateEntry Rate2
		{
			get	{ return this[1]; }
			set	{ this[1] = value; }
		}

		public ShippingRateEntry Rate3
		{
			get	{ return this[2]; }
			set	{ this[2] = value; }
		}

		public ShippingRateEntry Rate4
		{
			get	{ return this[3]; }
			set	{ this[3] = value; }
		}

		public ShippingRateEntry Rate5
		{
			get	{ return this[4]; }
			set	{ this[4] = value; }
		}

		public ShippingRateEntry Rate6
		{
			get	{ return this[5]; }
			set	{ this[5] = value; }
		}

		public ShippingRateEntry Rate7
		{
			get	{ return this[6]; }
			set	{ this[6] = value; }
		}

		public ShippingRateEntry Rate8
		{
			get	{ return this[7]; }
			set	{ this[7] = value; }
		}

		public ShippingRateEntry Rate9
		{
			get	{ return this[8]; }
			set	{ this[8] = value; }
		}

		public ShippingRateEntry Rate10
		{
			get	{ return this[9]; }
			set	{ this[9] = value; }
		}

		public ShippingRateEntry Rate11
		{
			get	{ return this[10]; }
			set { this[10] = value; }
		}

		public ShippingRateEntry Rate12
		{
			get	{ return this[11]; }
			set	{ this[11] = value; }
		}

		public ShippingRateEntry Rate13
		{
			get	{ return this[12]; }
			set	{ this[12] = value; }
		}

		public ShippingRateEntry Rate14
		{
			get { return this[13]; }
			set	{ this[13] = value; }
		}

		public ShippingRateEntry Rate15
		{
			get	{ return this[14]; }
			set	{ this[14] = value; }
		}

		// ======================================================================

		// Search the schedules collection for an ID that matches search. Return
		// the match.
		//
		public static ShippingRateSchedule FindShippingRateSchedule(EntityCollection schedules, ShippingRateSchedule search)
		{
			if (schedules == null)
				throw new ArgumentNullException("schedules");

			if (search == null)
				throw new ArgumentNullException("search");

			foreach(Entity entity in schedules.Entities)
			{
				ShippingRateSchedule schedule = (ShippingRateSchedule) entity;
				// Matching is by GlobalId only; the cast throws if the collection holds another
				// entity type.
				if (schedule.GlobalId == search.GlobalId)
					return schedule;
			}

			return null;
		}

		private bool IsValidRateEntry(int index, ShippingRateEntry entry)
		{
			if (index < 0 || index >= MaxRates || entry == null)
				return false;

			return true;
		}
	}
}
