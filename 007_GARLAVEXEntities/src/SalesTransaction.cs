/*
 * Sales transaction built with the SalesOrder order type. Query lazily caches the mapper as a
 * static ISalesTransactionQuery and throws if the cast fails.
 */
namespace GARLAVEX.Entities
{
    using System;

	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform;

	public class SalesTransaction : Order
	{
        private static ISalesTransactionQuery query;

		#region Properties

        public ISalesTransactionQuery Query
        {
            get
            {
                if (query == null)
                {
                    query = EntityMapper as ISalesTransactionQuery;
                }
                if (query == null)
                {
                    string msg = string.Format("SalesTransaction query type is not supported by the installed Application Connector");
                    throw new Exception(msg);
                }
                return query;
            }
        }

		public SalesTransaction() : base(OrderType.SalesOrder) { }

        /// <summary>
        /// Returns only the stored receiver, without the purchaser fallback.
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
                // Without a stored receiver, a new receiver is built from the purchaser on each
                // read and not kept.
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
