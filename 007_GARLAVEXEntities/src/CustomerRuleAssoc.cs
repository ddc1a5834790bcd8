namespace GARLAVEX.Entities
{
    using System;
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// This class maintains the customers' status within Discount Rule Rases. The
    /// Discount Rule Rases are 
    /// Volume% - This is the qty purchased with discount rule {ex: buy one get oe }
    /// TotalPurchases - This is the money spent per discount rule.
    /// This is intended for use with MoneyBackProgram, PurchaseHistoryDiscount
    /// </summary>
    public class CustomerRuleAssoc : Entity
    {
        // Declare internal variables
        private BusinessId customerId;
        /// <summary>
        /// The Customer and Product navigation properties cache their loaded entities in these
        /// fields, next to the id fields they are keyed by.
        /// </summary>
        private Customer customer = null;
        private BusinessId productId;
        private Product product;
        private BusinessId ruleId;
        private BusinessQuantity qtyBalance;
        private BusinessMoney balance;
        private BusinessDateTime lastPurchased;

        /// <summary>
        /// Initializes the CustomerRuleAssoc class.
        /// </summary>
        public CustomerRuleAssoc()
        {
        }

        /// <summary>
        /// Gets or sets the customer id.
        /// </summary>
        /// <value>The customer id.</value>
        public BusinessId CustomerId
        {
            get
            {
                return customerId;
            }
            set
            {
                customerId = value;
            }
        }

        /// <summary>
        /// Gets or sets Customer by id. Loaded dynamically by customerId.
        /// </summary>
        /// <value>The customer.</value>
        public Customer Customer
        {
            get
            {
                // The customer is loaded lazily, once, from CustomerId. A null id yields null, and
                // a failed load leaves the cache empty so the next get retries.
                if (customer == null && !BusinessId.NullId(CustomerId))
                {
                    customer = BusinessRegistry.Factory.CreateCustomer();
                    if (!customer.Load(CustomerId))
                    {
                        customer = null;
                    }
                }

                return customer;
            }

            set
            {
                customer = value;
                // A customer with an Id sets CustomerId directly. Otherwise the stored customer is
                // looked up first by GarlavexId and then by GlobalId.
                if (customer != null && !BusinessId.NullId(customer.Id))
                {
                    CustomerId = customer.Id;
                }
                else if (customer != null)
                {
                    Customer customer2 = BusinessRegistry.Factory.CreateCustomer();
                    if (!BusinessId.NullId(customer.GarlavexId) && customer2.LoadByGarlavexId(customer.GarlavexId))
                    {
                        // if GARLAVEX Id then, put that loaded version in this usable version
                        customer = customer2;
                    }
                    else if (customer.GlobalId != null && customer2.LoadByGlobalId(customer.GlobalId))
                    {
                        // else check if global Id, and put loaded version of global Id in this item
                        customer = customer2;
                    }

                    // CustomerId changes only when a stored customer with an Id was found.
                    // Otherwise it keeps its earlier value.
                    if (customer != null && !BusinessId.NullId(customer.Id))
                    {
                        CustomerId = customer.Id;
                    }
                }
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
        /// Gets or sets Product by id. Loaded dynamically by productId.
        /// </summary>
        /// <value>The product.</value>
        public Product Product
        {
            get
            {
                // The product is loaded lazily from ProductId, with the same rules as the Customer
                // getter.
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
                // This uses the same id resolution as the Customer setter: the Id first, then
                // GarlavexId, then GlobalId. ProductId is kept unless a stored product is found.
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

                    if (product != null && !BusinessId.NullId(product.Id))
                    {
                        ProductId = product.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the discount rule id.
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
        /// Gets or sets the qty balance.
        /// </summary>
        /// <value>The qty balance.</value>
        public BusinessQuantity QtyBalance
        {
            get
            {
                return qtyBalance;
            }
            set
            {
                qtyBalance = value;
            }
        }

        /// <summary>
        /// Gets or sets the balance.
        /// </summary>
        /// <value>The balance.</value>
        public BusinessMoney Balance
        {
            get
            {
                return balance;
            }
            set
            {
                balance = value;
            }
        }

        /// <summary>
        /// Gets or sets the date last purchased.
        /// </summary>
        /// <value>The date last purchased.</value>
        public BusinessDateTime LastPurchased
        {
            get
            {
                return lastPurchased;
            }
            set
            {
                lastPurchased = value;
            }
        }

        /// <summary>
        /// The query interface comes from the entity mapper. It is cached once found and checked
        /// again on every get until then.
        /// </summary>
        ICustomerRuleQuery _query = null;
        public ICustomerRuleQuery Query {
            get {
                // If already initialized query, just return
                if (_query == null) 
                {
                    _query = EntityMapper as ICustomerRuleQuery;
                }
                // The query is available only when the installed mapper implements
                // ICustomerRuleQuery, and every access throws until it does.
                if (_query == null) 
                {
                    string errmsgQuery = string.Format("CustomerRuleAssoc query type is not supported by the installed Application Connector");
                    throw new Exception(errmsgQuery);
                }
                return _query;
            }
        }


        /// <summary>
        /// Saves the customer's rule association.
        /// </summary>
        public override void Save()
        {
            Save(false);
        }

        /// <summary>
        /// Saves the customer's rule association.
        /// </summary>
        /// <param name="isEntitySync">True if being called from EntitySync.</param>
        public override void Save(bool isEntitySync)
        {
            // A quantity balance of zero or less removes the association instead of saving it, so
            // used-up balances are not kept. For example, a QtyBalance of 0 deletes the record. A
            // null QtyBalance always saves.
            if (QtyBalance != null && QtyBalance.Value <= 0)
            {
                Delete(false);
            }
            else
            {
                base.Save(isEntitySync);
            }
        }
    }

}
