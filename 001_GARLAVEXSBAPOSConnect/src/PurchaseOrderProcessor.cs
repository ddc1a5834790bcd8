/*
 * Turns a point-of-sale purchase order into a Small Business Accounting vendor bill. Process loads
 * the order and may only mark it processed. Otherwise it resolves the supplier's mapped vendor,
 * asking the user through ConfigureVendorForm while it is unmapped, then adds expense lines for
 * inventory cost, shipping and sales tax and saves the bill. Last, it marks the order processed
 * unless the user cancels after an error. The caller's StepNotification delegate is invoked at
 * several points along each path so progress can be reported. Each inventory cost group is matched
 * to an accounting account through account maps, falling back from department and category to
 * broader mappings.
 */
using System;
using System.Text;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using System.Windows.Forms;
using System.Data;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.Document;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;



namespace GARLAVEX.SBA.POSConnect
{
	public class PurchaseOrderProcessor
	{
		/// <summary>
		/// Invoked with no arguments at each progress point; it is called without a null check, so
		/// the constructor must receive a non-null delegate.
		/// </summary>
		public delegate void StepNotification();

		/// <summary>
		/// Point of sale account id for inventory expense
		/// </summary>
		private const int ExpenseInventoryAccountId = 2;

		/// <summary>
		/// Point of sale account id for shipping paid
		/// </summary>
		private const int ShippingPaidAccountId = 12;

		/// <summary>
		/// Point of sale account id for sales tax paid
		/// </summary>
		private const int SalesTaxPaidAccountId = 13;


	    /// <summary>
		/// SBA Instance
		/// </summary>
		private ISmallBusinessInstance _iSbi;

		/// <summary>
		/// step runner
		/// </summary>
		private StepNotification _stepNotification;


		/// <summary>
		/// PurchaseOrderProcessor creator
		/// </summary>
		/// <param name="iSbi"></param>
		/// <param name="stepNotification"></param>
		public PurchaseOrderProcessor(ISmallBusinessInstance iSbi, StepNotification stepNotification)
		{
			_iSbi = iSbi;
			// Kept for the lifetime of the processor and shared by every Process call.
			_stepNotification = stepNotification;
		}

