/*
 * Reads one batch's totals from RMS tables as DataSets shaped by the caller's property list. The
 * totals cover sales, cost, tax, tenders, surcharges, over/short, shipping and Batch-table
 * balances, and a separate search lists closed batches. Aggregate queries insert the same optional
 * columns into both SELECT and GROUP BY, so the selected columns always match the grouping. A
 * detailLevel of 1 or more adds a department, tax id or tender id breakdown, and 2 or more also
 * adds category where supported. Values below 1 give one row per batch.
 */
using System;

using System.Data;

using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.AppConnectors.RMS12
{
    /// <summary>
    /// Custom mapper for a TransactionBatch entity to and from an RMS 12 database
    /// </summary>
    public class TransactionBatchMapper : DBEntityMapper, ITransactionBatchQuery
    {
        #region constructors

        public TransactionBatchMapper()
            : base(typeof(TransactionBatch))
        {
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Queries all closed batches.
        /// </summary>
        /// <returns>
        /// Returns a dataset with all closed batches that exist.
        /// </returns>
        /// <param name="properties">
        /// The properties
        /// </param>
        public DataSet QueryClosedBatches(string[] properties)
        {
            // The criteria's search clause adds the closed-status test to the base GetDataSet
            // query.
            ClosedBatchSearchCriteria dbemc =
                new ClosedBatchSearchCriteria(this);

            return GetDataSet(properties, dbemc);
        }

        /// <summary>
        /// FullPrice sums fullprice*quantity and Price sums price*quantity over all entries of the
        /// batch's transactions. For example, two units at full price 15.99 and net 14.99 give
        /// FullPrice 31.98 and Price 29.98. At detailLevel 2, {0}{1} become ", i.departmentId,
        /// i.categoryId", giving one row per department and category. Level 1 gives one row per
        /// department, and 0 gives a single row.
        /// </summary>
        public DataSet QuerySalesData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            // Subtotal and Tax are not charged for items like coupons, but Ext. Price is calculated as quantity * price (minus discounts)
            // Thus,
            // (sum(te.price*te.quantity) - sum(te.tax) - sum(te.subtotal)) = 0 on items with no cost
            // This is a bit of an assumption to make especially given our limited knowledge of transaction scenarios
            // But he following seems to make sense related to the meaning of fields on TransactionEntry
            // te.Price         = net price of a product - to that item
            // te.FullPrice     = original price of a product - to that item
            // te.ExtendedPrice = Total amount of a product for the ENTIRE transaction (including commission and other factors)
            //   IE: 2 X $15.99 = te.Quantity(2) * te.Price(15.99) = te.ExtendedPrice(31.98) if no discounts and no relationship with te.Subtotal aka "Sales Amount"!
            string queryString = String.Format(
                "SELECT " +
                "sum(te.fullprice * te.quantity) as FullPrice, " +
                "sum(te.price*te.Quantity) as Price" +
                "{0}{1} " +

                "FROM [Transaction] t " +

                "JOIN TransactionEntry te " +
                "ON t.TransactionNumber = te.TransactionNumber " +

                "JOIN item i " +
                "ON i.[id] = te.ItemId " +

                "WHERE t.batchnumber = {2} " +
                "group by t.batchnumber{0}{1}",

                (detailLevel >= 1 ? ", i.departmentId" : ""),
                (detailLevel >= 2 ? ", i.categoryId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Uses the same two sums as QuerySalesData, but without the item join or any breakdown.
        /// The result is one row for the batch, or none if the batch has no entries.
        /// </summary>
        public DataSet QueryTotalSalesData(string[] properties, BusinessId batchNumber)
        {
            string queryString = String.Format(
                "SELECT sum(te.fullprice * te.quantity) as FullPrice, " +
                "sum(te.price*te.Quantity) as Price " +

                "FROM [Transaction] t " +

                "JOIN TransactionEntry te " +
                "ON t.TransactionNumber = te.TransactionNumber " +

                "WHERE t.batchnumber = {0} " +
                "group by t.batchnumber",

                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Cost sums cost*quantity, with the same department and category breakdown rules as
        /// QuerySalesData.
        /// </summary>
        public DataSet QueryCOGSData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT sum(te.Cost*te.Quantity) as Cost{0}{1} " +

                "FROM [Transaction] t " +

                "JOIN TransactionEntry te " +
                "ON t.TransactionNumber = te.TransactionNumber " +

                "JOIN item i " +
                "ON i.[id] = te.ItemId " +

                "WHERE t.batchnumber = {2} " +
                "group by t.batchnumber{0}{1}",

                (detailLevel >= 1 ? ", i.departmentId" : ""),
                (detailLevel >= 2 ? ", i.categoryId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// The inner query rounds each transaction's tax per tax id to two decimals. The outer
        /// query then sums those values per batch and, from detailLevel 1, per TaxId; level 2 adds
        /// nothing more. For example, two TaxEntry lines of 0.333 for the same transaction and tax
        /// id contribute ROUND(0.666,2) = 0.67.
        /// </summary>
        public DataSet QueryTaxData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            // need to sum the tax by transaction, then sum by batch because an individual transaction
            // having the same tax rate can be represented as multiple lines in TaxEntry
            string queryString = String.Format(
                "SELECT SUM(txe.tax) as TaxAmount{0} FROM (SELECT ROUND(SUM(txe.tax),2) as Tax, t.BatchNumber as BatchNumber, txe.taxid as taxid " +
                "FROM TaxEntry txe JOIN [Transaction] t ON txe.TransactionNumber = t.TransactionNumber " +
                "WHERE batchnumber = {1} GROUP BY t.BatchNumber, txe.TransactionNumber, txe.taxid) as txe group by txe.BatchNumber{0}",
                (detailLevel >= 1 ? ", txe.[TaxId]" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Sums Transaction.SalesTax for the batch instead of TaxEntry lines, with no breakdown and
        /// no rounding step.
        /// </summary>
        public DataSet QueryTotalTaxData(string[] properties, BusinessId batchNumber)
        {
            string queryString = String.Format(
                "SELECT sum(t.SalesTax) as TaxAmount FROM [Transaction] t " +
                "WHERE t.batchnumber = {0} GROUP BY t.batchnumber",
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Sums tender amounts in the batch, keeping only entries with DropPayoutID 0 whose
        /// tender's AdditionalDetailType is not 4. From detailLevel 1, there is one row per
        /// TenderId.
        /// </summary>
        public DataSet QueryTenderData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT sum(te.amount) as TenderAmount{0} " +

                "FROM tenderentry te " +

                "JOIN tender t ON t.[ID] = te.TenderID " +

                "WHERE te.DropPayoutID = 0 " +
                "AND te.BatchNumber = {1} " +
                "AND t.AdditionalDetailType != 4 " +
                "GROUP BY te.batchNumber{0}",

                (detailLevel >= 1 ? ", te.TenderId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Sums roundingerror over every tender entry in the batch, with no drop/payout or
        /// tender-type filter.
        /// </summary>
        public DataSet QueryTenderRoundingData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT sum(te.roundingerror) as RoundingError{0} " +

                "FROM tenderentry te " +

                "WHERE te.BatchNumber = {1} " +

                "GROUP BY te.batchNumber{0}",

                (detailLevel >= 1 ? ", te.TenderId" : ""),
                batchNumber.Value);
            
            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Counts only tender entries linked to a DropPayout that has a journal row with
        /// TransactionType 12. From detailLevel 1, the sum is split per TenderId.
        /// </summary>
        public DataSet QueryTenderPaidData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT sum(te.amount) as TenderPaidOut{0} " +

                "FROM tenderentry te " +

                "JOIN [DropPayout] dp ON te.DropPayoutId = dp.[id] " +

                "INNER JOIN journal j on j.ReferenceId = dp.[id] " +

                "WHERE te.BatchNumber = {1} " +
                "AND j.TransactionType = 12 " +

                "GROUP BY te.batchNumber{0}",

                (detailLevel >= 1 ? ", te.TenderId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Sums DebitSurcharge over the batch's tender entries, split per TenderId from detailLevel
        /// 1.
        /// </summary>
        public DataSet QueryDebitSurchargeData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT SUM(te.DebitSurcharge) as Surcharge{0} " +
                "FROM TenderEntry te WHERE te.BatchNumber = {1} " +
                "GROUP BY te.BatchNumber{0}",

                (detailLevel >= 1 ? ", te.TenderId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Sums CashBackSurcharge in the same way as the debit surcharge query.
        /// </summary>
        public DataSet QueryCashBackSurchargeData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT SUM(te.CashBackSurcharge) as CashBack{0} " +
                "FROM TenderEntry te WHERE te.BatchNumber = {1} " +
                "GROUP BY te.BatchNumber{0}",

                (detailLevel >= 1 ? ", te.TenderId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Each TenderTotals row contributes close minus (open + shift). For example, open 100,
        /// shift 250 and close 345 give -5. The column names are bracketed because OPEN and CLOSE
        /// are T-SQL keywords.
        /// </summary>
        public DataSet QueryOverShortData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT SUM(tt.[close] - (tt.[open] + tt.[shift])) as OverShort{0} " +

                "FROM TenderTotals tt " +

                "WHERE tt.BatchNumber = {1} " +

                "GROUP BY tt.BatchNumber{0}",

                (detailLevel >= 1 ? ", tt.TenderId" : ""),
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Always one row per batch with no breakdown, summing Shipping.charge over the batch's
        /// transactions.
        /// </summary>
        public DataSet QueryShippingIncomeData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            // charge as reflected in the shipping record itself
            string queryString = String.Format(
                "SELECT sum(s.charge) as ShippingIncome " +

                "FROM [Shipping] s " +

                "JOIN [Transaction] t " +
                "ON t.TransactionNumber = s.TransactionNumber " +

                "WHERE t.batchnumber = {0} " +

                "group by t.batchnumber",

                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Reads a single Batch row. For example, LayAwayPaid 200 and LayAwayClosed 150 give
        /// Layaway 50.
        /// </summary>
        public DataSet QueryLayawayData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT LayAwayPaid - LayAwayClosed as Layaway " +
                "FROM [Batch] WHERE batchnumber = {0}",
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Reads a single Batch row as CustomerDepositMade minus CustomerDepositRedeemed.
        /// </summary>
        public DataSet QueryCustomerDepositData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT CustomerDepositMade - CustomerDepositRedeemed as CustomerDeposit " +
                "FROM [Batch] WHERE batchnumber = {0}",
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Returns Batch.Commission exactly as stored for the batch.
        /// </summary>
        public DataSet QueryCommissionData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            // theoretically could also get this from Transaction.SalesCommission, but that mixes together commission with
            // shipping and additional charges, which we don't want
            string queryString = String.Format(
                "SELECT Commission FROM [Batch] WHERE batchnumber = {0}",
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        /// <summary>
        /// Reads a single Batch row as PaidOnAccount minus PaidToAccount.
        /// </summary>
        public DataSet QueryCustomerAccountData(string[] properties, BusinessId batchNumber, int detailLevel)
        {
            string queryString = String.Format(
                "SELECT PaidOnAccount - PaidToAccount as CustomerAccount FROM [Batch] WHERE batchnumber = {0}",
                batchNumber.Value);

            return PerformQuery(queryString, properties);
        }

        #endregion

        #region Supporting Class ClosedBatchSearchCriteria

        /// <summary>
        /// Criteria visible only to this mapper and its subclasses, used by QueryClosedBatches.
        /// </summary>
        protected class ClosedBatchSearchCriteria : DBEntityMapCriteria
        {
            #region constructors

            public ClosedBatchSearchCriteria(DBEntityMapper dbem)
                : base(dbem)
            {

            }

            #endregion

            #region helper methods

            #region DBEntityMapCriteria methods

            public override void AppendSearchClause(ref string query)
            {
                // Appends AND, so the base query must already contain a WHERE. Only odd Status
                // values pass; for example, 1 and 3 are kept while 0 and 2 are dropped. A null
                // query is left null.
                if (query != null)
                {
                    // check to see if batch is closed
                    query += " AND (a.Status % 2 = 1)";
                }
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
