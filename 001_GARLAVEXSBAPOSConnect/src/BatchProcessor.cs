/*
 * Posts one closed point-of-sale transaction batch to Small Business Accounting as a single
 * journal entry, or only stamps the batch as processed. BatchProcessor.Process loads the batch and
 * creates one IJournalEntry. It then passes that entry, in a fixed order, to one private method
 * per kind of amount. Each method queries the batch through the shared ITransactionBatchQuery,
 * maps every nonzero amount to an accounting account or tax code, and appends a debit or credit
 * line. A step that cannot map an amount returns false, and the later steps are then skipped.
 * Process saves the entry only when every step succeeded, lets the user decide what to do after a
 * failure, marks the batch, and reports progress through a callback after each stage.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Entities;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
  /// <summary>
  /// Class contains functionality related to processing one or more POS transaction batches posting to the SBA
  /// </summary>
  public class BatchProcessor
  {
    /// <summary>
    /// Accounting instance set once by the constructor and shared by every Process call. It creates
    /// the journal entry, resolves mapped account and tax code ids into objects for each line, and
    /// is handed to each ConfigureAccountForm prompt.
    /// </summary>
    private ISmallBusinessInstance _iSbi;
    /// <summary>
    /// Progress callback, invoked without a null check, so it must be non-null. A posting run that
    /// completes calls it 17 times and a mark-only run calls it once. A null batch id returns
    /// before any call.
    /// </summary>
    private StepNotification _stepNotification;

    /// <summary>
    /// Construct instance of class
    /// </summary>
    /// <param name="iSbi">SBI object from API to provide access to SBA</param>
    /// <param name="stepNotification">Delegate to invoke once minimal unit of processing has occurred</param>
    public BatchProcessor(ISmallBusinessInstance iSbi, StepNotification stepNotification)
    {
      // Both dependencies are stored as given, with no validation. The mark-only path of Process
      // never touches the accounting instance. The posting path dereferences it as soon as it
      // creates the journal entry.
      _iSbi = iSbi;
      _stepNotification = stepNotification;
    }

    /// <summary>
    /// Method responsible for tying together all of the individual pieces of posting to SBA
    /// </summary>
    /// <param name="batchId">Batch identifier corresponding to records we need to post</param>
    /// <param name="fMarkOnly">If true, do not post anything, just mark as processed</param>
    public void Process(BusinessId batchId, bool fMarkOnly)
    {
      // Success flag threaded through the whole run. Each later step runs only while it is still
      // true, it decides whether the entry is saved, and when false it brings up the OK/Cancel
      // prompt at the end.
      bool result;
      // Default text for that prompt. It is replaced only when saving throws an accounting
      // exception, so a failure inside any mapping step shows this text.
      string errorMsg = "Unable to map account information";

      // A null id returns before any logging, loading or step notification, so a caller counting
      // steps sees nothing for it.
      if (batchId == null)
        return;

      // Paired with the Complete notice near the end of the method. An exception that escapes
      // Process leaves a Starting entry in the log with no matching Complete.
      Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.Process", string.Format("Processing Batch {0}", batchId.Value), this, "Starting");

      //Load batch entity
      TransactionBatch transactionBatch = BusinessRegistry.Factory.CreateTransactionBatch();
      // Loads the stored batch. Its Id, RegisterId and CloseTime feed the memo and the entry date,
      // and the same object is saved again when the batch is marked.
      transactionBatch.Load(batchId);

      // Mark-only mode skips every query and the journal entry. The batch is stamped processed
      // with the current local time and saved, one step is reported, and the method returns.
      if (fMarkOnly)
      {
        // Same three stamping steps as the end of a posting run, so both routes leave Processed
        // and ProcessDate set in the same way.
        transactionBatch.Processed = TransactionBatch.ProcessStatus.Processed;
        transactionBatch.ProcessDate = new BusinessDateTime(DateTime.Now);
        transactionBatch.Save();
        _stepNotification();

        Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.Process", string.Format("Processing Batch {0} - Mark Only", batchId.Value), this, "Complete");
        return;
      }

      //Query TransactionBatchQuery entity
      ITransactionBatchQuery transactionBatchQueries = transactionBatch.Query;

      //Create journal entry line
      IJournalEntry journalEntry = _iSbi.CreateJournalEntry();
      // Memo identifying the source. For batch 42 on register 3 it reads 'POS Transaction - Batch
      // #42, Register #3, Closed ' followed by the close time in its default string form.
      journalEntry.Memo = string.Format("POS Transaction - Batch #{0}, Register #{1}, Closed {2}", transactionBatch.Id.Value, transactionBatch.RegisterId.Value, transactionBatch.CloseTime.Value);
      // The entry is dated at the batch close time rather than at posting time, so a batch posted
      // days later still falls on the day it was closed.
      journalEntry.FinancialDateTime = (DateTime)transactionBatch.CloseTime;

      //Get Sales data
      result = ProcessSalesData(batchId, transactionBatchQueries, journalEntry);
      // Progress is reported after every step whether the step ran or was skipped, so a failing
      // batch produces the same number of notifications as a good one.
      _stepNotification();

      //Get Tax data
      if (result)
        result = ProcessTaxData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get debit surchage data
      if (result)
        result = ProcessDebitSurchargeData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get cashback surchage data
      if (result)
        result = ProcessCashBackSurchargeData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get tender data
      if (result)
        result = ProcessTenderData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get COGS data
      if (result)
        result = ProcessCOGSData(batchId, transactionBatchQueries, journalEntry);
      // The COGS step above and the inventory step below both read the Cost figures. One debits
      // them and the other credits them, so the cost side of the entry balances only when both
      // have run.
      _stepNotification();

      //Get Inventory data
      if (result)
        result = ProcessInventoryData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get Tender Paid data
      if (result)
        result = ProcessTenderPaidData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get OverShort data
      if (result)
        result = ProcessOverShortData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get Rounding data
      if (result)
        result = ProcessRoundingData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get Shipping Income data
      if (result)
        result = ProcessShippingIncomeData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //The remaining data is only processed when the point of sale target is MSRMS12.
      //Get Layaway data
      if (result && Utils.PointOfSaleTarget() == "MSRMS12")
        result = ProcessLayawayData(batchId, transactionBatchQueries, journalEntry);
      // Utils.PointOfSaleTarget() is evaluated again for each of these four steps. When it is not
      // MSRMS12 the step is skipped, result keeps its value, and a batch that succeeded so far
      // still saves.
      _stepNotification();

      //Get Customer Deposit data
      if (result && Utils.PointOfSaleTarget() == "MSRMS12")
        result = ProcessCustomerDepositData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get Customer Account data
      if (result && Utils.PointOfSaleTarget() == "MSRMS12")
        result = ProcessCustomerAccountData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Get Commission data
      if (result && Utils.PointOfSaleTarget() == "MSRMS12")
        result = ProcessCommissionData(batchId, transactionBatchQueries, journalEntry);
      _stepNotification();

      //Save journal entry.  If we have data...
      bool fMarkOnly2 = true;
      // Only the save is guarded. An exception thrown by any step above, for example a failed
      // query, escapes Process, and the batch is neither saved nor marked.
      try
      {
        // Nothing is saved when a step failed or when every amount was zero or absent. In the
        // empty case result stays true, so the batch is still marked processed without any journal
        // entry.
        if (result && journalEntry.JournalEntryLines.Count > 0)
          journalEntry.Save();
      }
      catch (Exception savingException)
      {
        // Only accounting API exceptions are turned into a user prompt. Any other exception is
        // rethrown by the bare throw with its stack trace kept, and the batch stays unprocessed.
        if (savingException is ISmallBusinessException)
        {
          // Logged with the exception before the cause is inspected, so the full details are kept
          // even though the user sees only the short text.
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.Process", string.Format("Exception saving journal entry for batch {0}", batchId.Value), this, savingException);

          ISmallBusinessException e = (ISmallBusinessException)savingException;
          // An unbalanced entry gets a plain-language message. For example, lines with 100.00 of
          // credits and 99.99 of debits would raise it. Every other cause shows the API's own
          // error string.
          if (e.ErrorCause == SmallBusinessAccountingErrorCause.BalanceNotEqualsZero)
            errorMsg = "The batch cannot be posted to the General Ledger since the batch debits do not equal credits";
          else
            errorMsg = e.ErrorString;

          // Treating a failed save as a failure sends it through the same OK/Cancel prompt as a
          // mapping failure.
          result = false;
        }
        else
          throw;
      }

      //Check if we had a non-exception processing error...
      if (!result)
      {
        // For batch 42 after a mapping failure, the text is 'Error processing batch 42.', then
        // 'Unable to map account information', then a blank line and the two button instructions.
        // The 512 is only the builder's starting capacity.
        StringBuilder sb = new StringBuilder(512);
        sb.AppendFormat("Error processing batch {0}.\n", batchId.Value);
        sb.Append(errorMsg);
        sb.Append("\n\nPress OK to mark this batch as processed.\nPress Cancel to skip this batch.");

        DialogResult dr;
        // Modal prompt that blocks the calling thread until it is answered, so Process must run
        // where a message box can be shown.
        dr = MessageBox.Show(sb.ToString(), "Processing Error", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

        // Cancel clears fMarkOnly2, which leaves the batch unprocessed so it can be retried after
        // the accounts are mapped. OK keeps the flag set, so the batch is marked processed even
        // though no journal entry was saved for it.
        if (dr == DialogResult.Cancel)
          fMarkOnly2 = false;
      }
      // Reported whether or not a prompt was shown, keeping the step count fixed.
      _stepNotification();

      //Mark transaction complete
      if (fMarkOnly2)
      {
        // fMarkOnly2 is true for a clean run, for a run with nothing to post, and for a failure
        // the user accepted with OK.
        transactionBatch.Processed = TransactionBatch.ProcessStatus.Processed;
        transactionBatch.ProcessDate = new BusinessDateTime(DateTime.Now);
        transactionBatch.Save();
      }

      Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.Process", string.Format("Processing Batch {0}", batchId.Value), this, "Complete");
      // Final notification, sent after the completion notice is logged.
      _stepNotification();
    }

    /// <summary>
    /// Process sales data for batch
    /// </summary>
    private bool ProcessSalesData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Returns true when every nonzero sales row was mapped and posted, or when the batch has no
      // sales summary at all. After telling the user about the first unmapped row it returns
      // false. Positive amounts become credits and negative amounts become debits. Any cent gap
      // between the batch total and the sum of the posted rows goes to the top-level sales
      // account, so the sales lines always net to the summary figure.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      // The department and category ids stay null below the configured map level. Level 0 leaves
      // both null, level 1 sets only the department, and level 2 sets both. Every lookup receives
      // whatever these hold.
      BusinessId departmentId = null;
      BusinessId categoryId = null;
      // itemId is passed to every lookup but never assigned, so item-level mappings are never
      // consulted here.
      BusinessId itemId = null;
      // total is the batch figure from the summary query. runningTotal sums only the nonzero rows
      // handled below. Their rounded difference becomes the balancing line.
      decimal total = 0;
      decimal runningTotal = 0;
      // The level of the sales mapping controls how many grouping columns the detail query is
      // asked for and which ids are read from each row.
      AccountMap salesAccountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdSales);
      int level = salesAccountMap.Level;

      //Get the total sales for the batch
      columns = new String[]{"Full Price", "Price"};
      // Summary query for the whole batch. Only the Price column of its first row is used, as the
      // total.
      ds = transactionBatchQueries.QueryTotalSalesData(columns, batchId);
      // With no summary row there is no sales data. The step succeeds without adding lines, and
      // both the detail query and the balancing step are skipped.
      if (ds.Tables[0].Rows.Count == 0)
      {
        Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this, "No total sales data found");
        return true;
      }

      // Math.Round with two places uses banker's rounding by default, so 2.345 becomes 2.34 and
      // 2.355 becomes 2.36. Every row is rounded the same way, so the difference below is always
      // whole cents.
      total = Math.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["Price"]), 2);

      //Get the sales for the batch
      columns = new String[2 + level];
      
      // Following is destination of records from the stored procedure, even though
      // arguably should have been taken from the product table
      columns[0] = "Full Price";
      columns[1] = "Price";
      // At level 2 the columns are Full Price, Price, DepartmentId and CategoryId. At level 0 only
      // the two price columns are requested and no ids are read from the rows.
      if (level >= 1)
        columns[2] = "DepartmentId";
      if (level >= 2)
        columns[3] = "CategoryId";
      // The detail query gets the same level as the column list. Each returned row yields at most
      // one journal line.
      ds = transactionBatchQueries.QuerySalesData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Each row is rounded on its own before it is added, so a row of 10.005 adds 10.00 to
        // runningTotal.
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["Price"]), 2);

        // A zero row adds nothing to runningTotal and triggers no lookup or prompt, so an unmapped
        // department with no sales never blocks the batch.
        if (rowTotal == 0)
          continue;

        runningTotal = runningTotal + rowTotal;

        // The ids are read with Convert.ToInt32, which throws on a DBNull value. Such an exception
        // is not caught here or in Process.
        if (level >= 1)
          departmentId = new BusinessId(Convert.ToInt32(dataRow["DepartmentId"]));
        if (level >= 2)
          categoryId = new BusinessId(Convert.ToInt32(dataRow["CategoryId"]));

        // Looks up the most specific sales mapping for this row's department and category. A null
        // result means no mapping covers the row.
        ItemAccountMap itemAccountMap =
            MapUtils.GetItemAccountMap(AccountMap.AcctId.AcctIdSales, departmentId, categoryId, itemId);

        // If mapping not found, query user
        if (itemAccountMap == null)
        {
          // The log shows 0 for an id the level does not use, so department 0 with category 0
          // means a level-0 lookup.
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Sales account map not found for department {0}, category {1}, asking user", 
            (departmentId!=null?departmentId.Value:0),
            (categoryId!=null?categoryId.Value:0))
          );

          // The prompt works on the top-level sales map, the one with no department, category or
          // item. When that map does not exist yet, a newly created map tagged with the sales
          // account id is used instead.
          ItemAccountMap mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdSales), null, null, null);

          if (mainItemMap == null)
          {
            mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap();
            mainItemMap.PosAcctId = AccountMap.AcctId.AcctIdSales;
          }

          // Modal dialog in which the user picks an accounting account for the top-level map. OK
          // makes that map serve this row, so the row posts to the top-level account rather than
          // to a department or category account. Any other result leaves the row unmapped.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, salesAccountMap, mainItemMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            itemAccountMap = mainItemMap;
        }


        // The lookup runs again for every row, so each unmapped row can bring up its own prompt.
        if (itemAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated sales of {0} for department {1}, category {2}", rowTotal, 
            (departmentId != null ? departmentId.Value : 0),
            (categoryId != null ? categoryId.Value : 0))
          );

          // Created through the entry itself. Only the account and one side of the amount are set
          // on it.
          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          // SbaAcctId holds the accounting account id chosen for the mapping. GetAccount resolves
          // it to the account object the line needs.
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(itemAccountMap.SbaAcctId.Value);
          // Sales are credited. A negative row, such as 25.00 of net refunds in a department, is
          // posted as a 25.00 debit instead, so no line carries a negative amount.
          if (rowTotal < 0)
            journalEntryLine.Debit = Math.Abs(rowTotal);
          else
            journalEntryLine.Credit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Sales account map not found for department {0}, category {1}", 
            (departmentId != null ? departmentId.Value : 0),
            (categoryId != null ? categoryId.Value : 0))
          );

          // The message names the sales POS account, not the department or category that failed.
          // After this method returns false, Process also shows its own OK/Cancel prompt.
          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              salesAccountMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row. The balancing block is skipped because result is now
          // false, and Process then skips the save.
          break;
        }
      }


      //Compare totals to ensure the entry has equal debits and credits.  If not, add remainder to sales account.
      {
        // Example: a total of 100.00 with rows of 59.99 and 40.00 gives 0.01, which is credited to
        // sales. Rows summing to 100.02 give -0.02, which is debited.
        decimal difference = Math.Round(total - runningTotal, 2);
        if (result && difference != 0)
        {
          // Balancing uses only the top-level sales mapping, with no department, category or item,
          // whatever level the rows used.
          ItemAccountMap itemAccountMap =
              MapUtils.GetItemAccountMap(AccountMap.AcctId.AcctIdSales, null, null, null);

          // If mapping does not exist, query user
          if (itemAccountMap == null)
          {
            Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this,
                string.Format("Sales account map not found for department {0}, category {1}, asking user", 
                (departmentId != null ? departmentId.Value : 0),
                (categoryId != null ? categoryId.Value : 0))
              );

            ItemAccountMap mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
                new BusinessId((int)AccountMap.AcctId.AcctIdSales), null, null, null);

            if (mainItemMap == null)
            {
              mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap();
              mainItemMap.PosAcctId = AccountMap.AcctId.AcctIdSales;
            }

            // Same prompt as for an unmapped row. OK lets the balancing line post to the top-level
            // account just chosen.
            Form configureAccountForm = new ConfigureAccountForm(_iSbi, salesAccountMap, mainItemMap, false);
            if (configureAccountForm.ShowDialog() == DialogResult.OK)
              itemAccountMap = mainItemMap;
          }


          if (itemAccountMap != null)
          {
            Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this,
                string.Format("Calculated total sales of {0}, running total of {1} - Adding {2} to sales account",
                total,
                runningTotal,
                difference)
              );

            IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
            journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(itemAccountMap.SbaAcctId.Value);
            // Same sign rule as the rows: a positive gap is credited and a negative gap is
            // debited, so the sales lines net exactly to the summary total.
            if (difference < 0)
              journalEntryLine.Debit = Math.Abs(difference);
            else
              journalEntryLine.Credit = difference;
          }
          else
          {
            Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessSalesData", String.Format("Batch {0}", batchId.Value), this,
                string.Format("Sales account map not found for department 0, category 0")
              );
            // Failing to map the top-level account fails the whole step, even when every row was
            // posted.
            MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.", salesAccountMap.PosAcctName.Value, batchId.Value));
            result = false;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Process tax data for batch
    /// </summary>
    private bool ProcessTaxData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Builds tax lines the same way the sales step builds its lines. Each line is a tax line
      // carrying a tax code, not an account, resolved from the mapping's SbaTaxCodeId. Positive
      // tax is credited and negative tax is debited. A cent gap between the batch total tax and
      // the posted rows goes to the top-level tax-collected mapping.
      bool result = true;
      string[] columns = null;
      BusinessId salesTaxMapId = new BusinessId((int)AccountMap.AcctId.AcctIdTaxCollected);
      DataSet ds;
      // Stays null at level 0, so every row is looked up at the top level. At level 1 each row's
      // tax id selects its own mapping.
      BusinessId taxId = null;
      decimal total = 0;
      decimal runningTotal = 0;
      AccountMap salesTaxAccountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTaxCollected);
      // The configured depth decides whether the detail rows are split by tax id.
      int level = salesTaxAccountMap.Level;

      //Get the total tax for the batch
      columns = new String[] { "TaxAmount" };
      // Summary query. TaxAmount in its first row is the figure the detail rows are reconciled
      // against.
      ds = transactionBatchQueries.QueryTotalTaxData(columns, batchId);
      // With no summary row the batch has no tax. The step succeeds with no lines and no
      // reconciliation.
      if (ds.Tables[0].Rows.Count == 0)
      {
        Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this, "No total sales tax data found");
        return true;
      }

      total = Math.Round(Convert.ToDecimal(ds.Tables[0].Rows[0]["TaxAmount"]), 2);

      //Get the tax for the batch
      columns = new String[1 + level];
      columns[0] = "TaxAmount";
      if (level >= 1)
        columns[1] = "TaxId";
      ds = transactionBatchQueries.QueryTaxData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Rounded to cents row by row, like the sales rows, so the difference below is always
        // whole cents.
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["TaxAmount"]), 2);

        // Zero-tax rows are skipped before any lookup, so an unmapped tax with nothing collected
        // does not block the batch.
        if (rowTotal == 0)
          continue;

        runningTotal = runningTotal + rowTotal;
        if (level >= 1)
          taxId = new BusinessId(Convert.ToInt32(dataRow["TaxId"]));

        // Lookup by tax id. Null means no mapping covers this tax at the configured level.
        TaxAccountMap taxAccountMap =
            MapUtils.GetTaxAccountMap(AccountMap.AcctId.AcctIdTaxCollected, taxId);

        // If mapping not found, query user
        if (taxAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tax account map not found for tax {0}, asking user", 
            (taxId != null ? taxId.Value : 0))
          );

          // The prompt works on the top-level tax-collected map. When that map does not exist, a
          // newly created map tagged with that POS account id is used instead.
          TaxAccountMap mainTaxMap = BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTaxCollected), null);

          if (mainTaxMap == null)
          {
            mainTaxMap = BusinessRegistry.Factory.CreateTaxAccountMap();
            mainTaxMap.PosAcctId = AccountMap.AcctId.AcctIdTaxCollected;
          }

          // OK makes the top-level map serve this row. Any other result leaves the row unmapped
          // and fails the step below.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, salesTaxAccountMap, mainTaxMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            taxAccountMap = mainTaxMap;
        }


        if (taxAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated tax of {0} for tax {1}", rowTotal, 
            (taxId != null ? taxId.Value : 0))
          );

          // Tax lines are created as StandardTax and cast to the tax-line interface. The looked-up
          // code is cast to ITaxCode, so the mapping must hold a tax code id, not an account id.
          IJournalEntryTaxLine journalEntryLine = (IJournalEntryTaxLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardTax);
          journalEntryLine.TaxCode = (ITaxCode) _iSbi.TaxCodes.GetByPrimaryKey(taxAccountMap.SbaTaxCodeId.Value);
          // Example: a row of 8.25 collected is credited 8.25, and a row of -1.50 from refunds is
          // debited 1.50.
          if (rowTotal < 0)
            journalEntryLine.Debit = Math.Abs(rowTotal);
          else
            journalEntryLine.Credit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tax account map not found for tax {0}", (taxId != null ? taxId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              salesTaxAccountMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped tax. Reconciliation is skipped because result is false.
          break;
        }
      }

      //Compare totals to ensure the entry has equal debits and credits.  If not, add remainder to sales account.
      {
        // Example: a summary of 8.26 against posted rows of 4.13 and 4.12 leaves 0.01, which is
        // credited to the tax code of the top-level tax-collected mapping.
        decimal difference = Math.Round(total - runningTotal, 2);
        if (result && difference != 0)
        {
          // Reconciliation always uses the top-level tax mapping, with the tax id passed as null.
          TaxAccountMap taxAccountMap =
              MapUtils.GetTaxAccountMap(AccountMap.AcctId.AcctIdTaxCollected, null);

          // If mapping does not exist, query user
          if (taxAccountMap == null)
          {
            Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this,
                string.Format("Tax account map not found for top level, asking user")
              );

            TaxAccountMap mainTaxMap = BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(
                new BusinessId((int)AccountMap.AcctId.AcctIdTaxCollected), null);

            if (mainTaxMap == null)
            {
              mainTaxMap = BusinessRegistry.Factory.CreateTaxAccountMap();
              mainTaxMap.PosAcctId = AccountMap.AcctId.AcctIdTaxCollected;
            }

            Form configureAccountForm = new ConfigureAccountForm(_iSbi, salesTaxAccountMap, mainTaxMap, false);
            if (configureAccountForm.ShowDialog() == DialogResult.OK)
              taxAccountMap = mainTaxMap;
          }


          if (taxAccountMap != null)
          {
            Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this,
                string.Format("Calculated total sales tax of {0}, running total of {1} - Adding {2} to sales tax account",
                total,
                runningTotal,
                difference)
              );

            IJournalEntryTaxLine journalEntryLine = (IJournalEntryTaxLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardTax);
            journalEntryLine.TaxCode = (ITaxCode)_iSbi.TaxCodes.GetByPrimaryKey(taxAccountMap.SbaTaxCodeId.Value);
            // Same sign rule as the rows, so the tax lines net to the summary total.
            if (difference < 0)
              journalEntryLine.Debit = Math.Abs(difference);
            else
              journalEntryLine.Credit = difference;
          }
          else
          {
            Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessTaxData", String.Format("Batch {0}", batchId.Value), this,
            string.Format("Tax account map not found for top-level tax")
            );
            MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Busines Accounting account.  Please map account and retry.", salesTaxAccountMap.PosAcctName.Value, batchId.Value));
            // A missing top-level tax mapping fails the step, even when every row was posted.
            result = false;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Process debit surcharge data for batch
    /// </summary>
    private bool ProcessDebitSurchargeData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts the batch's debit surcharge from a single-column query. Every nonzero row is posted
      // through the surcharge's simple map. A positive amount is credited and a negative one
      // debited. No reconciliation is done, and with no rows or only zero amounts the step adds
      // nothing and succeeds.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      // One map object is created before the loop and loaded by external id inside it. It can be
      // replaced by the map the user configures.
      SimpleAccountMap mainTaxMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the debit surcharge data for the batch
      columns = new String[1] { "DebitSurcharge"};
      // Level 0 is passed because the surcharge is not split by any grouping.
      ds = transactionBatchQueries.QueryDebitSurchargeData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["DebitSurcharge"]), 2);
                
        // A zero surcharge is skipped before any lookup, so an unmapped surcharge account only
        // matters when there is an amount to post.
        if (total == 0)
          continue;

        // Returns whether a stored map with this POS account id could be loaded. A map can exist
        // and still have no accounting account set, which the next check also treats as unmapped.
        bool loaded = mainTaxMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSurchargeDebit);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(mainTaxMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessDebitSurchargeData", String.Format("Batch {0}", batchId.Value), this, 
            "Debit surcharge map not found, asking user"
          );

          // Loaded only to give the dialog the POS account definition it edits against.
          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdSurchargeDebit);

          SimpleAccountMap mapToConfigure = null;
          // A stored map with no account is handed to the dialog as it is, and loaded is cleared
          // so that the map is looked up again below. When no map is stored, a new one tagged with
          // the surcharge id is created instead.
          if (loaded)
          {
            mapToConfigure = mainTaxMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdSurchargeDebit;
          }

          // OK points mainTaxMap at the configured map. Cancel leaves it as it was.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            mainTaxMap = mapToConfigure;
        }

        // Decides whether a line is posted. The condition is true at once when the first load
        // found a map with an account. Otherwise a fresh lookup runs after the dialog, and it
        // succeeds only if a map with this id can now be loaded.
        if (loaded || mainTaxMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSurchargeDebit))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessDebitSurchargeData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated debit surcharge of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          // The account id comes from whatever the most recent load put into the map.
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(mainTaxMap.SbaAcctId.Value);
          // Example: a surcharge of 2.00 is credited 2.00, and -2.00 from reversals is debited
          // 2.00.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessDebitSurchargeData", String.Format("Batch {0}", batchId.Value), this, "Debit surcharge map not found");

          // Reloaded only to name the POS account in the message.
          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdSurchargeDebit);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Ends the loop at the first failure, so any further rows are not posted.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process cashback surcharge data for batch
    /// </summary>
    private bool ProcessCashBackSurchargeData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Follows the same flow as the debit surcharge step, keyed by the cashback surcharge POS
      // account id and reading the CashBackSurcharge column. A positive amount is credited and a
      // negative one debited, with no reconciliation.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap mainTaxMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the cashback surcharge data for the batch
      columns = new String[1] { "CashBackSurcharge" };
      // Level 0, because the amount is not grouped.
      ds = transactionBatchQueries.QueryCashBackSurchargeData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["CashBackSurcharge"]), 2);

        if (total == 0)
          continue;

        // True only when a stored cashback surcharge map exists. Its account id is checked next.
        bool loaded = mainTaxMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSurchargeCashBack);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(mainTaxMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCashBackSurchargeData", String.Format("Batch {0}", batchId.Value), this, "Cashback surcharge map not found, asking user");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdSurchargeCashBack);

          SimpleAccountMap mapToConfigure = null;
          // An existing map with no account is edited in place, and loaded is cleared so that the
          // reload below decides the outcome.
          if (loaded)
          {
            mapToConfigure = mainTaxMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdSurchargeCashBack;
          }

          // The dialog edits either the existing map or a newly created one tagged with the
          // cashback surcharge id.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            mainTaxMap = mapToConfigure;
        }

        // Posts straight away when the first load already held an account. Otherwise it posts only
        // if a reload after the dialog finds the map.
        if (loaded || mainTaxMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSurchargeCashBack))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCashBackSurchargeData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated cashback surcharge of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(mainTaxMap.SbaAcctId.Value);
          // Example: 1.50 is credited, and -1.50 is debited 1.50.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCashBackSurchargeData", String.Format("Batch {0}", batchId.Value), this, "Cashback surcharge map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdSurchargeCashBack);
          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first failure and returns false to Process.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process tender data for batch
    /// </summary>
    private bool ProcessTenderData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts money taken in by tender. Each nonzero row is debited to the tender-received account
      // mapped for its tender id, and negative rows are credited. Unlike the sales and tax steps
      // there is no batch total and no balancing line. These debits are what the sales, tax and
      // other credits must equal for the save in Process to succeed.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      // Null at level 0, so every row goes to the top-level tender-received mapping.
      BusinessId tenderId = null;
      AccountMap tenderReceivedMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderReceived);
      int level = tenderReceivedMap.Level;

      //Get the tender for the batch
      columns = new String[1 + level];
      columns[0] = "TenderAmount";
      // At level 1 the rows come back per tender with a tender id column.
      if (level >= 1)
        columns[1] = "TenderID";
      ds = transactionBatchQueries.QueryTenderData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Each row is rounded to cents before posting.
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["TenderAmount"]), 2);

        // A zero tender amount is skipped before any lookup or prompt.
        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Lookup for this tender. Null means no mapping covers it at the configured level.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderReceived, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          // The prompt works on the top-level tender-received map, or on a newly created one
          // tagged with that id when none exists.
          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderReceived), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderReceived;
          }

          // OK makes the top-level map serve this tender row.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, tenderReceivedMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated tender received of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Tender is the debit side: 150.00 received is debited, and a row of -20.00 from refunds
          // is credited 20.00.
          if (rowTotal < 0)
            journalEntryLine.Credit = Math.Abs(rowTotal);
          else
            journalEntryLine.Debit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received map not found for tender {0}", (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              tenderReceivedMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped tender.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process rounding data for batch
    /// </summary>
    private bool ProcessRoundingData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts tender rounding differences per tender. It uses the same lookup and prompt flow as
      // tender received, keyed by the rounding-error POS account. A positive rounding error is
      // debited and a negative one credited. No offsetting line is added in this step.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      // Null at level 0, which sends every row to the top-level rounding-error mapping.
      BusinessId tenderId = null;
      AccountMap roundingErrorMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderRoundingError);
      int level = roundingErrorMap.Level;

      //Get the tender rounding data for the batch
      columns = new String[1 + level];
      columns[0] = "RoundingError";
      if (level >= 1)
        columns[1] = "TenderID";
      // The grouping depth comes from the rounding-error mapping, not from the tender-received
      // mapping.
      ds = transactionBatchQueries.QueryTenderRoundingData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["RoundingError"]), 2);

        // Zero rounding rows are skipped, so an unmapped rounding account is prompted for only
        // when there is a difference to post.
        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Tender mapping under the rounding-error POS account id for this tender.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderRoundingError, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessRoundingData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Rounding Error map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          // Fallback map for the prompt: the top-level rounding-error map, or a newly created one
          // tagged with that id.
          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderRoundingError), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderRoundingError;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, roundingErrorMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessRoundingData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated tender rounding of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Example: a row of 0.02 is debited 0.02, and a row of -0.03 is credited 0.03.
          if (rowTotal < 0)
            journalEntryLine.Credit = Math.Abs(rowTotal);
          else
            journalEntryLine.Debit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessRoundingData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Rounding Error map not found for tender {0}", (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              roundingErrorMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process COGS data for batch
    /// </summary>
    private bool ProcessCOGSData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts cost of goods sold at the department and category depth set on the COGS mapping.
      // Positive cost is debited and negative cost credited. ProcessInventoryData later credits
      // the same Cost figures to inventory, so the two steps together make up the cost side of the
      // entry.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      BusinessId departmentId = null;
      BusinessId categoryId = null;
      // Never assigned, so item-level mappings are never consulted.
      BusinessId itemId = null;
      AccountMap costOfGoodsSoldMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCOGS);
      int level = costOfGoodsSoldMap.Level;

      //Get the cost of goods sold for the batch
      columns = new String[1 + level];
      columns[0] = "Cost";
      if (level >= 1)
        columns[1] = "DepartmentId";
      if (level >= 2)
        columns[2] = "CategoryId";
      // The COGS mapping's level controls which grouping columns come back.
      ds = transactionBatchQueries.QueryCOGSData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Each row is rounded to cents before posting.
        decimal total = Math.Round(Convert.ToDecimal(dataRow["Cost"]), 2);

        // Zero-cost rows are skipped before any lookup.
        if (total == 0)
          continue;

        if (level >= 1)
          departmentId = new BusinessId(Convert.ToInt32(dataRow["DepartmentId"]));
        if (level >= 2)
          categoryId = new BusinessId(Convert.ToInt32(dataRow["CategoryId"]));

        // Most specific COGS mapping for the row's department and category. Ids the level does not
        // use stay null.
        ItemAccountMap itemAccountMap =
            MapUtils.GetItemAccountMap(AccountMap.AcctId.AcctIdCOGS, departmentId, categoryId, itemId);

        // If mapping not found, query user
        if (itemAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCOGSData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("COGS map not found for department {0}, category {1}, asking user",
            (departmentId != null ? departmentId.Value : 0),
            (categoryId != null ? categoryId.Value : 0))
          );

          // Fallback map for the prompt: the top-level COGS map, or a newly created one tagged
          // with the COGS id.
          ItemAccountMap mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdCOGS), null, null, null);

          if (mainItemMap == null)
          {
            mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap();
            mainItemMap.PosAcctId = AccountMap.AcctId.AcctIdCOGS;
          }

          // OK makes the top-level COGS map serve this row.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, costOfGoodsSoldMap, mainItemMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            itemAccountMap = mainItemMap;
        }


        if (itemAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCOGSData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated COGS of {0} for department {1}, category {2}", total,
              (departmentId != null ? departmentId.Value : 0),
              (categoryId != null ? categoryId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(itemAccountMap.SbaAcctId.Value);
          // Example: 40.00 of cost is debited to COGS, and a row of -10.00 from returned goods is
          // credited 10.00.
          if (total < 0)
            journalEntryLine.Credit = Math.Abs(total);
          else
            journalEntryLine.Debit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCOGSData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("COGS account map not found for department {0}, category {1}", 
            (departmentId != null ? departmentId.Value : 0),
            (categoryId != null ? categoryId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              costOfGoodsSoldMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process Inventory data for batch
    /// </summary>
    private bool ProcessInventoryData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts the inventory side of cost of goods sold. It uses the COGS query and its Cost
      // column, grouped at the inventory mapping's own level. Positive cost is credited to
      // inventory and negative cost debited, the opposite of ProcessCOGSData, so the two steps
      // offset each other in the entry.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      BusinessId departmentId = null;
      BusinessId categoryId = null;
      // Never assigned, as in the COGS step.
      BusinessId itemId = null;
      AccountMap inventoryMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdInventory);
      int level = inventoryMap.Level;

      //Get the cost of goods sold for the batch
      columns = new String[1 + level];
      columns[0] = "Cost";
      if (level >= 1)
        columns[1] = "DepartmentId";
      if (level >= 2)
        columns[2] = "CategoryId";
      // Reuses QueryCOGSData rather than a separate inventory query. The depth comes from the
      // inventory mapping, so the rows may be grouped differently from those of the COGS step.
      ds = transactionBatchQueries.QueryCOGSData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["Cost"]), 2);

        // Zero-cost rows are skipped before any lookup.
        if (total == 0)
          continue;

        if (level >= 1)
          departmentId = new BusinessId(Convert.ToInt32(dataRow["DepartmentId"]));
        if (level >= 2)
          categoryId = new BusinessId(Convert.ToInt32(dataRow["CategoryId"]));

        // Inventory mapping for the row's department and category at the inventory level.
        ItemAccountMap itemAccountMap =
            MapUtils.GetItemAccountMap(AccountMap.AcctId.AcctIdInventory, departmentId, categoryId, itemId);

        // If mapping not found, query user
        if (itemAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessInventoryData", String.Format("Batch {0}", batchId.Value), this,
            string.Format("Inventory account map not found for department {0}, category {1}, asking user",
            (departmentId != null ? departmentId.Value : 0),
            (categoryId != null ? categoryId.Value : 0))
          );

          // Fallback map for the prompt: the top-level inventory map, or a newly created one
          // tagged with the inventory id.
          ItemAccountMap mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdInventory), null, null, null);

          if (mainItemMap == null)
          {
            mainItemMap = BusinessRegistry.Factory.CreateItemAccountMap();
            mainItemMap.PosAcctId = AccountMap.AcctId.AcctIdInventory;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, inventoryMap, mainItemMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            itemAccountMap = mainItemMap;
        }


        if (itemAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessInventoryData", String.Format("Batch {0}", batchId.Value), this,
              string.Format("Calculated inventory of {0} for department {1}, category {2}", total,
              (departmentId != null ? departmentId.Value : 0),
              (categoryId != null ? categoryId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(itemAccountMap.SbaAcctId.Value);
          // Example: 40.00 of cost is credited to inventory, matching the 40.00 COGS debit. A row
          // of -10.00 is debited 10.00.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessInventoryData", String.Format("Batch {0}", batchId.Value), this,
              string.Format("Inventory account map not found for department {0}, category {1}",
              (departmentId != null ? departmentId.Value : 0),
              (categoryId != null ? categoryId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              inventoryMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process tender paid data for batch
    /// </summary>
    private bool ProcessTenderPaidData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts money paid out in two passes over the same query. The first pass credits each
      // tender's paid-out account for positive amounts. The second pass, grouped at the
      // tender-received mapping's level, debits tender received by the same amounts, so the
      // paid-out lines balance within this step. The second pass runs only if the first pass
      // mapped every row.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      BusinessId tenderId = null;
      AccountMap tenderPaidOutMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderPaidOut);
      // The first pass is grouped at the paid-out mapping's level.
      int level = tenderPaidOutMap.Level;

      //Get the tender paid out for the batch
      columns = new String[1 + level];
      columns[0] = "TenderPaidOut";
      if (level >= 1)
        columns[1] = "TenderID";
      ds = transactionBatchQueries.QueryTenderPaidData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Each row is rounded to cents before posting.
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["TenderPaidOut"]), 2);

        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Tender mapping under the paid-out POS account id.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderPaidOut, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessTenderPaidData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Paid Out map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          // Fallback map for the prompt: the top-level paid-out map, or a newly created one tagged
          // with that id.
          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderPaidOut), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderPaidOut;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, tenderPaidOutMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTenderPaidData", String.Format("Batch {0}", batchId.Value), this,
              string.Format("Calculated tender paid out of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Example: a paid-out row of 30.00 is credited 30.00 here. The second pass debits the
          // same 30.00 to tender received.
          if (rowTotal < 0)
            journalEntryLine.Debit = Math.Abs(rowTotal);
          else
            journalEntryLine.Credit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessTenderPaidData", String.Format("Batch {0}", batchId.Value), this,
              string.Format("Tender Paid Out map not found for tender {0}",
              (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              tenderPaidOutMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }
      }

      // A mapping failure in the first pass returns before the second pass runs. Process then
      // skips the save, so the one-sided credits are never posted.
      if (!result)
        return false;

      AccountMap tenderReceivedMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderReceived);
      // The level is re-read from the tender-received mapping, so the second query can group by
      // tender when the first did not, or the other way round.
      level = tenderReceivedMap.Level;

      //Get tender received for tender paid out
      columns = new String[1 + level];
      columns[0] = "TenderPaidOut";
      if (level >= 1)
        columns[1] = "TenderID";
      // Same query and column as the first pass. Only the level differs.
      ds = transactionBatchQueries.QueryTenderPaidData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["TenderPaidOut"]), 2);

        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Tender-received mapping for the paid-out amount of this tender.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderReceived, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received (against Paid Out) map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          // Fallback map for the prompt: the top-level tender-received map, or a newly created
          // one.
          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderReceived), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderReceived;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, tenderReceivedMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated tender paid out (against tender received) of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Opposite side to the first pass: positive amounts are debited here and negative ones
          // credited.
          if (rowTotal < 0)
            journalEntryLine.Credit = Math.Abs(rowTotal);
          else
            journalEntryLine.Debit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessTenderData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received (against Paid Out) map not found for tender {0}",
            (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              tenderReceivedMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process over or short data for batch
    /// </summary>
    private bool ProcessOverShortData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts cash over or short per tender in two passes over the same query, like the paid-out
      // step. The first pass credits the over/short account for positive amounts and debits it for
      // negative ones. The second pass posts the opposite side to tender received. For example, a
      // row of 5.00 gives a 5.00 credit to over/short and a 5.00 debit to tender received.
      bool result = true;
      string[] columns = null;
      DataSet ds;
      BusinessId tenderId = null;
      AccountMap overShortMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderOverShort);
      // The first pass is grouped at the over/short mapping's level.
      int level = overShortMap.Level;

      //Get the over/short data for the batch
      columns = new String[1 + level];
      columns[0] = "OverShort";
      if (level >= 1)
        columns[1] = "TenderID";      
      ds = transactionBatchQueries.QueryOverShortData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        // Each row is rounded to cents before posting.
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["OverShort"]), 2);

        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Tender mapping under the over/short POS account id.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderOverShort, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Over/Short map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          // Fallback map for the prompt: the top-level over/short map, or a newly created one
          // tagged with that id.
          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderOverShort), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderOverShort;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, overShortMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated tender over/short of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Example: a row of -4.00 is debited 4.00 to over/short, and the second pass credits
          // 4.00 to tender received.
          if (rowTotal < 0)
            journalEntryLine.Debit = Math.Abs(rowTotal);
          else
            journalEntryLine.Credit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Over/Short map not found for tender {0}",
            (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              overShortMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }
      }

      // A failure in the first pass returns before any tender-received line is added.
      if (!result)
        return false;

      AccountMap tenderReceivedMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdTenderReceived);
      // The second pass uses the tender-received mapping's level, which can differ from the first
      // pass.
      level = tenderReceivedMap.Level;

      //Get tender received for over/short
      columns = new String[1 + level];
      columns[0] = "OverShort";
      if (level >= 1)
        columns[1] = "TenderID";      
      // Same query and column as the first pass, re-run at the new level.
      ds = transactionBatchQueries.QueryOverShortData(columns, batchId, level);

      //Iterate through data, generating journal lines
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal rowTotal = Math.Round(Convert.ToDecimal(dataRow["OverShort"]), 2);

        if (rowTotal == 0)
          continue;

        if (level >= 1)
          tenderId = new BusinessId(Convert.ToInt32(dataRow["TenderId"]));

        // Tender-received mapping for the over/short amount of this tender.
        TenderAccountMap tenderAccountMap =
            MapUtils.GetTenderAccountMap(AccountMap.AcctId.AcctIdTenderReceived, tenderId);

        // If mapping not found, query user
        if (tenderAccountMap == null)
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received (against Over/Short data) map not found for tender {0}, asking user", 
            (tenderId != null ? tenderId.Value : 0))
          );

          TenderAccountMap mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(
              new BusinessId((int)AccountMap.AcctId.AcctIdTenderReceived), null);

          if (mainTenderMap == null)
          {
            mainTenderMap = BusinessRegistry.Factory.CreateTenderAccountMap();
            mainTenderMap.PosAcctId = AccountMap.AcctId.AcctIdTenderReceived;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, tenderReceivedMap, mainTenderMap, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            tenderAccountMap = mainTenderMap;
        }


        if (tenderAccountMap != null)
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
              string.Format("Calculated tender received (against over/short) of {0} for tender {1}", rowTotal,
              (tenderId != null ? tenderId.Value : 0))
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(tenderAccountMap.SbaAcctId.Value);
          // Opposite side to the first pass, so each over/short amount nets to zero across the two
          // passes.
          if (rowTotal < 0)
            journalEntryLine.Credit = Math.Abs(rowTotal);
          else
            journalEntryLine.Debit = rowTotal;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessOverShortData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Tender Received (against Over/Short data) map not found for tender {0}",
            (tenderId != null ? tenderId.Value : 0))
          );

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              tenderReceivedMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first unmapped row.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process shipping income data for batch
    /// </summary>
    private bool ProcessShippingIncomeData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Posts shipping income through its simple map, with the same load, prompt and reload flow
      // as the surcharge steps. A positive amount is credited and a negative one debited. There is
      // no reconciliation, and a zero amount adds nothing.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap shippingIncomeMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the shipping income data for the batch
      columns = new String[1] { "ShippingIncome" };
      // Level 0, because shipping income is not grouped.
      ds = transactionBatchQueries.QueryShippingIncomeData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["ShippingIncome"]), 2);

        if (total == 0)
          continue;

        // True only when a stored shipping-income map exists. Whether it holds an account is
        // checked next.
        bool loaded = shippingIncomeMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdShippingIncome);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(shippingIncomeMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessShippingIncomeData", String.Format("Batch {0}", batchId.Value), this, 
            "Shipping income map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdShippingIncome);

          SimpleAccountMap mapToConfigure = null;
          // An existing map with no account is edited in place, and loaded is cleared so that the
          // reload decides whether to post.
          if (loaded)
          {
            mapToConfigure = shippingIncomeMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdShippingIncome;
          }

          // OK makes shippingIncomeMap the configured map. Cancel leaves it unchanged.
          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            shippingIncomeMap = mapToConfigure;
        }

        // Posts straight away when the first load held an account. Otherwise it posts only if a
        // reload by external id succeeds after the dialog.
        if (loaded || shippingIncomeMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdShippingIncome))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessShippingIncomeData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated shipping income of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(shippingIncomeMap.SbaAcctId.Value);
          // Example: 12.00 of shipping income is credited 12.00.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessShippingIncomeData", String.Format("Batch {0}", batchId.Value), this, 
            "Shipping income map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdShippingIncome);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          // Stops at the first failure.
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process layaway data for batch
    /// </summary>
    private bool ProcessLayawayData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Called by Process only for the MSRMS12 target. Posts the layaway amount through its simple
      // map: a positive amount is credited and a negative one debited, with the same load, prompt
      // and reload flow as the other single-amount steps.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap layawayMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the layaway data for the batch
      columns = new String[1] { "Layaway" };
      // Level 0, so a single ungrouped amount is requested.
      ds = transactionBatchQueries.QueryLayawayData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["Layaway"]), 2);

        if (total == 0)
          continue;

        // True only when a stored layaway map exists. An existing map without an account still
        // goes to the prompt.
        bool loaded = layawayMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdLayaway);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(layawayMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessLayawayData", String.Format("Batch {0}", batchId.Value), this, 
            "Layaway map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdLayaway);

          SimpleAccountMap mapToConfigure = null;
          // An existing map with no account is edited in place, and loaded is cleared so that the
          // later reload decides.
          if (loaded)
          {
            mapToConfigure = layawayMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdLayaway;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            layawayMap = mapToConfigure;
        }

        // Posts straight away when the first load held an account. Otherwise it posts only if the
        // reload after the dialog succeeds.
        if (loaded || layawayMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdLayaway))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessLayawayData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated layaway of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(layawayMap.SbaAcctId.Value);
          // Example: 50.00 of layaway is credited, and -50.00 is debited 50.00.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessLayawayData", String.Format("Batch {0}", batchId.Value), this, "Layaway map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdLayaway);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process customer deposit data for batch
    /// </summary>
    private bool ProcessCustomerDepositData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Called by Process only for the MSRMS12 target. Posts the customer deposit amount through
      // its simple map: a positive amount is credited and a negative one debited.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap customerDepositMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the customer deposit data for the batch
      columns = new String[1] { "CustomerDeposit" };
      // Level 0, so a single ungrouped amount is requested.
      ds = transactionBatchQueries.QueryCustomerDepositData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["CustomerDeposit"]), 2);

        if (total == 0)
          continue;

        // True only when a stored customer-deposit map exists. A map with no account still goes to
        // the prompt.
        bool loaded = customerDepositMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCustomerDeposit);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(customerDepositMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerDepositData", String.Format("Batch {0}", batchId.Value), this, 
            "CustomerDeposit map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCustomerDeposit);

          SimpleAccountMap mapToConfigure = null;
          // An existing map with no account is edited in place, and loaded is cleared so that the
          // reload decides.
          if (loaded)
          {
            mapToConfigure = customerDepositMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdCustomerDeposit;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            customerDepositMap = mapToConfigure;
        }

        // Posts straight away when the first load held an account. Otherwise it posts only if the
        // reload after the dialog succeeds.
        if (loaded || customerDepositMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCustomerDeposit))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerDepositData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated customer deposit of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(customerDepositMap.SbaAcctId.Value);
          // Example: a 20.00 deposit is credited 20.00.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerDepositData", String.Format("Batch {0}", batchId.Value), this, "CustomerDeposit map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCustomerDeposit);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process customer account data for batch
    /// </summary>
    private bool ProcessCustomerAccountData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Called by Process only for the MSRMS12 target. Posts the customer account amount through
      // its simple map. Unlike the deposit step, a positive amount is debited and a negative one
      // credited.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap customerAccountMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the customer account data for the batch
      columns = new String[1] { "CustomerAccount" };
      // Level 0, so a single ungrouped amount is requested.
      ds = transactionBatchQueries.QueryCustomerAccountData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["CustomerAccount"]), 2);

        if (total == 0)
          continue;

        // True only when a stored customer-account map exists. A map with no account still goes to
        // the prompt.
        bool loaded = customerAccountMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCustomerAccount);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(customerAccountMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerAccountData", String.Format("Batch {0}", batchId.Value), this, 
            "CustomerAccount map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCustomerAccount);

          SimpleAccountMap mapToConfigure = null;
          // An existing map with no account is edited in place, and loaded is cleared so that the
          // reload decides.
          if (loaded)
          {
            mapToConfigure = customerAccountMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdCustomerAccount;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            customerAccountMap = mapToConfigure;
        }

        // Posts straight away when the first load held an account. Otherwise it posts only if the
        // reload after the dialog succeeds.
        if (loaded || customerAccountMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCustomerAccount))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerAccountData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated customer account of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(customerAccountMap.SbaAcctId.Value);
          // Example: 75.00 charged to customer accounts is debited 75.00, and -75.00 is credited
          // 75.00.
          if (total < 0)
            journalEntryLine.Credit = Math.Abs(total);
          else
            journalEntryLine.Debit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCustomerAccountData", String.Format("Batch {0}", batchId.Value), this, "CustomerAccount map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCustomerAccount);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Process commission data for batch
    /// </summary>
    private bool ProcessCommissionData(BusinessId batchId, ITransactionBatchQuery transactionBatchQueries, IJournalEntry journalEntry)
    {
      // Called by Process only for the MSRMS12 target. Posts each nonzero commission amount twice:
      // once on the commission account map and once on the commission expense map, with opposite
      // signs, so each pair balances by itself. Both lookups use the single commissionMap object,
      // reloaded by external id for each account.
      bool result = true;
      string[] columns = null;
      DataSet ds;

      SimpleAccountMap commissionMap = BusinessRegistry.Factory.CreateSimpleAccountMap();

      //Get the commission data for the batch
      columns = new String[1] { "Commission" };
      // Level 0, so a single ungrouped amount is requested.
      ds = transactionBatchQueries.QueryCommissionData(columns, batchId, 0);

      //Iterate through data, generating journal lines.  Should only have one row
      foreach (DataRow dataRow in ds.Tables[0].Rows)
      {
        decimal total = Math.Round(Convert.ToDecimal(dataRow["Commission"]), 2);

        if (total == 0)
          continue;

        // First load uses the commission account id. A map with no account goes to the prompt.
        bool loaded = commissionMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCommissionAccount);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(commissionMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, 
            "CommissionAccount map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCommissionAccount);

          SimpleAccountMap mapToConfigure = null;
          if (loaded)
          {
            // An existing map with no account is edited in place, and loaded is cleared so that
            // the reload decides.
            mapToConfigure = commissionMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdCommissionAccount;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            commissionMap = mapToConfigure;
        }

        // Posts the commission line when the first load held an account, or when a reload succeeds
        // after the dialog.
        if (loaded || commissionMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCommissionAccount))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated commission of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(commissionMap.SbaAcctId.Value);
          // Example: 12.00 of commission is credited 12.00 here, and the same 12.00 is debited to
          // commission expense below.
          if (total < 0)
            journalEntryLine.Debit = Math.Abs(total);
          else
            journalEntryLine.Credit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, "CommissionAccount map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCommissionAccount);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }

        if (!result)
          return false;

        // Reloads the same object with the expense account id. The commission line has already
        // resolved its account, so this overwrite does not change it.
        loaded = commissionMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCommissionExpense);

        // If mapping does not exist, query user
        if (!loaded || (loaded && BusinessId.NullId(commissionMap.SbaAcctId)))
        {
          Logger.LogWarning(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, 
            "CommissionExpense map not found, asking user"
          );

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCommissionExpense);

          SimpleAccountMap mapToConfigure = null;
          // An existing expense map with no account is edited in place, and loaded is cleared so
          // that the reload decides.
          if (loaded)
          {
            mapToConfigure = commissionMap;
            loaded = false;
          }
          else
          {
            mapToConfigure = BusinessRegistry.Factory.CreateSimpleAccountMap();
            mapToConfigure.PosAcctId = AccountMap.AcctId.AcctIdCommissionExpense;
          }

          Form configureAccountForm = new ConfigureAccountForm(_iSbi, accountMap, mapToConfigure, false);
          if (configureAccountForm.ShowDialog() == DialogResult.OK)
            commissionMap = mapToConfigure;
        }

        // Posts the expense line when the expense map held an account, or when a reload succeeds
        // after the dialog.
        if (loaded || commissionMap.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCommissionExpense))
        {
          Logger.LogNotice(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, 
            string.Format("Calculated commission expense of {0}", total)
          );

          IJournalEntryLine journalEntryLine = (IJournalEntryLine)journalEntry.CreateJournalEntryLine(DocumentLineType.StandardAccount);
          journalEntryLine.Account = _iSbi.AccountFactory.GetAccount(commissionMap.SbaAcctId.Value);
          // Opposite side to the commission line: a positive amount is debited here and a negative
          // one credited.
          if (total < 0)
            journalEntryLine.Credit = Math.Abs(total);
          else
            journalEntryLine.Debit = total;
        }
        else
        {
          Logger.LogError(Logger.Logs.Trans, "BatchProcessor.ProcessCommissionData", String.Format("Batch {0}", batchId.Value), this, "CommissionExpense map not found");

          AccountMap accountMap = MapUtils.GetAccountMap(AccountMap.AcctId.AcctIdCommissionExpense);

          MessageBox.Show(string.Format("Point of Sale Account {0} used in batch {1} is not currently mapped to a valid Small Business Accounting account.  Please map account and retry.",
              accountMap.PosAcctName.Value, batchId.Value));
          result = false;
          break;
        }

        // A failure on the expense side returns before any later row is read.
        if (!result)
          return false;
      }

      return result;
    }

    /// <summary>
    /// Used to notify calling code that one step of the loading process has completed.
    /// </summary>
    public delegate void StepNotification();
  }
}
