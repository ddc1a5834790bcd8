-- The store database seed: the host's data, not the project's.
-- A made-up small store for the stand-in of the store database (the point-of-sale host's own
-- SQL Server database, which the store database connector reads and writes). Nothing here belongs
-- to the project: the project's own garlavex_* tables and procedures are created by the
-- connector's installer from its table and procedure XML.
--
-- Plain T-SQL: CREATE TABLE [dbo].[X] (...) and INSERT ... VALUES, statements ended with ';'.
-- Identity columns are left out of the INSERTs, so rows get ids 1, 2, 3... in the order written.
-- Dates are written 'YYYY-MM-DD hh:mm:ss' (read as year-month-day under the default us_english).
--
-- Figures to check against (2 closed batches, 1 open):
--   Batch 1 (closed): transactions 1, 2. Sales at full price 45.00, at sold price 44.00
--     (discount 1.00), cost 21.30; dept 1 price 5.00 / dept 2 price 39.00; tax 2.34
--     (tax 1: 1.95, tax 2: 0.39); tenders cash 28.50 + credit card 17.84 = 46.34 = 44.00 + 2.34;
--     over/short 0.00.
--   Batch 2 (closed): transactions 3, 4 (4 is a return). Full price 31.50, sold price 31.50,
--     cost 15.20; tax 1.50 (tax 1: 1.25, tax 2: 0.25); tenders cash 19.00 + check 14.00 = 33.00;
--     one cash payout of 5.00 (drop/payout 1, journal type 12); over/short -1.00 (cash short);
--     layaway paid 10.00, closed 4.00 (net 6.00).
--   Batch 3 (open): transaction 5.
--   Purchase order 1 (PO-1001, closed, supplier 3): received 5 x 12.00 + 3 x 7.00 = 81.00
--     (dept 2, category 3). Purchase order 2 (PO-1002, open, supplier 1): nothing received.
-- Batch Status: odd = closed. Tender.AdditionalDetailType 4 would leave a tender out of the
-- batch tender totals; none here has it.

CREATE TABLE [dbo].[Department] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(30) NULL,
    [Code] nvarchar(17) NULL
);

CREATE TABLE [dbo].[Category] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [DepartmentID] int NOT NULL DEFAULT (0),
    [Name] nvarchar(30) NULL,
    [Code] nvarchar(17) NULL
);

CREATE TABLE [dbo].[Supplier] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [SupplierName] nvarchar(30) NULL,
    [ContactName] nvarchar(30) NULL,
    [Address1] nvarchar(30) NULL,
    [Address2] nvarchar(30) NULL,
    [City] nvarchar(30) NULL,
    [State] nvarchar(20) NULL,
    [Zip] nvarchar(15) NULL,
    [Country] nvarchar(20) NULL,
    [PhoneNumber] nvarchar(30) NULL,
    [FaxNumber] nvarchar(30) NULL,
    [EmailAddress] nvarchar(255) NULL,
    [TaxNumber] nvarchar(20) NULL,
    [Code] nvarchar(17) NULL
);

CREATE TABLE [dbo].[Item] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ItemLookupCode] nvarchar(25) NULL,
    [Description] nvarchar(30) NULL,
    [ExtendedDescription] nvarchar(255) NULL,
    [DepartmentID] int NOT NULL DEFAULT (0),
    [CategoryID] int NOT NULL DEFAULT (0),
    [SupplierID] int NOT NULL DEFAULT (0),
    [Price] money NOT NULL DEFAULT (0),
    [Cost] money NOT NULL DEFAULT (0),
    [Quantity] float NOT NULL DEFAULT (0),
    [TaxID] int NOT NULL DEFAULT (0),
    [Inactive] bit NOT NULL DEFAULT (0),
    [WebItem] bit NOT NULL DEFAULT (0),
    [NotDiscountable] bit NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[Alias] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ItemID] int NOT NULL DEFAULT (0),
    [Alias] nvarchar(25) NULL
);

