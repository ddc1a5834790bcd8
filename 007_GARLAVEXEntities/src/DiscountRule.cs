using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform;

namespace GARLAVEX.Entities
{
    [DependsOnEntity(typeof(ReasonCode), "Reason")]
    public class DiscountRule : Entity
    {
        private BusinessString ruleName;
        private DiscountRuleType discountRuleType;
        private DiscountScope discountScope;
        private PriceLevel priceLevel;
        private bool allProducts;
        private ChannelType channelFilter = ChannelType.None;
        private bool exclusive;
        private BusinessDateTime startDate = new DateTime( 1900, 1, 1 );
        private BusinessDateTime endDate = new DateTime( 4712, 12, 31 );
        private int reasonId;
        private ReasonCode reason;
        private DiscountStatus status;

        private bool applyNextPurchase = false;
        private DiscountTriggerTarget triggerTarget;
        private DiscountTriggerType triggerType;

        private int triggerOrderCount = 0;
        private decimal triggerAmt = 0.0m;
        private float triggerWeight = 0f;
        private decimal triggerPoints = 0.0m;
        private float triggerQty = 0f;

        private DiscountAwardTarget awardTarget;
        private DiscountAwardType awardType;

        private int awardProductId = 0;
        private decimal awardAmt = 0.0m;
        private decimal awardPoints = 0.0m;
        private float awardPercent = 0f;
        private float awardQty = 0f;

        private decimal notifyWithinX = 0;
        private string withinXNotifyMsg;

        private TimeFrameType timeFrame;

        private EntityCollection products;
        private EntityCollection categories;
        private IDiscountRuleQuery _query = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public DiscountRule() 
        {
            products = new EntityCollection();
            categories = new EntityCollection();
        }

		/// <summary>
		/// Query Implmentation
		/// </summary>
		public IDiscountRuleQuery Query
		{
			get
			{
				// Resolved once from EntityMapper and cached; a mapper that lacks the interface
				// throws on every access.
				if (_query == null)
				{
					_query = EntityMapper as IDiscountRuleQuery;
				}
				if (_query == null)
				{
					string message = string.Format("DiscountRule query type is not supported by the installed Application Connector");
					throw new System.Exception(message);
				}
				return _query;
			}
		}


        /// <summary>
        /// channels in which this discount works
        /// </summary>
        public ChannelType ChannelFilter
        {
            get
            {
                return channelFilter;
            }
            set
            {
                channelFilter = value;
            }
        }

        /// <summary>
        /// Indicates the target of a discount based on the quantity purchased
        /// </summary>
        public DiscountTriggerTarget TriggerTarget
        {
            get
            {
                return triggerTarget;
            }
            set
            {
                triggerTarget = value;
            }
        }

        /// <summary>
        /// Indicates the type of discount getting triggered by a purchase
        /// </summary>
        public DiscountTriggerType TriggerType
        {
            get
            {
                return triggerType;
            }
            set
            {
                triggerType = value;
            }
        }

        /// <summary>
        /// The number of orders for a product needed to trigger a discount.
        /// </summary>
        public int TriggerOrderCount
        {
            get
            {
                return triggerOrderCount;
            }
            set
            {
                triggerOrderCount = value;
            }
        }

        /// <summary>
        /// The amount for a product needed to trigger a discount.
        /// </summary>
        public decimal TriggerAmount
        {
            get
            {
                return triggerAmt;
            }
            set
            {
                triggerAmt = value;
            }
        }

        /// <summary>
        /// The weight for a product needed to trigger a discount.
        /// </summary>
        public float TriggerWeight
        {
            get
            {
                return triggerWeight;
            }
            set
            {
                triggerWeight = value;
            }
        }

        /// <summary>
        /// The points for a product needed to trigger a discount.
        /// </summary>
        public decimal TriggerPoints
        {
            get
            {
                return triggerPoints;
            }
            set
            {
                triggerPoints = value;
            }
        }

        /// <summary>
        /// The quantity for a product needed to trigger a discount.
        /// </summary>
        public float TriggerQty
        {
            get
            {
                return triggerQty;
            }
            set
            {
                triggerQty = value;
            }
        }


        /// <summary>
        /// The target line to discount once the trigger state has been achieved
        /// </summary>
        public DiscountAwardTarget AwardTarget
        {
            get
            {
                return awardTarget;
            }
            set
            {
                awardTarget = value;
            }
        }

        /// <summary>
        /// The type of product discount once the trigger state has been achieved
        /// </summary>
        public DiscountAwardType AwardType
        {
            get
            {
                return awardType;
            }
            set
            {
                awardType = value;
            }
        }

