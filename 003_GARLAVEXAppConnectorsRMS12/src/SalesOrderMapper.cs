/*
 * Maps SalesOrder entities to RMS orders and answers order queries. ProcessWebOrders works through
 * the RMS session API: it connects with the configured database settings and this machine's
 * register number, selects the web work orders to post, recalls each one as a transaction and
 * posts it with the web tender. The other queries go through Search with OpenOrdersCriteria, which
 * adds a work-order type filter, or through raw SQL for shipped orders. The DataSet overloads wrap
 * the list versions.
 */
using System;
using System.Collections;
using System.Data;
using ADODB;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.DB;
using Microsoft.Win32;
using EVTRMSWrapper;
using Recordset = ADODB.Recordset;

namespace GARLAVEX.AppConnectors.RMS12 {
    public class SalesOrderMapper : DBEntityMapper, IOrderQuery {
        /// <summary>
        /// Order type value that OpenOrdersCriteria appends as the a.Type filter.
        /// </summary>
        private const int WorkOrderType = 2;
        /// <summary>
        /// Sales channel value used in the shipped-orders query.
        /// </summary>
        private const int WebStoreSalesChannel = 1;
        private const int ClosedOrderStatus = 5;

        public SalesOrderMapper() : base(typeof(SalesOrder)) {
        }

        /// <summary>
        /// Throws unless the RMS call succeeded. The message reports the session's current status
        /// category and code, and the exception type is the one ProcessWebOrders catches per order.
        /// </summary>
        private void StatCheck(StatusCategoryEnum status, SessionClassClass session) {
            if (status != StatusCategoryEnum.StatusSuccess)
                throw new VSFApplicationException(
                    string.Format("RMS Error setting quantity on order.  RMSStatusCategory={0},RMSStatusCode={1}.", 
                        Enum.GetName(typeof (StatusCategoryEnum), session.Status.Category),
                        Enum.GetName(typeof (StatusCodeEnum), session.Status.Code)));
        }

        /// <summary>
        /// Posts every open paid work order that came from the web store channel: ordered
        /// quantities become purchased quantities and the full amount due goes to the configured
        /// web tender. A failure on one order is logged and the loop moves on.
        /// </summary>
        public void ProcessWebOrders() {
            // Get the registry
            RegistryKey regKey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\Retail Management System\Store Operations\POSUser\Register");
            if (regKey == null)
                throw new VSFApplicationException("Missing RMS 'Register' key in registry.  Please verify that RMS is correctly on this machine.");
            // The register number is stored as a string value; Int32.Parse throws if it is missing
            // or not numeric, before any connection is opened.
            int regNum = Int32.Parse((string)regKey.GetValue("Number"));

            SessionClassClass session = new SessionClassClass();

            ConnectionInfoClass connInfo = new ConnectionInfoClass();
            connInfo.ApplicationMode = applicationModeEnum.applicationModeRMS;
            connInfo.ConnectTimeout = "15";
            connInfo.DataSource = GlobalRegistry.MachineConfig.DatabaseConfig.Server;
            connInfo.InitialCatalog = GlobalRegistry.MachineConfig.DatabaseConfig.Database;
            connInfo.Password = GlobalRegistry.MachineConfig.DatabaseConfig.Password;
            connInfo.UserID = GlobalRegistry.MachineConfig.DatabaseConfig.Username;
            connInfo.RegisterNumber = regNum;
            connInfo.Provider = "SQLOLEDB";
            bool connectionExists = false;
            // The session is connected and then built for this register before the recordset is
            // opened and orders are recalled.
            session.Database.OpenConnection(connInfo, ref connectionExists);

            SessionType sessType = new SessionType();
            StatCheck(session.Build(regNum, ref sessType), session);

            // Selects work orders with Closed = 0 whose GARLAVEX record has the web store channel
            // and Approved payment, joined on the RMS order id.
            string sql =
                string.Format("select Id from [Order] a join [garlavex_SalesOrder] b on a.ID = b.RMSId " +
                              "Where a.Type = {0} And a.Closed = 0 and b.SalesChannel = '{1}' and b.PaymentStatus = {2}",
                              (int) OrderType.WorkOrder, (int) SalesChannel.WebStore, (int) PaymentStatus.Approved);

            Recordset rs = (Recordset) session.Database.OpenRecordset(sql, true);
            while (!rs.EOF) {
                // Name passed as the source when a failure is logged.
                string webConnector = "RMS12AppConnector";
                try {
                    // Load transaction by work order id
                    int RMSId = (int) rs.Fields["Id"].Value;
                    // Recalls the work order into session.Transaction, which the next line reads;
                    // a failed recall throws and the order is skipped.
                    StatCheck(session.RecallTransaction(recallEnum.recallWorkorderCode, ref RMSId), session);
                    EVTRMSWrapper.Transaction trans = (EVTRMSWrapper.Transaction) session.Transaction;

                    foreach (EVTRMSWrapper.TransactionEntry entry in
                             trans.Entries) {
                        // Determine amount ordered.
                        double orderedQty = entry.QuantityOnOrder;

                        // Each entry moves its ordered quantity to purchased, e.g. 3 on order
                        // becomes 0 on order and 3 purchased.
                        StatCheck(entry.SetQuantityOnOrder(0), session);
                        StatCheck(entry.SetQuantityPurchased(orderedQty), session);
                    }
                    {
                        EVTRMSWrapper.Tender tnd = null;
                        // There is no break, so if several tenders share the configured
                        // description, the last one is used.
                        foreach (EVTRMSWrapper.Tender tmpTnd in trans.Tenders) {
                            if (tmpTnd.Descriptor.Description == TenderConfig.WebTender)
                                tnd = tmpTnd;
                        }
                        if (tnd == null)
                            throw new VSFApplicationException(string.Format("Configuration Error.  Missing RMS '{0}' tender type.",TenderConfig.WebTender));

                        // The tender is credited with the whole amount due before posting.
                        tnd.AmountIn = trans.get_TotalDue();
                        int RefNum = 0;

                        bool bPrintReceipt = false;
                        object dum = System.Type.Missing;
                        // Posting prints no receipt and passes Type.Missing for the optional
                        // argument.
                        StatCheck(trans.Post(ref RefNum, ref dum, ref bPrintReceipt), session);
                    }
                }
                catch (VSFApplicationException e) {
                    // Only VSFApplicationException is caught, including those thrown by StatCheck;
                    // any other exception leaves the loop.
                    Logger.LogError(Logger.Logs.RMS, "ProcessWebOrders", webConnector, null, e);
                }

                // The cursor advances after both a successful post and a logged failure.
                rs.MoveNext();
            }
            rs.Close();
        }

