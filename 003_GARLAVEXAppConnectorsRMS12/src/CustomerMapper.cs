/*
 * Answers customer queries against the RMS database. Most filter queries follow three steps.
 * InitQueryHeader starts a SELECT with the requested properties and the table list for a join
 * type. An Append*Query method then adds an INNER JOIN to a derived table aliased c2 that holds
 * matching CustomerID values. Finally, AppendJoinSuffix closes that join with "ON c2.CustomerID =
 * ..." and adds the inner-join clause before PerformQuery runs it. Supplier, department, category
 * and item filters use the external outer-join form, while group, event and club filters use the
 * internal one.
 */
using System;
using System.Globalization;

using System.Data;
using System.Collections;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a Customer entity to and from an RMS 12 database
    /// </summary>
    public class CustomerMapper : DBEntityMapper, ICustomerQuery
    {
        #region constructors

        public CustomerMapper()
            : base(typeof(Customer))
        {
        }

        #endregion

        #region tables and field aliases/names

        /// <summary>
        /// Table name that GetNextAccountNumber uses when it checks whether an account number is
        /// taken.
        /// </summary>
        private const string CustomerTable = "Customer";
        #endregion

        #region Interface Implementations

        /// <summary>
        /// Passes the property list straight to the base GetDataSet without any search criteria.
        /// </summary>
        public DataSet QueryAllCustomers(string[] properties)
        {
            return GetDataSet(properties);
        }

        public DataSet QueryCustomerSuppliers(int idSupplier, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            // The order of the three calls matters: the header must come first, then the c2
            // derived table, then the suffix that refers to c2. The same QueryType must go to both
            // InitQueryHeader and AppendJoinSuffix, because the suffix chooses its alias lookup by
            // that type.
            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.ExternalOuterJoin, out dbemc, out query);

            // Filters through the Item table's SupplierID column. A customer is included when they
            // have any transaction entry with positive quantity for an item from that supplier.
            AppendTransactionQuery("SupplierID", idSupplier, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.ExternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        /// <summary>
        /// Counts the garlavex_ClubMembership rows for the party and reads the single count cell as
        /// an int. For example, 2 memberships give true and 0 give false.
        /// </summary>
        public bool IsCustomerClubMember(int customerId)
        {
            string queryString = string.Format(
                "select count(*) from garlavex_ClubMembership where PartyId = {0}",
                                customerId);

            DataSet ds = PerformQuery(queryString);
            return (((int)ds.Tables[0].Rows[0][0] < 1) ? false : true); 
        }

        /// <summary>
        /// Queries customers by a department identifier
        /// </summary>
        /// <param name="idDepartment">
        /// Department Id
        /// </param>
        /// <param name="properties">
        /// Properties
        /// </param>
        /// <returns>
        /// Resulting dataset
        /// </returns>
        public DataSet QueryCustomerDepartments(int idDepartment, string[] properties) 
        {
            DBEntityMapCriteria dbemc;
            string query;

            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.ExternalOuterJoin, out dbemc, out query);

            // Same pattern as the supplier query, but it matches the Item table's DepartmentID
            // column.
            AppendTransactionQuery("DepartmentID", idDepartment, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.ExternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        public DataSet QueryCustomerCategories(int idCategory, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.ExternalOuterJoin, out dbemc, out query);

            // Same pattern again, matching the Item table's CategoryID column.
            AppendTransactionQuery("CategoryID", idCategory, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.ExternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        public DataSet QueryCustomerItems(int idItem, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.ExternalOuterJoin, out dbemc, out query);

            // Matches TransactionEntry.ItemID directly instead of going through a column of the
            // Item table.
            AppendItemQuery(idItem, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.ExternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        public DataSet QueryCustomerSubscriberGroups(int idSubscriberGroup, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            // Membership-based filters use InternalOuterJoin for both the header and the suffix,
            // unlike the transaction-based ones.
            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.InternalOuterJoin, out dbemc, out query);

            AppendSubscriberGroupQuery(idSubscriberGroup, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.InternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        public DataSet QueryCustomerEvents(int idEvent, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.InternalOuterJoin, out dbemc, out query);

            AppendEventQuery(idEvent, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.InternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        public DataSet QueryCustomerClubs(int idClub, string[] properties)
        {
            DBEntityMapCriteria dbemc;
            string query;

            InitQueryHeader(properties, DBEntityMapCriteria.QueryType.InternalOuterJoin, out dbemc, out query);

            AppendClubQuery(idClub, ref query);
            AppendJoinSuffix(dbemc, DBEntityMapCriteria.QueryType.InternalOuterJoin, ref query);

            return PerformQuery(query, properties);
        }

        /// <summary>
        /// Builds its own SELECT instead of calling InitQueryHeader. It outer-joins customer b to
        /// garlavex_customer a with the *= operator on b.Id = a.RMSId. It then keeps customers who
        /// have a rule association where QtyBalance plus x reaches the rule's TriggerQty. For
        /// example, balance 8, x 2 and trigger 10 pass because 8+2-10 = 0, while trigger 11 does
        /// not.
        /// </summary>
        public DataSet QueryWithinXOfDiscount(float x, string[] properties)
        {
            DBEntityMapCriteria dbemc = new DBEntityMapCriteria(this);
            string queryString;

            dbemc.AppendSelectProperties(properties, out queryString);

            // takes customers and figures out if any of their rule based balances are X away from any
            // of the rules which have triggers
            queryString += " FROM customer b, garlavex_customer a WHERE b.Id *= a.RMSId and b.Id in " +
            "(SELECT DISTINCT cra.[CustomerId] FROM dbo.[garlavex_CustomerRuleAssoc] cra, dbo.[garlavex_DiscountRule] dr WHERE cra.RuleId = dr.Id " +
            "and ((cra.QtyBalance + " + x.ToString(CultureInfo.InvariantCulture) + ") - dr.TriggerQty) >= 0) ";

            DataSet dsResult = PerformQuery(queryString, properties);

            return dsResult;
        }

        /// <summary>
        /// Searches with ShipToCriteria and returns the base Search list unchanged.
        /// </summary>
        public ArrayList QueryShipToLocations(int customerId)
        {
            ShipToCriteria shipToCriteria = new ShipToCriteria(this, customerId);

            ArrayList ents = this.Search(shipToCriteria);
            return ents;
        }

        #region Utility Methods

        /// <summary>
        /// Starts from IDENT_CURRENT('Customer'), the last identity value generated for the
        /// Customer table, and pads it to eight digits with zeros. It then counts upward until no
        /// Customer row has that AccountNumber. For example, identity 1234 tries "00001234" first,
        /// then "00001235" if that is taken. If the first query returns no table, the search starts
        /// from 0.
        /// </summary>
        public BusinessString GetNextAccountNumber()
        {
            int nextAccountNumber = 0;

            string queryString;
            string[] queryProperties = new string[1];
            queryProperties[0] = "AccountNumber"; 

            queryString = "select IDENT_CURRENT('Customer')";
            DataSet ds = PerformQuery(queryString, queryProperties);

            if (ds != null && ds.Tables.Count > 0)
            {
                nextAccountNumber = MiscUtils.ConvertInteger(ds.Tables[0].Rows[0][0]);
            }

            // make sure this id doesn't already exist
            string accountNumber;
            // The loop has no upper bound; it ends only when a probe finds no row. Numbers longer
            // than eight digits are used without padding.
            while (true)
            {
                accountNumber = nextAccountNumber.ToString().PadLeft(8, '0');

                queryString = string.Format("select TOP 1 Id from {0} where AccountNumber='{1}'",
                    CustomerTable, accountNumber);

                ds = PerformQuery(queryString, queryProperties);
                // A missing DataSet, table, row collection or row all count as the number being
                // unused.
                if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows == null || ds.Tables[0].Rows.Count <= 0)
                {
                    // not found, this is good
                    break;
                }

                nextAccountNumber++;
            }

            return new BusinessString(accountNumber);
        }

        #endregion

        #endregion

        #region helper methods

        #region join query building

        /// <summary>
        /// Creates the criteria object that the later join steps reuse for table aliases. It writes
        /// the select list and the table names for qt into a new query string. Callers must pass
        /// the same emc and qt on to AppendJoinSuffix.
        /// </summary>
        protected void InitQueryHeader(string[] properties,
            DBEntityMapCriteria.QueryType qt,
            out DBEntityMapCriteria emc,
            out string query)
        {
            emc = new DBEntityMapCriteria(this);
            emc.AppendSelectProperties(properties, out query);
            emc.AppendTableNames(qt, ref query);
        }

        /// <summary>
        /// Cheap way to append a join query suffix.
        /// This assumes specific aliasing between supported queries in the assembler and database id to alias matching.
        /// </summary>
        /// <param name="emc">
        /// Context criteria object for aliasing support infrastructure.
        /// </param>
        /// <param name="qt">
        /// QueryType (see DBEntityMapCriteria).
        /// </param>
        /// <param name="query">
        /// Ref to a full query string to append additional SQL to.
        /// </param>
        protected void AppendJoinSuffix(DBEntityMapCriteria emc, DBEntityMapCriteria.QueryType qt, ref string query)
        {
            string connector = null;
            // InnerJoin only sets the connector to " WHERE " and appends no ON clause. A query
            // type that no case handles leaves the connector null.
            switch (qt)
            {
                case DBEntityMapCriteria.QueryType.InnerJoin:
                    connector = " WHERE ";
                    break;

                case DBEntityMapCriteria.QueryType.InternalOuterJoin:
                    {
                        // The two lookups differ only by the true flag. The first gives the alias
                        // compared with c2.CustomerID; the second gives the alias written after
                        // the closing parenthesis.
                        string externalTableAlias = emc.GetInternalTableAlias(this.TablesToMap, true);
                        string baseTableAlias = emc.GetInternalTableAlias(this.TablesToMap);

                        // If either alias is null, nothing is appended and the connector stays
                        // null.
                        if (externalTableAlias != null && baseTableAlias != null)
                        {
                            query += " ON c2.CustomerID = " + externalTableAlias + ".Id ) " + baseTableAlias;
                            connector = " ON ";
                        }
                    }
                    break;

                // for supported queries
                case DBEntityMapCriteria.QueryType.ExternalOuterJoin:
                    {
                        string externalTableAlias = emc.GetExternalTableAlias(this.TablesToMap, true);
                        string baseTableAlias = emc.GetExternalTableAlias(this.TablesToMap);

                        if (externalTableAlias != null && baseTableAlias != null)
                        {
                            query += " ON c2.CustomerID = " + externalTableAlias + ".ID ) " + baseTableAlias;
                            connector = " ON ";
                        }
                    }
                    break;
            }

            // Runs for every query type, including when the connector is still null.
            emc.AppendInnerJoinClause(connector, ref query);
        }

        // doesn't know about bundles - shouldn't need to
        protected void AppendTransactionQuery(string idName, int idValue, ref string query)
        {
            if (idName != null && idName.Length > 0 && query != null)
            {
                // create an inclusion set first in case of an inner join with customer

                // Second check is that the transaction entry has not been voided, avoiding searching the transaction entry status bits. 
                query += " INNER JOIN (SELECT DISTINCT t1.CustomerID FROM dbo.[Transaction] t1 INNER JOIN " +
                    "(SELECT te.TransactionNumber FROM dbo.[TransactionEntry] te " +
                    "INNER JOIN (SELECT i.ID ItemID FROM dbo.[Item] i WHERE i." + idName + " = " + idValue.ToString() + ") i1 ON i1.ItemID = te.ItemID " +
                    "WHERE te.Quantity > 0) te1 ON t1.TransactionNumber = te1.TransactionNumber) c2 ";
            }
        }

        /// <summary>
        /// Builds the same derived table as AppendTransactionQuery, but filters
        /// TransactionEntry.ItemID on idItem directly. A null query is left as it is.
        /// </summary>
        protected void AppendItemQuery(int idItem, ref string query)
        {
            if (query != null)
            {
                // create an inclusion set first in case of an inner join with customer

                // Second check is that the transaction entry has not been voided, avoiding searching the transaction entry status bits. 
                query += " INNER JOIN (SELECT DISTINCT t1.CustomerID FROM dbo.[Transaction] t1 INNER JOIN " +
                    "(SELECT te.TransactionNumber FROM dbo.[TransactionEntry] te WHERE ((te.ItemID = " + idItem + " ) AND (te.Quantity > 0))) te1 " +
                    "ON t1.TransactionNumber = te1.TransactionNumber) c2 ";
            }
        }

        /// <summary>
        /// c2 holds the distinct PartyId values of the group's garlavex_GroupMembership rows,
        /// renamed to CustomerID so that the suffix's "c2.CustomerID" matches them.
        /// </summary>
        protected void AppendSubscriberGroupQuery(int idSubscriberGroup, ref string query)
        {
            if (query != null)
            {
                query += " INNER JOIN (SELECT DISTINCT g1.[PartyId] CustomerID FROM dbo.[garlavex_GroupMembership] g1 " +
                    "WHERE g1.GroupId = " + idSubscriberGroup.ToString() + ") c2 ";
            }
        }

        /// <summary>
        /// Same shape as the group filter, reading PartyId from garlavex_EventRSVP rows for the
        /// event.
        /// </summary>
        protected void AppendEventQuery(int idEvent, ref string query)
        {
            if (query != null)
            {
                query += " INNER JOIN (SELECT DISTINCT g1.[PartyId] CustomerID FROM dbo.[garlavex_EventRSVP] g1 " +
                    "WHERE g1.EventId = " + idEvent.ToString() + ") c2 ";
            }
        }

        /// <summary>
        /// Same shape as the group filter, reading PartyId from garlavex_ClubMembership rows for
        /// the club.
        /// </summary>
        protected void AppendClubQuery(int idClub, ref string query)
        {
            if (query != null)
            {
                query += " INNER JOIN (SELECT DISTINCT g1.[PartyId] CustomerID FROM dbo.[garlavex_ClubMembership] g1 " +
                    "WHERE g1.ClubId = " + idClub.ToString() + ") c2 ";
            }

        }

        #endregion

        #endregion

        #region ShipToCriteria
        /// <summary>
        /// Criteria that limits a search to one customer's rows in the table aliased a.
        /// </summary>
        public class ShipToCriteria : DBEntityMapCriteria
        {
            private int _customerId;

            public override void AppendSearchClause(ref string query)
            {
                if (query != null)
                {
                    // Appends AND, not WHERE, so the query built so far must already contain a
                    // WHERE. For example, customer 42 adds " AND ( a.CustomerID=42 )".
                    query += string.Format(" AND ( a.CustomerID={0} )",
                        _customerId);
                }
            }

            public ShipToCriteria(DBEntityMapper dbem, int customerId) : base(dbem)
            {
                _customerId = customerId;
            }
        }
        #endregion 
    }
}
