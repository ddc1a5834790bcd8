/*
 * Shows a modal dialog that links one point-of-sale supplier to a Small Business Accounting vendor
 * account. The constructor puts the supplier name in a read-only box and calls LoadVendorCombo.
 * That method lists the optional no-map row, the create-vendor row and one row per vendor account,
 * selects the vendor matching the supplier's stored id, and records the widest name and address in
 * _columnWidth. The owner-draw handler uses those widths to draw names and addresses as two
 * columns. On OK, the chosen row's type decides the supplier's new vendor id before the supplier
 * is saved.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

namespace GARLAVEX.SBA.POSConnect
{
    public class ConfigureVendorForm : Form
    {

        /// <summary>
        /// One entry in the vendor combo. Type separates the two special rows, which carry id 0,
        /// from rows holding a real vendor AccountID.
        /// </summary>
        internal class AccountRow
        {
            public override bool Equals(object obj)
            {
                AccountRow test = obj as AccountRow;
                // Only _id is compared, so the no-map and create-vendor rows, both built with id
                // 0, compare equal to each other.
                return test != null && this._id == test._id;
            }
            public override string ToString()
            {
                // With the combo's Sorted flag set, this text decides item order. For example,
                // name "Acme" and address "1 Main St" give "Acme 1 Main St".
                if (this._address != null)
                {
                    return _name + " " + _address;
                }
                else
                {
                    return _name;
                }
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public AccountRow(int id, RowType type, string name, string address)
            {
                _id = id;
                _type = type;
                _name = name;
                _address = address;
            }

            public enum RowType { NoMap, CreateVendor, Normal }

            public int Id
            {
                get { return _id; }
                set { _id = value; }
            }

            public RowType Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public string Address
            {
                get { return _address; }
                set { _address = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            int _id;
            RowType _type;
            string _name;
            string _address;
        }

        Button cancelButton;
        Button okButton;
        Button helpButton;

		ISmallBusinessInstance _iSbi;
        Supplier _supplier;

        Label sbaVendorLabel;
        ComboBox sbaVendorBox;
        Label posSupplierLabel;
        TextBox posSupplierText;
		int[] _columnWidth;

		bool _noMapOption;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The fields must be assigned before LoadVendorCombo runs, because it reads _iSbi,
        /// _supplier and _noMapOption. supplier must not be null, since its Name is read here.
        /// </summary>
        internal ConfigureVendorForm(ISmallBusinessInstance iSbi, Supplier supplier, bool noMapOption)
        {
            InitializeComponent();

		    _iSbi = iSbi;
            _supplier = supplier;
			_noMapOption = noMapOption;

            posSupplierText.Text = (string)supplier.Name;

			LoadVendorCombo();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigureVendorForm));
            this.posSupplierLabel = new System.Windows.Forms.Label();
            this.posSupplierText = new System.Windows.Forms.TextBox();
            this.sbaVendorLabel = new System.Windows.Forms.Label();
            this.sbaVendorBox = new System.Windows.Forms.ComboBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // posSupplierLabel
            // 
            this.posSupplierLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.posSupplierLabel.Location = new System.Drawing.Point(32, 16);
            this.posSupplierLabel.Name = "posSupplierLabel";
            this.posSupplierLabel.Size = new System.Drawing.Size(184, 16);
            this.posSupplierLabel.TabIndex = 4;
            this.posSupplierLabel.Text = "Point of Sale Supplier:";
            // 
            // posSupplierText
            // 
            this.posSupplierText.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.posSupplierText.Location = new System.Drawing.Point(40, 40);
            this.posSupplierText.Name = "posSupplierText";
            this.posSupplierText.ReadOnly = true;
            this.posSupplierText.Size = new System.Drawing.Size(216, 21);
            this.posSupplierText.TabIndex = 5;
            this.posSupplierText.Text = "";
            // 
            // sbaVendorLabel
            // 
            this.sbaVendorLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.sbaVendorLabel.Location = new System.Drawing.Point(32, 72);
            this.sbaVendorLabel.Name = "sbaVendorLabel";
            this.sbaVendorLabel.Size = new System.Drawing.Size(208, 16);
            this.sbaVendorLabel.TabIndex = 6;
            this.sbaVendorLabel.Text = "Small Business Accounting Vendor:";
            // 
            // sbaVendorBox
            // 
            this.sbaVendorBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.sbaVendorBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sbaVendorBox.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.sbaVendorBox.Location = new System.Drawing.Point(40, 96);
            this.sbaVendorBox.Name = "sbaVendorBox";
            this.sbaVendorBox.Size = new System.Drawing.Size(216, 22);
            this.sbaVendorBox.Sorted = true;
            this.sbaVendorBox.TabIndex = 0;
            this.sbaVendorBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sbaVendorBox_DrawItem);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(158, 128);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "&Cancel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.okButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.okButton.Location = new System.Drawing.Point(232, 128);
            this.okButton.Name = "okButton";
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.helpButton.Location = new System.Drawing.Point(32, 128);
            this.helpButton.Name = "helpButton";
            this.helpButton.TabIndex = 1;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new EventHandler(helpButton_Click);
            // 
            // ConfigureVendorForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(330, 174);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sbaVendorBox);
            this.Controls.Add(this.sbaVendorLabel);
            this.Controls.Add(this.posSupplierText);
            this.Controls.Add(this.posSupplierLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigureVendorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure Vendor Map";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The chosen row sets _supplier.SbaVendorId. If nothing is selected, or vendor creation
        /// fails, nothing is saved.
        /// </summary>
        void okButton_Click(object sender, EventArgs e)
        {
			AccountRow accountRow = sbaVendorBox.SelectedItem as AccountRow;
			if (accountRow == null)
			{
				return;
			}
			switch (accountRow.Type)
			{
				case AccountRow.RowType.NoMap:
					// An id of 0 stands for no mapping. LoadVendorCombo also treats a null id as
					// 0.
					_supplier.SbaVendorId = new BusinessId(0);
					break;
				case AccountRow.RowType.Normal:
					_supplier.SbaVendorId = new BusinessId(accountRow.Id);
					break;
				case AccountRow.RowType.CreateVendor:
					// The new vendor account is filled from the supplier's data. Its AccountID
					// becomes the mapped id only when the helper reports success.
					IVendorAccount iVendorAccount = _iSbi.CreateVendorAccount();
					if (!SbaHelper.CreateSbaVendorFromSupplier(iVendorAccount, _supplier)) return;
					_supplier.SbaVendorId = new BusinessId(iVendorAccount.AccountID);
					break;
			}

			_supplier.Save();
        }

		private void LoadVendorCombo()
		{

			IVendorAccountView iVendorAccountView = _iSbi.VendorAccounts;
			// Index 0 holds the widest vendor name and index 1 the widest first address, both in
			// pixels. The two special rows are not measured.
			_columnWidth = new int[2] { 0, 0 };
			Graphics graphics = sbaVendorBox.CreateGraphics();
			BusinessId id = null;

			sbaVendorBox.BeginUpdate();
			id = _supplier.SbaVendorId;
			// A null stored id becomes 0, so the comparison below always has a value to check.
			if (id == null) id = new BusinessId(0);

			if (_noMapOption)
			{
				AccountRow accountRowMenu = new AccountRow(0, AccountRow.RowType.NoMap, "<No Map Selected>", "");
				sbaVendorBox.Items.Add(accountRowMenu);
			}

			AccountRow accountRow = new AccountRow(0, AccountRow.RowType.CreateVendor, "<Create this vendor>", "");
			sbaVendorBox.Items.Add(accountRow);

			foreach (DataRowView drv in iVendorAccountView.DataView)
			{
				IVendorAccount iVendorAccount = iVendorAccountView.GetByDataRow(drv.Row) as IVendorAccount;
				if (iVendorAccount != null)
				{
					string address = "";
					if (iVendorAccount.CustomerVendorAddresses.Count > 0)
					{
						// Only the Address1 column of the first address row is shown. Vendors with
						// no address keep "" and are drawn as a name only.
						address = (string)iVendorAccount.CustomerVendorAddresses.DataView.Table.Rows[0]["Address1"];
					}
					accountRow = new AccountRow(iVendorAccount.AccountID, AccountRow.RowType.Normal, iVendorAccount.Name, address);

					// Because the list is sorted, Add returns the position the row took, not the
					// item count.
					int index = sbaVendorBox.Items.Add(accountRow);
					if (id.Value == accountRow.Id)
					{
						sbaVendorBox.SelectedIndex = index;
					}

					SizeF measure = graphics.MeasureString(accountRow.Name, sbaVendorBox.Font);
					// For example, names measuring 80.2 and 95.7 pixels leave _columnWidth[0] at
					// 96.
					_columnWidth[0] = (int)Math.Max(Math.Ceiling(measure.Width), _columnWidth[0]);
					measure = graphics.MeasureString(accountRow.Address, sbaVendorBox.Font);
					_columnWidth[1] = (int)Math.Max(Math.Ceiling(measure.Width), _columnWidth[1]);

				}
			}

			if (sbaVendorBox.SelectedIndex == -1)
			{
				// If no vendor matches the stored id, the no-map row is selected when shown,
				// otherwise the first row.
				sbaVendorBox.SelectedIndex = 0;
				// The search is needed because sorting hides the no-map row's position. The
				// _noMapOption test means no row is checked when that row was never added.
				for (int i = 0; _noMapOption && i < sbaVendorBox.Items.Count; i++)
				{
					AccountRow row = sbaVendorBox.Items[i] as AccountRow;
					if (row != null && row.Type == AccountRow.RowType.NoMap)
					{
						sbaVendorBox.SelectedIndex = i;
						break;
					}
				}
			}

			// The drop-down is only ever widened, with a 2-pixel gap between the columns. For
			// example, 96 + 120 + 2 = 218 exceeds the 216 set in the designer, so the width
			// becomes 218.
			if (sbaVendorBox.DropDownWidth < _columnWidth[0] + _columnWidth[1] + 2)
			{
				sbaVendorBox.DropDownWidth = _columnWidth[0] + _columnWidth[1] + 2;
			}

			sbaVendorBox.EndUpdate();

		}

		private void sbaVendorBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// The background and highlight are painted before the index check, so the edit area is
			// cleared even when no item is selected.
			e.DrawBackground();

			if (e.Index < 0) return;

			AccountRow accountRow = sbaVendorBox.Items[e.Index] as AccountRow;
			if (accountRow == null) return;

			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			// The closed edit area and rows without an address show only the name, drawn across
			// the full bounds.
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit
				|| accountRow.Address.Length == 0)
			{
				using (SolidBrush brush = new SolidBrush(selected ? SystemColors.HighlightText : sbaVendorBox.ForeColor))
				{
					e.Graphics.DrawString(accountRow.Name, sbaVendorBox.Font, brush, e.Bounds);
				}
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(selected ? SystemColors.HighlightText : sbaVendorBox.ForeColor))
				{
					// The name is clipped to the widest-name column at the left. The address is
					// right-aligned in the widest-address column ending at the item's right edge.
					Rectangle rect = new Rectangle(e.Bounds.Location, e.Bounds.Size);
					rect.Width = _columnWidth[0];
					e.Graphics.DrawString(accountRow.Name, sbaVendorBox.Font, brush, rect);
					rect.X = e.Bounds.Right - _columnWidth[1];
					rect.Width = _columnWidth[1];
					StringFormat format = new StringFormat();
					format.Alignment = StringAlignment.Far;
					e.Graphics.DrawString(accountRow.Address, sbaVendorBox.Font, brush, rect, format);
				}
			}
		}

        void helpButton_Click(object sender, EventArgs e)
        {
            // Opens the help topic at its section on changing a vendor map.
            HelpSupport.ShowHelp(this, "/Map_Vendors.htm#vendor_change");
        }

    }
}