        /// <summary>
        /// Returns every order matching OpenOrdersCriteria, i.e. with the work-order type, passing
        /// orderProperty on to the base criteria.
        /// </summary>
        public ArrayList GetAllWorkOrders(string orderProperty) {
            OpenOrdersCriteria criteria = new OpenOrdersCriteria(this, orderProperty);
            ArrayList orders = this.Search(criteria);
            return orders;
        }

        public DataSet GetAllWorkOrders(string[] properties, Type[] colTypes, string orderProperty) {
            ArrayList orders = GetAllWorkOrders(orderProperty);
            return EntitySupport.EntitiesToDataSet(orders, properties, colTypes);
        }

        /// <summary>
        /// Searches work orders whose SalesChannel field equals the channel's integer value, then
        /// drops Closed and NotProcessed orders and null entries; a null search result gives an
        /// empty list.
        /// </summary>
        public ArrayList QueryWorkOrdersByChannel(SalesChannel channel, string orderProperty) {
            OpenOrdersCriteria criteria = new OpenOrdersCriteria(this, channel, orderProperty);
            ArrayList orders = this.Search(criteria);

            ArrayList results = new ArrayList();
            if (orders != null) {
                foreach (SalesOrder order in orders) {
                    // NotProcessed and Closed orders are left out, so only orders still in
                    // progress reach the caller.
                    if (order != null
                        && order.Status != OrderStatus.Closed && order.Status != OrderStatus.NotProcessed)
                        results.Add(order);
                }
            }
            return results;
        }

        public DataSet QueryWorkOrdersByChannel(SalesChannel channel, string[] properties, Type[] colTypes, string orderProperty) {
            ArrayList orders = QueryWorkOrdersByChannel(channel, orderProperty);
            return EntitySupport.EntitiesToDataSet(orders, properties, colTypes);
        }

        /// <summary>
        /// Each row pairs an order id with a non-empty tracking number, for web store orders whose
        /// ShipStatus equals the shipped variable; the column aliases match the property names
        /// passed to PerformQuery.
        /// </summary>
        public DataSet GetNewShippedWorkOrders() {
            int shipped = 0;
            int website = WebStoreSalesChannel;
            string[] properties = {"OrderId", "ShipTrackingNumber"};
            string sql =
                string.Format(
                    "select a.OrderID as OrderId, b.TrackingNumber as ShipTrackingNumber " +
                    "from OrderHistory a, Shipping b, garlavex_SalesOrder c " +
                    "where a.ID = b.OrderHistoryId AND a.OrderID = c.RMSId AND c.ShipStatus = {0} AND c.SalesChannel = {1} " +
                    "AND b.TrackingNumber <> ''", shipped.ToString(), website.ToString());
            return PerformQuery(sql, properties);
        }

        #region Nested OpenOrdersCriteria class

        /// <summary>
        /// Adds the work-order type condition after the clause the base criteria builds; a null
        /// query is left as it is.
        /// </summary>
        protected class OpenOrdersCriteria : DBEntityMapCriteria {
            public override void AppendSearchClause(ref string query) {
                if (query != null) {
                    query += string.Format(" AND a.Type={0}", WorkOrderType);
                }
            }

            /// <summary>
            /// Passes no field filter, only the order property.
            /// </summary>
            public OpenOrdersCriteria(DBEntityMapper dbem, string orderProperty)
                : base(dbem, null, null, orderProperty) {
            }

            /// <summary>
            /// Filters on the SalesChannel field using the enum's integer value.
            /// </summary>
            public OpenOrdersCriteria(DBEntityMapper dbem, SalesChannel channel, string orderProperty)
                : base(dbem, "SalesChannel", (int) channel, orderProperty) {
            }
        }

        #endregion
    }
}
