namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform.BusinessTypes;

    /// <summary>
    /// A specific discount of the type <see cref="GARLAVEX.Entities.DiscountType.Percent"/>.
    /// </summary>
    public class PercentDiscount : Discount
    {
        // Declare internal variables
        private float discountPct;

        /// <summary>
        /// Initializes a new instance of the PercentDiscount.
        /// </summary>
        /// <param name="orderLine">The order line that the discount is for.</param>
        /// <param name="discountRule">The discount rule that defines the discount.</param>
        /// <param name="discountReasonId">Reasons that discounts are given.</param>
        /// <param name="discountPct">The amount of percentage to discount.</param>
        public PercentDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, float discountPct) :
            base(DiscountType.Percent, orderLine, discountRule, discountReasonId)
        {
            // at the moment this value describes a percentage of the amount to discount 
            // you have to discount the lineitem not the amount, because it would be difficult to
            // construct an orderline with a mixed amount
            this.discountPct = discountPct;
        }

        /// <summary>
        /// Gets or sets the amount of percentage to discount by.
        /// </summary>
        /// <value>Percentage of this discount.</value>
        public float DiscountPct
        {
            // The percentage applies to the line item rather than to a separate amount. The value
            // is stored as given, without range checks.
            get
            {
                return discountPct;
            }

            set
            {
                discountPct = value;
            }
        }
    }
}