CREATE TABLE [dbo].[SupplierList] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ItemID] int NOT NULL DEFAULT (0),
    [SupplierID] int NOT NULL DEFAULT (0),
    [Cost] money NOT NULL DEFAULT (0),
    [ReorderNumber] nvarchar(25) NULL,
    [MasterPackQuantity] int NOT NULL DEFAULT (0),
    [MinimumOrder] float NOT NULL DEFAULT (0),
    [TaxRate] float NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[Tender] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Description] nvarchar(25) NULL,
    [Code] nvarchar(17) NULL,
    [AdditionalDetailType] int NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[Tax] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Description] nvarchar(20) NULL,
    [Code] nvarchar(17) NULL,
    [Percentage] float NOT NULL DEFAULT (0),
    [FixedAmount] money NOT NULL DEFAULT (0),
    [ItemMinimum] money NOT NULL DEFAULT (0),
    [ItemMaximum] money NOT NULL DEFAULT (0),
    [IncludePreviousTax] bit NOT NULL DEFAULT (0),
    [ApplyOverMinimum] bit NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[ItemTax] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Description] nvarchar(20) NULL,
    [TaxID01] int NOT NULL DEFAULT (0),
    [TaxID02] int NOT NULL DEFAULT (0),
    [TaxID03] int NOT NULL DEFAULT (0),
    [TaxID04] int NOT NULL DEFAULT (0),
    [TaxID05] int NOT NULL DEFAULT (0),
    [TaxID06] int NOT NULL DEFAULT (0),
    [TaxID07] int NOT NULL DEFAULT (0),
    [TaxID08] int NOT NULL DEFAULT (0),
    [TaxID09] int NOT NULL DEFAULT (0),
    [TaxID10] int NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[Batch] (
    [BatchNumber] int IDENTITY(1,1) NOT NULL,
    [StoreID] int NOT NULL DEFAULT (0),
    [RegisterID] int NOT NULL DEFAULT (0),
    [Status] int NOT NULL DEFAULT (0),
    [OpeningTime] datetime NULL,
    [ClosingTime] datetime NULL,
    [OpeningTotal] money NOT NULL DEFAULT (0),
    [ClosingTotal] money NOT NULL DEFAULT (0),
    [Sales] money NOT NULL DEFAULT (0),
    [Tax] money NOT NULL DEFAULT (0),
    [Discounts] money NOT NULL DEFAULT (0),
    [Returns] money NOT NULL DEFAULT (0),
    [Shipping] money NOT NULL DEFAULT (0),
    [CustomerDepositMade] money NOT NULL DEFAULT (0),
    [CustomerDepositRedeemed] money NOT NULL DEFAULT (0),
    [PaidOnAccount] money NOT NULL DEFAULT (0),
    [PaidToAccount] money NOT NULL DEFAULT (0),
    [LayawayPaid] money NOT NULL DEFAULT (0),
    [LayawayClosed] money NOT NULL DEFAULT (0),
    [Commission] money NOT NULL DEFAULT (0),
    [TenderRounding] money NOT NULL DEFAULT (0),
    [VoidCount] int NOT NULL DEFAULT (0),
    [NoSalesCount] int NOT NULL DEFAULT (0),
    [AbortedTransCount] int NOT NULL DEFAULT (0),
    [CustomerCount] int NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[Transaction] (
    [TransactionNumber] int IDENTITY(1,1) NOT NULL,
    [BatchNumber] int NOT NULL DEFAULT (0),
    [StoreID] int NOT NULL DEFAULT (0),
    [Time] datetime NULL,
    [CustomerID] int NOT NULL DEFAULT (0),
    [CashierID] int NOT NULL DEFAULT (0),
    [ShipToID] int NOT NULL DEFAULT (0),
    [Total] money NOT NULL DEFAULT (0),
    [SalesTax] money NOT NULL DEFAULT (0),
    [RecallType] int NOT NULL DEFAULT (0),
    [RecallID] int NOT NULL DEFAULT (0),
    [DBTimeStamp] timestamp NOT NULL
);

CREATE TABLE [dbo].[TransactionEntry] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [TransactionNumber] int NOT NULL DEFAULT (0),
    [ItemID] int NOT NULL DEFAULT (0),
    [Quantity] float NOT NULL DEFAULT (0),
    [Price] money NOT NULL DEFAULT (0),
    [FullPrice] money NOT NULL DEFAULT (0),
    [Cost] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[TaxEntry] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [TransactionNumber] int NOT NULL DEFAULT (0),
    [TaxID] int NOT NULL DEFAULT (0),
    [Tax] money NOT NULL DEFAULT (0),
    [TaxableAmount] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[TenderEntry] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [TransactionNumber] int NOT NULL DEFAULT (0),
    [BatchNumber] int NOT NULL DEFAULT (0),
    [TenderID] int NOT NULL DEFAULT (0),
    [Description] nvarchar(25) NULL,
    [Amount] money NOT NULL DEFAULT (0),
    [DropPayoutID] int NOT NULL DEFAULT (0),
    [RoundingError] money NOT NULL DEFAULT (0),
    [DebitSurcharge] money NOT NULL DEFAULT (0),
    [CashBackSurcharge] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[TenderTotals] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [BatchNumber] int NOT NULL DEFAULT (0),
    [TenderID] int NOT NULL DEFAULT (0),
    [Open] money NOT NULL DEFAULT (0),
    [Close] money NOT NULL DEFAULT (0),
    [Shift] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[DropPayout] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [BatchNumber] int NOT NULL DEFAULT (0),
    [Amount] money NOT NULL DEFAULT (0),
    [Time] datetime NULL,
    [Comment] nvarchar(50) NULL
);

