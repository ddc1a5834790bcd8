namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// Associates a discount rule with a category.
    /// </summary>
    public class CategoryDiscountAssoc : Entity
    {
        // Declare internal variables
        private BusinessId ruleId;
        /// <summary>
        /// The rule and category objects are cached lazily and keyed by RuleId and CategoryId.
        /// </summary>
        private DiscountRule rule;
        private BusinessId categoryId;
        private Category category;
        private DiscountMode discountMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryDiscountAssoc"/> class.
        /// </summary>
        public CategoryDiscountAssoc()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryDiscountAssoc"/> class.
        /// </summary>
        /// <param name="ruleId">The rule id.</param>
        /// <param name="categoryId">The category id.</param>
        public CategoryDiscountAssoc(BusinessId ruleId, BusinessId categoryId)
        {
            // Only the ids are stored, and the linked objects load on first access.
            this.ruleId = ruleId;
            this.categoryId = categoryId;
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
        /// Gets or sets the category id.
        /// </summary>
        /// <value>The category id.</value>
        public BusinessId CategoryId
        {
            get
            {
                return categoryId;
            }
            set
            {
                categoryId = value;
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
        /// Gets or sets the rule.
        /// </summary>
        /// <value>The rule.</value>
        public DiscountRule Rule
        {
            get
            {
                // The rule is loaded lazily from the id. A null id or a failed load gives null,
                // and a failed load retries on the next get.
                if (rule == null && !BusinessId.NullId(RuleId))
                {
                    rule = BusinessRegistry.Factory.CreateDiscountRule();
                    if (!rule.Load(ruleId))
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

                    // RuleId is updated only when the resolved rule carries an Id.
                    if (!BusinessId.NullId(rule.Id))
                    {
                        RuleId = rule.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        public Category Category
        {
            get
            {
                // The category is loaded lazily from CategoryId, with the same rules as Rule.
                if (category == null && !BusinessId.NullId(CategoryId))
                {
                    category = BusinessRegistry.Factory.CreateCategory();
                    if (!category.Load(CategoryId))
                    {
                        category = null;
                    }
                }

                return category;
            }
            set
            {
                category = value;
                // This uses the same id resolution for the category: the Id first, then
                // GarlavexId, then GlobalId.
                if (category != null && !BusinessId.NullId(category.Id))
                {
                    CategoryId = category.Id;
                }
                else if (category != null)
                {
                    Category category2 = BusinessRegistry.Factory.CreateCategory();
                    if (!BusinessId.NullId(category.GarlavexId) && category2.LoadByGarlavexId(category.GarlavexId))
                    {
                        // if GARLAVEX Id then, put that loaded version in this usable version
                        category = category2;
                    }
                    else if (category.GlobalId != null && category2.LoadByGlobalId(category.GlobalId))
                    {
                        // else check if global Id, and put loaded version of global Id in this item
                        category = category2;
                    }

                    // CategoryId changes only when a stored category with an Id was found.
                    if (category != null && !BusinessId.NullId(category.Id))
                    {
                        CategoryId = category.Id;
                    }
                }
            }
        }
    }
}
