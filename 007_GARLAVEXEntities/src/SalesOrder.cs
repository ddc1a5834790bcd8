/*
 * Sales order with purchase order date and reference fields. Its Query property lazily caches the
 * entity mapper as an IOrderQuery, shared by every SalesOrder. Its Receiver falls back to a
 * receiver built from the purchaser.
 */
namespace GARLAVEX.Entities
{
    using System;

	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform;


	public class SalesOrder : Order
	{
        /// <summary>
        /// Static, so the first successful cast is reused by every instance.
        /// </summary>
        private static IOrderQuery query;

		#region Properties

        public IOrderQuery Query
        {
            get {
                if (query == null)
                {
                    query = EntityMapper as IOrderQuery;
                }
                // When the mapper is not an IOrderQuery, nothing is cached and every read throws
                // again.
                if (query == null)
                {
                    string msg = string.Format("Order query type is not supported by the installed Application Connector");
                    throw new Exception(msg);
                }
                return query; 
            }
        }

		public SalesOrder() : base(OrderType.SalesOrder) { }

		private BusinessDateTime datePOReceived;

		public BusinessDateTime DatePOReceived
		{
			get { return this.datePOReceived; }
			set { this.datePOReceived = value; }
		}

		private BusinessString customerPOReference;

		public BusinessString CustomerPOReference
		{
			get { return this.customerPOReference; }
			set { this.customerPOReference = value; }
		}

        /// <summary>
        /// Returns only the stored receiver, so this is null where Receiver would fall back to the
        /// purchaser.
        /// </summary>
        public DeliveryReceiver Recipient
        {
            get { return base.Receiver; }
            set { base.Receiver = value;}
        }


		public override DeliveryReceiver Receiver
		{
			get
			{
                // The fallback is built anew on every read and never stored, so changes made to it
                // are lost. It is null when neither a receiver nor a purchaser exists.
                if (base.Receiver == null && this.Purchaser != null)
                {
                    DeliveryReceiver receiver = new DeliveryReceiver(this.Purchaser);
                    return receiver;
                }
                else
                {
                    return base.Receiver;
                }
			}
			set { base.Receiver = value; }
		}


		#endregion
	}
}