CREATE TABLE [dbo].[Journal] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [BatchNumber] int NOT NULL DEFAULT (0),
    [ReferenceID] int NOT NULL DEFAULT (0),
    [TransactionType] int NOT NULL DEFAULT (0),
    [Time] datetime NULL
);

CREATE TABLE [dbo].[Shipping] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [TransactionNumber] int NOT NULL DEFAULT (0),
    [Charge] money NOT NULL DEFAULT (0),
    [OrderHistoryID] int NOT NULL DEFAULT (0),
    [TrackingNumber] nvarchar(50) NULL
);

CREATE TABLE [dbo].[Customer] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [AccountNumber] nvarchar(20) NULL,
    [FirstName] nvarchar(30) NULL,
    [LastName] nvarchar(50) NULL,
    [Company] nvarchar(50) NULL,
    [Address] nvarchar(50) NULL,
    [City] nvarchar(50) NULL,
    [State] nvarchar(20) NULL,
    [Zip] nvarchar(15) NULL,
    [Country] nvarchar(20) NULL,
    [PhoneNumber] nvarchar(30) NULL,
    [EmailAddress] nvarchar(255) NULL,
    [AccountBalance] money NOT NULL DEFAULT (0),
    [CreditLimit] money NOT NULL DEFAULT (0),
    [PriceLevel] smallint NOT NULL DEFAULT (0),
    [TaxExempt] bit NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[ShipTo] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [CustomerID] int NOT NULL DEFAULT (0),
    [Name] nvarchar(50) NULL,
    [Company] nvarchar(50) NULL,
    [Address] nvarchar(50) NULL,
    [Address2] nvarchar(50) NULL,
    [City] nvarchar(50) NULL,
    [State] nvarchar(20) NULL,
    [Zip] nvarchar(15) NULL,
    [Country] nvarchar(20) NULL,
    [PhoneNumber] nvarchar(30) NULL,
    [FaxNumber] nvarchar(30) NULL,
    [EmailAddress] nvarchar(255) NULL
);

CREATE TABLE [dbo].[Order] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Type] int NOT NULL DEFAULT (0),
    [Closed] bit NOT NULL DEFAULT (0),
    [CustomerID] int NOT NULL DEFAULT (0),
    [ShipToID] int NOT NULL DEFAULT (0),
    [Time] datetime NULL,
    [Total] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[OrderHistory] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [OrderID] int NOT NULL DEFAULT (0),
    [BatchNumber] int NOT NULL DEFAULT (0),
    [TransactionNumber] int NOT NULL DEFAULT (0),
    [Date] datetime NULL
);

