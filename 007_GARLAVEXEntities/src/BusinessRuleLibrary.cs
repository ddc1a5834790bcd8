/*
 * Defines the business rules for customer loyalty and order discounts and wires them to events:
 * the constructor adds two rules and subscribes them to event ids 3 and 5 of
 * BusinessRegistry.EventLibrary. Each rule action reads its Customer and SalesOrder from the
 * EventContext. The loyalty action updates balances through the customer's discount rules and
 * saves the customer once. The discount action collects discounts from all matching rules. It
 * passes its results back through context.Dictionary under "Discounts" and, for quantity
 * discounts, "UserAlert".
 */
namespace GARLAVEX.Entities
{
    using System;
    using System.Collections;
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.BusinessTypes;
    using GARLAVEX.Platform.Framework;

    /// <summary>
    /// Provides rule library from business layer.
    /// </summary>
    public class BusinessRuleLibrary : RuleLibrary
    {
        /// <summary>
        /// Initializes a new instance of the BusinessRuleLibrary class.
        /// </summary>
        public BusinessRuleLibrary() : 
                base("Business Layer Rule Library")
        {
            EventLibrary events = BusinessRegistry.EventLibrary;
            BusinessRule businessRule;
            businessRule = new BusinessRule("UpdateCustomerLoyalty", new RuleAction(UpdateCustomerLoyalty));
            // The loyalty rule runs only when IsLoyaltyProgramMember holds, which it does for
            // every context.
            businessRule.AddCondition(new DomainProposition(IsLoyaltyProgramMember));
            AddRule(businessRule); 
            events.Subscribe(3, businessRule);
            businessRule = new BusinessRule("CalculateDiscounts", new RuleAction(GetDiscounts));
            // The discount rule has a constant true condition, so it fires on every event 5.
            businessRule.AddCondition(true);
            AddRule(businessRule);
            events.Subscribe(5, businessRule);
        }

        /// <summary>
        /// Uses a rule to determine whether the customer is a member.
        /// </summary>
        /// <param name="context">The context of the event.</param>
        /// <returns>True.</returns>
        public static bool IsLoyaltyProgramMember(EventContext context)
        {
            return true;
        }

        /// <summary>
        /// Updates the customer's loyalty balances for the order.
        /// </summary>
        /// <param name="context">The context of the event.</param>
        /// <returns>True.</returns>
        public static bool UpdateCustomerLoyalty(EventContext context)
        {
            // Tracks whether any rule changed a balance, so the customer is saved once at most.
            bool bModified = false;
            // Get the entity from the EventContext
            Customer customer;
            SalesOrder order;
            customer = (Customer) context.GetEntity(typeof(Customer));
            order = (SalesOrder) context.GetEntity(typeof(SalesOrder));

            // With no customer in the context nothing is updated, yet the action still returns
            // true.
            if (customer != null)
            {
                ArrayList activerules = DiscountRule.GetAllDiscountRules(customer);
                foreach (DiscountRule discountrule in activerules)
                {
                    switch (discountrule.DiscountRuleType)
                    {
                        case DiscountRuleType.PurchaseHistoryDiscount:
                        case DiscountRuleType.LoyaltyAccrualRule:
                            // The inner if is the body of this one, so bModified turns true only
                            // when UpdateCustomerBalance reports a change.
                            if (discountrule.UpdateCustomerBalance(customer, order))
                                //needs to be saved
                            if (!bModified)
                                bModified = true;
                            break;
                        default:
                            break;
                    }
                }
                if (bModified)
                    customer.Save(true);
            }

            return true;
        }
        /// <summary>
        /// Gets the discounts for an order.
        /// </summary>
        /// <param name="context">The context of the event.</param>
        /// <returns>True.</returns>
        public static bool GetDiscounts(EventContext context)
        {
            // Get the entity from the EventContext
            SalesOrder order =  (SalesOrder) context.GetEntity(typeof(SalesOrder));

            if(order == null)
            {
                return false;
            }

            Customer customer = context.GetEntity(typeof(Customer)) as Customer;

            if(customer == null)
            {
                //we are dealing with the checkout and not the app
                int customerid = (int)context.Dictionary["CustomerId"];
                // An id of zero leaves customer null, and the rules below are then fetched for a
                // null customer.
                if (customerid != 0)
                { 
                    customer = BusinessRegistry.Factory.CreateCustomer();
                    bool result = customer.Load(new BusinessId(customerid));
                    // A failed load ends the action with false before any discount is collected.
                    if(!result)
                    {
                        //invalid custid
                        return false;
                    }
                }
            }

            // Rules are split into two passes by TriggerTarget: with rules A (SameProduct), B
            // (AnyProduct) and C (AnyProduct), discounts come from B, C, then A; rules with any
            // other target add nothing.
            ArrayList discounts = new ArrayList();
            ArrayList discountRules = DiscountRule.GetAllDiscountRules(customer);
            //run the discountrules on AnyProduct mode first and then the sameproduct
            foreach (DiscountRule rule in discountRules)
            {
                if (rule.TriggerTarget == DiscountTriggerTarget.AnyProduct)
                {
                    discounts.AddRange(rule.GetDiscounts(customer, order));
                }
            }

            foreach (DiscountRule rule in discountRules)
            {
                if (rule.TriggerTarget == DiscountTriggerTarget.SameProduct)
                {
                    discounts.AddRange(rule.GetDiscounts(customer, order));
                }
            }

            // Only a non-empty list is stored; otherwise neither "Discounts" nor "UserAlert" is
            // written to the dictionary.
            if (discounts != null && discounts.Count > 0)
            {
                context.Dictionary["Discounts"] = discounts;

                int discountLineCount = 0;
                UserAlert alert = new UserAlert();
                alert.Alert = UserAlert.AlertType.Informational;
                alert.Message = "The customer is eligible for a quantity discount on: ";
                // Only a repeat of the immediately preceding code is skipped: lines with codes X,
                // X, Y, X give a message ending in "X  Y  X  ".
                string lastMessageProductName = "";
                // alert the user of the quantity discounts
                foreach (Discount discountLine in discounts)
                {
                    if(discountLine.DiscountType == GARLAVEX.Entities.DiscountType.Qty)
                    {
                        discountLineCount++;
                        Product product = BusinessRegistry.Factory.CreateProduct();
                        // A line whose product fails to load still counts toward discountLineCount
                        // but adds no code.
                        if(product.Load(discountLine.OrderLine.ProductId))
                        {
                            if(lastMessageProductName != (String) product.LookupCode)
                            {
                                alert.Message += (String) product.LookupCode + "  "; 
                                lastMessageProductName = (String) product.LookupCode;
                            }
                        }
                    }
                }
                // The alert is stored only when at least one quantity discount was seen.
                if(discountLineCount > 0)
                {
                    context.Dictionary["UserAlert"] = alert;
                }
            }

            return true;
        }
    }
}