		/// <summary>
		/// Process
		/// </summary>
		public void Process(BusinessId purchaseOrderId, bool fMarkOnly)
		{
			string errorMsg = "";
			bool bSuccess = true;

			// A null id returns at once, with no logging and no progress notification.
			if (purchaseOrderId == null)
			{
				return;
			}

			Logger.LogNotice(
				Logger.Logs.Trace,
				"PurchaseOrderProcessor.Process",
				"Starting",
				this, 
				string.Format(
					"Processing PurchaseOrder{0}",
					purchaseOrderId.Value));

			PurchaseOrder purchaseOrder = BusinessRegistry.Factory.CreatePurchaseOrder();

			// The result of Load is not checked here, so later steps work with whatever state the
			// object has after the call.
			purchaseOrder.Load(purchaseOrderId);



			// Mark-only path: sets the processed status and the current time, saves, and notifies
			// once; no supplier lookup or bill is made.
			if (fMarkOnly)
			{
				// Mark status
				purchaseOrder.Processed = (PurchaseOrder.ProcessStatus)PurchaseOrder.ProcessStatus.Processed;
				purchaseOrder.ProcessDate = new BusinessDateTime(System.DateTime.Now);

				purchaseOrder.Save();

				// Notify
				_stepNotification();

				Logger.LogNotice(
						Logger.Logs.Trace,
						"PurchaseOrderProcessor.Process",
						string.Format(
							"Processing Purchase Order {0} - Mark Only", 
							purchaseOrderId.Value),
						this, 
						"Complete");

				return;
			}

			Supplier supplier = BusinessRegistry.Factory.CreateSupplier();

			// When the supplier cannot be loaded, the delegate is still called four times here.
			// The failure then reaches the OK/Cancel prompt below, and the vendor loop is skipped
			// because bSuccess is false.
			if (!supplier.Load(purchaseOrder.SupplierId))
			{
				Logger.LogWarning(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.Process",
					null,
					this,
					string.Format(
						"Unable to generate bill for Purchase Order {0}.  No supplier found", 
						purchaseOrder.PONumber.Value));

				_stepNotification();
				_stepNotification();
				_stepNotification();
				_stepNotification();

				errorMsg = string.Format(
					"No supplier found for Purchase Order {0}.  To create this bill, purchase order must have a supplier.",
					purchaseOrder.PONumber.Value);

				bSuccess = false;
			}

			IVendorAccount iVendorAccount = null;

			// Repeats until the supplier has a nonzero vendor id that resolves to an account. For
			// example, a supplier mapped to vendor 7 that no longer exists fails the lookup, its
			// id is reset, and the next pass shows the mapping form again. Cancelling, or closing
			// the form without a mapping, leaves through the break with bSuccess false.
			while (bSuccess && 
				(supplier.SbaVendorId == null || supplier.SbaVendorId.Value == 0 || iVendorAccount == null))
			{
			    if (supplier.SbaVendorId == null || supplier.SbaVendorId.Value == 0)
				{
					Form frm = new ConfigureVendorForm(_iSbi, supplier, false);
					DialogResult result = frm.ShowDialog();

					if (result == DialogResult.Cancel || supplier.SbaVendorId == null || supplier.SbaVendorId.Value == 0)
					{
						Logger.LogWarning(
							Logger.Logs.Trace,
							"PurchaseOrderProcessor.Process",
							null,
							this,
							string.Format(
								"Unable to generate bill for Purchase Order {0}.  No supplier not mapped", 
								purchaseOrder.PONumber.Value));

						_stepNotification();
						_stepNotification();
						_stepNotification();
						_stepNotification();

						errorMsg = string.Format(
							"Point of Sale Supplier {0} in Purchase Order {1} is not mapped to a vendor.  To create this bill, first map supplier to a valid Small Business Accounting vendor.", 
							supplier.Name.Value,
							purchaseOrder.PONumber.Value);

						bSuccess = false;

						break;
					}
				}

				// This point is reached only with a nonzero SbaVendorId: either it was already
				// set, or the form just set it.
				iVendorAccount = _iSbi.VendorAccounts.GetByPrimaryKey(supplier.SbaVendorId.Value) as IVendorAccount;

				if (iVendorAccount == null)
				{
					Logger.LogWarning(
						Logger.Logs.Trace,
						"PurchaseOrderProcessor.Process",
						null,
						this,
						string.Format(
							"Purchase order {0} - Mapped vendor {1} not found.",
							purchaseOrder.PONumber.Value,
							supplier.SbaVendorId.Value));

					// Only the in-memory supplier is changed; it is not saved here.
					supplier.SbaVendorId = new BusinessId();
				}
			}

			IVendorBill iVendorBill;

			// The bill is built only after a supplier and vendor account were found. Its financial
			// date comes from the order's Updated value, not the current time.
			if (bSuccess)
			{
				// create vendor bill
				iVendorBill = _iSbi.CreateVendorBill(false, false);

				//set the Vendor Account Property of the vendor bill
				iVendorBill.VendorAccount = iVendorAccount;

				//set Financial Transaction Date Time of the vendor bill
				iVendorBill.Document.FinancialDateTime = (DateTime)purchaseOrder.Updated;

				// Process purchase order details
				ProcessPurchaseOrderInventoryData(purchaseOrderId, purchaseOrder.Query, iVendorBill);

				// Notify
				_stepNotification();

				// Process shipping
				ProcessPurchaseOrderShipping(purchaseOrder, iVendorBill);

				// Process sales tax
				ProcessPurchaseOrderSalesTax(purchaseOrder, iVendorBill);

				// Notify
				_stepNotification();

				// Save vendor bill and associated details 
				try
				{
					// A bill with no lines is not saved. If every cost, shipping and tax amount is
					// zero or unmapped, bSuccess stays true and the order is still marked
					// processed without a bill.
					if (iVendorBill.VendorBillLines.Count > 0)
					{
						iVendorBill.Document.Save();
					}
				}
				catch (Exception ex)
				{
					// Only SBA exceptions become a user-facing error. Any other exception is
					// rethrown, which skips marking the order processed and the remaining
					// notifications.
					if (ex is ISmallBusinessException)
					{
						Logger.LogError(
							Logger.Logs.Trace,
							"PurchaseOrderProcessor.Process",
							string.Format("Exception saving journal entry for purchase order {0}", purchaseOrderId.Value),
							this,
							ex);
					
						errorMsg = string.Format(
							"Error processing purchase order {0}.\n{1}",
							purchaseOrder.PONumber,
							ex.Message);

						bSuccess = false;
					}
					else
					{
						throw;
					}
				}
			}

			bool bMarkProcessed = true;

			// On any failure the user chooses: OK marks the order processed anyway; Cancel leaves
			// it unprocessed so it can be handled again.
			if (!bSuccess)
			{
				StringBuilder sb = new StringBuilder(512);
				sb.Append(errorMsg);
				sb.Append("\n\nPress OK to mark this purchase order as processed.\nPress Cancel to skip this purchase order.");

				DialogResult mbResult = MessageBox.Show(
					sb.ToString(),
					"Processing Error",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			
				if (mbResult == DialogResult.Cancel)
				{
					bMarkProcessed = false;
				}
			}

			// Notify
			_stepNotification();

			if (bMarkProcessed)
			{
				// Mark the PO as processed
				Logger.LogNotice(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.Process",
					null,
					this,
					string.Format("Purchase Order {0} marked processed", purchaseOrder.PONumber.Value));

				// Same marking as the mark-only path: status Processed and the current local time.
				purchaseOrder.Processed = (PurchaseOrder.ProcessStatus)PurchaseOrder.ProcessStatus.Processed;
				purchaseOrder.ProcessDate = new BusinessDateTime(System.DateTime.Now);

				purchaseOrder.Save();
			}


			Logger.LogNotice(
				Logger.Logs.Trace,
				"PurchaseOrderProcessor.Process",
				string.Format("Processing purchase order {0}", purchaseOrderId.Value),
				this, 
				"Complete");

			// Notify
			_stepNotification();
		}

		/// <summary>
		/// Process inventory details in the purchase order
		/// </summary>
		/// <param name="purchaseOrderId"></param>
		/// <param name="purchaseOrderQueries"></param>
		/// <param name="iVendorBill"></param>
		private void ProcessPurchaseOrderInventoryData(
			BusinessId purchaseOrderId,
			IPurchaseOrderQuery purchaseOrderQueries, 
			IVendorBill iVendorBill)
		{
			string[] fields = null;
			DataSet ds = null;
			BusinessId posAcctId = new BusinessId(ExpenseInventoryAccountId);
			BusinessId itemId = null;
			BusinessId categoryId = null;
			BusinessId departmentId = null;

			ItemAccountMap itemAcctMap;

			// The map for the inventory expense account sets the detail level that groups costs: 0
			// gives one total, 1 groups by department, and 2 by department and category.
			AccountMap acctMap = BusinessRegistry.Factory.CreateAccountMap();
			acctMap.LoadByExternalId(
				GARLAVEX.Entities.Properties.PosAcctId.ToString(), 
				posAcctId.Value);

			int detailLevel = acctMap.Level;

			// Start building query fields
			fields = new string[1 + detailLevel];
			// For level 2 the array becomes {"Cost", "DepartmentId", "CategoryId"}; for level 0 it
			// is just {"Cost"}.
			fields[0] = "Cost";

			int index = 1;
			if (detailLevel >= 1)
			{
				fields[index] = "DepartmentId";
				index++;
			}

			if (detailLevel >= 2)
			{
				fields[index] = "CategoryId";
				index++;
			}

			// Each returned row holds a cost plus the id columns requested for the chosen level.
			ds = purchaseOrderQueries.QueryPurchaseOrderData(fields, purchaseOrderId, detailLevel);

			foreach (DataRow row in ds.Tables[0].Rows)
			{
				// Costs are rounded to two decimals before the zero test, so a group totalling
				// 0.004 becomes 0.00 and adds no line.
				decimal cost = System.Convert.ToDecimal(Math.Round(System.Convert.ToDecimal(row["Cost"]), 2));

				if (cost != 0)
				{
					if (detailLevel >= 1)
					{
						departmentId = new BusinessId(System.Convert.ToInt32(row["DepartmentId"]));
					}
					if (detailLevel >= 2)
					{
						categoryId = new BusinessId(System.Convert.ToInt32(row["CategoryId"]));
					}

					// itemId stays null throughout this method, so the lookup never narrows to a
					// single product.
					itemAcctMap = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
						posAcctId,
						departmentId,
						categoryId,
						itemId);

					// Fallback order is (department, category), then (department, 0), then (0, 0).
					// For example, if department 5 with category 9 is unmapped but department 5
					// alone is mapped, the line uses department 5's account and the description
					// omits the category.
					if (itemAcctMap == null &&
						categoryId != null && categoryId.Value != 0)
					{
						// Category + Department is not mapped, fall back to mapping for department in general
						categoryId = new BusinessId(0);

						itemAcctMap =  BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
							posAcctId,
							departmentId,
							categoryId,
							itemId);
					}

					// After the category fallback categoryId is already 0, so this lookup asks for
					// the default mapping. At level 1 categoryId is null and the category step is
					// skipped.
					if (itemAcctMap == null &&
						departmentId != null && departmentId.Value != 0)
					{
						// Department is not mapped, fall back to default mapping
						departmentId = new BusinessId(0);

						itemAcctMap =  BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
							posAcctId,
							departmentId,
							categoryId,
							itemId);
					}

					if (itemAcctMap != null)
					{
						Logger.LogNotice(
							Logger.Logs.Trace,
							"PurchaseOrderProcessor.ProcessPurchaseOrderInventoryData",
							string.Format("Purchase Order {0}", purchaseOrderId.Value),
							this,
							string.Format(
								"Calculated inventory cost of {0} for department {1}, category {2}",
								cost,
								departmentId != null ? departmentId.Value : 0,
								categoryId != null ? categoryId.Value : 0));

						// add vendor bill line
						IExpenseLine expenseLine = (IExpenseLine)iVendorBill.CreateVendorBillLine(DocumentLineType.Expense);

						// The description uses the ids after any fallback, so it names only the
						// level whose mapping was actually used.
						expenseLine.Description = GenerateBillLineDescription(
							departmentId, categoryId, itemId);
						expenseLine.UnitPrice = cost;
						expenseLine.FinancialAccount = 
							(IFinancialAccount)_iSbi.AccountFactory.GetAccount(itemAcctMap.SbaAcctId.Value);
					}
					else
					{
						// An unmapped group gets no bill line and a message box. Processing
						// continues without setting a failure flag, so the saved bill can lack
						// this cost.
						Logger.LogError(
							Logger.Logs.Trace,
							"PurchaseOrderProcessor.ProcessPurchaseOrderInventoryData",
							string.Format("PurchaseOrder {0}", purchaseOrderId.Value),
							this,
							string.Format(
								"Sales account map not found for department {0}, category {1}",
								departmentId != null ? departmentId.Value : 0,
								categoryId != null ? categoryId.Value : 0));

						MessageBox.Show(
							string.Format("Point of Sale Account {0} used in purchase order {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
								acctMap.PosAcctName.Value,
								purchaseOrderId.Value));
					}
				}
			}
		}
		
		/// <summary>
		/// Generate a bill line description based on the department, category, and/or item level
		/// </summary>
		/// <param name="departmentId"></param>
		/// <param name="categoryId"></param>
		/// <param name="itemId"></param>
		/// <returns></returns>
		private string GenerateBillLineDescription(BusinessId departmentId, BusinessId categoryId, BusinessId itemId)
		{
			// Starts from a fixed label and appends one segment per id that is nonzero and loads.
			// For example, department "Toys" and category "Puzzles" give "Inventory Purchase /
			// Department: Toys / Category: Puzzles". Null, zero or unloadable ids add nothing.
			string description = "Inventory Purchase";

			if (departmentId != null && departmentId.Value != 0)
			{
				Department department = BusinessRegistry.Factory.CreateDepartment();
				if (department.Load(departmentId))
				{
					description += (" / Department: " + (string)department.Name);
				}
			}

			if (categoryId != null && categoryId.Value != 0)
			{
				DepartmentCategory category = BusinessRegistry.Factory.CreateDepartmentCategory();
				if (category.Load(categoryId))
				{
					description += (" / Category: " + (string)category.Name);
				}
			}

			if (itemId != null && itemId.Value != 0)
			{
				Product product = BusinessRegistry.Factory.CreateProduct();
				if (product.Load(itemId))
				{
					description += (" / Product: " + (string)product.Name);
				}
			}

			return description;
		}

		/// <summary>
		/// ProcessPurchaseOrderSalesTax
		/// </summary>
		/// <param name="po"></param>
		/// <param name="bill"></param>
		private void ProcessPurchaseOrderSalesTax(PurchaseOrder po, IVendorBill bill)
		{
			SimpleAccountMap acctMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

			string[] fields = new string[] {"Cost"};

			// Detail level 0 requests the order's cost as one figure, and only the first row is
			// used.
			DataSet ds = po.Query.QueryPurchaseOrderData(fields, po.Id, 0);

			// With no data there is no base for tax, so no line is added.
			if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
			{
				return;
			}

			// TaxRate is read as a percentage of the cost. For example, a rate of 8.25 on a cost
			// of 200.00 gives 16.50 after rounding to two decimals.
			decimal tax = Math.Round(System.Convert.ToDecimal(po.TaxRate) / 100.0m * System.Convert.ToDecimal(ds.Tables[0].Rows[0]["Cost"]), 2);

			if (tax == 0)
			{
				//no sales tax
				return;
			}

			// The tax line needs a simple account map for the sales-tax-paid point-of-sale
			// account. If that map is missing, the user sees a message and the bill goes on
			// without tax.
			if (acctMap.LoadByExternalId("PosAcctId", SalesTaxPaidAccountId))
			{
				Logger.LogNotice(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.ProcessPurchaseOrderSalesTax",
					string.Format("Purchase Order {0}", po.Id.Value),
					this,
					string.Format("Calculated sales tax paid of {0}", tax));

				// add vendor bill line
				IExpenseLine line = (IExpenseLine)bill.CreateVendorBillLine(DocumentLineType.Expense);
				line.UnitPrice = tax;
				line.Description = "Sales Tax";
				line.FinancialAccount = (IFinancialAccount)_iSbi.AccountFactory.GetAccount(acctMap.SbaAcctId.Value);
			}
			else
			{
				Logger.LogError(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.ProcessPurchaseOrderSalesTax",
					string.Format("Purchase Order {0}", po.Id.Value),
					this,
					"Sales Tax Paid account map not found");

				// The message shows the numeric point-of-sale account id, because no account name
				// is loaded on this path.
				MessageBox.Show(
					string.Format("Point of Sale Account {0} used in purchase order {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
						SalesTaxPaidAccountId,
						po.Id.Value));
			}
		}

		/// <summary>
		/// ProcessPurchaseOrderShipping
		/// </summary>
		/// <param name="po"></param>
		/// <param name="bill"></param>
		private void ProcessPurchaseOrderShipping(PurchaseOrder po, IVendorBill bill)
		{
			// The shipping cost is used as stored, without rounding, and zero means no shipping
			// line.
			decimal shipping = po.ShippingCost.Value;

			if (shipping == 0)
			{
				// no shipping
				return;
			}

			SimpleAccountMap acctMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

			// Like the tax line, shipping is booked only if the shipping-paid account is mapped;
			// otherwise the bill is saved without it and the user is told.
			if (acctMap.LoadByExternalId("PosAcctId", ShippingPaidAccountId))
			{
				Logger.LogNotice(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.ProcessPurchaseOrderSalesTax",
					string.Format("Purchase Order {0}", po.Id.Value),
					this,
					string.Format("Calculated shipping of {0}", shipping));

				// add vendor bill line
				IExpenseLine line = (IExpenseLine)bill.CreateVendorBillLine(DocumentLineType.Expense);
				line.UnitPrice = shipping;
				line.Description = "Shipping";
				line.FinancialAccount = (IFinancialAccount)_iSbi.AccountFactory.GetAccount(acctMap.SbaAcctId.Value);
			}
			else
			{
				Logger.LogError(
					Logger.Logs.Trace,
					"PurchaseOrderProcessor.ProcessPurchaseOrderShipping",
					string.Format("Purchase Order {0}", po.Id.Value),
					this,
					"Sales Tax Paid account map not found");

				MessageBox.Show(
					string.Format("Point of Sale Account {0} used in purchase order {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
						ShippingPaidAccountId,
						po.Id.Value));
			}
		}

	}
}
