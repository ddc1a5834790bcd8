namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// Associates a discount rule with a product.
    /// </summary>
    public class ProductDiscountAssoc : Entity
    {
        // Declare internal variables
        private BusinessId ruleId;
        /// <summary>
        /// The rule and product objects are cached lazily and keyed by RuleId and ProductId.
        /// </summary>
        private DiscountRule rule;
        private BusinessId productId;
        private Product product;
        private DiscountMode discountMode;

        /// <summary>
        /// A parameterless constructor leaves both ids unset until they are assigned.
        /// </summary>
        public ProductDiscountAssoc()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductDiscountAssoc"/> class.
        /// </summary>
        /// <param name="ruleId">The rule id.</param>
        /// <param name="productId">The product id.</param>
        public ProductDiscountAssoc(BusinessId ruleId, BusinessId productId)
        {
            // Only the ids are stored, and the Rule and Product objects load on first access.
            this.ruleId = ruleId;
            this.productId = productId;
        }

        /// <summary>
        /// Gets or sets the rule id.
        /// </summary>
        /// <value>The rule id.</value>
        public BusinessId RuleId
        {
            get
            {
                return ruleId;
            }
            set
            {
                ruleId = value;
            }
        }

        /// <summary>
        /// Gets or sets the product id.
        /// </summary>
        /// <value>The product id.</value>
        public BusinessId ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                productId = value;
            }
        }

        /// <summary>
        /// Gets or sets the discount mode.
        /// </summary>
        /// <value>The discount mode.</value>
        public DiscountMode DiscountMode
        {
            get
            {
                return discountMode;
            }
            set
            {
                discountMode = value;
            }
        }

        /// <summary>
        /// Gets or sets Rule by id. Loaded dynamically by ruleId.
        /// </summary>
        /// <value>The rule.</value>
        public DiscountRule Rule
        {
            get
            {
                // The rule is loaded lazily, once, from RuleId. A null id or a failed load gives
                // null, and a failed load retries on the next get.
                if (rule == null && !BusinessId.NullId(RuleId))
                {
                    rule = BusinessRegistry.Factory.CreateDiscountRule();
                    if (!rule.Load(RuleId))
                    {
                        rule = null;
                    }
                }

                return rule;
            }
            set
            {
                rule = value;
                // A rule with an Id sets RuleId directly. Otherwise the stored rule is looked up
                // first by GarlavexId and then by GlobalId.
                if (rule != null && !BusinessId.NullId(rule.Id))
                {
                    RuleId = rule.Id;
                }
                else if (rule != null)
                {
                    DiscountRule rule2 = BusinessRegistry.Factory.CreateDiscountRule();
                    if (!BusinessId.NullId(rule.GarlavexId) && rule2.LoadByGarlavexId(rule.GarlavexId))
                    {
                        // if GARLAVEX Id then, put that loaded version in this usable version
                        rule = rule2;
                    }
                    else if (rule.GlobalId != null && rule2.LoadByGlobalId(rule.GlobalId))
                    {
                        // else check if global Id, and put loaded version of global Id in this item
                        rule = rule2;
                    }

                    // RuleId changes only when a stored rule with an Id was found.
                    if (rule != null && !BusinessId.NullId(rule.Id))
                    {
                        RuleId = rule.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets Product by id. Loaded dynamically by productId.
        /// </summary>
        /// <value>The product.</value>
        public Product Product
        {
            get
            {
                // The product is loaded lazily from ProductId, with the same rules as Rule.
                if (product == null && !BusinessId.NullId(ProductId))
                {
                    product = BusinessRegistry.Factory.CreateProduct();
                    if (!product.Load(ProductId))
                    {
                        product = null;
                    }
                }

                return product;
            }

            set
            {
                product = value;
                // This uses the same id resolution for the product: the Id first, then GarlavexId,
                // then GlobalId.
                if (product != null && !BusinessId.NullId(product.Id))
                {
                    ProductId = product.Id;
                }
                else if (product != null)
                {
                    Product product2 = BusinessRegistry.Factory.CreateProduct();
                    if (!BusinessId.NullId(product.GarlavexId) && product2.LoadByGarlavexId(product.GarlavexId))
                    {
                        // if GARLAVEX Id then, put that loaded version in this usable version
                        product = product2;
                    }
                    else if (product.GlobalId != null && product2.LoadByGlobalId(product.GlobalId))
                    {
                        // else check if global Id, and put loaded version of global Id in this item
                        product = product2;
                    }

                    // ProductId changes only when a stored product with an Id was found.
                    if (product != null && !BusinessId.NullId(product.Id))
                    {
                        ProductId = product.Id;
                    }
                }
            }
        }
    }
}
