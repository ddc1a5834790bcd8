/*
 * Drives the add-in's posting wizard and vendor sync against the store database and a private copy
 * of the sample ledger. Each test first clears batch, purchase-order and supplier rows, copies the
 * ledger file and logs on. A WinForms timer answers the modal dialogs the jobs open and records
 * their text, so a test can assert which dialogs appeared. MapAccounts points the POS account ids
 * at ledger accounts before any posting. Balances then reopens the ledger file and sums debit
 * minus credit per account, which lets the tests check postings by their net amounts.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.SBA.POSConnect;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The add-in's posting wizard (POS_ProcessBatch: SelectBatchForm, SelectPurchaseOrderForm,
	/// ProcessingStatusForm) and vendor synchronization (POS_SyncVendors) against the seeded store
	/// database and a copy of the ledger stand-in's SampleCompany.xml. Needs a display (Xvfb).
	/// </summary>
	public class PostingTests : IDisposable
	{
		// Accounts and the tax code of SampleCompany.xml.
		const int Checking = 1, InventoryAsset = 4, Payables = 5, SalesTaxPayable = 7, SalesAccount = 10, CostOfGoods = 12, FreightIn = 13, OverShort = 14, BankCharges = 15, StateTax = 40;

		/// <summary>
		/// Each test gets its own ledger copy, so postings from one test never reach another.
		/// </summary>
		string _ledgerFile;
		SmallBusinessInstance _ledger;
		/// <summary>
		/// Holds the type name and text of each dialog the timer answered, in the order they were
		/// answered.
		/// </summary>
		ArrayList _dialogs = new ArrayList();
		/// <summary>
		/// A WinForms timer ticks on the UI thread while messages are pumped, including inside a
		/// modal dialog's loop, so it can answer that dialog.
		/// </summary>
		Timer _answer = new Timer();
		// The ledger account the account mapping dialog picks with OK (0: the dialog is closed).
		int _pick;

		public PostingTests()
		{
			StoreConnector.Install();
			// Deleting these rows gives every test the same starting state for the Processed
			// checks.
			StoreConnector.Execute("DELETE FROM garlavex_TransactionBatch");
			StoreConnector.Execute("DELETE FROM garlavex_PurchaseOrder");
			StoreConnector.Execute("DELETE FROM garlavex_Supplier");
			// A GUID in the file name keeps each test's ledger copy separate.
			_ledgerFile = Path.Combine(TestMachine.Folder, "Ledger-" + Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(Path.Combine(Path.GetDirectoryName(typeof(SmallBusinessInstance).Assembly.Location), "SampleCompany.xml"), _ledgerFile);
			_ledger = new SmallBusinessInstance();
			_ledger.LogOn(_ledgerFile, "");

			// Answers the dialogs the jobs open: a conflict is mapped to the supplier offered, a
			// mapping dialog picks _pick when set, anything else (message boxes) is closed; all are recorded.
			_answer.Interval = 200;
			_answer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// Forms that are not modal or not visible are skipped.
					if (!form.Modal || !form.Visible) continue;
					// A form with the private field msgbox_text is recorded under that text; any
					// other form is recorded under its title.
					FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					_dialogs.Add(form.GetType().Name + ": " + (text != null ? text.GetValue(form) : form.Text));
					if (form is SupplierSyncConflict)
						((Button)form.AcceptButton).PerformClick();
					else if (form.GetType().Name == "ConfigureAccountForm" && _pick != 0)
					{
						// The account box's rows are matched through their Id property, read by
						// reflection; OK is clicked even if no row matched.
						ComboBox accounts = (ComboBox)form.Controls.Find("sbaAccountBox", true)[0];
						foreach (object row in accounts.Items)
							if ((int)row.GetType().GetProperty("Id").GetValue(row, null) == _pick)
								accounts.SelectedItem = row;
						((Button)form.AcceptButton).PerformClick();
					}
					else
						form.Close();
					// Only one dialog is handled per tick; any other dialog waits for the next
					// tick 200 ms later.
					return;
				}
			};
			_answer.Start();
		}

		public void Dispose()
		{
			_answer.Dispose();
		}

		/// <summary>The broad maps the account mapping job saves, on the lookups it installs.</summary>
		static void MapAccounts()
		{
			// The lookups are installed first because every mapping row below must already exist;
			// each LoadByExternalId is asserted to succeed.
			MapUtils.InstallDatabaseLookups();
			MapItem(AccountMap.AcctId.AcctIdSales, SalesAccount);
			MapItem(AccountMap.AcctId.AcctIdCOGS, CostOfGoods);
			MapItem(AccountMap.AcctId.AcctIdInventory, InventoryAsset);
			MapTender(AccountMap.AcctId.AcctIdTenderReceived, Checking);
			MapTender(AccountMap.AcctId.AcctIdTenderPaidOut, BankCharges);
			MapTender(AccountMap.AcctId.AcctIdTenderOverShort, OverShort);
			// Rounding errors share the over/short account.
			MapTender(AccountMap.AcctId.AcctIdTenderRoundingError, OverShort);
			MapSimple(AccountMap.AcctId.AcctIdShipping, FreightIn);
			MapSimple(AccountMap.AcctId.AcctIdSalesTaxPaid, BankCharges);
			TaxAccountMap tax = new TaxAccountMap();
			// Collected tax maps to a tax code rather than an account; Balances shows its lines on
			// the code's liability account, SalesTaxPayable.
			Assert.True(tax.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdTaxCollected));
			tax.SbaTaxCodeId = new BusinessId(StateTax);
			tax.Save();
		}

		static void MapItem(AccountMap.AcctId acctId, int account)
		{
			ItemAccountMap map = new ItemAccountMap();
			// Passing account 0 is how a test leaves a POS account unmapped.
			Assert.True(map.LoadByExternalId("PosAcctId", (int)acctId));
			map.SbaAcctId = new BusinessId(account);
			map.Save();
		}

		static void MapTender(AccountMap.AcctId acctId, int account)
		{
			TenderAccountMap map = new TenderAccountMap();
			Assert.True(map.LoadByExternalId("PosAcctId", (int)acctId));
			map.SbaAcctId = new BusinessId(account);
			map.Save();
		}

		static void MapSimple(AccountMap.AcctId acctId, int account)
		{
			SimpleAccountMap map = new SimpleAccountMap();
			Assert.True(map.LoadByExternalId("PosAcctId", (int)acctId));
			map.SbaAcctId = new BusinessId(account);
			map.Save();
		}

		/// <summary>
		/// Runs the wizard as POS_ProcessBatch builds it, leaving checked only the batch and
		/// purchase order named (0 for none), and posts (or only marks) them.
		/// </summary>
		ArrayList RunWizard(int batch, int purchaseOrder, bool markOnly)
		{
			// The three forms are added in the order the wizard pages run: batches, purchase
			// orders, status.
			WizardController controller = new WizardController();
			SelectBatchForm batches = new SelectBatchForm(controller, _ledger, null, null);
			SelectPurchaseOrderForm orders = new SelectPurchaseOrderForm(controller, _ledger, null, null);
			ProcessingStatusForm status = new ProcessingStatusForm(controller, _ledger, null, null);
			controller.AddDialog(batches);
			controller.AddDialog(orders);
			controller.AddDialog(status);
			controller.Start();
			ArrayList listed = new ArrayList();
			ListBox batchList = (ListBox)batches.Controls.Find("batchListBox", true)[0];
			// Index 0 is skipped. Every other row's id is collected, so a test can see which
			// batches the wizard still offers.
			for (int i = 1; i < batchList.Items.Count; i++)
			{
				BatchRowData row = (BatchRowData)batchList.Items[i];
				listed.Add(row.Id.Value);
				if (row.Id.Value != batch)
					batchList.SelectedIndex = i;
			}
			((Button)batches.NavigateNext).PerformClick();
			ListBox orderList = (ListBox)orders.Controls.Find("purchaseOrderListBox", true)[0];
			for (int i = 1; i < orderList.Items.Count; i++)
				if (((PurchaseOrderRowData)orderList.Items[i]).Id.Value != purchaseOrder)
					orderList.SelectedIndex = i;
			((Button)orders.NavigateNext).PerformClick();
			// Every check box on the status page gets the markOnly value before OK and Finish are
			// clicked.
			foreach (Control control in status.Controls)
				if (control is CheckBox)
					((CheckBox)control).Checked = markOnly;
			((Button)status.AcceptButton).PerformClick();
			((Button)status.NavigateFinish).PerformClick();
			Assert.True(controller.Complete);
			return listed;
		}

		/// <summary>Debit minus credit per account of the saved documents (a tax line is on its tax code's liability account).</summary>
		Hashtable Balances(out int journalEntries, out int vendorBills)
		{
			// Reads the file through a separate logon, not through the instance the wizard posts
			// through.
			SmallBusinessInstance ledger = new SmallBusinessInstance();
			ledger.LogOn(_ledgerFile, "");
			journalEntries = ledger.JournalEntries.Count;
			vendorBills = ledger.VendorBills.Count;
			Hashtable balances = new Hashtable();
			foreach (DataRowView line in ledger.DocumentLines)
			{
				int account = (int)line["AccountID"];
				decimal amount = (decimal)line["Debit"] - (decimal)line["Credit"];
				// An account seen for the first time starts from 0m; for example, a 44.00 credit
				// to sales leaves -44.00.
				balances[account] = (balances[account] == null ? 0m : (decimal)balances[account]) + amount;
			}
			return balances;
		}

		static int Processed(string table, string key, int id)
		{
			// Returns whatever Execute gives for this query; the mark-only test expects -1 for a
			// batch it never selected.
			return StoreConnector.Execute("SELECT Processed FROM " + table + " WHERE " + key + " = " + id);
		}

		[Fact]
		public void PostingABatchWritesOneBalancedJournalEntryAndMarksTheBatch()
		{
			MapAccounts();
			ArrayList listed = RunWizard(1, 0, false);
			// Both batches are offered as unprocessed, and only batch 1 is posted.
			Assert.Equal(new int[] { 1, 2 }, (int[])listed.ToArray(typeof(int)));
			Assert.Empty(_dialogs);

			int journalEntries, vendorBills;
			Hashtable balances = Balances(out journalEntries, out vendorBills);
			Assert.Equal(1, journalEntries);
			// store.sql's batch 1: sold 44.00, cost 21.30, tax 2.34, tenders 46.34.
			Assert.Equal(-44.00m, balances[SalesAccount]);
			Assert.Equal(21.30m, balances[CostOfGoods]);
			Assert.Equal(-21.30m, balances[InventoryAsset]);
			Assert.Equal(-2.34m, balances[SalesTaxPayable]);
			Assert.Equal(46.34m, balances[Checking]);
			// Debits 21.30 + 46.34 = 67.64 equal credits 44.00 + 21.30 + 2.34 = 67.64, so the
			// single entry balances across exactly five accounts.
			Assert.Equal(5, balances.Count);

			Assert.Equal(1, Processed("garlavex_TransactionBatch", "BatchNumber", 1));
			// Once batch 1 is marked, a second run offers only batch 2.
			Assert.Equal(new int[] { 2 }, (int[])RunWizard(0, 0, false).ToArray(typeof(int)));
		}

		[Fact]
		public void AnUnmappedAccountOpensTheMappingDialogAndPostsToThePickedAccount()
		{
			MapAccounts();
			// Unmapping sales makes the job open the mapping dialog, where the timer picks
			// SalesAccount.
			MapItem(AccountMap.AcctId.AcctIdSales, 0);
			_pick = SalesAccount;
			RunWizard(1, 0, false);
			Assert.Equal(new string[] { "ConfigureAccountForm: Configure Account Map" }, (string[])_dialogs.ToArray(typeof(string)));

			int journalEntries, vendorBills;
			Hashtable balances = Balances(out journalEntries, out vendorBills);
			Assert.Equal(1, journalEntries);
			Assert.Equal(-44.00m, balances[SalesAccount]);
			Assert.Equal(5, balances.Count);
			ItemAccountMap sales = new ItemAccountMap();
			Assert.True(sales.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSales));
			// The account picked in the dialog is saved back to the sales mapping.
			Assert.Equal(SalesAccount, sales.SbaAcctId.Value);
			Assert.Equal(1, Processed("garlavex_TransactionBatch", "BatchNumber", 1));
		}

		[Fact]
		public void MarkOnlyMarksTheBatchWithoutPosting()
		{
			// No accounts are mapped here, yet marking alone succeeds and writes nothing to the
			// ledger.
			RunWizard(2, 0, true);
			int journalEntries, vendorBills;
			Assert.Empty(Balances(out journalEntries, out vendorBills));
			Assert.Equal(0, journalEntries);
			Assert.Equal(1, Processed("garlavex_TransactionBatch", "BatchNumber", 2));
			// Batch 1 was not selected, so it keeps the unmarked value.
			Assert.Equal(-1, Processed("garlavex_TransactionBatch", "BatchNumber", 1));
		}

		[Fact]
		public void AReceivedPurchaseOrderBecomesOneVendorBillForTheMappedVendor()
		{
			MapAccounts();
			// Shipping and tax are set only for this test and are reset in the finally block,
			// because the PurchaseOrder table outlives each test.
			StoreConnector.Execute("UPDATE PurchaseOrder SET ShippingCost = 9.50, TaxRate = 5 WHERE ID = 1");
			Supplier supplier = new Supplier();
			Assert.True(supplier.Load(new BusinessId(3)));
			// Maps supplier 3 to vendor 21, and the bill is expected on that vendor.
			supplier.SbaVendorId = new BusinessId(21);
			supplier.Save();
			try
			{
				RunWizard(0, 1, false);
			}
			finally
			{
				StoreConnector.Execute("UPDATE PurchaseOrder SET ShippingCost = 0, TaxRate = 0 WHERE ID = 1");
			}
			Assert.Empty(_dialogs);

			int journalEntries, vendorBills;
			Hashtable balances = Balances(out journalEntries, out vendorBills);
			Assert.Equal(0, journalEntries);
			Assert.Equal(1, vendorBills);
			SmallBusinessInstance ledger = new SmallBusinessInstance();
			ledger.LogOn(_ledgerFile, "");
			Assert.Equal(21, (int)ledger.VendorBills[0]["VendorID"]);
			Assert.Equal(new DateTime(2006, 2, 20, 10, 0, 0), (DateTime)ledger.VendorBills[0]["FinancialDateTime"]);
			// PO-1001 received 81.00; shipping 9.50; tax 5% of 81.00 = 4.05.
			Assert.Equal(81.00m, balances[InventoryAsset]);
			Assert.Equal(9.50m, balances[FreightIn]);
			// Tax lands on BankCharges because MapAccounts maps SalesTaxPaid to that account.
			Assert.Equal(4.05m, balances[BankCharges]);
			// Payables is credited with the whole bill: 81.00 + 9.50 + 4.05 = 94.55.
			Assert.Equal(-94.55m, balances[Payables]);
			Assert.Equal(4, balances.Count);
			Assert.Equal(1, Processed("garlavex_PurchaseOrder", "PurchaseOrderID", 1));
		}

		[Fact]
		public void SyncVendorsCreatesSuppliersAndVendorsAndMapsAConflictingName()
		{
			// A supplier named like vendor 21 forces the sync to raise a conflict, which the timer
			// accepts.
			Supplier namesake = new Supplier();
			namesake.Name = new BusinessString("Cedar Tools Wholesale");
			namesake.Code = new BusinessString("CEDARTOOLS");
			namesake.Save();
			try
			{
				SyncVendors sync = new SyncVendors(_ledger);
				sync.Show();
				((Button)sync.AcceptButton).PerformClick();
				sync.Close();
				// The conflict dialog comes first, and one other dialog is answered after it.
				Assert.Equal(2, _dialogs.Count);
				Assert.StartsWith("SupplierSyncConflict", (string)_dialogs[0]);

				// Vendor 20 had no supplier: one is made from it.
				ArrayList made = new Supplier().Search("Name", new BusinessString("Northfield Seed Co."));
				Assert.Single(made);
				Assert.Equal(20, ((Supplier)made[0]).SbaVendorId.Value);
				Assert.Equal("Dana Kessler", (string)((Supplier)made[0]).ContactName);
				// Vendor 21's namesake was mapped, not duplicated.
				Assert.True(namesake.Load(namesake.Id));
				Assert.Equal(21, namesake.SbaVendorId.Value);
				Assert.Single(new Supplier().Search("Name", new BusinessString("Cedar Tools Wholesale")));
				// Supplier 1 had no vendor: one is made from it and mapped.
				Supplier alder = new Supplier();
				Assert.True(alder.Load(new BusinessId(1)));
				SmallBusinessInstance ledger = new SmallBusinessInstance();
				ledger.LogOn(_ledgerFile, "");
				IVendorAccount vendor = ledger.VendorAccounts.GetByPrimaryKey(alder.SbaVendorId.Value);
				Assert.Equal("Alder Creek Provisions", vendor.Name);
				Assert.Equal("Millbrook", vendor.CustomerVendorAddresses.GetByType(CustomerVendorAddressType.MainAddress).City);
			}
			finally
			{
				// Deletes every supplier with an id above 3, which includes the namesake and any
				// supplier the sync made.
				foreach (Supplier added in new Supplier().GetAll())
					if (added.Id.Value > 3)
						added.Delete();
			}
		}
	}
}