CREATE TABLE [dbo].[PurchaseOrder] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [POTitle] nvarchar(50) NULL,
    [POType] int NOT NULL DEFAULT (0),
    [StoreID] int NOT NULL DEFAULT (0),
    [WorksheetID] int NOT NULL DEFAULT (0),
    [PONumber] nvarchar(20) NULL,
    [Status] int NOT NULL DEFAULT (0),
    [DateCreated] datetime NULL,
    [To] nvarchar(50) NULL,
    [ShipTo] nvarchar(255) NULL,
    [Requisioner] nvarchar(30) NULL,
    [Terms] nvarchar(50) NULL,
    [Remarks] nvarchar(255) NULL,
    [SupplierID] int NOT NULL DEFAULT (0),
    [DatePlaced] datetime NULL,
    [RequiredDate] datetime NULL,
    [Freight] nvarchar(30) NULL,
    [ShippingCost] money NOT NULL DEFAULT (0),
    [TaxRate] float NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[PurchaseOrderEntry] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [PurchaseOrderID] int NOT NULL DEFAULT (0),
    [StoreID] int NOT NULL DEFAULT (0),
    [ItemID] int NOT NULL DEFAULT (0),
    [ItemDescription] nvarchar(30) NULL,
    [QuantityOrdered] float NOT NULL DEFAULT (0),
    [QuantityReceived] float NOT NULL DEFAULT (0),
    [QuantityReceivedToDate] float NOT NULL DEFAULT (0),
    [Price] money NOT NULL DEFAULT (0),
    [TaxRate] float NOT NULL DEFAULT (0),
    [OrderNumber] nvarchar(20) NULL
);

CREATE TABLE [dbo].[PhysicalInventory] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Code] nvarchar(20) NULL,
    [Description] nvarchar(50) NULL,
    [Status] int NOT NULL DEFAULT (0),
    [OpenTime] datetime NULL,
    [CloseTime] datetime NULL
);

CREATE TABLE [dbo].[PhysicalInventoryEntry] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [PhysicalInventoryID] int NOT NULL DEFAULT (0),
    [ItemID] int NOT NULL DEFAULT (0),
    [QuantityCounted] float NOT NULL DEFAULT (0),
    [QuantityRefreshed] float NOT NULL DEFAULT (0),
    [Price] money NOT NULL DEFAULT (0),
    [Cost] money NOT NULL DEFAULT (0)
);

CREATE TABLE [dbo].[CustomButtons] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Caption] nvarchar(30) NULL,
    [Picture] image NULL
);


-- ---------------------------------------------------------------- catalogue
INSERT INTO [dbo].[Department] ([Name], [Code]) VALUES ('Grocery', 'GRO');
INSERT INTO [dbo].[Department] ([Name], [Code]) VALUES ('Housewares', 'HSW');

INSERT INTO [dbo].[Category] ([DepartmentID], [Name], [Code]) VALUES (1, 'Beverages', 'BEV');
INSERT INTO [dbo].[Category] ([DepartmentID], [Name], [Code]) VALUES (1, 'Snacks', 'SNK');
INSERT INTO [dbo].[Category] ([DepartmentID], [Name], [Code]) VALUES (2, 'Kitchen', 'KIT');

INSERT INTO [dbo].[Supplier] ([SupplierName], [ContactName], [Address1], [Address2], [City], [State], [Zip], [Country], [PhoneNumber], [FaxNumber], [EmailAddress], [TaxNumber], [Code])
  VALUES ('Alder Creek Provisions', 'Maria Olsen', '120 Orchard Road', 'Unit 4', 'Millbrook', 'WA', '98001', 'USA', '555-0101', '555-0102', 'orders@aldercreek.example', '91-1234567', 'ALDER');
INSERT INTO [dbo].[Supplier] ([SupplierName], [ContactName], [Address1], [Address2], [City], [State], [Zip], [Country], [PhoneNumber], [FaxNumber], [EmailAddress], [TaxNumber], [Code])
  VALUES ('Bluefin Snack Company', 'Tom Reyes', '45 Harbor Street', '', 'Port Ellis', 'OR', '97002', 'USA', '555-0201', '555-0202', 'sales@bluefinsnacks.example', '93-2345678', 'BLUEFIN');
INSERT INTO [dbo].[Supplier] ([SupplierName], [ContactName], [Address1], [Address2], [City], [State], [Zip], [Country], [PhoneNumber], [FaxNumber], [EmailAddress], [TaxNumber], [Code])
  VALUES ('Cedar Lane Kitchenware', 'Priya Nair', '9 Foundry Lane', 'Suite 200', 'Westfield', 'CA', '94003', 'USA', '555-0301', '555-0302', 'accounts@cedarlane.example', '94-3456789', 'CEDAR');

