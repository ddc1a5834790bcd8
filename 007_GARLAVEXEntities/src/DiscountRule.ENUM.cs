namespace GARLAVEX.Entities
{
	public enum DiscountAwardTarget
	{
		OrderTotal = 1,
		SelectedProduct = 2,
		TriggeredProduct = 3,
	}

	public enum DiscountAwardType
	{
		/// <summary>
		/// Order total discount
		/// </summary>
		PurchaseAmount = 1,
		/// <summary>
		/// Order total discount
		/// </summary>
		PurchasePercent = 2,
		/// <summary>
		/// % OFF Buy X GET Y ((X/X+Y) * 100)
		/// </summary>
		PurchaseQuantity = 3,
		/// <summary>
		/// Order total discount calculate shipping
		/// Order total discount shipping
		/// </summary>
		ShippingAmount = 4,
		/// <summary>
		/// Order total discount percent calculate shipping
		/// Order total discount shipping percent
		/// </summary>
		ShippingPercent = 5,
		/// <summary>
		/// Accrued Loyalty Discount
		/// </summary>
		AmountPerDollar = 6,
		/// <summary>
		/// Accrued Loyalty Discount
		/// </summary>
		PointsPerDollar = 7,
		/// <summary>
		/// Accrued Loyalty Discount
		/// </summary>
		TotalPoints = 8,
	}

	public enum DiscountMode
	{
		Apply = 0,
		Exclude = 1,
	}

	public enum DiscountRuleType
	{
		SingleOrderDiscount = 1,
		PurchaseHistoryDiscount = 2,
		LoyaltyAccrualRule = 3,
	}

	public enum DiscountScope
	{
		AllCustomers = 0,
		LoyaltyProgram = 1,
		DiscountCoupon = 2,
	}

	public enum DiscountStatus
	{
		Active = 0,
		Inactive = 1,
	}
        
	public enum DiscountTransAction
	{
		UpdateItemAmount = 0,
		UpdateItemQuantity = 1,
		UpdateLoyaltyAmount = 2,
		UpdateLoyaltyPoints = 3,
	}

	public enum DiscountTriggerTarget
	{
		SingleOrder = 1,
		SameProduct = 2,
		AnyProduct =3,
	}

	/// <summary>
	/// The loyalty alert checks only Amount, Quantity and Points. Weight rules never match there.
	/// </summary>
	public enum DiscountTriggerType
	{
		Amount = 1,
		Weight = 2,
		Points = 3,
		Quantity = 4,
	}

	public enum DiscountType
	{
		Amount = 0,
		Percent = 1,
		Qty = 2,
	}
}
