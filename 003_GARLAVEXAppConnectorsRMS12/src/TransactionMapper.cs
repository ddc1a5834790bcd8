/*
 * Runs raw SQL against the RMS transaction tables. It reads tender totals and item lines for one
 * transaction and lists transactions changed since a stored timestamp. It also maintains the
 * DigitalReceipt row in garlavex_entitysyncstatus, which holds the sync progress.
 */
using System;
using System.Data;
using System.Globalization;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;


namespace GARLAVEX.AppConnectors.RMS12 {
    public class TransactionMapper : DBEntityMapper, ITransactionQuery {
        public TransactionMapper()
            : base(typeof (Transaction)) {
        }

        /// <summary>
        /// Returns one row per tender, summing its amounts; two entries of 10 and 5 for one tender
        /// give a single row of 15.
        /// </summary>
        public DataSet QueryTenderEntries(string[] properties, BusinessId transactionNumber) {
            string query =
                string.Format(
                    "SELECT TenderID, SUM(te.amount) FROM tenderentry te WHERE transactionnumber = {0} GROUP BY TenderID",
                    transactionNumber.Value);
            return this.PerformQuery(query, properties);
        }

        public DataSet QueryTransactionEntries(string[] properties, BusinessId transactionNumber) {
            string query =
                string.Format(
                    "SELECT ItemID, Quantity, Price, FullPrice FROM transactionentry where TransactionNumber = {0}",
                    transactionNumber.Value);
            return this.PerformQuery(query, properties);
        }

        /// <summary>
        /// Returns every transaction whose DBTimeStamp is newer than the stored LastTimeStamp, or
        /// all of them when the DigitalReceipt row or its stamp is missing.
        /// </summary>
        public DataSet NewTransactions(string[] properties) {
            string query =
                @"declare @stamp timestamp
select @stamp=LastTimeStamp from garlavex_entitysyncstatus where name='DigitalReceipt'
select transactionnumber from [transaction] where DBTimeStamp > @stamp or @stamp is null";
            return this.PerformQuery(query, properties);
        }

        /// <summary>
        /// The first call only creates the DigitalReceipt row; later calls write the current local
        /// time to LocalLastExport in the invariant sortable format.
        /// </summary>
        public void UpdateTransactionDate() {
            string query = string.Format(
                        @"declare @count int
select @count=count(*) from garlavex_entitysyncstatus where name='DigitalReceipt'
if @count = 0
begin
insert garlavex_entitysyncstatus (Name) values ('DigitalReceipt')
end
else
begin
update garlavex_entitysyncstatus set LocalLastExport='{0}' where Name='DigitalReceipt'
end", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            this.PerformNonQuery(query);
        }
    }
}