INSERT INTO [dbo].[Tax] ([Description], [Code], [Percentage], [FixedAmount], [ItemMinimum], [ItemMaximum], [IncludePreviousTax], [ApplyOverMinimum]) VALUES ('State Sales Tax', 'STATE', 5, 0, 0, 0, 0, 0);
INSERT INTO [dbo].[Tax] ([Description], [Code], [Percentage], [FixedAmount], [ItemMinimum], [ItemMaximum], [IncludePreviousTax], [ApplyOverMinimum]) VALUES ('City Tax', 'CITY', 1, 0, 0, 0, 0, 0);

-- Item tax groups: 1 = both taxes (housewares). Grocery items carry TaxID 0 (not taxed).
INSERT INTO [dbo].[ItemTax] ([Description], [TaxID01], [TaxID02], [TaxID03], [TaxID04], [TaxID05], [TaxID06], [TaxID07], [TaxID08], [TaxID09], [TaxID10]) VALUES ('Standard', 1, 2, 0, 0, 0, 0, 0, 0, 0, 0);

INSERT INTO [dbo].[Item] ([ItemLookupCode], [Description], [ExtendedDescription], [DepartmentID], [CategoryID], [SupplierID], [Price], [Cost], [Quantity], [TaxID], [Inactive], [WebItem], [NotDiscountable])
  VALUES ('BEV-001', 'Spring Water 1L', 'Still spring water, 1 litre bottle', 1, 1, 1, 1.00, 0.40, 120, 0, 0, 0, 0);
INSERT INTO [dbo].[Item] ([ItemLookupCode], [Description], [ExtendedDescription], [DepartmentID], [CategoryID], [SupplierID], [Price], [Cost], [Quantity], [TaxID], [Inactive], [WebItem], [NotDiscountable])
  VALUES ('BEV-002', 'Apple Juice 1L', 'Pressed apple juice, 1 litre carton', 1, 1, 1, 2.50, 1.20, 60, 0, 0, 1, 0);
INSERT INTO [dbo].[Item] ([ItemLookupCode], [Description], [ExtendedDescription], [DepartmentID], [CategoryID], [SupplierID], [Price], [Cost], [Quantity], [TaxID], [Inactive], [WebItem], [NotDiscountable])
  VALUES ('SNK-001', 'Sea Salt Crackers', 'Sea salt crackers, 200 g box', 1, 2, 2, 3.00, 1.50, 45, 0, 0, 0, 0);
INSERT INTO [dbo].[Item] ([ItemLookupCode], [Description], [ExtendedDescription], [DepartmentID], [CategoryID], [SupplierID], [Price], [Cost], [Quantity], [TaxID], [Inactive], [WebItem], [NotDiscountable])
  VALUES ('KIT-001', 'Chef Knife 8in', 'Stainless chef knife, 8 inch blade', 2, 3, 3, 25.00, 12.00, 8, 1, 0, 1, 1);
INSERT INTO [dbo].[Item] ([ItemLookupCode], [Description], [ExtendedDescription], [DepartmentID], [CategoryID], [SupplierID], [Price], [Cost], [Quantity], [TaxID], [Inactive], [WebItem], [NotDiscountable])
  VALUES ('KIT-002', 'Cutting Board', 'Maple cutting board, 30 x 45 cm', 2, 3, 3, 15.00, 7.00, 11, 1, 0, 0, 0);

INSERT INTO [dbo].[Alias] ([ItemID], [Alias]) VALUES (1, '012345000011');
INSERT INTO [dbo].[Alias] ([ItemID], [Alias]) VALUES (3, '012345000035');
INSERT INTO [dbo].[Alias] ([ItemID], [Alias]) VALUES (4, 'KNIFE8');

