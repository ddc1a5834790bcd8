/*
 * Abstract base for orders, holding the order's type, status, money amounts, shipping details, the
 * parties involved and its order lines. Both constructors go through Init, so every order starts
 * with Open order and payment status and an empty line list, which AddOrderLine depends on.
 * Purchaser and Receiver each have a single-value property and a list property that share one
 * field. A list is built from the single value on its first read, and setting a list makes its
 * first element the single value. Subclasses override the virtual Receiver to add a fallback.
 */
using System.Collections;
using GARLAVEX.Platform;
using BusinessTypes = GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.Entities
{
	public abstract class Order : Entity
	{
		private OrderType _type;
		private OrderStatus _status;
		private PaymentStatus _paymentStatus;
		private BusinessTypes.BusinessString _paymentMessage;
		private BusinessTypes.BusinessString _termsAndConditions;
		private BusinessTypes.BusinessDateTime _orderDate;

		private SalesChannel salesChannel;
		private ShipStatus shipStatus;
		private BusinessTypes.BusinessMoney _total;
		private BusinessTypes.BusinessMoney _tax;
		private BusinessTypes.BusinessMoney _deposit;
		private BusinessTypes.BusinessId _locationId;
		private BusinessTypes.BusinessString _comment;
		private bool _isTaxable;
		private BusinessTypes.BusinessString _referenceNumber;

		private BusinessTypes.BusinessId _shipToId;
		private BusinessTypes.BusinessId _shippingServiceGarlavexId;
		private BusinessTypes.BusinessId _shippingServiceId;
		private BusinessTypes.BusinessMoney _shippingCharge;

		private BusinessTypes.BusinessString _shipTrackingNumber;
		private BusinessTypes.BusinessString _shippingNotes;

		private PartySummary _vendor;
		private PartySummary _salesAgent;
		private PartySummary _paymentReceiver;
		private PartySummary _orderInitiator;
		private PartySummary _purchaser;
		private DeliveryReceiver _receiver;
		private ArrayList _purchasers;
		private ArrayList _receivers;

        private ArrayList _orderLines;

		/// <summary>
		/// Set by OrderGroup.AddOrder to the Id of the group that holds this order.
		/// </summary>
		public BusinessTypes.BusinessId OrderGroupId;

		#region Properties

		public OrderType OrderType {
			get { return this._type; }
			set { this._type = value; }
		}

		public OrderStatus Status {
			get {
                return this._status; }
			set { this._status = value; }
		}

		public PaymentStatus PaymentStatus {
			get { return this._paymentStatus; }
			set { this._paymentStatus = value; }
		}

		public BusinessTypes.BusinessString PaymentMessage {
			get { return this._paymentMessage; }
			set { this._paymentMessage = value; }
		}

		public BusinessTypes.BusinessString TermsAndConditions {
			get { return this._termsAndConditions; }
			set { this._termsAndConditions = value; }
		}

		public BusinessTypes.BusinessDateTime OrderDate {
			get { return this._orderDate; }
			set { this._orderDate = value; }
		}

		public SalesChannel SalesChannel {
			get { return this.salesChannel; }
			set { this.salesChannel = value; }
		}

		public ShipStatus ShipStatus {
			get { return this.shipStatus; }
			set { this.shipStatus = value; }
		}

		public BusinessTypes.BusinessMoney Total {
			get { return this._total; }
			set { this._total = value; }
		}

		public BusinessTypes.BusinessMoney Tax {
			get { return this._tax; }
			set { this._tax = value; }
		}

		public BusinessTypes.BusinessMoney Deposit {
			get { return this._deposit; }
			set { this._deposit = value; }
		}

		public BusinessTypes.BusinessId LocationId {
			get { return this._locationId; }
			set { this._locationId = value; }
		}

		public BusinessTypes.BusinessString Comment {
			get { return this._comment; }
			set { this._comment = value; }
		}


		public bool IsTaxable {
			get { return this._isTaxable; }
			set { this._isTaxable = value; }
		}

		public BusinessTypes.BusinessString ReferenceNumber {
			get { return this._referenceNumber; }
			set { this._referenceNumber = value; }
		}

		public BusinessTypes.BusinessId ShipToId {
			get { return this._shipToId; }
			set { this._shipToId = value; }
		}

		public BusinessTypes.BusinessId ShippingServiceGarlavexId {
			get { return this._shippingServiceGarlavexId; }
			set { this._shippingServiceGarlavexId = value; }
		}

		public BusinessTypes.BusinessId ShippingServiceId {
			get { return this._shippingServiceId; }
			set { this._shippingServiceId = value; }
		}

		public BusinessTypes.BusinessMoney ShippingCharge {
			get { return this._shippingCharge; }
			set { this._shippingCharge = value; }
		}

		public BusinessTypes.BusinessString ShipTrackingNumber {
			get { return this._shipTrackingNumber; }
			set { this._shipTrackingNumber = value; }
		}

		public BusinessTypes.BusinessString ShippingNotes {
			get { return this._shippingNotes; }
			set { this._shippingNotes = value; }
		}

		public PartySummary Vendor {
			get { return this._vendor; }
			set { this._vendor = value; }
		}

		public PartySummary SalesAgent {
			get { return this._salesAgent; }
			set { this._salesAgent = value; }
		}

		public PartySummary PaymentReceiver {
			get { return this._paymentReceiver; }
			set { this._paymentReceiver = value; }
		}

		public PartySummary OrderInitiator {
			get { return this._orderInitiator; }
			set { this._orderInitiator = value; }
		}

		public PartySummary Purchaser {
			get { return this._purchaser; }
			set { this._purchaser = value; }
		}

		/// <summary>
		/// Virtual so sales orders and transactions can fall back to the purchaser when no receiver
		/// is stored.
		/// </summary>
		public virtual DeliveryReceiver Receiver {
			get {return this._receiver;}
			set {this._receiver = value;}
		}


		public ArrayList OrderLines {
			get { return this._orderLines; }
			set { this._orderLines = value; }
		}

		/// <summary>
		/// Stamps the line with this order's Id before appending it, so a null line throws at the
		/// assignment. The append needs the list from Init or a non-null list from the OrderLines
		/// setter.
		/// </summary>
		public void AddOrderLine(OrderLine line) {
			line.OrderId = this.Id;
			this._orderLines.Add(line);
		}

		/// <summary>
		/// The getter builds a one-element list from the current purchaser on first read, even if
		/// that purchaser is null, and later reuses it. Example: with Purchaser A, reading gives
		/// [A]; setting Purchaser to B afterwards still leaves [A]. The setter makes element 0 the
		/// purchaser, or null if it is not a PartySummary. A null or empty list leaves the
		/// purchaser unchanged.
		/// </summary>
		public ArrayList Purchasers {
			get {
				if (this._purchasers == null) {
					this._purchasers = new ArrayList();
					this._purchasers.Add(this._purchaser);
				}
				return this._purchasers;
			}
			set {
				this._purchasers = value;
				if (this._purchasers != null && this._purchasers.Count > 0)
					this._purchaser = this._purchasers[0] as PartySummary;
			}
		}

		/// <summary>
		/// Mirrors Purchasers but reads and writes the _receiver field directly. The purchaser
		/// fallback in the overridden Receiver therefore never enters this list.
		/// </summary>
		public ArrayList Receivers {
			get {
				if (this._receivers == null) {
					this._receivers = new ArrayList();
					this._receivers.Add(this._receiver);
				}
				return this._receivers;
			}
			set {
				this._receivers = value;
				if (this._receivers != null && this._receivers.Count > 0)
					this._receiver = this._receivers[0] as DeliveryReceiver;
			}
		}

		#endregion

		public Order(OrderType type)
		{
			this.Init(type);
		}
		/// <summary>
		/// Orders built without a type are marked OrderType.Other.
		/// </summary>
		public Order()
		{
			this.Init(OrderType.Other);
		}


		/// <summary>
		/// Shared by both constructors; the empty line list created here is what AddOrderLine
		/// appends to.
		/// </summary>
		private void Init(OrderType type)
		{
			this._type = type;
			this._status = OrderStatus.Open;
			this._paymentStatus = PaymentStatus.Open;
			this._orderLines = new ArrayList();
		}
	}
}
