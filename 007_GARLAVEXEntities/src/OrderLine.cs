/*
 * Represents one line of an order: the product it refers to, the charged price and where that
 * price came from, the base price, quantity, tax, discount ids and receiver. SetProductInfo fills
 * the product fields, and CreateSalesOrder fills the pricing fields. Whether the line is taxable
 * is derived from both a flag and the tax amount.
 */
namespace GARLAVEX.Entities
{
	using GARLAVEX.Platform.BusinessTypes;
	using GARLAVEX.Platform;

	public class OrderLine : Entity
	{
		private BusinessId _orderId;
		private BusinessId _productId;
		private BusinessString _productGlobalId;
		private BusinessString _serialNumber;
		private BusinessString _license;
		private BusinessMoney _price;
		/// <summary>
		/// Holds an OrderLinePriceSource value cast to int, as CreateSalesOrder sets it from the
		/// price level used.
		/// </summary>
		private int _priceSource;
		private BusinessMoney _cost;
		private BusinessMoney _fullPrice;
		private BusinessMoney _tax;
		private BusinessString _description;
		private BusinessString _comment;
		private BusinessQuantity _quantity;
		private bool _isTaxable;
		private BusinessId _discountRuleId;
		private BusinessId _discountReasonId;
		private DeliveryReceiver _receiver;
		public Discount DiscountApplied;

		#region Properties

		public BusinessId OrderId
		{
			get {return this._orderId;}
			set {this._orderId = value;}
		}

		public BusinessId ProductId
		{
			get {return this._productId;}
			set {this._productId = value;}
		}

		// This is included to save some processing and data access by storing this string sometimes
		// when displaying order information it is retrieved frequently
		public BusinessString ProductGlobalId
		{
			get {return this._productGlobalId;}
			set {this._productGlobalId = value;}
		}

		// Used to track hardware sold if required
		public BusinessString SerialNumber 
		{
			get {return this._serialNumber;}
			set {this._serialNumber = value;}
		}

		// Used to track software license keys as well as warranty numbers
		public BusinessString License 
		{
			get {return this._license;}
			set {this._license = value;}
		}

		public BusinessMoney Price
		{
			get {return this._price;}
			set {this._price = value;}
		}

		public int PriceSource
		{
			get {return this._priceSource;}
			set {this._priceSource = value;}
		}

		public BusinessMoney Cost
		{
			get {return this._cost;}
			set {this._cost = value;}
		}

		public BusinessMoney FullPrice
		{
			get {return this._fullPrice;}
			set {this._fullPrice = value;}
		}

		//this is a description, might also be pulled from product
		public BusinessString Description
		{
			get {return this._description;}
			set {this._description = value;}
		}

		//this would be a separate comment field
		public BusinessString Comment
		{
			get {return this._comment;}
			set {this._comment = value;}
		}

		public BusinessQuantity Quantity
		{
			get {return this._quantity;}
			set {this._quantity = value;}
		}

		public bool IsTaxable
		{
			// True when the flag is set or the tax amount is positive. Example: the flag is false
			// but Tax is 1.50, so the result is true. Setting false therefore does not make the
			// line non-taxable while a positive tax is stored.
			get {return !(!this._isTaxable && !BusinessMoney.IsPositive(this._tax));}
			set {this._isTaxable = value;}
		}

		public BusinessId DiscountRuleId
		{
			get {return this._discountRuleId;}
			set {this._discountRuleId = value;}
		}

		public BusinessId DiscountReasonId
		{
			get {return this._discountReasonId;}
			set {this._discountReasonId = value;}
		}

		public BusinessMoney Tax
		{
			get {return this._tax;}
			set {this._tax = value;}
		}

		public DeliveryReceiver Receiver
		{
			get {return this._receiver;}
			set {this._receiver = value;}
		}

		#endregion

		/// <summary>
		/// Copies only identity and text: the product name becomes Description and the product
		/// description becomes Comment. Price, quantity and tax stay untouched.
		/// </summary>
		public void SetProductInfo(Product product)
		{
			this.ProductId = product.Id;
			this.ProductGlobalId = product.GlobalId;
			this.Description = product.Name;
			this.Comment = product.Description;
		}

		public OrderLine() { }
	}
}
