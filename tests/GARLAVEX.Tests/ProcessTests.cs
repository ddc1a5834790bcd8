/*
 * Runs the store-side business processes against the seeded store database: discount calculation
 * and application, loyalty accrual and payment, web-store tender, backups, in-queue imports,
 * shipping exports, digital receipts, club orders and Central order intake. A sale's context comes
 * from the PosHost program's static helpers (Sale, Line, CalculateDiscounts, ApplyDiscounts,
 * PostTransaction), imported with using static. Process-style classes are driven as their hosts
 * drive them, IsProcessReady first and then an Execute overload. The constructor empties the
 * discount rule tables before every test. The helpers at the end make customers, discount rules
 * with an optional product link, and purchase-history rows for item 2, so each test sets up only
 * the rules it asserts on.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using GARLAVEX.DTOs;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Framework;
using GARLAVEX.Processes;
using Xunit;
using static PosHost.Program;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The point-of-sale rules (007) and the processes (008) on the seeded store, joined as the host
	/// examples join them: stubs/PosHost (an EventContext built from a sale, the events raised
	/// through BusinessRegistry.EventLibrary, the tender processes) and stubs/ProcessHost
	/// (IsProcessReady, then Execute).
	/// </summary>
	public class ProcessTests
	{
		/// <summary>
		/// xUnit builds the class anew for each test, so this runs every time: it deletes all rules
		/// and their product, category and department links, leaving each test only the rules it
		/// creates itself. Customers and orders are not deleted, so they build up across tests.
		/// </summary>
		public ProcessTests()
		{
			StoreConnector.Install();
			StoreConnector.Execute("DELETE FROM garlavex_DiscountRule");
			StoreConnector.Execute("DELETE FROM garlavex_ProductDiscountAssoc");
			StoreConnector.Execute("DELETE FROM garlavex_CategoryDiscountAssoc");
			StoreConnector.Execute("DELETE FROM garlavex_DepartmentDiscountAssoc");
		}

		/// <summary>
		/// One order with one line per rule. Trace: item 1 ×3 under buy-2-get-1 gives DiscountQty
		/// 1; item 3 gets 0.50 off; item 5 gets 10%; item 2 has 2 on record plus 2 bought, 4 ≥ 3,
		/// so 2.50 off; item 4 matches no rule and stays null. Four discounts in all. Note that
		/// item 5 is added before item 4, so it sits at index 3.
		/// </summary>
		[Fact]
		public void CalculateDiscountsGivesQuantityAmountPercentAndFrequentBuyDiscounts()
		{
			Customer customer = NewCustomer("Ada", 0m);
			DiscountRule quantity = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchaseQuantity, 1);
			quantity.TriggerQty = 2;
			quantity.AwardQty = 1;
			quantity.Save();
			DiscountRule amount = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchaseAmount, 3);
			amount.TriggerQty = 1;
			amount.AwardAmount = 0.50m;
			amount.Save();
			DiscountRule percent = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchasePercent, 5);
			percent.TriggerQty = 1;
			percent.AwardPercent = 10;
			percent.Save();
			// Frequent buy: every 3 of item 2 bought earn 2.50 off; the customer has 2 on record.
			DiscountRule frequent = NewRule(DiscountRuleType.PurchaseHistoryDiscount, DiscountAwardType.PurchaseAmount, 2);
			frequent.TriggerType = DiscountTriggerType.Quantity;
			frequent.TriggerQty = 3;
			frequent.AwardAmount = 2.50m;
			frequent.Save();
			History(customer, frequent, 2);

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(1, 3, 1.00m));
			order.AddOrderLine(Line(2, 2, 2.50m));
			order.AddOrderLine(Line(3, 1, 3.00m));
			order.AddOrderLine(Line(5, 1, 15.00m));
			order.AddOrderLine(Line(4, 1, 25.00m));
			EventContext context = Sale(customer.Id.Value, order);
			CalculateDiscounts(context);

			ArrayList discounts = (ArrayList)context.Dictionary["Discounts"];
			Assert.Equal(4, discounts.Count);
			QuantityDiscount free = (QuantityDiscount)((OrderLine)order.OrderLines[0]).DiscountApplied;
			Assert.Equal(1, free.DiscountQty);
			Assert.Equal(0.50m, ((AmountDiscount)((OrderLine)order.OrderLines[2]).DiscountApplied).DiscountAmt);
			Assert.Equal(10f, ((PercentDiscount)((OrderLine)order.OrderLines[3]).DiscountApplied).DiscountPct);
			Assert.Equal(2.50m, ((AmountDiscount)((OrderLine)order.OrderLines[1]).DiscountApplied).DiscountAmt);
			Assert.Null(((OrderLine)order.OrderLines[4]).DiscountApplied);
			UserAlert alert = (UserAlert)context.Dictionary["UserAlert"];
			// Only a substring of the raised alert's message is checked.
			Assert.Contains("BEV-001", alert.Message);
		}

		[Fact]
		public void FrequentBuyHistoryAwardsOnlyOnItsOwnProductsLines()
		{
			// Every 3 of items 1 and 2 bought earn 1 free; the customer has 4 of item 2 on record.
			Customer customer = NewCustomer("Dora", 0m);
			// FrequentBuyRule already links the rule to item 2 and records 4 of item 2; this adds
			// item 1 to the rule with no history of its own.
			DiscountRule frequent = FrequentBuyRule(customer, 4);
			new ProductDiscountAssoc(frequent.Id, new BusinessId(1)).Save();

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(1, 1, 1.00m));
			order.AddOrderLine(Line(2, 1, 2.50m));
			EventContext context = Sale(customer.Id.Value, order);
			CalculateDiscounts(context);

			// Item 2: 4 + 1 is past 3, one free; item 1 has no history: 1 is not.
			Assert.Single((ArrayList)context.Dictionary["Discounts"]);
			Assert.Null(((OrderLine)order.OrderLines[0]).DiscountApplied);
			Assert.Equal(1, ((QuantityDiscount)((OrderLine)order.OrderLines[1]).DiscountApplied).DiscountQty);
		}

		[Fact]
		public void FrequentBuyPassesOverAProductWhoseOnlyLineIsAlreadyDiscounted()
		{
			// Item 2's only line carries a discount reason of the point of sale's and takes 0.50 off
			// from another rule first, so the frequent buy has no line of item 2 to award on.
			Customer customer = NewCustomer("Finn", 0m);
			DiscountRule amount = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchaseAmount, 2);
			amount.TriggerQty = 1;
			amount.AwardAmount = 0.50m;
			amount.Save();
			DiscountRule frequent = FrequentBuyRule(customer, 4);
			// Set after FrequentBuyRule has already saved the rule, so it is saved a second time
			// to keep the change.
			frequent.TriggerTarget = DiscountTriggerTarget.SameProduct;
			frequent.Save();

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			OrderLine line = Line(2, 1, 2.50m);
			// The reason id is set on the line before Sale builds the context.
			line.DiscountReasonId = new BusinessId(7);
			order.AddOrderLine(line);
			EventContext context = Sale(customer.Id.Value, order);
			CalculateDiscounts(context);

			Assert.Single((ArrayList)context.Dictionary["Discounts"]);
			Assert.Equal(0.50m, ((AmountDiscount)line.DiscountApplied).DiscountAmt);
		}

		[Fact]
		public void CategoryRuleCoversOnlyItsCategoryNotTheDepartment()
		{
			// 10% off the Snacks category (2) of the Grocery department, whose Beverages hold items 1 and 2.
			DiscountRule percent = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchasePercent, 0);
			percent.TriggerQty = 1;
			percent.AwardPercent = 10;
			percent.Save();
			new CategoryDiscountAssoc(percent.Id, new BusinessId(2)).Save();

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(1, 1, 1.00m));
			order.AddOrderLine(Line(2, 1, 2.50m));
			order.AddOrderLine(Line(3, 1, 3.00m));
			EventContext context = Sale(0, order);
			CalculateDiscounts(context);

			Assert.Single((ArrayList)context.Dictionary["Discounts"]);
			// Only the item 3 line, at index 2, gets the 10%.
			Assert.Equal(10f, ((PercentDiscount)((OrderLine)order.OrderLines[2]).DiscountApplied).DiscountPct);
		}

		[Fact]
		public void DepartmentRuleDiscountsItsDepartmentsItemsAndNoOthers()
		{
			// 5% off the Grocery department (1), linked as garlavex_DepartmentDiscountAssoc holds it:
			// the crackers (3) are Grocery, the cutting board (5) Housewares.
			DiscountRule percent = NewRule(DiscountRuleType.SingleOrderDiscount, DiscountAwardType.PurchasePercent, 0);
			// Again no product link; the rule's only scope is the department row inserted below.
			percent.TriggerQty = 1;
			percent.AwardPercent = 5;
			percent.Save();
			// The department link is inserted with plain SQL, with DiscountMode written as 0.
			StoreConnector.Execute("INSERT INTO garlavex_DepartmentDiscountAssoc (RuleId, DeptId, DiscountMode) VALUES (" + percent.Id.Value + ", 1, 0)");

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(3, 1, 20.00m));
			order.AddOrderLine(Line(5, 1, 15.00m));
			EventContext context = Sale(0, order);
			CalculateDiscounts(context);
			// Price is the value checked, so ApplyDiscounts has to run after CalculateDiscounts.
			// Trace: 20.00 less 5% is 19.00 for the Grocery item; the Housewares item stays at
			// 15.00.
			ApplyDiscounts(context);

			Assert.Equal(19.00m, ((OrderLine)order.OrderLines[0]).Price.Value);
			Assert.Equal(15.00m, ((OrderLine)order.OrderLines[1]).Price.Value);
		}

		[Fact]
		public void RedeemedFreeItemIsDeductedFromTheFrequentBuyHistory()
		{
			// The customer starts with 4 of item 2 on record and buys 2 on a single line at 2.50.
			Customer customer = NewCustomer("Eli", 0m);
			DiscountRule frequent = FrequentBuyRule(customer, 4);
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(2, 2, 2.50m));

			// As stubs/PosHost rings up and posts the sale.
			EventContext context = Sale(customer.Id.Value, order);
			CalculateDiscounts(context);
			ApplyDiscounts(context);
			// PostTransaction gets a new context built by Sale over the same order, now holding
			// the lines ApplyDiscounts left.
			PostTransaction(Sale(customer.Id.Value, order));

			// One juice paid, one free on a line of the rule's: 4 + 1 - 3.
			Assert.Equal(2, order.OrderLines.Count);
			OrderLine free = (OrderLine)order.OrderLines[1];
			Assert.Equal(0m, free.Price.Value);
			Assert.Equal(frequent.Id.Value, free.DiscountRuleId.Value);
			Customer saved = BusinessRegistry.Factory.CreateCustomer();
			Assert.True(saved.Load(customer.Id));
			// LoyaltyBalances is keyed by product id, here item 2; only the paid unit counts
			// toward the history, which gives 4 + 1 − 3 = 2.
			Assert.Equal(2f, ((CustomerRuleAssoc)saved.LoyaltyBalances[new BusinessId(2)]).QtyBalance.Value);
		}

		[Fact]
		public void PostTransactionAccruesLoyaltyOnTheCustomersBalance()
		{
			// The customer starts with a balance of 1.00. Item id 0 gives the accrual rule no
			// product link, so it applies to the whole sale once the total reaches 10.00.
			Customer customer = NewCustomer("Ben", 1.00m);
			DiscountRule accrual = NewRule(DiscountRuleType.LoyaltyAccrualRule, DiscountAwardType.AmountPerDollar, 0);
			accrual.TriggerTarget = DiscountTriggerTarget.SingleOrder;
			accrual.TriggerType = DiscountTriggerType.Amount;
			accrual.TriggerAmount = 10m;
			accrual.AwardAmount = 0.05m;
			accrual.Save();
			// Per product: 2 points a dollar on each line of 2 or more of item 2; other items count for nothing.
			DiscountRule points = NewRule(DiscountRuleType.LoyaltyAccrualRule, DiscountAwardType.PointsPerDollar, 2);
			points.TriggerQty = 2;
			points.AwardPoints = 2;
			points.Save();

			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(1, 3, 1.00m));
			order.AddOrderLine(Line(2, 4, 2.50m));
			order.AddOrderLine(Line(3, 4, 3.00m));
			order.AddOrderLine(Line(5, 1, 15.00m));
			// Only PostTransaction runs; no discount calculation comes first. Sale total: 3 × 1.00
			// + 4 × 2.50 + 4 × 3.00 + 15.00 = 40.00.
			PostTransaction(Sale(customer.Id.Value, order));

			// The sale is worth 40.00: 1.00 + 40.00 x 0.05; the item 2 line 10.00: 10.00 x 2 points.
			Customer saved = BusinessRegistry.Factory.CreateCustomer();
			Assert.True(saved.Load(customer.Id));
			Assert.Equal(3.00m, saved.LoyaltyBalance);
			Assert.Equal(20m, saved.LoyaltyPoints);
			// One transaction row is expected for each of the two rules that awarded.
			Assert.Equal(2, StoreConnector.Execute("SELECT COUNT(*) FROM garlavex_DiscountRuleTrans WHERE CustomerId = " + customer.Id.Value));
		}

		[Fact]
		public void LoyaltyPaymentLowersTheBalanceOrAlertsWhenItIsShort()
		{
			// The order is 2 × 3.00 = 6.00, paid from a balance of 10.00.
			Customer customer = NewCustomer("Cleo", 10.00m);
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.AddOrderLine(Line(3, 2, 3.00m));
			EventContext context = Sale(customer.Id.Value, order);

			context.Dictionary["AmountTendered"] = 6.00m;
			Assert.True(new ProcessLoyaltyPayment().Execute(context));
			Customer saved = BusinessRegistry.Factory.CreateCustomer();
			Assert.True(saved.Load(customer.Id));
			// 10.00 − 6.00 = 4.00.
			Assert.Equal(4.00m, saved.LoyaltyBalance);

			context.Dictionary["AmountTendered"] = 6.00m;
			// Tendering 6.00 again against 4.00 fails and raises an alert, and the saved balance
			// is still 4.00.
			Assert.False(new ProcessLoyaltyPayment().Execute(context));
			Assert.Contains("more than the customer's loyalty balance", ((UserAlert)context.Dictionary["UserAlert"]).Message);
			Assert.True(saved.Load(customer.Id));
			Assert.Equal(4.00m, saved.LoyaltyBalance);
		}

		[Fact]
		public void BackupRunsOnlyInItsHourAndWritesTheBackup()
		{
			CMachineConfig config = GlobalRegistry.MachineConfig;
			// The backup log is deleted first, because an entry left from an earlier run would
			// mark this hour as done and IsProcessReady would return false.
			File.Delete(config.LogPath + "Backup.log");
			string backups = config.BackupDatabasesPath;
			Directory.CreateDirectory(backups);
			// The folder is emptied so that exactly one file can be expected after the run.
			foreach (string file in Directory.GetFiles(backups)) File.Delete(file);
			int hour = DateTime.Now.Hour;
			BackupProcess process = new BackupProcess();

			// BackupHour counts 1 to 24, with midnight as 24. The value that is not ready is
			// always two hours ahead: at 13 it is 15; at 23 it is (24 % 24) + 1 = 1; at 0 it is 2,
			// with 24 as the ready value.
			config.BackupHour = (hour + 1) % 24 + 1;
			Assert.False(process.IsProcessReady());
			config.BackupHour = hour == 0 ? 24 : hour;
			Assert.True(process.IsProcessReady());
			process.Execute();
			Assert.Single(Directory.GetFiles(backups));
			Assert.True(new FileInfo(Directory.GetFiles(backups)[0]).Length > 0);
			// The backup's log entry marks it done for this hour.
			Assert.False(process.IsProcessReady());
		}

		[Fact]
		public void WebStorePaymentFinalizesTheOrderAtCentral()
		{
			// Central's order 9101 of site 12, held by the stand-in (test.sh gives it a copy of
			// stubs/WebServices/orders.json in the test run's folder, read on every request).
			string orders = Path.Combine(Path.GetDirectoryName(TestMachine.Folder.TrimEnd(Path.DirectorySeparatorChar)), "orders.json");
			string text = File.ReadAllText(orders);
			if (text.IndexOf("9101") < 0)
				File.WriteAllText(orders, text.TrimEnd().TrimEnd(']').TrimEnd() + ",\n  { \"orderId\": 9101, \"siteId\": 12, \"siteKey\": \"site-12-key\", \"amount\": 30.00, \"status\": \"open\" }\n]\n");
			// The site id and key must match the order record's siteId and siteKey.
			GlobalRegistry.MachineConfig.SiteId = 12;
			GlobalRegistry.MachineConfig.SiteKey = "site-12-key";
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.GarlavexId = new BusinessId(9101);
			order.Total = new BusinessMoney(30.00m);
			order.Save();

			EventContext context = Sale(0, order);
			// The context carries the local order id; the saved order's GarlavexId of 9101 ties it
			// to the record.
			context.Dictionary["OrderId"] = order.Id.Value;
			context.Dictionary["AmountTendered"] = 30.00m;
			Assert.True(new ProcessWebStorePayment().Execute(context));
			Assert.Contains("Order 9101 finalized", ((UserAlert)context.Dictionary["UserAlert"]).Message);
			Assert.Contains("\"finalized\"", File.ReadAllText(orders));
			// Central answers Failure for an order already finalized; the cashier sees its reason.
			Assert.False(new ProcessWebStorePayment().Execute(context));
			Assert.Contains("Order 9101 is finalized", ((UserAlert)context.Dictionary["UserAlert"]).Message);
		}

		[Fact]
		public void CustomerRegistrationAndCentralProductFilesAreImportedFromTheInQueue()
		{
			CMachineConfig config = GlobalRegistry.MachineConfig;
			// With DeleteOnSuccess off, processed files are moved to SuccessPath, which the last
			// asserts check.
			config.DeleteOnSuccess = false;
			Directory.CreateDirectory(config.InQueue);
			Directory.CreateDirectory(config.SuccessPath);
			Customer registered = new Customer();
			registered.FirstName = new BusinessString("Rhea");
			registered.LastName = new BusinessString("Registrant");
			registered.EMail = new Email("rhea@mail.example");
			registered.Address = new GARLAVEX.Platform.Entities.Address("5 Birch Lane", "Astoria", "OR", "97103", "USA");
			registered.Phone = new Phone("503-555-0101");
			// File names begin with each process's prefix; only the NewItemProcess prefix is read
			// from code, through FilePrefix.
			WriteDocument(new CustomerRegistrationDTO(), registered, config.InQueue + "CRP0001.xml");
			Product product = new Product();
			product.LookupCode = new BusinessString("NEW-100");
			product.Name = new BusinessString("Olive Oil 500ml");
			product.Price = new Price();
			product.Price.Base = new BusinessMoney(3.25m);
			product.Quantity = 24;
			product.GarlavexId = new BusinessId(501);
			WriteDocument(new CentralProductsDTO(), product, config.InQueue + "NIP0001.xml");

			// As stubs/ProcessHost runs them: IsProcessReady, then Execute() or, for a process
			// with no Execute() of its own, Execute(file) for each in-queue file of its prefix.
			CustomerRegistrationProcess customers = new CustomerRegistrationProcess();
			Assert.True(customers.IsProcessReady());
			// The customer process is run with its Execute() and the item process with one
			// Execute(file) per matching file, the two forms the comment above describes.
			customers.Execute();
			NewItemProcess items = new NewItemProcess();
			Assert.True(items.IsProcessReady());
			foreach (string file in Directory.GetFiles(config.InQueue, NewItemProcess.FilePrefix + "*.*"))
				Assert.True(items.Execute(file));

			ArrayList found = new Customer().Search("LastName", new BusinessString("Registrant"));
			Assert.Single(found);
			Assert.Equal("rhea@mail.example", (string)((Customer)found[0]).EMail);
			Assert.False(BusinessString.IsNullOrEmpty(((Customer)found[0]).AccountNumber));
			DataRow row = StoreConnector.Row("SELECT Address, City, State, Zip, Country, PhoneNumber FROM Customer WHERE ID = " + ((Customer)found[0]).Id.Value);
			// The country given as "USA" is expected back as "United States" in the Customer row.
			Assert.Equal(new object[] { "5 Birch Lane", "Astoria", "OR", "97103", "United States", "503-555-0101" }, row.ItemArray);
			found = new Product().Search("LookupCode", new BusinessString("NEW-100"));
			Assert.Single(found);
			row = StoreConnector.Row("SELECT i.Price, i.Quantity, gp.GarlavexId FROM Item i JOIN garlavex_product gp ON gp.RMSId = i.ID WHERE i.ID = " + ((Product)found[0]).Id.Value);
			Assert.Equal(3.25m, row[0]);
			// Quantity comes back from the row as a double, 24.0, and the id link from
			// garlavex_product as 501.
			Assert.Equal(24.0, row[1]);
			Assert.Equal(501, row[2]);
			Assert.Empty(Directory.GetFiles(config.InQueue));
			Assert.True(File.Exists(config.SuccessPath + "CRP0001.xml"));
			Assert.True(File.Exists(config.SuccessPath + "NIP0001.xml"));
		}

		[Fact]
		public void FedExAndUpsFilesListTheSelectedOrdersShipTos()
		{
			Customer customer = NewCustomer("Flo", 0m);
			// The selection maps each order id to an EntitySelection; the exports take this table
			// and an output path.
			Hashtable selected = new Hashtable();
			foreach (string street in new string[] { "12 Pier Street", "40 Mill Road" })
			{
				// The same customer gets two saved ship-to locations, each with its own order, so
				// each file gets one data row per order under a header: three lines.
				Location shipTo = new Location(customer.Id, new GARLAVEX.Platform.Entities.Address(street, "Astoria", "Oregon", "97103", "USA"));
				shipTo.Name = new BusinessString("Flo Tester");
				shipTo.CompanyName = new BusinessString("Flo Imports");
				shipTo.Phone = new Phone("503-555-0188");
				shipTo.Save();
				SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
				order.Purchaser = customer.PersonSummary;
				order.ShipToId = shipTo.Id;
				order.Total = new BusinessMoney(12.00m);
				order.Save();
				selected[order.Id.Value] = new EntitySelection(order.Id.Value, null);
			}
			string folder = GlobalRegistry.MachineConfig.OutQueue;
			Directory.CreateDirectory(folder);

			// As stubs/ProcessHost runs the exports (--orders <id> ... --file <path>).
			Assert.True(new ExportFedExOrdersProcess().Execute(selected, folder + "fedex.csv"));
			Assert.True(new ExportUPSOrdersProcess().Execute(selected, folder + "ups.csv"));

			string[] fedex = File.ReadAllLines(folder + "fedex.csv");
			Assert.Equal(3, fedex.Length);
			Assert.StartsWith("AddressOne,AddressTwo,City,Company,Contact,", fedex[0]);
			// FedEx rows use the country code US, the state abbreviated to OR and the phone with
			// digits only.
			Assert.Contains("12 Pier Street,,Astoria,Flo Imports,Flo Tester,US,5035550188,,,OR,97103,", fedex);
			Assert.Contains("40 Mill Road,,Astoria,Flo Imports,Flo Tester,US,5035550188,,,OR,97103,", fedex);
			string[] ups = File.ReadAllLines(folder + "ups.csv");
			Assert.Equal(3, ups.Length);
			Assert.StartsWith("Company,Attention,Street,", ups[0]);
			// UPS rows keep the state as given, Oregon, write the country as United States and
			// keep the dashes in the phone number.
			Assert.Contains("Flo Tester,Flo Imports,12 Pier Street,Astoria,Oregon,97103,United States,503-555-0188,,,", ups);
			Assert.Contains("Flo Tester,Flo Imports,40 Mill Road,Astoria,Oregon,97103,United States,503-555-0188,,,", ups);
		}

		[Fact]
		public void DigitalReceiptsAreWrittenOnceForEachNewTransaction()
		{
			// Removing the DigitalReceipt sync marker makes every transaction count as new, so one
			// receipt per transaction is expected.
			StoreConnector.Execute("DELETE FROM garlavex_entitysyncstatus WHERE Name = 'DigitalReceipt'");
			string folder = GlobalRegistry.MachineConfig.OutQueue;
			Directory.CreateDirectory(folder);
			// Old receipt files are deleted so the count matches only this run's output.
			foreach (string file in Directory.GetFiles(folder, DigitalReceiptProcess.FilePrefix + "*"))
				File.Delete(file);
			int transactions = StoreConnector.Execute("SELECT COUNT(*) FROM [Transaction]");

			DigitalReceiptProcess process = new DigitalReceiptProcess();
			Assert.True(process.IsProcessReady());
			process.Execute();
			string[] receipts = Directory.GetFiles(folder, DigitalReceiptProcess.FilePrefix + "*.xml");
			Assert.Equal(transactions, receipts.Length);
			XmlDocument receipt = new XmlDocument();
			receipt.Load(folder + DigitalReceiptProcess.FilePrefix + "1.xml");
			Assert.Equal(2, receipt.SelectNodes("/Receipt/Items/Item").Count);
			// Seeded transaction 1 has two items and a 28.50 tender; the amount is parsed with the
			// invariant culture so the decimal point reads the same on any machine.
			Assert.Equal(28.50m, decimal.Parse(receipt.SelectSingleNode("/Receipt/Tenders/Tender/Amount").InnerText, System.Globalization.CultureInfo.InvariantCulture));
			foreach (string file in receipts)
				File.Delete(file);

			// The marker row's timestamp, written after the transactions', leaves none new.
			process.Execute();
			Assert.Empty(Directory.GetFiles(folder, DigitalReceiptProcess.FilePrefix + "*"));
		}

		[Fact]
		public void ClubOrdersAreValidatedThenCreatedOnePerMember()
		{
			// A configured site: the orders take their store from it (BusinessRegistry.StoreId).
			GlobalRegistry.MachineConfig.SiteId = 12;
			// The template holds 2 of item 4, which is priced at 25.00 in the seeded store.
			OrderTemplate template = BusinessRegistry.Factory.CreateOrderTemplate();
			template.Name = new BusinessString("Monthly knives");
			Product knife = BusinessRegistry.Factory.CreateProduct();
			Assert.True(knife.Load(new BusinessId(4)));
			OrderTemplateLine line = new OrderTemplateLine();
			line.SetProductInfo(knife);
			line.Quantity = new BusinessQuantity(2);
			template.AddOrderLine(line);
			template.Save();
			Club club = BusinessRegistry.Factory.CreateClub();
			club.Name = new BusinessString("Knife Club");
			club.OrderTemplate = template;
			club.Save();
			Hashtable members = new Hashtable();
			// Built with a leading comma for each id; Substring(1) drops the first one to give an
			// SQL IN list.
			string customers = "";
			foreach (string name in new string[] { "Kai", "Lea" })
			{
				Customer customer = NewCustomer(name, 0m);
				customers += "," + customer.Id.Value;
				customer.CreditCard = new BusinessString("4111111111111111");
				// A card is valid through its expiry month.
				customer.Expiration = new BusinessString(DateTime.Today.ToString("MMyy"));
				customer.Save();
				ClubMembership membership = new ClubMembership(club, customer);
				membership.Save();
				// The tables are keyed by membership id with null values.
				members[membership.Id.Value] = null;
			}

			// As stubs/ProcessHost runs the club processes: IsProcessReady, then Execute(out exceptions).
			ArrayList exceptions;
			ValidateClubOrders validate = new ValidateClubOrders(club.Id.Value, members);
			Assert.True(validate.IsProcessReady());
			// Validate and create each return the number of members handled, 2, with no
			// exceptions.
			Assert.Equal(2, validate.Execute(out exceptions));
			Assert.Empty(exceptions);
			CreateClubOrders create = new CreateClubOrders(club.Id.Value, 0, members);
			Assert.True(create.IsProcessReady());
			Assert.Equal(2, create.Execute(out exceptions));
			Assert.Empty(exceptions);
			// An expiration whose month is past 12 is refused like any other bad payment method.
			Customer mia = NewCustomer("Mia", 0m);
			mia.CreditCard = new BusinessString("4111111111111111");
			// Month 13 does not exist, so validation returns 0 and the single exception's reason
			// quotes the value.
			mia.Expiration = new BusinessString("1326");
			mia.Save();
			ClubMembership unpaid = new ClubMembership(club, mia);
			unpaid.Save();
			Hashtable refused = new Hashtable();
			refused[unpaid.Id.Value] = null;
			Assert.Equal(0, new ValidateClubOrders(club.Id.Value, refused).Execute(out exceptions));
			Assert.Contains("1326", ((BusinessException)Assert.Single(exceptions)).Reason);

			OrderGroup group = BusinessRegistry.Factory.CreateOrderGroup();
			Assert.True(group.Load(new BusinessId(create.OrderGroupId)));
			Assert.StartsWith("Club - Knife Club - ", (string)group.Name);
			// 2 x 25.00, taxed at 8.5%: 54.25 an order.
			Assert.Equal(2, StoreConnector.Execute("SELECT COUNT(*) FROM [Order] o JOIN garlavex_SalesOrder so ON so.RMSId = o.ID WHERE so.OrderGroupId = " + group.Id.Value + " AND o.Total = 54.25"));
			// Each member's order: a work order of the member's, with the template's line, saved
			// twice (made, then added to the group) into one row.
			Assert.Equal(2, StoreConnector.Execute("SELECT COUNT(*) FROM [Order] o JOIN garlavex_SalesOrder so ON so.RMSId = o.ID WHERE o.Type = 2 AND o.CustomerID IN (" + customers.Substring(1) + ")"));
			// One line row per member order holding item 4, quantity 2 at 25.
			Assert.Equal(2, StoreConnector.Execute("SELECT COUNT(*) FROM [Order] o JOIN garlavex_OrderLine ol ON ol.OrderId = o.ID WHERE o.CustomerID IN (" + customers.Substring(1) + ") AND ol.ProductId = 4 AND ol.Quantity = 2 AND ol.Price = 25"));
		}

		[Fact]
		public void CentralOrdersMakeOneStoreCustomerAndShipToThenReuseThem()
		{
			// As the program that receives Central's orders runs OrderProcess on each order.
			SalesOrder first = CentralOrder();
			// The purchaser step runs before the receiver step; the location is then expected to
			// belong to the customer it created.
			new OrderProcess().CreateOrderPurchaser(first);
			new OrderProcess().CreateOrderReceiver(first);
			Customer created = BusinessRegistry.Factory.CreateCustomer();
			Assert.True(created.Load(first.Purchaser.Id));
			Assert.Equal("Centralia", (string)created.LastName);
			DataRow row = StoreConnector.Row("SELECT c.Address, gc.Address2, c.City, c.State, c.Zip, c.PhoneNumber FROM Customer c JOIN garlavex_customer gc ON gc.RMSId = c.ID WHERE c.ID = " + created.Id.Value);
			Assert.Equal(new object[] { "9 Dune Road", "Flat 2", "Seaside", "OR", "97138", "503-555-0177" }, row.ItemArray);
			Location location = BusinessRegistry.Factory.CreateLocation();
			Assert.True(location.Load(first.ShipToId));
			Assert.Equal(created.Id.Value, location.PartyId.Value);
			Assert.Equal("Rosa", location.FirstName);
			Assert.Equal("1 Harbour Road", location.Address1);

			// CentralOrder builds new objects with the same Central id 7001, so the reuse checked
			// below comes from matching the stored records, not from shared references.
			SalesOrder second = CentralOrder();
			new OrderProcess().CreateOrderPurchaser(second);
			new OrderProcess().CreateOrderReceiver(second);
			Assert.Equal(created.Id.Value, second.Purchaser.Id.Value);
			Assert.Equal(location.Id.Value, second.ShipToId.Value);
			Assert.Single(new Customer().Search("LastName", new BusinessString("Centralia")));
			Assert.Single(location.Query.QueryShipToLocations(created.Id.Value));

			// The purchaser takes the delivery when the order names no other receiver.
			SalesOrder own = CentralOrder();
			// With no receiver, the ship-to id is left as the null id.
			own.Receiver = null;
			new OrderProcess().CreateOrderPurchaser(own);
			new OrderProcess().CreateOrderReceiver(own);
			Assert.True(BusinessId.NullId(own.ShipToId));
		}

		/// <summary>
		/// Each call returns a new order with a new purchaser and receiver carrying the same data.
		/// </summary>
		static SalesOrder CentralOrder()
		{
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.Purchaser = CentralPurchaser();
			order.Receiver = CentralReceiver();
			return order;
		}

		static DeliveryReceiver CentralReceiver()
		{
			DeliveryReceiver receiver = new DeliveryReceiver();
			receiver.FirstName = new BusinessString("Rosa");
			receiver.LastName = new BusinessString("Receiver");
			receiver.Address = new GARLAVEX.Platform.Entities.Address();
			receiver.Address.Address1 = "1 Harbour Road";
			receiver.Address.City = "Portview";
			receiver.Address.Zip = "12345";
			return receiver;
		}

		/// <summary>
		/// GarlavexId 7001 and GlobalId are the identifiers the second call is matched against; the
		/// address includes a second line, which is expected in garlavex_customer.
		/// </summary>
		static PartySummary CentralPurchaser()
		{
			PartySummary purchaser = new PartySummary();
			purchaser.GarlavexId = new BusinessId(7001);
			purchaser.GlobalId = new BusinessString("central-7001");
			purchaser.FirstName = new BusinessString("Omar");
			purchaser.LastName = new BusinessString("Centralia");
			purchaser.Address = new GARLAVEX.Platform.Entities.Address("9 Dune Road", "Seaside", "OR", "97138", "USA");
			purchaser.Address.Address2 = "Flat 2";
			purchaser.Phone = new Phone("503-555-0177");
			return purchaser;
		}

		/// <summary>
		/// Writes one entity as a DTO document: BeginSerialization, SerializeObject, then
		/// EndSerialization, all before the using block disposes the stream.
		/// </summary>
		static void WriteDocument(GARLAVEX.Platform.Data.DTO dto, Entity entity, string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Create))
			{
				dto.BeginSerialization(stream, null);
				dto.SerializeObject(entity);
				dto.EndSerialization();
			}
		}

		/// <summary>
		/// Every customer made here gets the last name Tester and is saved at once, so Id is set
		/// when the method returns.
		/// </summary>
		internal static Customer NewCustomer(string firstName, decimal loyaltyBalance)
		{
			Customer customer = BusinessRegistry.Factory.CreateCustomer();
			customer.FirstName = new BusinessString(firstName);
			customer.LastName = new BusinessString("Tester");
			customer.LoyaltyBalance = loyaltyBalance;
			customer.Save();
			return customer;
		}

		// Every 3 of item 2 bought earn 1 free; the customer has the given number on record.
		static DiscountRule FrequentBuyRule(Customer customer, float history)
		{
			// Buy-3-get-1 history rule on item 2, saved twice: once inside NewRule with the
			// defaults, then with its trigger and award set; the history row comes after, because
			// it needs the rule's id.
			DiscountRule frequent = NewRule(DiscountRuleType.PurchaseHistoryDiscount, DiscountAwardType.PurchaseQuantity, 2);
			frequent.TriggerQty = 3;
			frequent.AwardQty = 1;
			frequent.Save();
			History(customer, frequent, history);
			return frequent;
		}

		// The customer's record of item 2 bought under the rule.
		static void History(Customer customer, DiscountRule rule, float quantity)
		{
			// The product id is always 2 and the money balance 0; only the quantity varies.
			CustomerRuleAssoc assoc = BusinessRegistry.Factory.CreateCustomerRuleAssoc();
			assoc.CustomerId = customer.Id;
			assoc.RuleId = rule.Id;
			assoc.ProductId = new BusinessId(2);
			assoc.QtyBalance = new BusinessQuantity(quantity);
			assoc.Balance = new BusinessMoney(0m);
			assoc.Save();
		}

		/// <summary>
		/// Saves an active, all-customers, POS-only rule with no end date that triggers on quantity
		/// for any product, named after its type and award. An itemId of 0 adds no product link;
		/// callers use that for category, department and whole-sale rules.
		/// </summary>
		static DiscountRule NewRule(DiscountRuleType type, DiscountAwardType award, int itemId)
		{
			DiscountRule rule = BusinessRegistry.Factory.CreateDiscountRule();
			rule.Name = new BusinessString(type + " " + award);
			rule.DiscountRuleType = type;
			rule.AwardType = award;
			rule.Scope = DiscountScope.AllCustomers;
			rule.Status = DiscountStatus.Active;
			rule.ChannelFilter = ChannelType.POS;
			rule.TriggerTarget = DiscountTriggerTarget.AnyProduct;
			rule.TriggerType = DiscountTriggerType.Quantity;
			rule.TimeFrame = TimeFrameType.Forever;
			rule.Save();
			if (itemId != 0)
				new ProductDiscountAssoc(rule.Id, new BusinessId(itemId)).Save();
			return rule;
		}
	}
}
