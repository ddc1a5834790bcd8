namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform.BusinessTypes;

    /// <summary>
    /// A specific discount of the type <see cref="GARLAVEX.Entities.DiscountType.Amount"/>.
    /// </summary>
    public class AmountDiscount : Discount
    {
        // Declare internal variables
        private decimal discountAmt;

        /// <summary>
        /// Initializes a new instance of the AmountDiscount.
        /// </summary>
        /// <param name="orderLine">The order line that the discount is for.</param>
        /// <param name="discountRule">The discount rule that defines the discount.</param>
        /// <param name="discountReasonId">Reasons that discounts are given.</param>
        /// <param name="discountAmt">The amount of amount to discount.</param>
        public AmountDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, decimal discountAmt) :
            base(DiscountType.Amount, orderLine, discountRule, discountReasonId)
        {
            // The amount is a decimal money value for the line, separate from the percentage and
            // quantity kinds.
            this.discountAmt = discountAmt;
        }

        /// <summary>
        /// Gets or sets the amount of amount to discount by.
        /// </summary>
        /// <value>Amount of this discount.</value>
        public decimal DiscountAmt
        {
            get
            {
                return discountAmt;
            }

            set
            {
                discountAmt = value;
            }
        }
    }
}
