namespace GARLAVEX.Entities
{
    using System;
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// A coupon is an object that will be passed to the sales order and compared
    /// with the discountrules during offer resolution at pos time. These are actually
    /// authorizations to use a discount rule in a promotion. Most coupon are for specific
    /// rules that are tied to a specific promotion. However coupons can be authorizations
    /// to get the best discount that the customer qualifies for, those coupons would
    /// likely be authorizing the best discount up to a cap amount
    /// </summary>
    public class Coupon : Entity
    {
        // Declare internal variables
        private DiscountStatus status;
        /// <summary>
        /// Coupon fields hold plain values. The rule is cached in rule and keyed by ruleId, which
        /// equals 0 when no rule is linked.
        /// </summary>
        private BusinessString name;
        private BusinessString code;
        private int ruleId;
        private DiscountRule rule = null;
        private int limit;
        private int customerLimit;
        private BusinessString description;
        private TimeFrameType timeFrame;
        /// <summary>
        /// The defaults give an open date range from 1900-01-01 to 4712-12-31, so a coupon with no
        /// dates set is never out of range by date.
        /// </summary>
        private BusinessDateTime startDate = new DateTime(1900, 1, 1);
        private BusinessDateTime endDate = new DateTime(4712, 12, 31);

        /// <summary>
        /// Initializes Coupon to an empty state
        /// </summary>
        public Coupon()
        {
        }

        /// <summary>
        /// Gets or sets the discount status.
        /// </summary>
        /// <value>The discount status.</value>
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
        /// Gets or sets rule name.
        /// </summary>
        /// <value>The rule name.</value>
        override public BusinessString Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>The code.</value>
        public BusinessString Code
        {
            get
            {
                return code;
            }

            set
            {
                code = value;
            }
        }

        /// <summary>
        /// Gets or sets the rule id. This is the managed primary key for the DiscountRule. The
        /// rule object should be accessed directly, without this field, with the Rule property.
        /// </summary>
        /// <value>The guaranteed unique ID to be used for administrative purposes.</value>
        public int RuleId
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
        /// Gets or sets the the limit on the number of times this coupon can be used at a time.
        /// </summary>
        /// <value>
        /// Quantity limit.
        /// </value>
        public int Limit 
        {
            get
            {
                return limit;
            }
            set
            {
                limit = value;
            }
        }

        /// <summary>
        /// Gets or sets the limit on the number of times this coupon can be used by a single
        /// customer at a time.
        /// </summary>
        /// <value>
        /// Per customer limit.
        /// </value>
        public int CustomerLimit {
            
            get
            {
                return customerLimit;
            }
            set
            {
                customerLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// Description.
        /// </value>
        public BusinessString Description {
            
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Gets or sets the time frame for determining the limit on coupons that a customer
        /// can claim.
        /// </summary>
        /// <value>The time frame for the coupon.</value>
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
        /// Gets or sets the start date.
        /// </summary>
        /// <value>
        /// Start date.
        /// </value>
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
        /// Gets or sets the end date.
        /// </summary>
        /// <value>
        /// End date.
        /// </value>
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
        /// Gets or sets the DiscountRule that this coupon goes to. The rule will
        /// be lazy loaded if the ruleId is not 0.
        /// </summary>
        /// <value>The associated disount rule.</value>
        public DiscountRule Rule
        {
            get
            {
                // The rule is loaded lazily, once, from RuleId. A RuleId of 0 means no rule, and a
                // failed load returns null and retries on the next get.
                if (rule == null && RuleId != 0)
                {
                    rule = BusinessRegistry.Factory.CreateDiscountRule();
                    if (!rule.Load(new BusinessId(RuleId)))
                    {
                        rule = null;
                    }
                }

                return rule;
            }

            set
            {
                rule = value;
                // A rule that already has an Id sets RuleId directly. Otherwise the matching
                // stored rule is looked up first by GarlavexId and then by GlobalId.
                if (rule != null && !BusinessId.NullId(rule.Id))
                {
                    RuleId = rule.Id.Value;
                }
                else if (rule == null)
                {
                    RuleId = 0;
                }
                else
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

                    // RuleId is updated only when a stored rule was found. Otherwise it keeps its
                    // earlier value while Rule holds the unsaved object.
                    if (rule != null && !BusinessId.NullId(rule.Id))
                    {
                        RuleId = rule.Id.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the coupon is currently active.
        /// </summary>
        /// <returns>True if active.</returns>
        public bool IsActive()
        {
            // Only the Active status counts as active. StartDate and EndDate are not checked here.
            if (status != DiscountStatus.Active)
            {
                return false;
            }

            return true;
        }
    }
}
