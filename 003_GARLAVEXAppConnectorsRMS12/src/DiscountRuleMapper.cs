/*
 * Maps discount rules. Global discounts are filtered first in SQL, then loaded into DiscountRule
 * objects and kept only if they are active and enabled for POS. A rule's product list merges items
 * linked directly, by category, or by department. LoadAssociations extends the base load by adding
 * the rule's department links to its Categories collection.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a DiscountRule entity to and from an RMS 12 database
    /// </summary>
    public class DiscountRuleMapper : DBEntityMapper, IDiscountRuleQuery
    {
        #region constructors

        public DiscountRuleMapper()
            : base(typeof(DiscountRule))
        {
        }

        #endregion

        #region Interfaces Implementations

        /// <summary>
        /// Rows that pass the SQL scope and status filter are loaded one by one, and each is
        /// checked again in code. The returned list can be empty but is never null.
        /// </summary>
        public ArrayList GetGlobalDiscounts()
        {
            ArrayList ents = new ArrayList();

            string queryString = "select * from garlavex_DiscountRule where scope=0 AND status = 0";
            DataSet ds = PerformQuery(queryString);

            foreach (DataRow r in ds.Tables[0].Rows)
            {
                DiscountRule dr = BusinessRegistry.Factory.CreateDiscountRule();
                LoadEntityFromDataRow(r, dr);

                if (dr.Status == DiscountStatus.Active)
                {
                    // This is a flag test, so a ChannelFilter that combines POS with other
                    // channels still passes. A filter without the POS bit is dropped.
                    if ((dr.ChannelFilter & ChannelType.POS ) == ChannelType.POS )
                    {
                        ents.Add(dr);
                    }
                }
            }

            return ents;
        }

        /// <summary>
        /// Three SELECTs collect item ids linked to the rule: directly by product, by a category
        /// that matches the item's CategoryId, and by a department that matches the item's
        /// DepartmentId. UNION removes duplicates, so an item linked in more than one way appears
        /// once. The outer query returns Id, LookupCode and Name sorted by ItemLookupCode.
        /// </summary>
        public DataSet GetDiscountRuleProducts(int ruleId, string[] properties, string orderbyProp)
        {
            // includes category and department based discounts
            String queryString = "select a.ID as Id, a.ItemLookupCode as LookupCode, a.Description as Name from item a" +
               " where a.ID in (select c.Id from garlavex_discountrule a, garlavex_ProductDiscountAssoc b, item c where a.Id = b.RuleId and b.ProductId = c.ID " +
               "and a.Id = " + ruleId.ToString() + " UNION " +
               "select c.Id from garlavex_DiscountRule a, garlavex_CategoryDiscountAssoc b, item c where a.Id = b.RuleId and b.CategoryId = c.CategoryId and a.Id = " + 
               ruleId.ToString() + " UNION " +
               "select c.Id from garlavex_DiscountRule a, garlavex_DepartmentDiscountAssoc b, item c where a.Id = b.RuleId and b.DeptId = c.DepartmentId and a.ID = " +
               ruleId.ToString() + ") Order By a.ItemLookupCode";

            return PerformQuery(queryString, properties);
        }
        #endregion

        /// <summary>
        /// A rule's department links (garlavex_DepartmentDiscountAssoc) join its category links,
        /// each with the department's top-level category: DepartmentId set, no DeptCategoryId.
        /// They are keyed by the negative department id, apart from the category ids.
        /// </summary>
        public override bool LoadAssociations(Entity entity, bool loadSubTree, bool fCheckDependentEntities)
        {
            // When the base load fails, this returns false without reading any department links.
            if (!base.LoadAssociations(entity, loadSubTree, fCheckDependentEntities))
                return false;

            DiscountRule rule = (DiscountRule)entity;
            // Reads with its own SqlConnection, built from the machine config connection string,
            // using a @RuleId parameter rather than PerformQuery. The using blocks close the
            // reader and the connection.
            using (SqlConnection conn = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("select DeptId from garlavex_DepartmentDiscountAssoc where RuleId = @RuleId", conn);
                cmd.Parameters.AddWithValue("@RuleId", rule.Id.Value);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each department is represented by a new Category with only DepartmentId
                        // set, wrapped in a CategoryDiscountAssoc that carries the rule's Id.
                        Category department = BusinessRegistry.Factory.CreateCategory();
                        department.DepartmentId = new BusinessId(reader.GetInt32(0));
                        CategoryDiscountAssoc assoc = new CategoryDiscountAssoc();
                        assoc.RuleId = rule.Id;
                        assoc.Category = department;
                        // For example, DeptId 5 is stored under key -5.
                        rule.Categories[-department.DepartmentId.Value] = assoc;
                    }
                }
            }
            return true;
        }
    }
}