        /// <summary>
        /// the product you want to get discounted (e.g. Buy 2 Gum get a Lollipop free)
        /// </summary>
        public int AwardProductId
        {
            get
            {
                return awardProductId;
            }
            set
            {
                awardProductId = value;
            }
        }

		/// <summary>
		/// The amount awarded at the specified type and target.
		/// </summary>
        public decimal AwardAmount
        {
            get
            {
                return awardAmt;
            }
            set
            {
                awardAmt = value;
            }
        }

        /// <summary>
        /// The points awarded at the specified type and target.
        /// </summary>
		public decimal AwardPoints
		{
			get
			{
				return awardPoints;
			}
			set
			{
				awardPoints = value;
			}
		}

        /// <summary>
        /// The percent awarded as a percent off at the specified type and target.
        /// A value of 100% would be a free item when AwardType is PercentOff.
        /// </summary>
        public float AwardPercent
        {
            get
            {
                return awardPercent;
            }
            set
            {
                awardPercent = value;
            }
        }

        /// <summary>
        /// The quantity awarded at the specified type and target.
        /// </summary>
        public float AwardQty
        {
            get
            {
                return awardQty;
            }
            set
            {
                awardQty = value;
            }
        }

		/// <summary>
		/// The collection of product rule associations.
		/// </summary>
        public EntityCollection Products
        {
            get
            {
                return products;
            }
            set
            {
                products = value;
            }
        }

		/// <summary>
		/// The time frame type of the disocunt rule.
		/// </summary>
        public TimeFrameType TimeFrame
        {
            get
            {
                return timeFrame;
            }
            set
            {
                timeFrame = value;
            }
        }

