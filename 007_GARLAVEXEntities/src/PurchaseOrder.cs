/*
 * PurchaseOrder is a purchase order header. It holds the order number, title and type, related
 * ids, required and placed dates, status, addressing and shipping texts, shipping cost, tax and
 * exchange rates, processing state, and a collection of lines. Apart from the shared query
 * accessor and the constructor that creates Lines, it is plain state with no logic of its own.
 * Placement, status and processing are separate fields that nothing here keeps in step.
 */
using System;

/*
 *  Dependencies
 */
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.Entities {
    public class PurchaseOrder : Entity {
		#region enums
		/// <summary>
		/// The explicit values 0–2 are the stored numbers. Because fields start zeroed, a new
		/// order's POStatus is Open.
		/// </summary>
		public enum Status {
			Open =0,
			Partial = 1,
			Closed = 2
		} // Status
		/// <summary>
		/// A new order reads Undefined until Processed is set.
		/// </summary>
		public enum ProcessStatus {
			Undefined = 0,
			Processed = 1
		} // ProcessStatus		
		#endregion

		#region fields
		private BusinessString _poNumber, _poTitle, _poType;
		/// <summary>
		/// All eight ids start null. Nothing here checks them against each other.
		/// </summary>
		private BusinessId _storeId, _worksheetId, _supplierId, _otherStoreId, _currencyId, _otherPOId, _inventoryLocation, _batchNumber;
		private BusinessDateTime _dateRequired, _datePlaced;
		/// <summary>
		/// This defaults to Open, the zero value.
		/// </summary>
		private Status  _poStatus;
		private bool _isPlaced;
		private BusinessString _to, _requisitioner, _confirmingTo;
		private BusinessString _fobPoint, _terms, _freight, _remarks;
		private BusinessString _shipTo, _shipVia;
		private BusinessMoney _shippingCost;
		/// <summary>
		/// This is a float, while the order line's TaxRate is a double.
		/// </summary>
		private float _taxRate;
		private double _exchangeRate;
		/// <summary>
		/// This is set independently of _processDate. Changing Processed does not stamp
		/// ProcessDate.
		/// </summary>
		private ProcessStatus _processed;
		private BusinessDateTime	_processDate;
		private EntityCollection _lines;
		#endregion fields

		#region public properties

		/// <summary>
		/// The field is static and shared by every PurchaseOrder, taken from the first EntityMapper
		/// that implements IPurchaseOrderQuery. The getter throws while none has been seen.
		/// </summary>
		static IPurchaseOrderQuery _query;
		public IPurchaseOrderQuery Query
		{
			get
			{
				if (_query==null)
				{
					_query = EntityMapper as IPurchaseOrderQuery;
				}
				if (_query==null)
				{
					string message = string.Format("Purchase Order query type is not supported by the installed Application Connector");
					throw new Exception(message);
				}
				return _query;
		}
        }
		#region ctor
		/// <summary>
		/// Only Lines is created. Every other reference field starts null.
		/// </summary>
		public PurchaseOrder() {
			_lines = new EntityCollection ();
		}
		#endregion 

        public BusinessString PONumber {
            get { return _poNumber; }
            set { _poNumber = value; }
        }

        public BusinessString POTitle {
            get { return _poTitle; }
            set { _poTitle = value; }
        }

        public BusinessString POType {
            get { return _poType; }
            set { _poType= value; }
        }

        public BusinessId StoreId {
            get { return _storeId; }
            set { _storeId = value; }
        }

        public BusinessId WorksheetId {
            get { return _worksheetId; }
            set { _worksheetId = value; }
        }

        public BusinessId SupplierId {
            get { return _supplierId; }
            set { _supplierId = value; }
        }

        public BusinessId OtherStoreId {
            get { return _otherStoreId; }
            set { _otherStoreId = value; }
        }

        public BusinessId CurrencyId {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        public BusinessId OtherPOId {
            get { return _otherPOId; }
            set { _otherPOId = value; }
        }

        public BusinessId InventoryLocation {
            get { return _inventoryLocation; }
            set { _inventoryLocation = value; }
        }

        public BusinessId BatchNumber {
            get { return _batchNumber; }
            set { _batchNumber = value; }
        }

        public BusinessDateTime DateRequired {
            get { return _dateRequired; }
            set { _dateRequired = value; }
        }

        public BusinessDateTime DatePlaced {
            get { return _datePlaced; }
            set { _datePlaced = value; }
        }

        public Status POStatus {
            get { return _poStatus; }
            set { _poStatus = value; }
        }

        /// <summary>
        /// IsPlaced and DatePlaced are independent, so setting one does not change the other.
        /// </summary>
        public bool IsPlaced {
            get { return _isPlaced; }
            set { _isPlaced = value; }
        }

        public BusinessString To {
            get { return _to; }
            set { _to = value; }
        }

        public BusinessString Requisitioner {
            get { return _requisitioner; }
            set { _requisitioner = value; }
        }

        public BusinessString ConfirmingTo {
            get { return _confirmingTo; }
            set { _confirmingTo = value; }
        }

        public BusinessString FOBPoint {
            get { return _fobPoint; }
            set { _fobPoint = value; }
        }

        public BusinessString Terms {
            get { return _terms; }
            set { _terms = value; }
        }

        public BusinessString Freight {
            get { return _freight; }
            set { _freight = value; }
        }

        public BusinessString Remarks {
            get { return _remarks; }
            set { _remarks = value; }
        }

        public BusinessString ShipTo {
            get { return _shipTo; }
            set { _shipTo = value; }
        }

        public BusinessString ShipVia {
            get { return _shipVia; }
            set { _shipVia = value; }
        }

        public BusinessMoney ShippingCost {
            get { return _shippingCost; }
            set { _shippingCost = value; }
        }

        public float TaxRate {
            get { return _taxRate; }
            set { _taxRate = value; }
        }

        public double ExchangeRate {
            get { return _exchangeRate; }
            set { _exchangeRate = value; }
        }
		public ProcessStatus Processed {
			get { return _processed; }
			set { _processed = value; }
		}
		
		public BusinessDateTime ProcessDate {
			get { return _processDate; }
			set { _processDate = value; }
		}

		/// <summary>
		/// The setter replaces the whole collection and accepts null.
		/// </summary>
		public EntityCollection Lines {
            get { return _lines; }
            set { _lines = value; }
        }
        #endregion public properties
    }
}
