namespace GARLAVEX.Entities
{
    /// <summary>
    /// A specific discount of the type <see cref="GARLAVEX.Entities.DiscountType.Qty"/>.
    /// </summary>
    public class QuantityDiscount : Discount
    {
        // Declare internal variables
        private float qty;

        /// <summary>
        /// Initializes a new instance of the QuantityDiscount class.
        /// </summary>
        /// <param name="orderLine">The order line that the discount is for.</param>
        /// <param name="discountRule">The discount rule that defines the discount.</param>
        /// <param name="discountReasonId">Reasons that discounts are given.</param>
        /// <param name="discountQty">The amount of quantity to discount.</param>
        public QuantityDiscount(OrderLine orderLine, DiscountRule discountRule, int discountReasonId, float discountQty) :
            base(DiscountType.Qty, orderLine, discountRule, discountReasonId)
        {
            // The quantity is stored as a float, so fractional quantities are allowed.
            this.qty = discountQty;
        }

        /// <summary>
        /// Gets or sets the amount of quantity to discount by.
        /// </summary>
        /// <value>Qty of this discount.</value>
        public float DiscountQty
        {
            get
            {
                return qty;
            }

            set
            {
                qty = value;
            }
        }

    }
}
