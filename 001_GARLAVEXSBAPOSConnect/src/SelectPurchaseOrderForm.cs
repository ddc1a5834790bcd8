/*
 * Shows a wizard page that lists purchase orders in an owner-drawn list box and lets the user tick
 * which ones to pass on. The constructor fills the list, and the "show previously posted" check
 * box refills it from a different query. Each refill also widens the shared four-column width
 * array, and the draw handler then lays out every row with those widths. Selecting a row toggles
 * its tick, and selecting the header row toggles every row. On Next, the ticked rows are counted,
 * with a prompt first if any were already posted, and the count goes into the controller's last
 * dialog.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Media;
using System.Data;
using System.Resources;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;

using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;


namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Takes part in the wizard through IWizardDialog by exposing its back, next and finish
	/// controls.
	/// </summary>
	public class SelectPurchaseOrderForm : System.Windows.Forms.Form, IWizardDialog
	{
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.Button backButton;
        private System.Windows.Forms.Panel listPanel;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.ListBox purchaseOrderListBox;
        private System.Windows.Forms.Label purchaseOrderLabel;
        private System.Windows.Forms.CheckBox allPurchaseOrdersCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The instance, factory and owner come from the constructor and are only stored here.
		/// </summary>
		private ISmallBusinessInstance _iSbi = null;
		private object _formsFactory = null;
		private WizardController _controller = null;
		private IWin32Window _iWindowOwner = null;
        /// <summary>
        /// Widest measured text for each column, in pixels: title, number, supplier and created
        /// date. Values only grow, because refilling the list does not reset them.
        /// </summary>
        private int[] _columnWidth = new int[4];



        /// <summary>
        /// Holds the result set from the most recent fill of the list.
        /// </summary>
        private DataSet dsBatch = null;
		/// <summary>
		/// Throws after building the controls, so a usable form comes only from the public
		/// constructor.
		/// </summary>
		private SelectPurchaseOrderForm() 
		{
			InitializeComponent();
			throw new Exception("Do not use private constructor");
		}


		public SelectPurchaseOrderForm(WizardController controller, ISmallBusinessInstance iSbi, Object formsFactory, IWin32Window owner)
		{
			InitializeComponent();

			_controller = controller;
			_iSbi = iSbi;
			_formsFactory = formsFactory;
            _iWindowOwner = owner;

            // Fills the list at once with the default view, which leaves out rows already marked
            // as processed.
            FillPurchaseOrderList(false);
    }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Returns the checked items in the listbox
        /// </summary>
        public ArrayList CheckedItems()
        {
            ArrayList items = new ArrayList();

            // The header row at index 0 is skipped by the Style test, even after the select-all
            // toggle sets its State to Checked.
            foreach (PurchaseOrderRowData pord in purchaseOrderListBox.Items)
            {
                if (pord.Style == PurchaseOrderRowData.PurchaseOrderRowStyle.Normal && 
                    pord.State == ButtonState.Checked)
                {
                    items.Add(pord);
                }
            }
            return items;
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectPurchaseOrderForm));
            this.purchaseOrderListBox = new System.Windows.Forms.ListBox();
            this.nextButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.helpButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.listPanel = new System.Windows.Forms.Panel();
            this.allPurchaseOrdersCheckBox = new System.Windows.Forms.CheckBox();
            this.purchaseOrderLabel = new System.Windows.Forms.Label();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.listPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // purchaseOrderListBox
            // 
            this.purchaseOrderListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.purchaseOrderListBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.purchaseOrderListBox.ItemHeight = 20;
            this.purchaseOrderListBox.Location = new System.Drawing.Point(24, 48);
            this.purchaseOrderListBox.Name = "purchaseOrderListBox";
            this.purchaseOrderListBox.Size = new System.Drawing.Size(544, 224);
            this.purchaseOrderListBox.TabIndex = 2;
            this.purchaseOrderListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.purchaseOrderListBox_DrawItem);
            this.purchaseOrderListBox.SelectedIndexChanged += new System.EventHandler(this.purchaseOrderListBox_SelectedIndexChanged);
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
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
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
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
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Default;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(594, 72);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpButton.Image = ((System.Drawing.Image)(resources.GetObject("helpButton.Image")));
            this.helpButton.Location = new System.Drawing.Point(56, 16);
            this.helpButton.Name = "helpButton";
            this.helpButton.TabIndex = 3;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // backButton
            // 
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.backButton.Location = new System.Drawing.Point(394, 16);
            this.backButton.Name = "backButton";
            this.backButton.TabIndex = 5;
            this.backButton.Text = "&Back";
            // 
            // listPanel
            // 
            this.listPanel.Controls.Add(this.allPurchaseOrdersCheckBox);
            this.listPanel.Controls.Add(this.purchaseOrderLabel);
            this.listPanel.Controls.Add(this.purchaseOrderListBox);
            this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listPanel.Location = new System.Drawing.Point(0, 72);
            this.listPanel.Name = "listPanel";
            this.listPanel.Size = new System.Drawing.Size(594, 396);
            this.listPanel.TabIndex = 7;
            // 
            // allPurchaseOrdersCheckBox
            // 
            this.allPurchaseOrdersCheckBox.Location = new System.Drawing.Point(32, 288);
            this.allPurchaseOrdersCheckBox.Name = "allPurchaseOrdersCheckBox";
            this.allPurchaseOrdersCheckBox.Size = new System.Drawing.Size(240, 24);
            this.allPurchaseOrdersCheckBox.TabIndex = 4;
            this.allPurchaseOrdersCheckBox.Text = "&Show previously posted purchase orders";
            this.allPurchaseOrdersCheckBox.CheckedChanged += new System.EventHandler(this.allPurchaseOrdersCheckBox_CheckedChanged);
            // 
            // purchaseOrderLabel
            // 
            this.purchaseOrderLabel.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.purchaseOrderLabel.Location = new System.Drawing.Point(24, 16);
            this.purchaseOrderLabel.Name = "purchaseOrderLabel";
            this.purchaseOrderLabel.Size = new System.Drawing.Size(128, 23);
            this.purchaseOrderLabel.TabIndex = 1;
            this.purchaseOrderLabel.Text = "Purchase Orders";
            // 
            // buttonPanel
            // 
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
            // SelectPurchaseOrderForm
            // 
            this.AcceptButton = this.nextButton;
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(594, 468);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.listPanel);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPurchaseOrderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Post POS Transactions";
            this.listPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Fill the batch list
        /// </summary>
        private void FillPurchaseOrderList(bool showAll)
        {
            // The position of each name sets the column index read from each DataRow below: 0 Id,
            // 2 POTitle, 3 PONumber, 5 Created, 6 Processed, 7 POType, 8 SupplierId.
            string[] returnProperties = { GARLAVEX.Entities.Properties.Id.ToString(), "RMSId", "POTitle", "PONumber", "POStatus",
                                          "Created", "Processed", "POType", "SupplierId" };
            Supplier supp;
            PurchaseOrderRowData batch;
            string sName;

            purchaseOrderListBox.BeginUpdate();

            // Clearing the list first means the header row is always added again at index 0, and
            // the draw and select handlers rely on that.
            purchaseOrderListBox.Items.Clear();

            if (showAll)
            {
                // Hands Search the POStatus column name, the Partial status value, the column list
                // and the Created column name.
                dsBatch = BusinessRegistry.Factory.CreatePurchaseOrder().Search(returnProperties[4], (int)GARLAVEX.Entities.PurchaseOrder.Status.Partial, returnProperties, returnProperties[5]);
            }
            else
            {
                IPurchaseOrderQuery query = BusinessRegistry.Factory.CreatePurchaseOrder().Query;
                // Without showAll, the rows come from the closed-order query keyed on PONumber,
                // and processed rows are dropped in the loop below.
                dsBatch = query.QueryClosedPurchaseOrders(returnProperties, "PONumber");
            }

            if (dsBatch != null && dsBatch.Tables.Count > 0)
            {
                Graphics grfx = purchaseOrderListBox.CreateGraphics();
                // The header row is measured like any data row, so each column is at least as wide
                // as its caption.
                TitlePurchaseOrderRowData title = new TitlePurchaseOrderRowData("Purchase Order Number", "Purchase Order Title", "Supplier", "Created");

                purchaseOrderListBox.Items.Add(title);
                CheckColumnWidths(grfx, purchaseOrderListBox.Font, title);

                foreach (DataRow r in dsBatch.Tables[0].Rows)
                {
                    // Keeps only rows whose POType is null or equals the Order type.
                    if ((r[7] is System.DBNull) || (Convert.ToInt32(r[7]) == (int)GARLAVEX.Entities.PurchaseOrderType.Order))
                    {
                        // When showAll is false, a row passes only if Processed is null or 0. When
                        // it is true, processed rows are kept too.
                        if (showAll || (r[6] is System.DBNull) || (Convert.ToInt32(r[6]) == 0))
                        {
                            supp = BusinessRegistry.Factory.CreateSupplier();
                            sName = "";
                            // Loads the supplier once per row. If the load fails, the supplier
                            // column is left empty.
                            if (supp.Load(new BusinessId(Convert.ToInt32(r[8]))))
                                sName = (string)supp.Name;

                            // The last argument is the processed flag: true only for a non-null,
                            // non-zero Processed value.
                            batch = new PurchaseOrderRowData(new BusinessId(Convert.ToInt32(r[0])), 
                                                             Convert.ToString(r[3]),
                                                             Convert.ToString(r[2]),
                                                             sName,
                                                             new BusinessDateTime(Convert.ToDateTime(r[5])),
                                                             ((r[6] is System.DBNull) || (Convert.ToInt32(r[6]) == 0) ? false : true));

                            purchaseOrderListBox.Items.Add(batch);
                            CheckColumnWidths(grfx, purchaseOrderListBox.Font, batch);
                        }
                    }

                }
            }

            // Ends the update begun above, so the list repaints once after the whole refill.
            purchaseOrderListBox.EndUpdate();
        }

        /// <summary>
        /// Cancel wizard
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Confirm reposting and pass the number of selected purchase orders on
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            DialogResult dr = DialogResult.Yes;

            // Asks at most once: the loop stops at the first ticked row that was already
            // processed.
            ArrayList checkedItems = CheckedItems();
            foreach (PurchaseOrderRowData pord in checkedItems)
            {
                if (pord.Processed)
                {
                    dr = MessageBox.Show(this, "One or more of the selected purchase orders has been previously posted. Repost?",
                                                 "Post Batches",
                                                 MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    break;
                }
            }

            if (dr == DialogResult.Yes)
            {
                int iNumberOfBatches = CheckedItems().Count;
                // Update ProcessingStatus page
                ProcessingStatusForm psf = _controller.Dialogs[_controller.Dialogs.Count - 1] as ProcessingStatusForm;
                psf.PurchaseOrderCount = iNumberOfBatches;
            }
            else
            {
                // Choosing No at the repost prompt sets the controller's cancel flag instead of
                // passing a count.
                _controller.CancelClick = true;
            }
        }

        private void purchaseOrderListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            Int32 i;
            Rectangle r;
            ListBox lb = sender as ListBox;

            if (lb == null || e.Index < 0)
                return;

            PurchaseOrderRowData pord = lb.Items[e.Index] as PurchaseOrderRowData;
            if (pord == null)
                return;

            if (e.Index == 0)
            {
                // Fills the header with a vertical gradient. The blend reaches 0.2 of the way from
                // Window to Silver at one third of the height and 0.5 at the bottom.
                LinearGradientBrush b = new LinearGradientBrush(e.Bounds, SystemColors.Window, Color.Silver, (float)90);
                float[] fact = { 0, 0.2f, 0.5f };
                float[] pos = { 0, 0.333f, 1 };
                Blend bl = new Blend();

                bl.Factors = fact;
                bl.Positions = pos;

                b.Blend = bl;
                e.Graphics.FillRectangle(b, e.Bounds);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), e.Bounds);
            }

            Pen p = new Pen(Brushes.Silver, (e.Index == 0 ? 2 : 1));

            Size checkSize = new Size(15, 15);

            // Centres a 15-pixel box in the row's height. With ItemHeight 20 the offset is
            // (20-15)/2 = 2 on both axes, inside the leading square of width 20.
            ControlPaint.DrawCheckBox(e.Graphics, e.Bounds.X + (e.Bounds.Height - checkSize.Width) / 2,
                                                  e.Bounds.Y + (e.Bounds.Height - checkSize.Height) / 2,
                                                  checkSize.Width, checkSize.Height, pord.State);

            r = new Rectangle();
            // Each column starts with a separator, then 4 pixels of padding, then its measured
            // width, then 2 pixels. With X = 0 and a title width of 100, the first line is at 20,
            // the title at 24 and the second line at 126.
            i = e.Bounds.X + e.Bounds.Height;
            e.Graphics.DrawLine(p, i, e.Bounds.Y, i, e.Bounds.Y + e.Bounds.Height); i += 4;
            r.X = i; r.Width = _columnWidth[0]; r.Y = e.Bounds.Y + (e.Bounds.Height - lb.Font.Height) / 2; r.Height = lb.Font.Height;
            e.Graphics.DrawString(pord.Title, lb.Font, new SolidBrush(SystemColors.WindowText), r);

            i += _columnWidth[0] + 2;
            e.Graphics.DrawLine(p, i, e.Bounds.Y, i, e.Bounds.Y + e.Bounds.Height); i += 4;
            r.X = i; r.Width = _columnWidth[1];
            e.Graphics.DrawString(pord.PONumber, lb.Font, new SolidBrush(SystemColors.WindowText), r);

            i += _columnWidth[1] + 2;
            e.Graphics.DrawLine(p, i, e.Bounds.Y, i, e.Bounds.Y + e.Bounds.Height); i += 4;
            r.X = i; r.Width = _columnWidth[2]; 
            e.Graphics.DrawString(pord.SupplierName, lb.Font, new SolidBrush(SystemColors.WindowText), r);

            i += _columnWidth[2] + 2;
            e.Graphics.DrawLine(p, i, e.Bounds.Y, i, e.Bounds.Y + e.Bounds.Height); i += 4;
            r.X = i; r.Width = _columnWidth[3];
            e.Graphics.DrawString(pord.CreatedString, lb.Font, new SolidBrush(SystemColors.WindowText), r);
            i += _columnWidth[3] + 2;

            // Underlines the row along its bottom edge, raised by the pen width so the line stays
            // inside the bounds.
            e.Graphics.DrawLine(p, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - (e.Index == 0 ? 2 : 1), 
                                               e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - (e.Index == 0 ? 2 : 1));
        }

        private void purchaseOrderListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb == null)
                return;

            PurchaseOrderRowData pord = lb.SelectedItem as PurchaseOrderRowData;
            if (pord == null)
                return;

            // The new state is the opposite of the selected row's state. Clicking the header
            // applies that one value to all rows.
            ButtonState state = (pord.State == ButtonState.Checked ? ButtonState.Normal : ButtonState.Checked);

            if (lb.SelectedIndex == 0)
            {
                foreach (PurchaseOrderRowData p in lb.Items)
                {
                    p.State = state;
                }
                // The header change touches every row, so the whole list is repainted. A single
                // row only needs its own rectangle repainted.
                lb.Invalidate();
            }
            else
            {
                pord.State = state;
                lb.Invalidate(lb.GetItemRectangle(lb.SelectedIndex));
            }
        }

        /// <summary>
        /// Widens a column to the rounded-up width of this row's text when that is larger. A width
        /// of 87.2 becomes 88.
        /// </summary>
        private void CheckColumnWidths(Graphics grfx, Font font, PurchaseOrderRowData pord)
        {
            SizeF stringSize = grfx.MeasureString(pord.Title, font);
            _columnWidth[0] = (Int32)Math.Max(_columnWidth[0], Math.Ceiling(stringSize.Width));
            stringSize = grfx.MeasureString(pord.PONumber, font);
            _columnWidth[1] = (Int32)Math.Max(_columnWidth[1], Math.Ceiling(stringSize.Width));
            stringSize = grfx.MeasureString(pord.SupplierName, font); 
            _columnWidth[2] = (Int32)Math.Max(_columnWidth[2], Math.Ceiling(stringSize.Width));
            stringSize = grfx.MeasureString(pord.CreatedString, font);
            _columnWidth[3] = (Int32)Math.Max(_columnWidth[3], Math.Ceiling(stringSize.Width));
        }

        private void allPurchaseOrdersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds the list so that posted orders appear or disappear with the check box.
            FillPurchaseOrderList(allPurchaseOrdersCheckBox.Checked);
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
            HelpSupport.ShowHelp(this, "/Post_.htm#view_pos");
        }

        private void pictureBox1_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/sba/offers.aspx");
        }

        /// <summary>
        /// The previous control for navigation
        /// </summary>
        public Control NavigatePrevious
        {
            get { return backButton; }
        }

        /// <summary>
        /// The next control for navigation
        /// </summary>
        public Control NavigateNext
        {
            get { return nextButton; }
        }

        /// <summary>
        /// The finish control for navigation
        /// </summary>
        public Control NavigateFinish
        {
            get { return cancelButton; }
        }
    }
}
