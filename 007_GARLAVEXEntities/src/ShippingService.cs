/*
 * A shipping service entity holds a name, a carrier id, flags for charging by weight and for
 * interpolating, and a collection of rate schedules. DataSyncCopyTo copies the carrier id onto a
 * target service and then syncs each of the target's schedules from the matching schedule here.
 * FindShippingService locates a service in a collection.
 */
using System;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public class ShippingService : Entity
	{
		private BusinessString _name;
		private BusinessId _carrierId;
		private bool _chargeByWeight;
		private bool _interpolate;
		private EntityCollection _rateSchedules;


		public override BusinessString Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public BusinessId CarrierId
		{
			get { return _carrierId; }
			set { _carrierId = value; }
		}

		public bool ChargeByWeight
		{
			get { return _chargeByWeight; }
			set { _chargeByWeight = value; }
		}

		public bool Interpolate
		{
			get { return _interpolate; }
			set { _interpolate = value; }
		}

		public EntityCollection RateSchedules
		{
			get { return _rateSchedules; }
			set { _rateSchedules = value; }
		}

		// ----------------------------------------------------------------------

		public ShippingService()
		{
			// RateSchedules starts empty so that DataSyncCopyTo can enumerate it without a null
			// check.
			_rateSchedules = new EntityCollection();
		}

		// ----------------------------------------------------------------------

		public override void DataSyncCopyTo(Entity entityTo)
		{
			// A null target, or one that is not a ShippingService, throws before the base copy
			// runs, so nothing is written to it.
			ShippingService serviceTo = entityTo as ShippingService;
			if (serviceTo == null)
				throw new ArgumentException("entityTo");

			base.DataSyncCopyTo(entityTo);

			serviceTo.CarrierId = BusinessId.Copy(CarrierId);

			// The loop walks the target's schedules, not this service's own. Each one is matched
			// by GlobalId in this service's RateSchedules and overwritten from its match. Target
			// schedules with no match are left alone, and schedules found only here are not added.
			foreach(Entity entry in serviceTo.RateSchedules.Entities)
			{
				ShippingRateSchedule scheduleTo = (ShippingRateSchedule) entry;
				ShippingRateSchedule schedule = 
					ShippingRateSchedule.FindShippingRateSchedule(RateSchedules, scheduleTo);
				if (schedule == null)
					continue;

				schedule.DataSyncCopyTo(scheduleTo);
			}
		}

		public static ShippingService  FindShippingService(EntityCollection services, ShippingService searchService)
		{
			// Both arguments are required. The first service in collection order that matches is
			// returned, and each entity must be a ShippingService or the cast throws.
			if (services == null)
				throw new ArgumentNullException("services");

			if (searchService == null)
				throw new ArgumentNullException("searchService");

			foreach(Entity entity in services.Entities)
			{
				ShippingService service = (ShippingService) entity;
				// Two matches are tried: GarlavexId, then GlobalId compared with the search
				// entity's Id as text.
				if (service.GarlavexId == searchService.GarlavexId)
					return service;
				if ((String) service.GlobalId == searchService.Id.ToString())
					return service;
			}

			return null;
		}
	}
}