        /// <summary>
        /// discount start date (local time)
        /// </summary>
        public BusinessDateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                startDate = value;
            }
        }

        /// <summary>
        /// discount end date (local time)
        /// </summary>
        public BusinessDateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
            }
        }

        /// <summary>
        /// The collection of category rule associations.
        /// </summary>
        public EntityCollection Categories
        {
            get
            {
                return categories;
            }
            set
            {
                categories = value;
            }
        }


        /// <summary>
        /// data collection type for this object (e.g. SkuLevel, OrderLevel, etc.)
        /// </summary>
        public DiscountRuleType DiscountRuleType
        {
            get
            {
                return discountRuleType;
            }
            set
            {
                discountRuleType = value;
            }
        }

        /// <summary>
        /// The product/department/category scope of the discount (All, DepartmentOnly, Cateogry)
        /// </summary>
        public DiscountScope Scope
        {
            get
            {
                return discountScope;
            }
            set
            {
                discountScope = value;
            }
        }


        /// <summary>
        /// appropriate price level for this product and its trasanting customer
        /// </summary>
        public PriceLevel PriceLevel
        {
            get
            {
                return priceLevel;
            }
            set
            {
                priceLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the string represenandum of the channel filtering label.
        /// </summary>
        public string ChannelFilterStr
        {
            get
            {
                string list = "";
                bool first = true;

                foreach (ChannelType value in Enum.GetValues(typeof(ChannelType)))
                {
                    // Each flag set in the filter is listed by name, joined with " | ", the same
                    // form the setter reads.
                    if ((channelFilter & value) > 0) // if set
                    {
                        if (first)
                        {
                            list += Enum.GetName(typeof(ChannelType), (channelFilter & value));
                            first = false;

                        }
                        else
                            list += " | " + Enum.GetName(typeof(ChannelType), (channelFilter & value));
                    }
                }
                return list;
            }
            set
            {
                ChannelType type = ChannelType.None;

                string list = value;

                // An unknown name or None adds nothing; if no name matches, the current filter is
                // kept and not cleared.
                foreach (string condition in list.Split('|'))
                {
                    string conditiontItem = condition.Trim();

                    int val = Utils.GetValue(typeof(ChannelType), conditiontItem);
                    if (val > 0)
                    {
                        type = type | (ChannelType)Utils.GetValue(typeof(ChannelType), conditiontItem);
                    }
                }
                if (type != ChannelType.None)
                {
                    this.channelFilter = type;
                }

            }

        }

		/// <summary>
		/// Indicates if the discount is exclusive.
		/// If a sku is marked for a discount, no other discounts will be given.
		/// </summary>
        public bool Exclusive
        {
            get
            {
                return exclusive;
            }
            set
            {
                exclusive = value;
            }
        }

		/// <summary>
		/// The message to use when the customer nears the discount and results in a notification to the cashier.
		/// </summary>
		public string WithinXNotifyMsg
		{
			get
			{
				return withinXNotifyMsg;
			}
			set
			{
				withinXNotifyMsg = value;
			}
		}	
		
		public decimal NotifyWithinX 
		{
			get
			{
				return notifyWithinX;
			}
			set
			{
				notifyWithinX = value;
			}
		}
		



		/// <summary>
		/// The reaon code id.
		/// </summary>
		public int ReasonId
		{
			get
			{
				return reasonId;
			}
			set
			{
				reasonId = value;
			}
		}

        
		/// <summary>
		/// Lazy loads the reasond code object on calls to get.
		/// </summary>
		public ReasonCode Reason
		{
			get
			{
				// Loads once when an id is set; a failed load returns null and is tried again on
				// the next get.
				if (reason == null && ReasonId != 0)
				{
					reason = BusinessRegistry.Factory.CreateReasonCode();
					if (!reason.Load(new BusinessId(ReasonId)))
					reason = null;
				}
				return reason;
			}
			set
			{
				reason = value;
				// A reason with no local id is looked up by GarlavexId and then by GlobalId; if
				// neither finds it, ReasonId is left unchanged.
				if (reason != null && !BusinessId.NullId(reason.Id))
					ReasonId = reason.Id.Value;
				else if (reason != null)
				{
					ReasonCode newReason = BusinessRegistry.Factory.CreateReasonCode();
					if (!BusinessId.NullId(reason.GarlavexId) && newReason.LoadByGarlavexId(reason.GarlavexId))
						reason = newReason;
					else if (reason.GlobalId != null && newReason.LoadByGlobalId(reason.GlobalId))
						reason = newReason;

					if (reason != null && !BusinessId.NullId(reason.Id))
						ReasonId = reason.Id.Value;
				}
			}
		}

		/// <summary>
		/// The status used to indicate if the rule is active, enrolling to match transactions, or inactive.
		/// </summary>
		public DiscountStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}	
		
		/// <summary>
		/// A flag used to indicate if the rule includes all products.
		/// </summary>
        public bool AllProducts
        {
            get
            {
                return allProducts;
            }
            set
            {
                allProducts = value;
            }
        }

        /// <summary>
        /// Indicates if a rule should apply fully to the next purchase before it continues to accrue
        /// for a purchase after the next purchase.
        /// Currently not used in code.
        /// </summary>
		public bool ApplyNextPurchase
		{
			get
			{
				return applyNextPurchase;
			}
			set
			{
				applyNextPurchase = value;
			}
		}

		/// <summary>
		/// The Name property.
		/// </summary>
		public override BusinessString Name
		{
			get { return ruleName; }
			set { ruleName = value; }
		}

		/// <summary>
		/// Calls the appropriate supporting datamapper call to get all discount rules for the customer.
		/// Used by POS.
		/// </summary>
		/// <param name="customer"/>
		/// <returns></returns>
		public static ArrayList GetAllDiscountRules( Customer customer )
		{
			ArrayList discountRules = null;

			if( customer != null )
			{
				// For a customer, the list begins with the program rules and then gets the global
				// ones; without a customer it holds only the global rules.
				discountRules = LoyaltyProgram.GetAllProgramDiscountRules( customer );
			}
			else
			{
				discountRules = new ArrayList();
			}

			// A fresh instance is made only to reach Query for the global discounts.
			DiscountRule discountRule = BusinessRegistry.Factory.CreateDiscountRule();
			discountRules.AddRange( discountRule.Query.GetGlobalDiscounts() );

			return discountRules;
		}

		/// <summary>
		/// Copys the relevant discount rule info from the supplied entity to the parent entity.
		/// Used for maintenance in Connect.
		/// </summary>
		/// <param name="entityTo"></param>
        public override void DataSyncCopyTo(Entity entityTo)
        {
            base.DataSyncCopyTo(entityTo);

            DiscountRule nextRule = entityTo as DiscountRule;

            // Associations are loaded first so this rule's product and category links are filled
            // before they are compared.
            this.LoadAssociations();

            // Links with no matching product and rule id in the incoming rule are deleted; matches
            // are copied over. Links that exist only in the incoming rule are not added here.
            foreach (ProductDiscountAssoc oldAssoc in this.Products.Entities)
            {
                bool found = false;
                foreach (ProductDiscountAssoc nextAssoc in nextRule.Products.Entities)
                {
                    if (nextAssoc.ProductId == oldAssoc.ProductId &&
                       nextAssoc.RuleId == oldAssoc.RuleId)
                    {
                        found = true;
                        oldAssoc.DataSyncCopyTo(nextAssoc);
                        break;

                    }

                }
                if (!found)
                {
                    oldAssoc.Delete(false);
                }
            }

            foreach (CategoryDiscountAssoc oldAssoc in this.Categories.Entities)
            {
                bool found = false;
                foreach (CategoryDiscountAssoc nextAssoc in nextRule.Categories.Entities)
                {
                    if (nextAssoc.CategoryId == oldAssoc.CategoryId &&
                       nextAssoc.RuleId == oldAssoc.RuleId)
                    {
                        found = true;
                        oldAssoc.DataSyncCopyTo(nextAssoc);
                        break;

                    }

                }
                if (!found)
                {
                    oldAssoc.Delete(false);
                }
            }


        }

		/// <summary>
		///  Determine if this discount rule is applicable to the given product
		/// </summary>
		/// <param name="productId"></param>
		/// <returns></returns>
        public bool IsRuleApplyToProduct(BusinessId productId)
        {
           if (this.AllProducts)
           {
               return true;
           }

            // A direct product link is tried before loading the product, so the database is hit
            // only when that misses.
            if (this.Products[productId] != null)
            {
                return true;
            }
            else
            {
                Product product = BusinessRegistry.Factory.CreateProduct();

                if (product.Load(productId))
                {
                    CategoryDiscountAssoc assoc;
                    if (product.Category != null)
                    {
                        foreach (CategoryDiscountAssoc assocTemp in this.Categories.Entities)
                        {
                            assoc = assocTemp;

                            if (assoc.Category != null)
                            {
                                // A category link matches on department only when it has no
                                // department category of its own, else on department category;
                                // a zero or null id on either side never matches.
                                if (!BusinessId.NullId(product.DepartmentId) && assoc.Category.DepartmentId != 0 &&
                                        BusinessId.NullId(assoc.Category.DeptCategoryId) &&
                                        product.DepartmentId == assoc.Category.DepartmentId)
                                {
                                    return true;
                                }

                                if (!BusinessId.NullId(product.DeptCategoryId) && assoc.Category.DeptCategoryId != 0 &&
                                        product.DeptCategoryId == assoc.Category.DeptCategoryId)
                                {
                                    return true;
                                }
                            }
                        }

                    }
                }
            }

            return false;
        }

		/// <summary>
		/// Gets a discount for an order line using the discount rule id and reason id for the rule.
		/// </summary>
		/// <param name="orderLine"></param>
		/// <returns></returns>
		private Discount GetDiscount(OrderLine orderLine) 
		{
			Discount discount = null;

			// Award types not listed here return null.
			switch (this.AwardType) {
			case DiscountAwardType.PurchaseQuantity:
				discount = new QuantityDiscount(orderLine, this, this.ReasonId, this.AwardQty);
				break;
			case DiscountAwardType.PurchaseAmount:
				discount = new AmountDiscount(orderLine, this, this.ReasonId, this.AwardAmount);
				break;
			case DiscountAwardType.PurchasePercent:
				discount = new PercentDiscount(orderLine, this, this.ReasonId, this.AwardPercent);
				break;
			}

			return discount;
		}

        public ArrayList GetDiscounts(Customer customer, SalesOrder order)
        {
            ArrayList discounts = null;

            // get the current time
            if (this.TimeFrame != TimeFrameType.Forever)
            {
                // The date window is checked only when both dates are set and StartDate comes
                // before EndDate; otherwise the rule is treated as open-ended.
                if ((DateTime)this.StartDate != Timeline.NullDate &&
                        (DateTime)this.EndDate != Timeline.NullDate &&
                        this.StartDate.Value < this.EndDate.Value)
                {
                    DateTime now = DateTime.Now;
                    // The check uses local time, to match the local StartDate and EndDate.
                    if (now < this.StartDate.Value || now > this.EndDate.Value)
                    {
                        return new ArrayList();
                    }
                }
            }
            
            LoadAssociations();
            // Any rule type not listed here returns null, not an empty list.
            switch (this.DiscountRuleType) {
                case DiscountRuleType.PurchaseHistoryDiscount:
                    discounts = GetFrequentBuyDiscounts(customer, order);
                    break;
                case DiscountRuleType.LoyaltyAccrualRule:
                    // save Loyalty stuff for end-of-sale update
                    discounts = new ArrayList();
                    break;
                    
                case DiscountRuleType.SingleOrderDiscount:
                    discounts = GetSingleOrderDiscounts(customer, order);
                    break;
            }

            return discounts;
        }

		/// <summary>
		/// Gets the frequent buy discounts for the customer order.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        protected ArrayList GetFrequentBuyDiscounts(Customer customer, SalesOrder order)
        {
            ArrayList discounts = new ArrayList();
            float quantity;
            EntityCollection customerQtys = new EntityCollection();
            ArrayList nonRuleOrderLines = new ArrayList();
            CustomerRuleAssoc customerQty;

            // get the total of all items totals from the combination of this
            // purchase and their current purchases
            foreach (OrderLine orderline in order.OrderLines)
            {
                // Ignore lines discounted yet
                if (orderline.DiscountApplied != null)
                {
                    continue;
                }

                // Ignore Exclusive lines
                if (!BusinessId.NullId(orderline.DiscountRuleId) && (Exclusive || orderline.DiscountRuleId.Value == this.Id.Value))
                {
                    continue;
                }

                if (IsRuleApplyToProduct(orderline.ProductId))
                {
                    // Quantities are grouped by product, so two lines of the same product add into
                    // one balance.
                    customerQty = (CustomerRuleAssoc)customerQtys[orderline.ProductId];
                    if (customerQty == null)
                    { 
                        customerQty = new CustomerRuleAssoc();
                        customerQty.QtyBalance = new BusinessQuantity(0);
                        customerQty.ProductId = orderline.ProductId;
                        customerQtys[orderline.ProductId] = customerQty;
                    }

                    customerQty.QtyBalance.Value += orderline.Quantity.Value;

                    nonRuleOrderLines.Add(orderline);
                }
            }

            // Reset our Qty balance by the number of items given away through any discount.
            // This is to ensure there is another trigger action to fire the current discount
            foreach (OrderLine orderline in order.OrderLines)
            {
                // Ignore non-discount lines
                if (orderline.DiscountReasonId == (BusinessId)null || orderline.DiscountReasonId.Value == 0)
                    continue;

                // Only lines with no rule, or (for a non-exclusive rule) lines from another rule,
                // reduce the balance.
                if (orderline.DiscountRuleId == (BusinessId)null || orderline.DiscountRuleId.Value == 0 || (!Exclusive && orderline.DiscountRuleId.Value != this.Id.Value))
                {
                    if (IsRuleApplyToProduct(orderline.ProductId))
                    {
                        // The entry is only there if the first loop saw an undiscounted applicable
                        // line for this product; without one no line of it can take an award.
                        customerQty = (CustomerRuleAssoc)customerQtys[orderline.ProductId];

                        // Each unit already given away takes TriggerQty off the running balance,
                        // so a fresh set of purchases is needed before the award fires again.
                        if (customerQty != null)
                            customerQty.QtyBalance.Value -= orderline.Quantity.Value * this.TriggerQty;
                    }
                }
            }

            // check each quantity against the discount rule requirements
            foreach (CustomerRuleAssoc assoc in customerQtys.Entities)
            {
                foreach (OrderLine orderline in nonRuleOrderLines)
                {
                    // A product's balance awards only on lines of that product.
                    if (orderline.ProductId.Value != assoc.ProductId.Value)
                        continue;

                    // Reset for every line, so each line starts from the same balance for this
                    // product and not from what an earlier line used up.
                    quantity = assoc.QtyBalance.Value;

                    // get the total from the customer qty entry
                    if (customer != null && !customer.LoyaltyBalances.IsNull(assoc.ProductId))
                    {
                        CustomerRuleAssoc customerAssoc = (CustomerRuleAssoc)customer.LoyaltyBalances[assoc.ProductId];
                        quantity += customerAssoc.QtyBalance.Value;
                    }

                    // don't accrue x for every item that pushed us over the limit
                    // i.e. buy 3 accrue 6, if they buy 6 at one time, they only get 12 not 24
                    // or if there are 4 in the system, buy 3 2 each, just add up the other 3 of thosee

                    // when quantity > 3 (account for fractional items)
                    quantity -= this.TriggerQty;

                    // One discount per whole trigger step past the threshold. Example: TriggerQty
                    // 3 with a combined balance of 7 gives 7-3=4, 4-3=1, 1-3=-2, which is two
                    // discounts. A TriggerQty of 0 or less never lets the loop end while the
                    // quantity is positive.
                    for (; quantity > 0; quantity -= this.TriggerQty)
                    {
                        Discount discount;

                        discount = GetDiscount(orderline);

                        discounts.Add(discount);
                        orderline.DiscountApplied = discount;
                    }
                }
            }
            return discounts;
        }

		/// <summary>
		/// Gets the single order discounts for the customer order.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        public ArrayList GetSingleOrderDiscounts(Customer customer, SalesOrder order)
        {
            ArrayList discounts = new ArrayList();
            float totalQty = 0;
            ArrayList lines = new ArrayList();

            // get the total of all items totals from the combination of this
            // purchase and their current purchases
            foreach (OrderLine orderline in order.OrderLines)
            {
                // Ignore already discounted lines
                if (orderline.DiscountApplied != null)
                    continue;

                // Ignore non-rule lines
                if (IsRuleApplyToProduct(orderline.ProductId))
                {
                    lines.Add(orderline);
                    totalQty += orderline.Quantity.Value;
                }
            }

            int divisor;
            switch (this.AwardType) {
                case DiscountAwardType.PurchaseAmount:
                    if (totalQty >= this.TriggerQty)
                    {
                        foreach( OrderLine orderline in lines)
                        {
                            orderline.DiscountApplied = new AmountDiscount(orderline, this, this.ReasonId, this.AwardAmount);
                            discounts.Add(orderline.DiscountApplied);
                        }
                    }
                    break;
                case DiscountAwardType.PurchasePercent:
                    if (totalQty >= this.TriggerQty)
                    {
                        foreach (OrderLine orderline in lines)
                        {
                            orderline.DiscountApplied = new PercentDiscount(orderline, this, this.ReasonId, this.AwardPercent);
                            discounts.Add(orderline.DiscountApplied);
                        }
                    }
                    break;
                case DiscountAwardType.PurchaseQuantity:
                    // The order must hold the trigger quantity plus the free quantity. Example:
                    // buy 2 get 1 needs at least 3 units.
                    if (totalQty >= this.TriggerQty + this.AwardQty)
                    {
                        // Number of full trigger-plus-award groups in the order. Example:
                        // TriggerQty 2, AwardQty 1, 7 units gives 7/3 = 2 free items.
                        divisor = (int)(totalQty / (this.TriggerQty + this.AwardQty));

                        if (divisor > 0)
                        {
                            int award = divisor;

                            // The lines are sorted first so the free items land on the lines
                            // OrderLineSorter ranks highest.
                            lines.Sort(new OrderLineSorter());

                            foreach (OrderLine orderline in lines)
                            {
                                // Whole units only: a fractional line quantity is truncated before
                                // capping, so a 1.5 line gives at most 1 free item.
                                int qty = Math.Min(award, (int)orderline.Quantity.Value);

                                // best line(s) will get the discount
                                orderline.DiscountApplied = new QuantityDiscount(orderline, this, this.ReasonId, qty);
                                discounts.Add(orderline.DiscountApplied);

                                award -= qty;

                                // Stops once every free item is placed; if the lines run out
                                // first, the rest of the award is never given.
                                if (award == 0)
                                    break;
                            }
                        }
                    }
                    break;
            }

            return discounts;
        }	

		/// <summary>
		/// Updates the customer loyalty balance based on a completed order.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        public bool UpdateCustomerBalance(Customer customer, SalesOrder order)
        {
            bool updated = false;

            LoadAssociations();

            // create a composite set of prices and quantities from the sale
            if (DiscountRuleType == DiscountRuleType.LoyaltyAccrualRule)
            {
                if (this.triggerTarget == DiscountTriggerTarget.SingleOrder)
                {
                    updated = UpdateAccrualBalanceFromOrder(customer, order);
                }
                else
                {
                    updated = UpdateAccrualBalanceFromProducts(customer, order);
                }
            }
            // we're going to update the customer product qty count
            else if (DiscountRuleType == DiscountRuleType.PurchaseHistoryDiscount)
            {
                updated = UpdateCustomerProductAssociations(customer, order);
            }

            return updated;
        }
      
		/// <summary>
		/// Updates the frequency purchase loyalty balance.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        public bool UpdateCustomerProductAssociations(Customer customer, Order order)
        {
            bool updated = false;
            CustomerRuleAssoc assoc;

            if (order.OrderLines == null)
            {
                return updated;
            }

            // well not really trigger, award but we need some way to say which
            // way we're tracking the customers' status against this rule
            if (this.TriggerTarget != DiscountTriggerTarget.SameProduct &&
                    this.TriggerTarget != DiscountTriggerTarget.AnyProduct)
            {
                Logger.LogError(Logger.Logs.EVTUPDATE, "On-premise does not support a non-Product specific trigger type on a PurchaseHistoryDiscount rule. RuleId={0}, TriggerType={1}",
                    this.GarlavexId.Value.ToString(),
                    this.TriggerType.ToString()); 
                // Only product-based tracking is handled; other targets log an error and leave
                // balances unchanged.
                return updated; // if the metric ever changes, we can look things up for this rule
            }


            // Weight and points triggers are not tracked per product, so nothing is updated.
            if (this.TriggerType != DiscountTriggerType.Amount && this.TriggerType != DiscountTriggerType.Quantity)
            {
                return false;
            }


            foreach (OrderLine orderLine in order.OrderLines)
            {
                // see if it has a trigger for us
                if (this.IsRuleApplyToProduct(orderLine.ProductId))
                {
                    // Balances are looked up by product id; a new entry is created with zero
                    // balances when none exists yet.
                    assoc = (CustomerRuleAssoc)customer.LoyaltyBalances[orderLine.ProductId];


                    if (assoc == null)
                    {
                        // if not, add it
                        assoc = BusinessRegistry.Factory.CreateCustomerRuleAssoc();
                        assoc.CustomerId = customer.Id;
                        assoc.ProductId = orderLine.ProductId;
                        assoc.QtyBalance = new BusinessQuantity(0);
                        assoc.Balance = new BusinessMoney(0.0m);
                    }

                    // don't really need to check quantity/revenue since, a rule blocking this purchase wouldn't
                    // be applied yet anyway, we don't award them for something they bought
                    // and reduce base line results in imbalance

                    // if rule updated the order line
                    if (!BusinessId.NullId(orderLine.DiscountRuleId) && orderLine.DiscountRuleId.Value == this.Id.Value)
                    {
                        ReduceFreqBuyBalance(assoc, orderLine);

                        updated = true;

                    }
                    // if some other mechanism updated the order line (price book, e.g.)
                    // reduce our balance
                    else if (orderLine.DiscountReasonId != (BusinessId)null && orderLine.DiscountReasonId.Value == this.ReasonId)
                    {
                        ReduceFreqBuyBalance(assoc, orderLine);
                        updated = true;
                    }
                    // if rule wasn't exclusive, the order line did not have a rule attached or a discount reason based on this rule, update
                    else if (!this.Exclusive ||
                            (BusinessId.NullId(orderLine.DiscountReasonId) && BusinessId.NullId(orderLine.DiscountRuleId)))
                    {

                        if (this.TriggerType == DiscountTriggerType.Amount)
                        {
                            // we're basing the discount on total cost, since we're not applying the discount
                            // we can just go ahead and accrue the value
                            DiscountRuleTransaction.CreateProductAmountUpdateTrans(customer.Id,this.Id, orderLine.ProductId,
                                orderLine.Price.Value * (decimal)orderLine.Quantity.Value);
                            
                            assoc.Balance.Value += orderLine.Price.Value * (decimal)orderLine.Quantity.Value;
                            updated = true;
                        }
                        else
                        {
                            DiscountRuleTransaction.CreateProductQtyUpdateTrans(customer.Id, this.Id, orderLine.ProductId, (decimal)orderLine.Quantity.Value);
                            assoc.QtyBalance.Value += orderLine.Quantity.Value;
                            updated = true;
                        }

                        assoc.Save();
                    }

                    // Written back so later lines of the same product in this order find the same
                    // entry.
                    customer.LoyaltyBalances[orderLine.ProductId] = assoc;
                }
            }

            return updated;
        }

		/// <summary>
		/// Updates the loyalty accruals balance using the specific order amounts.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        public bool UpdateAccrualBalanceFromOrder(Customer customer, SalesOrder order)
        {
            bool updated = false;

            if (order.OrderLines == null)
            {
                return updated;
            }

            decimal total = 0;
            float qty = 0;

            // get the total of all items ...
            foreach (OrderLine orderline in order.OrderLines)
            {
                // ignore if discounted already
                if (this.Exclusive && orderline.DiscountApplied != null)
                {
                    // With an exclusive rule, any discounted line cancels the whole order's
                    // accrual, even if lines before it were counted.
                    return updated;
                }

                if (orderline.Quantity != null)
                {
                    qty += orderline.Quantity.Value;
                }

                if (orderline.Price != null && orderline.Quantity != null)
                {
                    total += orderline.Price.Value * (decimal)orderline.Quantity.Value;
                }
            }

            // check the order against the discount rule requirements
            switch (this.triggerType)
            {
                // RULE TYPES
                case DiscountTriggerType.Amount:
                    if (total >= this.TriggerAmount)
                    {
                        updated = ApplyAccrualAward(customer, total);
                    }

                    break;

                case DiscountTriggerType.Quantity:
                    if (qty >= this.TriggerQty)
                    {
                        // A quantity trigger still awards on the summed price.
                        updated = ApplyAccrualAward(customer, total);
                    }

                    break;


                case DiscountTriggerType.Weight:
                case DiscountTriggerType.Points:
                default:
                    Logger.LogError(Logger.Logs.EVTUPDATE, "Accrual Trigger type of Weight or Point not supported on Order TriggerTarget.  RuleId={0}, DiscountTriggerType={1} ",this.Id.Value, this.triggerType.ToString());
                    break;

            }
            return updated;
        }

		/// <summary>
		/// Updates the loyalty accruals balance using some of the specific order amounts.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="order"></param>
		/// <returns></returns>
        public bool UpdateAccrualBalanceFromProducts(Customer customer, SalesOrder order)
        {
            bool updated = false;

            decimal total = 0;

            // get the total of all items ...
            foreach (OrderLine orderline in order.OrderLines)
            {
                // A non-exclusive rule counts every line of its products; an exclusive one skips
                // discounted lines.
                if ((!this.Exclusive || orderline.DiscountApplied == null) && IsRuleApplyToProduct(orderline.ProductId))
                {
                    // check the order against the discount rule requirements
                    switch (this.triggerType)
                    {
                        // RULE TYPES
                        case DiscountTriggerType.Amount:
                            // Each line is tested against the trigger alone, and only lines that
                            // pass add their value to the award base.
                            if (orderline.Price.Value >= this.TriggerAmount)
                            {
                                updated = true;
                                total += orderline.Price.Value * (decimal)orderline.Quantity.Value;
                            }

                            break;

                        case DiscountTriggerType.Quantity:
                            if (orderline.Quantity.Value >= this.TriggerQty)
                            {
                                updated = true;
                                total += orderline.Price.Value * (decimal)orderline.Quantity.Value;
                            }

                            break;


                        case DiscountTriggerType.Weight:
                        case DiscountTriggerType.Points:
                        default:
                            Logger.LogError(Logger.Logs.EVTUPDATE, "Accrual Trigger type of Weight or Point not supported on Product TriggerTarget.  RuleId={0}, DiscountTriggerType={1} ",this.Id.Value, this.triggerType.ToString());
                            break;
                    }
                }
            }

            if (updated)
            {
                // Runs only when at least one line qualified; the award then decides the final
                // result.
                updated = ApplyAccrualAward(customer, total);
            }

            return updated;
        }

		/// <summary>
		/// Applies the actual award for the accural balances.
		/// </summary>
		/// <param name="customer"></param>
		/// <param name="orderAmount"></param>
		/// <returns></returns>
        private bool ApplyAccrualAward(Customer customer, decimal orderAmount)
        {
            bool result = true;

            switch (this.awardType)
            {
                case DiscountAwardType.AmountPerDollar:
                    // Per-unit award. Example: order 40.00 at awardAmt 0.05 adds 2.00 to the
                    // loyalty balance.
                    customer.LoyaltyBalance += orderAmount * this.awardAmt;
                    DiscountRuleTransaction.CreateLoyaltyAmountUpdateTrans(customer.Id, this.Id, orderAmount* this.awardAmt);
                    break;
                case DiscountAwardType.PointsPerDollar:
                    customer.LoyaltyPoints += orderAmount * this.awardPoints;
                    DiscountRuleTransaction.CreateLoyaltyPointsUpdateTrans(customer.Id, this.Id, orderAmount * this.awardPoints);
                    break;
                case DiscountAwardType.TotalPoints:
                    // A fixed number of points, whatever the order amount.
                    customer.LoyaltyPoints += this.awardPoints;
                    DiscountRuleTransaction.CreateLoyaltyPointsUpdateTrans(customer.Id, this.Id, this.awardPoints);
                    break;
                default:
                    Logger.LogError(Logger.Logs.EVTUPDATE, "Unknown AwardType.  RuleId={0}, DiscountTriggerType={1} ",this.Id.Value, this.awardType.ToString());
                    result = false;
                    break;
            }

            return result;
        }
   
		/// <summary>
		/// reduce the loyalty balance by a given quantity.
		/// </summary>
		/// <param name="assoc"></param>
		/// <param name="line"></param>
        private void ReduceFreqBuyBalance(CustomerRuleAssoc assoc, OrderLine line)
        {
            if (this.TriggerType == DiscountTriggerType.Amount)
            {
                DiscountRuleTransaction.CreateProductAmountUpdateTrans(assoc.CustomerId, this.Id, assoc.ProductId,
                    -this.TriggerAmount);
                // The balance is floored at zero, though the transaction still records the full
                // TriggerAmount.
                assoc.Balance.Value = Math.Max(assoc.Balance.Value - this.TriggerAmount, 0m);
                assoc.Save();
            }
            else
            {
                // A zero AwardQty would divide by zero, so nothing is reduced.
                if (this.AwardQty > 0)
                {
                    DiscountRuleTransaction.CreateProductQtyUpdateTrans(assoc.CustomerId, this.Id, assoc.ProductId,
                        -(decimal)(this.TriggerQty * (line.Quantity.Value / this.AwardQty)));
                    // Floored at zero, so the stored balance can be less than the sum of
                    // transactions.
                    assoc.QtyBalance.Value = Math.Max(assoc.QtyBalance.Value - (this.TriggerQty * (line.Quantity.Value / this.AwardQty)), 0);
                    assoc.Save();
                }
            }
        }

    }
}