INSERT INTO [dbo].[SupplierList] ([ItemID], [SupplierID], [Cost], [ReorderNumber], [MasterPackQuantity], [MinimumOrder], [TaxRate]) VALUES (1, 1, 0.40, 'AC-W1L', 24, 24, 0);
INSERT INTO [dbo].[SupplierList] ([ItemID], [SupplierID], [Cost], [ReorderNumber], [MasterPackQuantity], [MinimumOrder], [TaxRate]) VALUES (2, 1, 1.20, 'AC-AJ1L', 12, 12, 0);
INSERT INTO [dbo].[SupplierList] ([ItemID], [SupplierID], [Cost], [ReorderNumber], [MasterPackQuantity], [MinimumOrder], [TaxRate]) VALUES (3, 2, 1.50, 'BF-SSC200', 20, 20, 0);
INSERT INTO [dbo].[SupplierList] ([ItemID], [SupplierID], [Cost], [ReorderNumber], [MasterPackQuantity], [MinimumOrder], [TaxRate]) VALUES (4, 3, 12.00, 'CL-CK8', 1, 2, 0);
INSERT INTO [dbo].[SupplierList] ([ItemID], [SupplierID], [Cost], [ReorderNumber], [MasterPackQuantity], [MinimumOrder], [TaxRate]) VALUES (5, 3, 7.00, 'CL-CB3045', 1, 2, 0);

INSERT INTO [dbo].[Tender] ([Description], [Code], [AdditionalDetailType]) VALUES ('Cash', 'CASH', 0);
INSERT INTO [dbo].[Tender] ([Description], [Code], [AdditionalDetailType]) VALUES ('Check', 'CHECK', 1);
INSERT INTO [dbo].[Tender] ([Description], [Code], [AdditionalDetailType]) VALUES ('Credit Card', 'CARD', 2);

-- ---------------------------------------------------------------- customers
INSERT INTO [dbo].[Customer] ([AccountNumber], [FirstName], [LastName], [Company], [Address], [City], [State], [Zip], [Country], [PhoneNumber], [EmailAddress], [AccountBalance], [CreditLimit], [PriceLevel], [TaxExempt])
  VALUES ('C1001', 'Dana', 'Fischer', '', '14 Elm Street', 'Millbrook', 'WA', '98001', 'USA', '555-0411', 'dana.fischer@mail.example', 0, 500.00, 0, 0);
INSERT INTO [dbo].[Customer] ([AccountNumber], [FirstName], [LastName], [Company], [Address], [City], [State], [Zip], [Country], [PhoneNumber], [EmailAddress], [AccountBalance], [CreditLimit], [PriceLevel], [TaxExempt])
  VALUES ('C1002', 'Lee', 'Moreno', 'Moreno Catering', '3 Quay Road', 'Port Ellis', 'OR', '97002', 'USA', '555-0422', 'lee@morenocatering.example', 25.00, 1000.00, 1, 0);

-- ---------------------------------------------------------------- batches (Status odd = closed)
INSERT INTO [dbo].[Batch] ([StoreID], [RegisterID], [Status], [OpeningTime], [ClosingTime], [OpeningTotal], [ClosingTotal], [Sales], [Tax], [Discounts], [Returns], [Shipping], [CustomerDepositMade], [CustomerDepositRedeemed], [PaidOnAccount], [PaidToAccount], [LayawayPaid], [LayawayClosed], [Commission], [TenderRounding], [VoidCount], [NoSalesCount], [AbortedTransCount], [CustomerCount])
  VALUES (1, 1, 1, '2006-03-01 08:00:00', '2006-03-01 17:00:00', 100.00, 146.34, 44.00, 2.34, 1.00, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2);
INSERT INTO [dbo].[Batch] ([StoreID], [RegisterID], [Status], [OpeningTime], [ClosingTime], [OpeningTotal], [ClosingTotal], [Sales], [Tax], [Discounts], [Returns], [Shipping], [CustomerDepositMade], [CustomerDepositRedeemed], [PaidOnAccount], [PaidToAccount], [LayawayPaid], [LayawayClosed], [Commission], [TenderRounding], [VoidCount], [NoSalesCount], [AbortedTransCount], [CustomerCount])
  VALUES (1, 1, 1, '2006-03-02 08:00:00', '2006-03-02 17:00:00', 100.00, 127.00, 31.50, 1.50, 0, 1.00, 0, 0, 0, 0, 0, 10.00, 4.00, 0, 0, 0, 1, 0, 2);
