/*
 * Wizard page that lists closed transaction batches in an owner-drawn list box and lets the user
 * tick the ones to post. FillBatchList queries closed batches and adds a header row followed by
 * one row per batch, widening the shared column widths as it goes. batchListBox_DrawItem reads
 * those widths to paint each row as a grid with a check box. Clicking a row flips its check, and
 * clicking the header flips every row. On Next, the ticked count is handed to the last dialog held
 * by the wizard controller, after the user confirms any reposting.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Data;

using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Wizard page for selecting the batches to post.
	/// </summary>
	public class SelectBatchForm : System.Windows.Forms.Form, IWizardDialog
	{
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Panel listPanel;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Label purchaseOrderLabel;
		private System.Windows.Forms.ListBox batchListBox;
		private System.Windows.Forms.PictureBox bannerPicture;
		private System.Windows.Forms.CheckBox allBatchesCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Kept from the constructor but not read anywhere on this page.
		/// </summary>
		private ISmallBusinessInstance _iSbi = null;
		private object _formsFactory = null;
		private IWin32Window _iWindowOwner = null;
		/// <summary>
		/// The controller is read for its dialog list, both when enabling Back and when passing on
		/// the batch count.
		/// </summary>
		private WizardController _controller = null;
		/// <summary>
		/// Widths in pixels of the Batch, Register, Opened and Closed columns. They start at zero
		/// and only ever grow, and they are never reset when the list is refilled.
		/// </summary>
		private int[] _columnWidth = new int[4];

		/// <summary>
		/// Holds the result of the most recent query, replaced on each refill.
		/// </summary>
		private DataSet dsBatch = null;

		/// <summary>
		/// Exists only so the designer can build the form, and throws if it is called.
		/// </summary>
		private SelectBatchForm()
		{
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();

			throw new Exception("Do not use private constructor");
		}

		public SelectBatchForm(WizardController controller, ISmallBusinessInstance iSbi, object formsFactory, IWin32Window owner)
		{
			//
			// Required for Win Form Designer support
			//
			InitializeComponent();

			_iSbi = iSbi;
			_formsFactory = formsFactory;
			_iWindowOwner = owner;
			_controller = controller;

			// Starts with only unposted batches, matching the unchecked "show previously posted"
			// box.
			FillBatchList(false);

			// Back is enabled only when the controller already holds an earlier dialog.
			if (_controller.Dialogs.Count > 0)
			{
				backButton.Enabled = true;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Returns rows whose Style is Normal and whose State is Checked. The header row also sits in
		/// Items and has its State flipped by the select-all toggle, so the Style test is what
		/// decides whether it counts.
		/// </summary>
		public ArrayList CheckedItems()
		{
			ArrayList a = new ArrayList();

			foreach (BatchRowData brd in batchListBox.Items)
			{
				// The header row is Items[0] and also gets checked by the select-all toggle, so
				// filtering on Normal style keeps it out of the result.
				if (brd.Style == BatchRowData.BatchRowStyle.Normal && brd.State == System.Windows.Forms.ButtonState.Checked)
				{
					a.Add(brd);
				}
			}
			return a;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectBatchForm));
			this.batchListBox = new System.Windows.Forms.ListBox();
			this.nextButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.bannerPicture = new System.Windows.Forms.PictureBox();
			this.helpButton = new System.Windows.Forms.Button();
			this.backButton = new System.Windows.Forms.Button();
			this.listPanel = new System.Windows.Forms.Panel();
			this.allBatchesCheckBox = new System.Windows.Forms.CheckBox();
			this.purchaseOrderLabel = new System.Windows.Forms.Label();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.listPanel.SuspendLayout();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// batchListBox
			// 
			this.batchListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.batchListBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.batchListBox.ItemHeight = 20;
			this.batchListBox.Location = new System.Drawing.Point(24, 48);
			this.batchListBox.Name = "batchListBox";
			this.batchListBox.Size = new System.Drawing.Size(544, 224);
			this.batchListBox.TabIndex = 2;
			this.batchListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.batchListBox_DrawItem);
			this.batchListBox.SelectedIndexChanged += new System.EventHandler(this.batchListBox_SelectedIndexChanged);
			// 
			// nextButton
			// 
			this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.nextButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.nextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.nextButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.nextButton.Location = new System.Drawing.Point(474, 16);
			this.nextButton.Name = "nextButton";
			this.nextButton.TabIndex = 0;
			this.nextButton.Text = "&Next";
			this.nextButton.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cancelButton.Location = new System.Drawing.Point(314, 16);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// bannerPicture
			// 
			this.bannerPicture.BackColor = System.Drawing.SystemColors.Window;
			this.bannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bannerPicture.Cursor = System.Windows.Forms.Cursors.Default;
			this.bannerPicture.Dock = System.Windows.Forms.DockStyle.Top;
			this.bannerPicture.Image = ((System.Drawing.Image)(resources.GetObject("bannerPicture.Image")));
			this.bannerPicture.Location = new System.Drawing.Point(0, 0);
			this.bannerPicture.Name = "bannerPicture";
			this.bannerPicture.Size = new System.Drawing.Size(594, 72);
			this.bannerPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.bannerPicture.TabIndex = 4;
			this.bannerPicture.TabStop = false;
			// 
			// helpButton
			// 
			this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpButton.Location = new System.Drawing.Point(56, 16);
			this.helpButton.Name = "helpButton";
			this.helpButton.TabIndex = 3;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// backButton
			// 
			this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.backButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.backButton.Enabled = false;
			this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.backButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.backButton.Location = new System.Drawing.Point(394, 16);
			this.backButton.Name = "backButton";
			this.backButton.TabIndex = 5;
			this.backButton.Text = "&Back";
			// 
			// listPanel
			// 
			this.listPanel.BackColor = System.Drawing.SystemColors.Control;
			this.listPanel.Controls.Add(this.allBatchesCheckBox);
			this.listPanel.Controls.Add(this.purchaseOrderLabel);
			this.listPanel.Controls.Add(this.batchListBox);
			this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listPanel.Location = new System.Drawing.Point(0, 72);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(594, 396);
			this.listPanel.TabIndex = 7;
			// 
			// allBatchesCheckBox
			// 
			this.allBatchesCheckBox.Location = new System.Drawing.Point(32, 288);
			this.allBatchesCheckBox.Name = "allBatchesCheckBox";
			this.allBatchesCheckBox.Size = new System.Drawing.Size(200, 24);
			this.allBatchesCheckBox.TabIndex = 3;
			this.allBatchesCheckBox.Text = "&Show previously posted batches";
			this.allBatchesCheckBox.CheckedChanged += new System.EventHandler(this.allBatchesCheckBox_CheckedChanged);
			// 
			// purchaseOrderLabel
			// 
			this.purchaseOrderLabel.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.purchaseOrderLabel.Location = new System.Drawing.Point(24, 16);
			this.purchaseOrderLabel.Name = "purchaseOrderLabel";
			this.purchaseOrderLabel.Size = new System.Drawing.Size(72, 23);
			this.purchaseOrderLabel.TabIndex = 1;
			this.purchaseOrderLabel.Text = "Batches";
			// 
			// buttonPanel
			// 
			this.buttonPanel.BackColor = System.Drawing.SystemColors.Control;
			this.buttonPanel.Controls.Add(this.helpButton);
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.buttonPanel.Controls.Add(this.backButton);
			this.buttonPanel.Controls.Add(this.nextButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(0, 404);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(594, 64);
			this.buttonPanel.TabIndex = 8;
			// 
			// SelectBatchForm
			// 
			this.AcceptButton = this.nextButton;
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(594, 468);
			this.Controls.Add(this.buttonPanel);
			this.Controls.Add(this.listPanel);
			this.Controls.Add(this.bannerPicture);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectBatchForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Post POS Transactions";
			this.listPanel.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void FillBatchList(bool showAll)
		{
			// The row indexes used below follow this order: 0 BatchId, 3 RegisterId, 5 OpenTime, 6
			// CloseTime, 7 Processed.
			string[] selectProperties = {(Properties.BatchId).ToString(), (Properties.TransactionIdPerStore).ToString(), "StoreId", "RegisterId", "Status", "OpenTime", "CloseTime", "Processed"};

			// Suspends repainting while the list is cleared and refilled, so it redraws once at
			// EndUpdate.
			batchListBox.BeginUpdate();
			batchListBox.Items.Clear();

			// Query the batch files
			ITransactionBatchQuery batchQuery = BusinessRegistry.Factory.CreateTransactionBatch().Query;
			dsBatch = batchQuery.QueryClosedBatches(selectProperties);
			if (dsBatch != null && dsBatch.Tables.Count > 0)
			{
				Graphics grfx = batchListBox.CreateGraphics();

				// The header is added first so it sits at index 0, which DrawItem and the
				// select-all toggle both rely on.
				TitleBatchRowData titleRow = new TitleBatchRowData("Batch", "Register", "Opened", "Closed");
				batchListBox.Items.Add(titleRow);
				// Compute the width of the columns based on the header text
				CheckColumnWidths(grfx, batchListBox.Font, titleRow);

				foreach (DataRow dr in dsBatch.Tables[0].Rows)
				{
					// A null or zero Processed value counts as unposted, so those rows always
					// show, while posted rows appear only when showAll is true.
					if (showAll || dr[7] is System.DBNull || Convert.ToInt32(dr[7]) == 0)
					{
						// The last argument is true only when Processed is non-null and non-zero,
						// and btnFinish_Click reads it to decide whether to ask about reposting.
						BatchRowData brd = new BatchRowData(new BusinessId(Convert.ToInt32(dr[0])),
							Convert.ToInt32(dr[3]), new BusinessDateTime(Convert.ToDateTime(dr[5])), new BusinessDateTime(Convert.ToDateTime(dr[6])),
							(dr[7] is System.DBNull || Convert.ToInt32(dr[7]) == 0 ? 0 : 1) != 0);
						batchListBox.Items.Add(brd);
						// Compute the width of the columns based on the row text
						CheckColumnWidths(grfx, batchListBox.Font, brd);
					}
				}
			}
			batchListBox.EndUpdate();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}

		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			// Defaults to Yes, so when no ticked batch is already posted, no question is asked.
			DialogResult choice = DialogResult.Yes;

			foreach (BatchRowData brd in CheckedItems())
			{
				if (brd.Processed)
				{
					// One prompt covers the whole selection, and the loop stops at the first
					// posted batch it finds.
					choice = MessageBox.Show(this, "One or more of the selected batches has been previously posted. Repost?", "Post Batches", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					break;
				}
			}
			if (choice == DialogResult.Yes)
			{
				int batchCount = CheckedItems().Count;
				// Treats the last dialog in the controller's list as the processing status page
				// and gives it the number of ticked rows.
				ProcessingStatusForm psf = _controller.Dialogs[_controller.Dialogs.Count - 1] as ProcessingStatusForm;
				psf.BatchCount = batchCount;
			}
			else
			{
				// Declining the repost marks the wizard as cancelled, even though Next's
				// DialogResult of Yes still closes the form.
				_controller.CancelClick = true;
			}
		}

		private void batchListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Get whatever we need
			ListBox lb = sender as ListBox;
			if (lb == null || e.Index < 0)
			{
				return;
			}

			BatchRowData brd = lb.Items[e.Index] as BatchRowData;
			if (brd == null)
			{
				return;
			}

			// The header row gets a vertical gradient from window colour to silver, while other
			// rows get a plain window fill.
			if (e.Index == 0)
			{
				LinearGradientBrush lgb = new LinearGradientBrush(e.Bounds, SystemColors.Window, Color.Silver, 90);
				float[] factors = {0.0f, .2f, .5f};
				float[] positions = {0.0f, .333f, 1.0f};
				Blend bld = new Blend();
				bld.Factors = factors;
				bld.Positions = positions;
				lgb.Blend = bld;

				e.Graphics.FillRectangle(lgb, e.Bounds);
			}
			else
			{
				e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), e.Bounds);
			}

			// Grid lines are 2 pixels wide on the header and 1 pixel on data rows.
			Pen p = new Pen(Brushes.Silver, (e.Index == 0 ? 2 : 1));

			// Create a simulated grid
			// Draw the check
			int CHECK_SIZE = 15;
			Size checkSize = new Size(CHECK_SIZE, CHECK_SIZE);
			// The check box is centred in a square as wide as the row is high, so with ItemHeight
			// 20 it is drawn 2 pixels in from the left and top, since (20 - 15) / 2 = 2.
			ControlPaint.DrawCheckBox(e.Graphics, e.Bounds.X + ((e.Bounds.Height - checkSize.Width)/2), e.Bounds.Y + ((e.Bounds.Height - checkSize.Height)/2), checkSize.Width, checkSize.Height, brd.State);

			Rectangle cellRect = new Rectangle();
			// Text columns begin after that square, and each one is laid out as a separator line,
			// 4 pixels of padding, the text at its column width, then 2 more pixels.
			int currentX = (e.Bounds.X + e.Bounds.Height);
			e.Graphics.DrawLine(p, currentX, e.Bounds.Y, currentX, e.Bounds.Y + e.Bounds.Height);
			currentX += 4;

			cellRect.X = currentX;
			cellRect.Width = _columnWidth[0];
			// Centres one line of text vertically, and cellRect keeps this Y and Height for all
			// four columns.
			cellRect.Y = e.Bounds.Y + (e.Bounds.Height - lb.Font.Height)/2;
			cellRect.Height = lb.Font.Height;
			e.Graphics.DrawString(brd.BatchString, lb.Font, new SolidBrush(SystemColors.WindowText), cellRect);
			currentX += (_columnWidth[0] + 2);

			e.Graphics.DrawLine(p, currentX, e.Bounds.Y, currentX, e.Bounds.Y + e.Bounds.Height);
			currentX += 4;

			cellRect.X = currentX;
			cellRect.Width = _columnWidth[1];
			e.Graphics.DrawString(brd.RegisterString, lb.Font, new SolidBrush(SystemColors.WindowText), cellRect);
			currentX += (_columnWidth[1] + 2);

			e.Graphics.DrawLine(p, currentX, e.Bounds.Y, currentX, e.Bounds.Y + e.Bounds.Height);
			currentX += 4;

			cellRect.X = currentX;
			cellRect.Width = _columnWidth[2];
			e.Graphics.DrawString(brd.OpenedString, lb.Font, new SolidBrush(SystemColors.WindowText), cellRect);
			currentX += (_columnWidth[2] + 2);

			e.Graphics.DrawLine(p, currentX, e.Bounds.Y, currentX, e.Bounds.Y + e.Bounds.Height);
			currentX += 4;

			cellRect.X = currentX;
			cellRect.Width = _columnWidth[3];
			e.Graphics.DrawString(brd.ClosedString, lb.Font, new SolidBrush(SystemColors.WindowText), cellRect);
			// Pulls the bottom rule up by the pen width so it stays inside the row's bounds.
			int lineOffset = (e.Index == 0 ? 2 : 1);
			e.Graphics.DrawLine(p, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - lineOffset, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - lineOffset);
		}

		private void batchListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Get whatever we need
			ListBox lb = sender as ListBox;
			if (lb == null)
			{
				return;
			}

			BatchRowData brd = lb.SelectedItem as BatchRowData;
			if (brd == null)
			{
				return;
			}

			// The new state is taken from the clicked row, so choosing the header sets every row
			// to the opposite of the header's current state.
			ButtonState newState = (brd.State == System.Windows.Forms.ButtonState.Checked ? System.Windows.Forms.ButtonState.Normal : System.Windows.Forms.ButtonState.Checked);
			// Index 0 is the header, which acts as select-all and repaints the whole list, while
			// any other row repaints only its own rectangle.
			if (lb.SelectedIndex == 0)
			{
				foreach (BatchRowData brdAll in lb.Items)
				{
					brdAll.State = newState;
				}
				lb.Invalidate();
			}
			else
			{
				brd.State = newState;

				lb.Invalidate(lb.GetItemRectangle(lb.SelectedIndex), false);
			}
		}

		/// <summary>
		/// Each measured width is rounded up and kept only if larger, so a string measuring 37.2
		/// pixels against a stored 30 sets that column to 38.
		/// </summary>
		private void CheckColumnWidths(Graphics grfx, Font font, BatchRowData brd)
		{
			SizeF sizeF = grfx.MeasureString(brd.BatchString, font);
			_columnWidth[0] = (int) Math.Max(_columnWidth[0], Math.Ceiling(sizeF.Width));

			sizeF = grfx.MeasureString(brd.RegisterString, font);
			_columnWidth[1] = (int) Math.Max(_columnWidth[1], Math.Ceiling(sizeF.Width));

			sizeF = grfx.MeasureString(brd.OpenedString, font);
			_columnWidth[2] = (int) Math.Max(_columnWidth[2], Math.Ceiling(sizeF.Width));

			sizeF = grfx.MeasureString(brd.ClosedString, font);
			_columnWidth[3] = (int) Math.Max(_columnWidth[3], Math.Ceiling(sizeF.Width));
		}
		/// <summary>
		/// Rebuilds the list with or without posted batches, and this drops any ticks already made.
		/// </summary>
		private void allBatchesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Populate the batch list again.
			FillBatchList(allBatchesCheckBox.Checked);
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Opens help at the topic that covers viewing batches.
			HelpSupport.ShowHelp(this, "/Post_.htm#view_batches");
		}
		private void bannerPicture_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.retail-offers.example/sba/offers.aspx");
		}
		#region IWizardDialog Members

		/// <summary>
		/// These properties hand the wizard the buttons it uses to move back, move forward and
		/// finish.
		/// </summary>
		public System.Windows.Forms.Control NavigatePrevious
		{
			get
			{
				return backButton;
			}
		}

		public System.Windows.Forms.Control NavigateNext
		{
			get
			{
				return nextButton;
			}
		}

		public System.Windows.Forms.Control NavigateFinish
		{
			get
			{
				return cancelButton;
			}
		}

		#endregion
	}
}
