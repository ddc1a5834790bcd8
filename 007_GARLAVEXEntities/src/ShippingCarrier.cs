/*
 * ShippingCarrier is a carrier with a name, a code, three URLs and a collection of services.
 * DataSyncCopyTo checks the target type, runs the base copy and loads this carrier's associations.
 * It then pushes data from each of this carrier's services into the matching target service, and
 * finally deletes this carrier's services that have no match in the target.
 */
using System;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.Entities {
    public class ShippingCarrier : Entity {

        #region fields
		private BusinessString _name, _code;
		private URL _url, _trackingURL, _shippingURL;
		private EntityCollection _services;
        #endregion fields

        #region public properties

		public override BusinessString Name {
            get { return _name; }
            set { _name = value; }
        }

        public BusinessString Code {
            get { return _code; }
            set { _code = value; }
        }

        public URL URL {
            get { return _url; }
            set { _url = value; }
        }

        public URL TrackingURL {
            get { return _trackingURL; }
            set { _trackingURL = value; }
        }
        
		public URL ShippingURL {
            get { return _shippingURL; }
            set { _shippingURL = value; }
        }

		public EntityCollection Services {
            get { return _services; }
            set { _services = value; }
        }

		public override void DataSyncCopyTo(Entity entityTo) {
			ShippingCarrier o = entityTo as ShippingCarrier;
			// The type check runs before the base copy, so a wrong target type is left untouched.
			if(o == null) throw new ArgumentException("entityTo");
			base.DataSyncCopyTo(entityTo);
	
			// This loads associations before any matching, because the matching reads
			// this.Services.
			LoadAssociations();
			
			//update / merge existing Material Services.

			if(o.Services != null && o.Services.Count > 0) {
				// Only inbound services that have a Garlavex id are updated. Services without one
				// are left unchanged.
				foreach(Entity eMs in o.Services.Entities) { //ms = inbound service
					ShippingService ms = (ShippingService)eMs;
					if(!BusinessId.NullId(ms.GarlavexId)) {
						ShippingService mse = ShippingService.FindShippingService(this.Services, ms); //mse = existing service
						if(mse != null) {
							// Data flows from this carrier's service into the target's matching
							// one.
							mse.DataSyncCopyTo(ms);
						}
					}
				}
			}

			//remove extranious Material Services.
			foreach(Entity eMs in this.Services.Entities) { //ms = existing service
				ShippingService ms = (ShippingService)eMs;
				ShippingService mse = ShippingService.FindShippingService(o.Services, ms); //mse = inbound service
				if(mse == null)	ms.Delete(false);
			}

		}

        #endregion public properties

		#region Constructors

		public ShippingCarrier() {
			_services = new EntityCollection();
		}
		#endregion	
    }
	
}
