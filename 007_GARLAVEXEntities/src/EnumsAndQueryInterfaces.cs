/*
 * Declares the enumerations and query contracts shared by the entity layer. The enumerations fix
 * value sets for order, payment, shipping, pricing and channel states. The interfaces declare
 * methods that fetch customer, transaction, batch, order, inventory and product data. Most query
 * methods take a string[] of property names and return a DataSet, while single-record lookups
 * return a Platform Entity and list lookups an ArrayList. The file holds no state or logic, so
 * callers depend only on these signatures and on the numeric values the enums fix.
 */
namespace GARLAVEX.Entities
{
    using GARLAVEX.Platform;
    using GARLAVEX.Platform.Data;
    using GARLAVEX.Platform.BusinessTypes;
    using System.Data;
    using System.Collections;

    /// <summary>
    /// Members number from 0 in order, so Id is 0, LookupCode is 7 and TransactionIdPerStore is 13;
    /// inserting a member in the middle renumbers every later one.
    /// </summary>
    public enum Properties
    {
        Id, GarlavexId, Updated, Name, FirstName, LastName, EMail, LookupCode, Base, Quantity, Description, PosAcctId, BatchId, TransactionIdPerStore }
    /// <summary>
    /// Discount is pinned to 4 and no member has value 0, so default(ReasonCodeType) is an unnamed
    /// value and Enum.IsDefined returns false for it.
    /// </summary>
    public enum ReasonCodeType
    {
        Discount=4}
    /// <summary>
    /// Numbered from 0 (RetailStore 0, WebStore 1 through Other 5), unlike OrderChannel, which
    /// starts at 1 with WebStore; an integer cast between the two keeps only WebStore's meaning,
    /// since 2 is Phone here but RetailStore there.
    /// </summary>
    public enum SalesChannel
    {
        RetailStore, WebStore, Phone, Kiosk, Club, Other}
    public enum TimeFrameType
    {
        TimeFrame, Forever}
    public enum ZoneType
    {
        DefaultZone, ZoneByZip, ZoneByState}
    /// <summary>
    /// The explicit values leave gaps at 0, 1, 3 and 4, so an unassigned OrderStatus field holds 0,
    /// which matches none of these names.
    /// </summary>
    public enum OrderStatus
    {
        Open=2, Closed=5, Canceled=6, NotProcessed=7}
    public enum OrderType
    {
        SalesOrder, PurchaseOrder, WorkOrder, Other}
    public enum PurchaseOrderType
    {
        Order}
    /// <summary>
    /// Starts at 1, giving WebStore 1, RetailStore 2 through Other 6, so default(OrderChannel) is
    /// 0, a value with no name.
    /// </summary>
    public enum OrderChannel
    {
        WebStore=1, RetailStore, Phone, Kiosk, Club, Other}
    public enum ShipStatus
    {
        Open, Shipped, PickedUp}
    public enum PaymentStatus
    {
        Open, Pending, Approved, Canceled, Closed}
    public enum SignupSource
    {
        POS, Console, WebSite, Kiosk, Handheld, Other}
    /// <summary>
    /// Values run Base 0, MSRP 1, Level1 2, Level2 3, Level3 4, All 5.
    /// </summary>
    public enum PriceLevel
    {
        Base, MSRP, Level1, Level2, Level3, All}
    /// <summary>
    /// BasePrice is 1, then PriceLevel1 2, PriceLevel2 3, PriceLevel3 4; these line up numerically
    /// with PriceLevel.Level1 to Level3, but BasePrice (1) equals PriceLevel.MSRP rather than
    /// PriceLevel.Base (0), so an integer cast does not carry the base price across.
    /// </summary>
    public enum OrderLinePriceSource
    {
        BasePrice=1, PriceLevel1, PriceLevel2, PriceLevel3}
    public enum ProductStatus
    {
        Active, Inactive}
    /// <summary> ICustomerRuleQuery Interface </summary>
    public interface ICustomerRuleQuery
    {
        DataSet GetActiveBalances(int customerId, string[] properties);
    }
    /// <summary> ITransactionBatchQuery Interface </summary>
    public interface ITransactionBatchQuery
    {
        /// <summary>
        /// The other batch queries are keyed by a BusinessId batch number, and all of them except
        /// the two totals queries also take an int detailLevel.
        /// </summary>
        DataSet QueryClosedBatches(string[] properties);
        DataSet QuerySalesData(string[] properties, BusinessId batchNumber, int detailLevel);
            /// <summary>
            /// Unlike QuerySalesData it takes no detailLevel; QueryTotalTaxData has the same shape.
            /// </summary>
            DataSet QueryTotalSalesData(string[] properties, BusinessId batchNumber);
            DataSet QueryCOGSData(string[] properties, BusinessId batchNumber, int detailLevel);
        DataSet QueryTaxData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryTotalTaxData(string[] properties, BusinessId batchNumber);
            DataSet QueryTenderData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryTenderRoundingData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryTenderPaidData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryDebitSurchargeData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryCashBackSurchargeData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryOverShortData(string[] properties, BusinessId batchNumber, int detailLevel);
        DataSet QueryShippingIncomeData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryLayawayData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryCustomerDepositData(string[] properties, BusinessId batchNumber, int detailLevel);
            DataSet QueryCommissionData(string[] properties, BusinessId batchNumber, int detailLevel);
        DataSet QueryCustomerAccountData(string[] properties, BusinessId batchNumber, int detailLevel);
    }
    /// <summary> ITransactionQuery Interface </summary>
    public interface ITransactionQuery
    {
        DataSet QueryTenderEntries(string[] properties, BusinessId transactionNumber);
            DataSet QueryTransactionEntries(string[] properties, BusinessId transactionNumber);
            DataSet NewTransactions(string[] properties);
            void UpdateTransactionDate();
    }
    /// <summary> ICustomerQuery Interface </summary>
    public interface ICustomerQuery
    {
        DataSet QueryAllCustomers(string[] properties);
        DataSet QueryCustomerSuppliers(int idSupplier, string[] properties);
        DataSet QueryCustomerDepartments(int idDepartment, string[] properties);
        DataSet QueryCustomerCategories(int idCategory, string[] properties);
        DataSet QueryCustomerItems(int idItem, string[] properties);
        DataSet QueryCustomerSubscriberGroups(int idSubscriberGroup, string[] properties);
        DataSet QueryCustomerEvents(int idEvent, string[] properties);
        DataSet QueryCustomerClubs(int idClub, string[] properties);
        DataSet QueryWithinXOfDiscount(float x, string[] properties);
        bool IsCustomerClubMember(int customerId);
        BusinessString GetNextAccountNumber();
    }
    /// <summary> ITenderAccountMapQuery Interface </summary>
    public interface ITenderAccountMapQuery
    {
        /// <summary>
        /// Takes the same two BusinessId parameters as ITaxAccountMapQuery.GetAccountMap but
        /// returns a different type, so one class implementing both interfaces must implement at
        /// least one of them explicitly.
        /// </summary>
        TenderAccountMap GetAccountMap(BusinessId posAcctId, BusinessId tenderId);
    }
    /// <summary> ITaxAccountMapQuery Interface </summary>
    public interface ITaxAccountMapQuery
    {
        TaxAccountMap GetAccountMap(BusinessId posAcctId, BusinessId taxId);
    }
    /// <summary> IItemAccountMapQuery Interface </summary>
    public interface IItemAccountMapQuery
    {
        /// <summary>
        /// Item mapping is keyed by department, category and item ids together with the POS account
        /// id, where the tender and tax maps use a single second key.
        /// </summary>
        ItemAccountMap GetAccountMap(BusinessId posAcctId, BusinessId departmentId, BusinessId categoryId, BusinessId itemId);
    }
    /// <summary> ILocationQuery Interface </summary>
    public interface ILocationQuery
    {
        ArrayList QueryShipToLocations(int customerId);
    }
    /// <summary> IOrderQuery Interface </summary>
    public interface IOrderQuery
    {
        ArrayList GetAllWorkOrders(string orderProperty);
        /// <summary>
        /// C# cannot overload on return type alone, so the ArrayList and DataSet forms of
        /// GetAllWorkOrders and QueryWorkOrdersByChannel differ by the extra properties and
        /// colTypes arrays; both forms take orderProperty.
        /// </summary>
        DataSet GetAllWorkOrders(string[] properties, System.Type[] colTypes, string orderProperty);
            /// <summary>
            /// Filters by SalesChannel, whose values start at 0, not by OrderChannel.
            /// </summary>
            ArrayList QueryWorkOrdersByChannel(SalesChannel channel, string orderProperty);
            DataSet QueryWorkOrdersByChannel(SalesChannel channel, string[] properties, System.Type[] colTypes, string orderProperty);
            DataSet GetNewShippedWorkOrders();
        void ProcessWebOrders();
    }
    /// <summary> IDiscountRuleQuery Interface </summary>
    public interface IDiscountRuleQuery
    {
        DataSet GetDiscountRuleProducts(int ruleId, string[] properties, string orderbyProp);
        ArrayList GetGlobalDiscounts();
    }
    /// <summary> IClubQuery Interface </summary>
    public interface IClubQuery
    {
        int GetMembershipCount(int idClub);
    }
    /// <summary> IMembershipQuery Interface </summary>
    public interface IMembershipQuery
    {
        /// <summary>
        /// global:: makes the name resolve from the root namespace, so Platform.Entity cannot be
        /// captured by a similarly named type or namespace nested under GARLAVEX.Entities.
        /// </summary>
        global::GARLAVEX.Platform.Entity GetCustomerMembership(int clubId, int partyId);
        DataSet GetMembershipList(int clubId, string[] properties, string orderProperty);
    }
    /// <summary> IProductAliasQuery Interface </summary>
    public interface IProductAliasQuery
    {
        global::GARLAVEX.Platform.Entity QueryProductAliasByAlias(BusinessString LookupCode);
    }
    /// <summary> IProductSupplierQuery Interface </summary>
    public interface IProductSupplierQuery
    {
        global::GARLAVEX.Platform.Entity QueryProductSupplierByProductId(BusinessId SupplierId, BusinessId ProductId);
            global::GARLAVEX.Platform.Entity QueryProductSupplierByLookup(BusinessId SupplierId, BusinessString LookupCode);
    }
    /// <summary> ITransactionEntryQuery Interface </summary>
    public interface ITransactionEntryQuery
    {
        /// <summary>
        /// Declares the same four members as IPhysicalInventoryEntryQuery, so one set of public
        /// methods in a class satisfies both interfaces; the paged DataSet form and the unpaged
        /// ArrayList form differ by the properties, pageNum and pageSize arguments.
        /// </summary>
        DataSet QueryEntriesForPhysicalInventoryId(BusinessId id, string[] properties, int pageNum, int pageSize);
        ArrayList QueryEntriesForPhysicalInventoryId(BusinessId id);
        global::GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode);
            global::GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromAlias(BusinessId id, BusinessString alias);
    }
    /// <summary> IPhysicalInventoryEntryQuery Interface </summary>
    public interface IPhysicalInventoryEntryQuery
    {
        DataSet QueryEntriesForPhysicalInventoryId(BusinessId id, string[] properties, int pageNum, int pageSize);
        ArrayList QueryEntriesForPhysicalInventoryId(BusinessId id);
        global::GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromLookupCode(BusinessId id, BusinessString lookupCode);
            global::GARLAVEX.Platform.Entity QueryPhysicalInventoryEntryFromAlias(BusinessId id, BusinessString alias);
    }
    /// <summary> IPhysicalInventoryQuery Interface </summary>
    public interface IPhysicalInventoryQuery
    {
        /// <summary>
        /// Both physical inventory queries page their results through pageNum and pageSize, as the
        /// paged entry query does.
        /// </summary>
        DataSet QueryAllPhysicalInventories(string[] properties, int pageNum, int pageSize);
        DataSet QueryOpenPhysicalInventories(string[] properties, int pageNum, int pageSize);
    }
    /// <summary> IPurchaseOrderLineQuery Interface </summary>
    public interface IPurchaseOrderLineQuery
    {
        DataSet QueryLinesForPurchaseOrderId(BusinessId id, string[] properties);
        /// <summary>
        /// As with the entry queries, this ArrayList overload drops the properties array, which
        /// keeps its parameter list distinct from the DataSet form.
        /// </summary>
        ArrayList QueryLinesForPurchaseOrderId(BusinessId id);
        global::GARLAVEX.Platform.Entity QueryPurchaseOrderLineFromItemId(BusinessId id, BusinessId ItemId);
            global::GARLAVEX.Platform.Entity QueryPurchaseOrderLineFromLookupCode(BusinessId id, BusinessString lookupCode);
    }
    /// <summary> IPurchaseOrderQuery Interface </summary>
    public interface IPurchaseOrderQuery
    {
        DataSet QueryOpenPurchaseOrders(string[] properties);
        /// <summary>
        /// Only the closed-order query takes a sort string; QueryPurchaseOrderData adds a
        /// detailLevel like the batch queries.
        /// </summary>
        DataSet QueryClosedPurchaseOrders(string[] properties, string order);
        DataSet QueryPurchaseOrderData(string[] properties, BusinessId purchaseOrderId , int detailLevel);
    }
    /// <summary> ISalesTransactionQuery Interface </summary>
    public interface ISalesTransactionQuery
    {
    }
    /// <summary> ILoyaltyDiscountQuery Interface </summary>
    public interface ILoyaltyDiscountQuery
    {
    }
    /// <summary> IProductQuery Interface </summary>
    public interface IProductQuery
    {
        DataSet QueryAllProducts(string[] properties);
        /// <summary>
        /// Shares its name with the next method and is told apart by the properties array: with it
        /// the product comes back as a DataSet, without it as a single Entity.
        /// </summary>
        DataSet QueryProductByLookupCode(string lookupCode, string[] properties);
        global::GARLAVEX.Platform.Entity QueryProductByLookupCode(string lookupCode);
    }
}
