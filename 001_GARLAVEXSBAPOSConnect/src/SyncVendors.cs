/*
 * Keeps accounting vendors and Point of Sale suppliers linked through the supplier's SbaVendorId,
 * in two passes. The list box holds the vendors no supplier points at. Synchronize first gives
 * each of them a supplier, either new or mapped, then creates vendors for suppliers still
 * unlinked, and refills the list. The vendor pass must come first, so that the suppliers it links
 * have a nonzero id and are not copied back as new vendors.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Copies accounting vendors that no supplier is mapped to into Point of Sale suppliers, and
	/// suppliers mapped to no vendor into accounting vendors. A vendor whose name matches unmapped
	/// suppliers is resolved through SupplierSyncConflict; a supplier whose name a vendor already
	/// has is left alone.
	/// </summary>
	public class SyncVendors : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.ListBox vendorListBox;
		private System.Windows.Forms.Button syncButton;
		private System.Windows.Forms.Button closeButton;
		private ISmallBusinessInstance _iSbi;

		public SyncVendors(ISmallBusinessInstance iSbi)
		{
			_iSbi = iSbi;
			InitializeComponent();
			FillVendorList();
		}

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.vendorListBox = new System.Windows.Forms.ListBox();
			this.syncButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Size = new System.Drawing.Size(360, 32);
			this.messageLabel.Text = "These Small Business Accounting vendors are not mapped to a Point of Sale supplier:";
			this.vendorListBox.Location = new System.Drawing.Point(16, 52);
			this.vendorListBox.Size = new System.Drawing.Size(360, 160);
			this.syncButton.Location = new System.Drawing.Point(140, 224);
			this.syncButton.Size = new System.Drawing.Size(112, 24);
			this.syncButton.Text = "Synchronize";
			this.syncButton.Click += new System.EventHandler(this.syncButton_Click);
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(264, 224);
			this.closeButton.Size = new System.Drawing.Size(112, 24);
			this.closeButton.Text = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			this.AcceptButton = this.syncButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(392, 264);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.vendorListBox);
			this.Controls.Add(this.syncButton);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SyncVendors";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Synchronize Vendors";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Lists the vendors no supplier is mapped to.
		/// </summary>
		private void FillVendorList()
		{
			vendorListBox.Items.Clear();
			IVendorAccountView view = _iSbi.VendorAccounts;
			foreach (DataRowView rowView in view.DataView)
			{
				IVendorAccount vendor = view.GetByDataRow(rowView.Row);
				// Runs one supplier search per vendor; a vendor counts as mapped when any supplier
				// holds its account id.
				if (vendor != null && BusinessRegistry.Factory.CreateSupplier().Search("SbaVendorId", vendor.AccountID).Count == 0)
					vendorListBox.Items.Add(new VendorItem(vendor));
			}
		}

		private void syncButton_Click(object sender, System.EventArgs e)
		{
			int created = 0, mapped = 0, skipped = 0;
			foreach (VendorItem item in vendorListBox.Items)
			{
				IVendorAccount vendor = item.Vendor;
				// Without a detected name conflict the vendor becomes a new supplier.
				SyncConflictResult result = SyncConflictResult.Create;
				SupplierSyncConflict conflict = new SupplierSyncConflict(vendor);
				if (conflict.DetectConflict())
				{
					conflict.ResolveConflict();
					result = conflict.Result;
				}

				Supplier supplier = null;
				switch (result)
				{
					case SyncConflictResult.Create:
						supplier = BusinessRegistry.Factory.CreateSupplier();
						SbaHelper.CreateSupplierFromSbaVendor(vendor, supplier);
						created++;
						break;
					case SyncConflictResult.MapExisting:
						supplier = conflict.MappedSupplier;
						mapped++;
						break;
					// Any other outcome of the conflict resolution counts the vendor as skipped
					// and leaves it unlinked, so it is still listed after the refresh.
					default:
						skipped++;
						break;
				}
				// The conflict is disposed only after its mapped supplier has been read.
				conflict.Dispose();

				if (supplier != null)
				{
					// Both a created and a mapped supplier get their link saved here.
					supplier.SbaVendorId = new BusinessId(vendor.AccountID);
					supplier.Save();
				}
			}

			int vendorsCreated = 0;
			foreach (Supplier supplier in BusinessRegistry.Factory.CreateSupplier().GetAll())
			{
				// Suppliers that are already linked, or whose name any vendor already has, are
				// passed over.
				if (supplier.SbaVendorId.Value != 0 || SbaHelper.GetVendorListByName(_iSbi, (string)supplier.Name).Count > 0)
					continue;
				IVendorAccount vendor = _iSbi.CreateVendorAccount();
				// The link is saved only when the vendor copy reports success; otherwise the
				// supplier stays unlinked and is not counted.
				if (SbaHelper.CreateSbaVendorFromSupplier(vendor, supplier))
				{
					supplier.SbaVendorId = new BusinessId(vendor.AccountID);
					supplier.Save();
					vendorsCreated++;
				}
			}

			MessageBox.Show(this, String.Format("Suppliers created: {0}\nSuppliers mapped: {1}\nVendors skipped: {2}\nVendors created: {3}", created, mapped, skipped, vendorsCreated),
				"Synchronize Vendors", MessageBoxButtons.OK, MessageBoxIcon.Information);
			FillVendorList();
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private class VendorItem
		{
			public readonly IVendorAccount Vendor;
			public VendorItem(IVendorAccount vendor) { Vendor = vendor; }
			/// <summary>
			/// The list box shows each item by its vendor name.
			/// </summary>
			public override string ToString() { return Vendor.Name; }
		}
	}
}
