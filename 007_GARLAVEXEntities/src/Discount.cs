namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// Base class for a single discount and all it's charatcteristics. This is an abstract class
    /// and has three implementations for the supported discount types.
    /// </summary>
    public abstract class Discount
    {
        // Declare internal variables
        private DiscountType discountType;
        /// <summary>
        /// A discount is tied to a single order line and to the rule that produced it.
        /// </summary>
        private OrderLine orderLine;
        private int reasonId;
        private DiscountRule discountRule;

        /// <summary>
        /// Initializes a new instance of the Discount class.
        /// </summary>
        /// <param name="discountType">A <see cref="DiscountType"/> money type.</param>
        /// <param name="orderLine">The order line that the discount is for.</param>
        /// <param name="discountRule">The discount rule that defines the discount.</param>
        /// <param name="discountReasonId">Reasons that discounts are given.</param>
        public Discount(DiscountType discountType, OrderLine orderLine, DiscountRule discountRule, int discountReasonId)
        {
            // The type is fixed by the subclass constructor: Qty, Amount or Percent. Callers such
            // as GetDiscounts branch on it.
            this.discountType = discountType;
            this.orderLine = orderLine;
            this.discountRule = discountRule;
            this.reasonId = discountReasonId;
        }
 
        /// <summary>
        /// Gets or sets the order line that this discount is intented for.
        /// </summary>
        /// <value>The order line component of this discount.</value>
        public OrderLine OrderLine
        {
            get
            {
                // GetDiscounts reads OrderLine.ProductId to name products in its alert, so a
                // quantity discount needs a non-null line.
                return orderLine;
            }

            set
            {
                orderLine = value;
            }
        }

        /// <summary>
        /// Gets or sets the discount reason of the discount.
        /// </summary>
        /// <value>The int component of a discount. Corresponds to reason.id in the database.</value>
        public int DiscountReasonId
        {
            get
            {
                // This holds the reason id, which per its doc comment matches reason.id in the
                // database.
                return reasonId;
            }

            set
            {
                reasonId = value;
            }
        }

        /// <summary>
        /// Gets or sets the discount rule that defines this discount.
        /// </summary>
        /// <value>The discount rule that this discount derived from.</value>
        public DiscountRule DiscountRule
        {
            get
            {
                return discountRule;
            }

            set
            {
                discountRule = value;
            }
        }

        /// <summary>
        /// Gets or sets the discount type of the discount.
        /// </summary>
        /// <value>The <see cref="DiscountType"/> component of this discount.</value>
        public DiscountType DiscountType
        {
            get
            {
                return discountType;
            }

            set
            {
                discountType = value;
            }
        }
    }
}
