/*
 * Maps per-customer, per-product rule balances. One query lists a customer's balances joined to
 * item details. Save first looks up an existing row for the same product and customer, so the base
 * save receives that row's Id rather than the one passed in.
 */
using System;

using System.Data;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a CustomerRuleAssoc entity to and from an RMS 12 database
    /// </summary>
    public class CustomerRuleAssocMapper : DBEntityMapper, ICustomerRuleQuery
    {
        #region constructors

        public CustomerRuleAssocMapper()
            : base(typeof(CustomerRuleAssoc))
        {
        }

        #endregion

        #region ICustomerRuleQuery Implementations

        /// <summary>
        /// Joins item a to garlavex_CustomerRuleAssoc b on the product id. Columns are renamed for
        /// the DataSet as ProductId, LookupCode, Name and LastPurchased. The highest QtyBalance
        /// comes first.
        /// </summary>
        public DataSet GetActiveBalances(int customerId, string[] properties)
        {
            string queryString =
                "select b.Id, a.ID as ProductId, a.ItemLookupCode as LookupCode, a.Description as Name, b.QtyBalance, " +
                "b.LastUpdated as LastPurchased from item a, garlavex_CustomerRuleAssoc b where a.Id = b.ProductId and " +
                "b.CustomerId = " + customerId.ToString() + " order by b.QtyBalance Desc";

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Throws ArgumentException for any entity that is not a CustomerRuleAssoc.
        /// </summary>
        public override void Save(GARLAVEX.Platform.Entity entity, bool isEntitySync)
        {
            CustomerRuleAssoc cr = entity as CustomerRuleAssoc;
            if (cr == null)
            {
                throw new ArgumentException("entity");
            }

            string queryString =
                string.Format("select a.Id, a.GlobalId from garlavex_CustomerRuleAssoc a where a.ProductId = {0} and a.CustomerId = {1}",
                    cr.ProductId.Value, cr.CustomerId.Value);

            DataSet ds = PerformQuery(queryString, null);
            // When rows exist for this ProductId and CustomerId pair, the entity's Id is replaced
            // by the first row's Id. With no match, the Id stays as it was passed in.
            if(ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                entity.Id = new GARLAVEX.Platform.BusinessTypes.BusinessId((int)ds.Tables[0].Rows[0]["Id"]);
            }

            base.Save(entity, isEntitySync);
        }

        #endregion
    }
}
