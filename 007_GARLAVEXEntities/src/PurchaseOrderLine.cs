/*
 * PurchaseOrderLine is one line of a purchase order, tied to its header by PurchaseOrderId. It
 * holds ordered and received quantities as doubles, the item id and description, price and tax
 * rate, and an optional Product reference. It has no logic beyond the shared query accessor.
 */
using System;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.Entities {
    public class PurchaseOrderLine : Entity {
		#region fields

		private BusinessString _orderNumber;
		private BusinessId _purchaseOrderId;
		private BusinessId _storeId, _inventoryOfflineId;
		/// <summary>
		/// Ordered, Received and ReceivedToDate are independent values. Nothing here adds Received
		/// into ReceivedToDate.
		/// </summary>
		private double _ordered;
		private double _received;
		private double _receivedToDate;
		private BusinessId _itemId;
		private BusinessString _itemDescription;
		private BusinessMoney _price;
		private double _taxRate;
		private Product _poProduct;
		#endregion fields

		#region public properties

		/// <summary>
		/// The field is static and shared by every line, set from the first EntityMapper
		/// implementing IPurchaseOrderLineQuery. The getter throws otherwise.
		/// </summary>
		static IPurchaseOrderLineQuery _query;
		public IPurchaseOrderLineQuery Query
		{
			get
			{
				if (_query==null)
				{
					_query = EntityMapper as IPurchaseOrderLineQuery;
				}
				if (_query==null)
				{
					string message = string.Format("Purchase Order Line query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
			}
		}

		#region ctor
		/// <summary>
		/// Every reference field starts null and every number starts at 0.
		/// </summary>
		public PurchaseOrderLine() {
		}
		#endregion 

        public BusinessString OrderNumber {
            get { return _orderNumber; }
            set { _orderNumber = value; }
        }

        public BusinessId PurchaseOrderId {
            get { return _purchaseOrderId; }
            set { _purchaseOrderId = value; }
        }

        public BusinessId StoreId {
            get { return _storeId; }
            set { _storeId = value; }
        }

		public BusinessId InventoryOfflineId {
			get { return _inventoryOfflineId; }
			set { _inventoryOfflineId = value; }
		}

        public double Ordered {
            get { return _ordered; }
            set { _ordered = value; }
        }

        public double Received {
            get { return _received; }
            set { _received = value; }
        }

        public double ReceivedToDate {
            get { return _receivedToDate; }
            set { _receivedToDate = value; }
        }

		public BusinessId ItemId {
            get { return _itemId; }
            set { _itemId = value; }
        }

        public BusinessString ItemDescription {
            get { return _itemDescription; }
            set { _itemDescription = value; }
        }

        public BusinessMoney Price {
            get { return _price; }
            set { _price = value; }
        }

        public double TaxRate {
            get { return _taxRate; }
            set { _taxRate = value; }
        }

		/// <summary>
		/// This is plain storage. It is not loaded from ItemId, and setting it does not update
		/// ItemId.
		/// </summary>
		public Product POProduct {
            get { return _poProduct; }
            set { _poProduct = value; }
        }
        #endregion public properties
    }
}