INSERT INTO [dbo].[Batch] ([StoreID], [RegisterID], [Status], [OpeningTime], [ClosingTime], [OpeningTotal], [ClosingTotal], [Sales], [Tax], [Discounts], [Returns], [Shipping], [CustomerDepositMade], [CustomerDepositRedeemed], [PaidOnAccount], [PaidToAccount], [LayawayPaid], [LayawayClosed], [Commission], [TenderRounding], [VoidCount], [NoSalesCount], [AbortedTransCount], [CustomerCount])
  VALUES (1, 2, 0, '2006-03-03 08:00:00', NULL, 100.00, 0, 1.00, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1);

-- ---------------------------------------------------------------- transactions
-- 1: batch 1, customer 1: 2 x water 1.00 + knife 25.00 = 27.00, tax 1.25 + 0.25, total 28.50, cash
INSERT INTO [dbo].[Transaction] ([BatchNumber], [StoreID], [Time], [CustomerID], [CashierID], [ShipToID], [Total], [SalesTax], [RecallType], [RecallID]) VALUES (1, 1, '2006-03-01 09:15:00', 1, 1, 0, 28.50, 1.50, 0, 0);
-- 2: batch 1: crackers 3.00 + board 14.00 (full 15.00) = 17.00, tax 0.70 + 0.14, total 17.84, credit card
INSERT INTO [dbo].[Transaction] ([BatchNumber], [StoreID], [Time], [CustomerID], [CashierID], [ShipToID], [Total], [SalesTax], [RecallType], [RecallID]) VALUES (1, 1, '2006-03-01 11:40:00', 0, 1, 0, 17.84, 0.84, 0, 0);
-- 3: batch 2, customer 2: 3 x juice 2.50 + knife 25.00 = 32.50, tax 1.25 + 0.25, total 34.00, cash 20.00 + check 14.00
INSERT INTO [dbo].[Transaction] ([BatchNumber], [StoreID], [Time], [CustomerID], [CashierID], [ShipToID], [Total], [SalesTax], [RecallType], [RecallID]) VALUES (2, 1, '2006-03-02 10:05:00', 2, 1, 0, 34.00, 1.50, 0, 0);
-- 4: batch 2: return of 1 water, -1.00, cash back
INSERT INTO [dbo].[Transaction] ([BatchNumber], [StoreID], [Time], [CustomerID], [CashierID], [ShipToID], [Total], [SalesTax], [RecallType], [RecallID]) VALUES (2, 1, '2006-03-02 15:30:00', 0, 1, 0, -1.00, 0, 0, 0);
-- 5: batch 3 (open): 1 water, cash
INSERT INTO [dbo].[Transaction] ([BatchNumber], [StoreID], [Time], [CustomerID], [CashierID], [ShipToID], [Total], [SalesTax], [RecallType], [RecallID]) VALUES (3, 1, '2006-03-03 09:00:00', 0, 2, 0, 1.00, 0, 0, 0);

INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (1, 1, 2, 1.00, 1.00, 0.40);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (1, 4, 1, 25.00, 25.00, 12.00);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (2, 3, 1, 3.00, 3.00, 1.50);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (2, 5, 1, 14.00, 15.00, 7.00);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (3, 2, 3, 2.50, 2.50, 1.20);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (3, 4, 1, 25.00, 25.00, 12.00);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (4, 1, -1, 1.00, 1.00, 0.40);
INSERT INTO [dbo].[TransactionEntry] ([TransactionNumber], [ItemID], [Quantity], [Price], [FullPrice], [Cost]) VALUES (5, 1, 1, 1.00, 1.00, 0.40);

INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (1, 1, 1.25, 25.00);
INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (1, 2, 0.25, 25.00);
INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (2, 1, 0.70, 14.00);
INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (2, 2, 0.14, 14.00);
INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (3, 1, 1.25, 25.00);
INSERT INTO [dbo].[TaxEntry] ([TransactionNumber], [TaxID], [Tax], [TaxableAmount]) VALUES (3, 2, 0.25, 25.00);

