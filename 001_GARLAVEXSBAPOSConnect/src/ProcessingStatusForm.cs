/*
 * Runs the final posting step of the wizard: the counts set through BatchCount and
 * PurchaseOrderCount appear in the label, and Post reads the checked items from the first two
 * wizard pages and hands each one to a processor. Both processors call back into Step, which
 * advances a single progress bar sized from the step constants. All the work runs on the UI
 * thread, so the label and the bar are repainted by hand.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Last wizard page: posts the batches checked on the first page and the purchase orders
	/// checked on the second, or only marks them posted, with a progress bar fed by the
	/// processors' step notifications.
	/// </summary>
	public class ProcessingStatusForm : System.Windows.Forms.Form, IWizardDialog
	{
		// Step notifications per item on the full path; marking only gives one.
		private const int BatchSteps = 17;
		private const int PurchaseOrderSteps = 4;

		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.CheckBox markOnlyCheck;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button postButton;
		private System.Windows.Forms.Button finishButton;

		private WizardController _controller;
		private ISmallBusinessInstance _iSbi;
		private int _batchCount;
		private int _purchaseOrderCount;

		public ProcessingStatusForm(WizardController controller, ISmallBusinessInstance iSbi, object formsFactory, IWin32Window owner)
		{
			_controller = controller;
			_iSbi = iSbi;
			InitializeComponent();
		}

		public int BatchCount
		{
			get { return _batchCount; }
			set { _batchCount = value; ShowCounts(); }
		}

		public int PurchaseOrderCount
		{
			get { return _purchaseOrderCount; }
			set { _purchaseOrderCount = value; ShowCounts(); }
		}

		private void ShowCounts()
		{
			messageLabel.Text = String.Format("Batches selected: {0}\nPurchase orders selected: {1}\n\nClick Post to post them to Small Business Accounting.",
				_batchCount, _purchaseOrderCount);
		}

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.markOnlyCheck = new System.Windows.Forms.CheckBox();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.backButton = new System.Windows.Forms.Button();
			this.postButton = new System.Windows.Forms.Button();
			this.finishButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Size = new System.Drawing.Size(360, 72);
			this.markOnlyCheck.Location = new System.Drawing.Point(16, 96);
			this.markOnlyCheck.Size = new System.Drawing.Size(360, 24);
			this.markOnlyCheck.Text = "Only mark them as posted (nothing is posted)";
			this.progressBar.Location = new System.Drawing.Point(16, 128);
			this.progressBar.Size = new System.Drawing.Size(360, 20);
			this.backButton.Location = new System.Drawing.Point(16, 164);
			this.backButton.Size = new System.Drawing.Size(112, 24);
			this.backButton.Text = "< Back";
			this.postButton.Location = new System.Drawing.Point(140, 164);
			this.postButton.Size = new System.Drawing.Size(112, 24);
			this.postButton.Text = "Post";
			this.postButton.Click += new System.EventHandler(this.postButton_Click);
			this.finishButton.Location = new System.Drawing.Point(264, 164);
			this.finishButton.Size = new System.Drawing.Size(112, 24);
			this.finishButton.Text = "Close";
			this.AcceptButton = this.postButton;
			this.ClientSize = new System.Drawing.Size(392, 204);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.markOnlyCheck);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.postButton);
			this.Controls.Add(this.finishButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProcessingStatusForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Post Batches";
			this.ResumeLayout(false);
		}

		private void postButton_Click(object sender, System.EventArgs e)
		{
			bool markOnly = markOnlyCheck.Checked;
			// The controller's Dialogs must hold the batch page at index 0 and the purchase-order
			// page at index 1, or these casts throw.
			ArrayList batches = ((SelectBatchForm)_controller.Dialogs[0]).CheckedItems();
			ArrayList purchaseOrders = ((SelectPurchaseOrderForm)_controller.Dialogs[1]).CheckedItems();

			// The controls stay disabled during the run, and only Close is enabled again
			// afterwards, even when a processor throws, so a run cannot be started twice from this
			// form.
			postButton.Enabled = backButton.Enabled = finishButton.Enabled = markOnlyCheck.Enabled = false;
			progressBar.Value = 0;
			// Example: 3 batches and 2 purchase orders give 3*17 + 2*4 = 59 on the full path, or 5
			// when only marking; with nothing checked the result is 0, which is raised to 1 so the
			// bar keeps a valid range.
			progressBar.Maximum = Math.Max(1, batches.Count * (markOnly ? 1 : BatchSteps) + purchaseOrders.Count * (markOnly ? 1 : PurchaseOrderSteps));
			Cursor = Cursors.WaitCursor;
			try
			{
				BatchProcessor batchProcessor = new BatchProcessor(_iSbi, new BatchProcessor.StepNotification(Step));
				// Every batch is processed before any purchase order.
				foreach (BatchRowData brd in batches)
				{
					messageLabel.Text = String.Format("Posting batch {0}...", brd.Id.Value);
					// Processing blocks the message loop, so Update forces the new text to paint
					// before the call.
					messageLabel.Update();
					batchProcessor.Process(brd.Id, markOnly);
				}

				PurchaseOrderProcessor purchaseOrderProcessor = new PurchaseOrderProcessor(_iSbi, new PurchaseOrderProcessor.StepNotification(Step));
				foreach (PurchaseOrderRowData pord in purchaseOrders)
				{
					messageLabel.Text = String.Format("Posting purchase order {0}...", pord.Id.Value);
					messageLabel.Update();
					purchaseOrderProcessor.Process(pord.Id, markOnly);
				}
				// Fills the bar whatever number of notifications arrived.
				progressBar.Value = progressBar.Maximum;
				messageLabel.Text = String.Format("Done: {0} batches and {1} purchase orders processed.", batches.Count, purchaseOrders.Count);
			}
			finally
			{
				// There is no catch: an exception from a processor still restores the cursor and
				// Close, then propagates, items handled before it stay handled, and the label
				// keeps the last "Posting" text.
				Cursor = Cursors.Default;
				finishButton.Enabled = true;
			}
		}

		// A processor that takes a failure path may notify more or fewer times; the bar stops at
		// its end.
		private void Step()
		{
			if (progressBar.Value < progressBar.Maximum)
				progressBar.Value++;
			progressBar.Update();
		}

		public Control NavigatePrevious
		{
			get { return backButton; }
		}

		public Control NavigateNext
		{
			// There is no next page, because this is the last one.
			get { return null; }
		}

		public Control NavigateFinish
		{
			get { return finishButton; }
		}
	}
}
