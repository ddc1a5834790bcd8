/*
 * A modal dialog that looks for Point of Sale suppliers with the same name as an accounting vendor
 * and lets the user map one of them to that vendor or skip. DetectConflict must run first, because
 * ResolveConflict fills the list box from the _supplierList that DetectConflict builds.
 * ResolveConflict shows the dialog and returns only after it closes. The caller then reads Result
 * and MappedSupplier, which the button handlers set before closing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
namespace GARLAVEX.SBA.POSConnect
{
	public class SupplierSyncConflict : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label warningLabel;
		private System.Windows.Forms.ListBox supplierListBox;
		private System.Windows.Forms.Button mapButton;
		private System.Windows.Forms.Button skipButton;
		private System.Windows.Forms.Button helpButton;

		private IVendorAccount _vendor = null;
		private ArrayList _supplierList = null;
		private GARLAVEX.Entities.Supplier _supplierSelected = null;
		/// <summary>
		/// Stays Create only if ResolveConflict never runs, since ResolveConflict overwrites it
		/// before showing the dialog.
		/// </summary>
		private SyncConflictResult _result = SyncConflictResult.Create;
		private System.ComponentModel.Container components = null;

		public SupplierSyncConflict(IVendorAccount vendor)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_vendor = vendor;
		}

		public GARLAVEX.Entities.Supplier MappedSupplier
		{
			get
			{
				return _supplierSelected;
			}
		}

		public SyncConflictResult Result
		{
			get
			{
				return _result;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SupplierSyncConflict));
			this.warningLabel = new System.Windows.Forms.Label();
			this.supplierListBox = new System.Windows.Forms.ListBox();
			this.mapButton = new System.Windows.Forms.Button();
			this.skipButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// warningLabel
			// 
			this.warningLabel.Location = new System.Drawing.Point(16, 16);
			this.warningLabel.Name = "warningLabel";
			this.warningLabel.Size = new System.Drawing.Size(320, 56);
			this.warningLabel.TabIndex = 0;
			// 
			// supplierListBox
			// 
			this.supplierListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.supplierListBox.Location = new System.Drawing.Point(16, 88);
			this.supplierListBox.Name = "supplierListBox";
			this.supplierListBox.Size = new System.Drawing.Size(312, 108);
			this.supplierListBox.TabIndex = 1;
			this.supplierListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.supplierListBox_DrawItem);
			// 
			// mapButton
			// 
			this.mapButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.mapButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.mapButton.Location = new System.Drawing.Point(56, 208);
			this.mapButton.Name = "mapButton";
			this.mapButton.TabIndex = 2;
			this.mapButton.Text = "&Map";
			this.mapButton.Click += new System.EventHandler(this.mapButton_Click);
			// 
			// skipButton
			// 
			this.skipButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.skipButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.skipButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.skipButton.Location = new System.Drawing.Point(136, 208);
			this.skipButton.Name = "skipButton";
			this.skipButton.TabIndex = 4;
			this.skipButton.Text = "&Skip";
			this.skipButton.Click += new System.EventHandler(this.skipButton_Click);
			// 
			// helpButton
			// 
			this.helpButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.helpButton.Location = new System.Drawing.Point(216, 208);
			this.helpButton.Name = "helpButton";
			this.helpButton.TabIndex = 5;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// SupplierSyncConflict
			// 
			this.AcceptButton = this.mapButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.skipButton;
			this.ClientSize = new System.Drawing.Size(352, 248);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.skipButton);
			this.Controls.Add(this.mapButton);
			this.Controls.Add(this.supplierListBox);
			this.Controls.Add(this.warningLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SupplierSyncConflict";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Supplier Synchronization Conflict";
			this.Load += new System.EventHandler(this.SupplierSyncConflict_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Check if there's a sync issue.
		/// </summary>
		public bool DetectConflict()
		{
			// Any supplier of the same name are possible conflicts
			ArrayList suppliers = GARLAVEX.Entities.BusinessRegistry.Factory.CreateSupplier().Search("Name", _vendor.Name);
			// Rebuilt on every call, so a second detection replaces the earlier candidates rather
			// than adding to them.
			_supplierList = new ArrayList();
			foreach(GARLAVEX.Entities.Supplier supplier in suppliers)
			{
				// Only suppliers that aren't already mapped to a vendor.
				if (supplier.SbaVendorId.Value == 0)
					_supplierList.Add(supplier);
			}
			// True when at least one unmapped same-name supplier exists; for example, three name
			// matches with two already mapped gives true with one candidate.
			return (_supplierList != null && _supplierList.Count > 0);
		}

		public void ResolveConflict()
		{
			// Preset to Skip so that closing the dialog any way other than Map (the Skip button,
			// Esc through CancelButton, or the title-bar close) reports Skip.
			_result = SyncConflictResult.Skip;
			warningLabel.Text = String.Format("One or more suppliers matching the Small Business Accounting vendor "
				+ "{0} already exists in Point of Sale.  Would you like to map the selected Point of Sale supplier to "
				+ "this vendor?", _vendor.Name);

			supplierListBox.Items.Clear();
			foreach(GARLAVEX.Entities.Supplier supplier in _supplierList)
			{
				supplierListBox.Items.Add(supplier);	
			}
			// Map is disabled for an empty list, and otherwise the first item is preselected so
			// Map has a supplier to return.
			mapButton.Enabled = supplierListBox.Items.Count != 0;
			if (supplierListBox.Items.Count > 0)
				supplierListBox.SelectedIndex = 0;

			// Blocks until the form closes, so Result and MappedSupplier are final when this
			// method returns.
			this.ShowDialog();
		}

		private void mapButton_Click(object sender, System.EventArgs e)
		{
			_result = SyncConflictResult.MapExisting;
			// The as cast yields null rather than throwing if no item is selected or the item is
			// not a Supplier.
			_supplierSelected = supplierListBox.SelectedItem as GARLAVEX.Entities.Supplier;
			this.Close();
		}

		private void createButton_Click(object sender, System.EventArgs e)
		{
			_result = SyncConflictResult.Create;
			this.Close();
		}

		private void skipButton_Click(object sender, System.EventArgs e)
		{
			_result = SyncConflictResult.Skip;
			this.Close();
		}

		private void SupplierSyncConflict_Load(object sender, System.EventArgs e)
		{
		}

		private void supplierListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			e.DrawBackground();

			// Index is negative when there is no item to draw, so only the background is painted.
			if (e.Index < 0)
				return;
			
			bool selected = ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected);
			
			GARLAVEX.Entities.Supplier supplier = supplierListBox.Items[e.Index] as GARLAVEX.Entities.Supplier;
			if (supplier == null)
				return;

			// Name on left
			Rectangle rect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
			// The row is split in halves: name in the left half, address in the right; with a
			// 312-pixel row each half is 156 wide and the address rectangle starts at x 156.
			rect.Width /= 2;
			e.Graphics.DrawString((string)supplier.Name, supplierListBox.Font, new SolidBrush(selected?SystemColors.HighlightText:supplierListBox.ForeColor), rect);

			// Address on right
			rect.X = e.Bounds.Width - rect.Width;
			StringFormat format = new StringFormat();
			// Far alignment right-aligns the address inside the right half.
			format.Alignment = StringAlignment.Far;
			e.Graphics.DrawString((string)supplier.Address1, supplierListBox.Font, new SolidBrush(selected?SystemColors.HighlightText:supplierListBox.ForeColor), rect, format);
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Opens the help page at the anchor for sync conflicts, with this dialog as owner.
			HelpSupport.ShowHelp(this, "/Syncing_POS_Vendors.htm#sync_conflict");
		}
	}
}