-- Sale tenders have DropPayoutID 0; the payout row (transaction 0, DropPayoutID 1) is counted
-- only as paid out.
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (1, 1, 1, 'Cash', 28.50, 0, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (2, 1, 3, 'Credit Card', 17.84, 0, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (3, 2, 1, 'Cash', 20.00, 0, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (3, 2, 2, 'Check', 14.00, 0, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (4, 2, 1, 'Cash', -1.00, 0, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (0, 2, 1, 'Cash', 5.00, 1, 0, 0, 0);
INSERT INTO [dbo].[TenderEntry] ([TransactionNumber], [BatchNumber], [TenderID], [Description], [Amount], [DropPayoutID], [RoundingError], [DebitSurcharge], [CashBackSurcharge]) VALUES (5, 3, 1, 'Cash', 1.00, 0, 0, 0, 0);

INSERT INTO [dbo].[DropPayout] ([BatchNumber], [Amount], [Time], [Comment]) VALUES (2, 5.00, '2006-03-02 12:00:00', 'Window cleaner');
INSERT INTO [dbo].[Journal] ([BatchNumber], [ReferenceID], [TransactionType], [Time]) VALUES (2, 1, 12, '2006-03-02 12:00:00');

-- Over/short = Close - (Open + Shift): batch 1 0.00; batch 2 cash 113.00 - (100.00 + 14.00) = -1.00.
INSERT INTO [dbo].[TenderTotals] ([BatchNumber], [TenderID], [Open], [Close], [Shift]) VALUES (1, 1, 100.00, 128.50, 28.50);
INSERT INTO [dbo].[TenderTotals] ([BatchNumber], [TenderID], [Open], [Close], [Shift]) VALUES (1, 3, 0, 17.84, 17.84);
INSERT INTO [dbo].[TenderTotals] ([BatchNumber], [TenderID], [Open], [Close], [Shift]) VALUES (2, 1, 100.00, 113.00, 14.00);
INSERT INTO [dbo].[TenderTotals] ([BatchNumber], [TenderID], [Open], [Close], [Shift]) VALUES (2, 2, 0, 14.00, 14.00);

-- ---------------------------------------------------------------- purchasing
INSERT INTO [dbo].[PurchaseOrder] ([POTitle], [POType], [StoreID], [WorksheetID], [PONumber], [Status], [DateCreated], [To], [ShipTo], [Requisioner], [Terms], [Remarks], [SupplierID], [DatePlaced], [RequiredDate], [Freight], [ShippingCost], [TaxRate])
  VALUES ('Kitchen restock', 0, 1, 0, 'PO-1001', 2, '2006-02-20 10:00:00', 'Cedar Lane Kitchenware', 'Main store', 'Store manager', 'Net 30', '', 3, '2006-02-21 10:00:00', '2006-02-28 00:00:00', 'Prepaid', 0, 0);
INSERT INTO [dbo].[PurchaseOrder] ([POTitle], [POType], [StoreID], [WorksheetID], [PONumber], [Status], [DateCreated], [To], [ShipTo], [Requisioner], [Terms], [Remarks], [SupplierID], [DatePlaced], [RequiredDate], [Freight], [ShippingCost], [TaxRate])
  VALUES ('Water order', 0, 1, 0, 'PO-1002', 0, '2006-03-02 16:00:00', 'Alder Creek Provisions', 'Main store', 'Store manager', 'Net 15', '', 1, NULL, '2006-03-10 00:00:00', 'Prepaid', 0, 0);

INSERT INTO [dbo].[PurchaseOrderEntry] ([PurchaseOrderID], [StoreID], [ItemID], [ItemDescription], [QuantityOrdered], [QuantityReceived], [QuantityReceivedToDate], [Price], [TaxRate], [OrderNumber]) VALUES (1, 1, 4, 'Chef Knife 8in', 5, 5, 5, 12.00, 0, 'CL-CK8');
INSERT INTO [dbo].[PurchaseOrderEntry] ([PurchaseOrderID], [StoreID], [ItemID], [ItemDescription], [QuantityOrdered], [QuantityReceived], [QuantityReceivedToDate], [Price], [TaxRate], [OrderNumber]) VALUES (1, 1, 5, 'Cutting Board', 4, 3, 3, 7.00, 0, 'CL-CB3045');
INSERT INTO [dbo].[PurchaseOrderEntry] ([PurchaseOrderID], [StoreID], [ItemID], [ItemDescription], [QuantityOrdered], [QuantityReceived], [QuantityReceivedToDate], [Price], [TaxRate], [OrderNumber]) VALUES (2, 1, 1, 'Spring Water 1L', 24, 0, 0, 0.40, 0, 'AC-W1L');
