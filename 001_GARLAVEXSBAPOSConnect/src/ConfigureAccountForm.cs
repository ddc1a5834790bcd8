/*
 * Lets the user choose which Small Business Accounting financial account or tax code a
 * point-of-sale account maps to. The constructor shows the POS account name and fills one
 * owner-drawn combo: usable financial accounts, or active and valid tax codes for tax accounts. It
 * preselects the existing mapping, otherwise the default matched by code and name, otherwise the
 * first item. While loading, each column's text width is measured into _columnWidth, which
 * sbaAccountBox_DrawItem uses to lay out columns. OK writes the chosen row into the type-specific
 * map and saves it, or deletes the map when the row's Id is 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
	public class ConfigureAccountForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label posAcctLabel;
		private System.Windows.Forms.TextBox posAccountText;
		private System.Windows.Forms.Label sbaAccountLabel;
		private System.Windows.Forms.ComboBox sbaAccountBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button helpButton;
		/// <summary>
		/// Pixel width per drawn column: three for accounts (code, name, type) or two for tax codes
		/// (name, vendor). A loader sets it and DrawItem reads it, so a loader must run before
		/// items are painted.
		/// </summary>
		private int[] _columnWidth;

		private System.ComponentModel.Container components = null;

		private ISmallBusinessInstance _iSbi = null;
		private AccountMap _acctMap = null;
		private TypeSpecificMap _specificMap = null;
		/// <summary>
		/// When true, the financial-account list gets an extra "&lt;No Map Selected&gt;" row with
		/// Id 0; choosing it makes OK delete the map.
		/// </summary>
		private bool _noMapOption = true;
		
		/// <summary>
		/// The map fields are assigned before either loader runs because both loaders read
		/// _specificMap and _acctMap.
		/// </summary>
		internal ConfigureAccountForm(ISmallBusinessInstance iSbi, AccountMap acctMap, TypeSpecificMap specificMap, bool noMapOption)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Initialize form info
			//
			_iSbi = iSbi;
			_acctMap = acctMap;
			_specificMap = specificMap;
			_noMapOption = noMapOption;

			//
			// Load combo boxes
			//
			this.posAccountText.Text = (string)_acctMap.PosAcctName;
			// Tax POS accounts map to a tax code; every other type maps to a financial account.
			if (_acctMap.PosAcctType != AccountMap.AcctType.AcctTypeTax)
			{
				LoadFinancialAccountCombo();
			}
			else
			{
				LoadTaxCodeCombo();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigureAccountForm));
			this.posAcctLabel = new System.Windows.Forms.Label();
			this.posAccountText = new System.Windows.Forms.TextBox();
			this.sbaAccountLabel = new System.Windows.Forms.Label();
			this.sbaAccountBox = new System.Windows.Forms.ComboBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// posAcctLabel
			// 
			this.posAcctLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.posAcctLabel.Location = new System.Drawing.Point(32, 16);
			this.posAcctLabel.Name = "posAcctLabel";
			this.posAcctLabel.Size = new System.Drawing.Size(168, 16);
			this.posAcctLabel.TabIndex = 4;
			this.posAcctLabel.Text = "Point of Sale Account:";
			// 
			// posAccountText
			// 
			this.posAccountText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.posAccountText.Location = new System.Drawing.Point(40, 40);
			this.posAccountText.Name = "posAccountText";
			this.posAccountText.ReadOnly = true;
			this.posAccountText.Size = new System.Drawing.Size(216, 21);
			this.posAccountText.TabIndex = 5;
			this.posAccountText.Text = "";
			// 
			// sbaAccountLabel
			// 
			this.sbaAccountLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sbaAccountLabel.Location = new System.Drawing.Point(32, 72);
			this.sbaAccountLabel.Name = "sbaAccountLabel";
			this.sbaAccountLabel.Size = new System.Drawing.Size(200, 16);
			this.sbaAccountLabel.TabIndex = 6;
			this.sbaAccountLabel.Text = "Small Business Accounting Account:";
			// 
			// sbaAccountBox
			// 
			this.sbaAccountBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.sbaAccountBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sbaAccountBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sbaAccountBox.Location = new System.Drawing.Point(40, 96);
			this.sbaAccountBox.Name = "sbaAccountBox";
			this.sbaAccountBox.Size = new System.Drawing.Size(216, 22);
			this.sbaAccountBox.Sorted = true;
			this.sbaAccountBox.TabIndex = 0;
			this.sbaAccountBox.DrawItem += new DrawItemEventHandler(this.sbaAccountBox_DrawItem);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cancelButton.Location = new System.Drawing.Point(152, 128);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "&Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.okButton.Location = new System.Drawing.Point(232, 128);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// helpButton
			// 
			this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpButton.Location = new System.Drawing.Point(32, 128);
			this.helpButton.Name = "helpButton";
			this.helpButton.TabIndex = 1;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// ConfigureAccountForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(330, 174);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.sbaAccountBox);
			this.Controls.Add(this.sbaAccountLabel);
			this.Controls.Add(this.posAccountText);
			this.Controls.Add(this.posAcctLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigureAccountForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Account Map";
			this.Load += new System.EventHandler(this.ConfigureAccountForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The button's DialogResult is OK, so the dialog closes after this runs; with no selection
		/// the map is left unchanged.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			//
			// Read and save the selection
			//
			AccountRow row = this.sbaAccountBox.SelectedItem as AccountRow;
			if (row == null)
				return;

			// Update map info
			_specificMap.SbaAcctId = new BusinessId(row.Id);

			// Delete if unmapped
			if (row.Id == 0)
			{
				((Entity)_specificMap).Delete();
				// Returning here keeps a deleted map from being saved again below.
				return;
			}

			// For tax rows, Id is the tax vendor's account id, so the tax code id is stored
			// separately.
			if (_specificMap is TaxAccountMap)
			{
				TaxAccountMap myMap = (TaxAccountMap)_specificMap;
				myMap.SbaTaxCodeId = new BusinessId(row.TaxCode);
			}

			// Must not be unmapped, so save the map
			((Entity)_specificMap).Save();
		}

		#region SBA Financial Account Combo Loader
		/// <summary>
		/// Adds each usable account as an AccountRow, keeps a running maximum text width per
		/// column, then picks the initial selection.
		/// </summary>
		private void LoadFinancialAccountCombo()
		{
			Microsoft.BusinessSolutions.SmallBusinessAccounting.IFinancialAccountView finAcctView = _iSbi.FinancialAccounts;

			_columnWidth = new int[3];
			// Used only to measure text in the combo's font.
			Graphics g = this.sbaAccountBox.CreateGraphics();
			BusinessId sbaAcctId = null;

			// Batches the item additions so the list repaints once, at EndUpdate.
			this.sbaAccountBox.BeginUpdate();

			sbaAcctId = _specificMap.SbaAcctId;
			// A map with no account is treated as id 0 so the .Value comparison below has a value
			// to read.
			if (sbaAcctId == null)
				sbaAcctId = new BusinessId(0);

			if (_noMapOption)
			{
				// Add a 'no map selected' row as the first item in this case
				AccountRow noMapRow = new AccountRow(0, "", "<No Map Selected>", "");
				sbaAccountBox.Items.Add(noMapRow);
			}

			// Rows rejected by MapUtils.IsSBAAccountUseable are neither listed nor measured.
			foreach (System.Data.DataRowView row in finAcctView.DataView)
			{
				// Get account
				Microsoft.BusinessSolutions.SmallBusinessAccounting.IFinancialAccount iAcct
					= finAcctView.GetByDataRow(row.Row) as Microsoft.BusinessSolutions.SmallBusinessAccounting.IFinancialAccount;

				// Check if account is useable, skip if not
				if (!MapUtils.IsSBAAccountUseable(iAcct))
					continue;

				// OK to process account
				AccountRow accountRow = new AccountRow(iAcct.AccountID, iAcct.DisplayNumber, iAcct.Name, SbaHelper.SbaFinancialAccountTypeString(iAcct.FinancialAccountType));
				int index = sbaAccountBox.Items.Add(accountRow);

				//Try to find either the existing mapping or the default SBA account
				if (sbaAcctId.Value == accountRow.Id)
					sbaAccountBox.SelectedIndex = index;

				// measure account row
				
				SizeF size = g.MeasureString(accountRow.Code, this.sbaAccountBox.Font);
				// Widths are rounded up and only ever grow: measured widths 40.2 then 37.0 leave
				// 41.
				_columnWidth[0] = (int)Math.Max(Math.Ceiling(size.Width), _columnWidth[0]);
				size = g.MeasureString(accountRow.Name, this.sbaAccountBox.Font);
				_columnWidth[1] = (int)Math.Max(Math.Ceiling(size.Width), _columnWidth[1]);
				size = g.MeasureString(accountRow.Type, this.sbaAccountBox.Font);
				_columnWidth[2] = (int)Math.Max(Math.Ceiling(size.Width), _columnWidth[2]);
			}

			// no match found try the default
			if (sbaAccountBox.SelectedIndex == -1)
			{
				// FindString matches the first item whose ToString starts with the text, for
				// example "1000 Cash" for code 1000 and name Cash.
				int selectIndex = sbaAccountBox.FindString(_acctMap.DefaultAcctCode + " " + _acctMap.DefaultAcctName);
				if (selectIndex != -1)
					sbaAccountBox.SelectedIndex = selectIndex;
				else if (sbaAccountBox.Items.Count > 0)
					sbaAccountBox.SelectedIndex = 0;
			}

			// ensure enough room
			if (sbaAccountBox.DropDownWidth < _columnWidth[0]+_columnWidth[1]+_columnWidth[2]+4)
				sbaAccountBox.DropDownWidth = _columnWidth[0]+_columnWidth[1]+_columnWidth[2]+4;

			// Ends the batch begun by BeginUpdate. The width check above allows the three columns
			// plus 2 pixels between each pair, matching DrawItem's offsets.
			sbaAccountBox.EndUpdate();
		}
		#endregion

		#region SBA Tax Code Combo Loader
		/// <summary>
		/// Lists only active and valid tax codes and preselects by tax code id, not account id; if
		/// _specificMap is not a TaxAccountMap, both ids fall back to 0.
		/// </summary>
		private void LoadTaxCodeCombo()
		{
			_columnWidth = new int[2];
			Graphics g = this.sbaAccountBox.CreateGraphics();
			BusinessId sbaAcctId = null;
			BusinessId sbaTaxCodeId = null;

			TaxAccountMap taxMap = _specificMap as TaxAccountMap;

			if (taxMap != null)
			{
				sbaAcctId = taxMap.SbaAcctId;
				sbaTaxCodeId = taxMap.SbaTaxCodeId;
			}

			// Clear id's when not present
			if (sbaAcctId == null)
				sbaAcctId = new BusinessId(0);
			if (sbaTaxCodeId == null)
				sbaTaxCodeId = new BusinessId(0);

			// Get list of tax codes
			foreach (System.Data.DataRowView row in _iSbi.TaxCodes.DataView)
			{
				// Get tax code
				Microsoft.BusinessSolutions.SmallBusinessAccounting.ITaxCode iTax = _iSbi.TaxCodes.GetByDataRow(row.Row)
					as Microsoft.BusinessSolutions.SmallBusinessAccounting.ITaxCode;
				if (iTax == null)
					continue;

				// Check if tax code is useable, skip if not
				if (!(iTax.Active && iTax.IsValid))
					continue;

				// OK to process tax code
				AccountRow accountRow = new AccountRow(iTax.TaxVendor.AccountID, null, iTax.Name, null);
				// Makes DrawItem use the two-column name and vendor layout for this row.
				accountRow.TaxRow = true;
				accountRow.TaxCode = iTax.TaxCodeID;
				accountRow.TaxVendor = iTax.TaxVendor.Name;
				int index = sbaAccountBox.Items.Add(accountRow);

				// Find the existing mapping
				if (sbaTaxCodeId.Value == accountRow.TaxCode)
					sbaAccountBox.SelectedIndex = index;

				// measure tax code row
				SizeF size = g.MeasureString(accountRow.Name, this.sbaAccountBox.Font);
				_columnWidth[0] = (int)Math.Max(Math.Ceiling(size.Width), _columnWidth[0]);
				size = g.MeasureString(accountRow.TaxVendor, this.sbaAccountBox.Font);
				_columnWidth[1] = (int)Math.Max(Math.Ceiling(size.Width), _columnWidth[1]);
			}

			// no match found try the default
			if (sbaAccountBox.SelectedIndex == -1)
			{
				// Tax rows have a null code, so ToString here is the name alone, and the default
				// text only matches a tax code name that begins with it.
				int selectIndex = sbaAccountBox.FindString(_acctMap.DefaultAcctCode + " " + _acctMap.DefaultAcctName);
				if (selectIndex != -1)
					sbaAccountBox.SelectedIndex = selectIndex;
				else if (sbaAccountBox.Items.Count > 0)
					sbaAccountBox.SelectedIndex = 0;
			}

			// ensure enough room
			// +2 for padding between columns
			// no change needed for across gap
			if (sbaAccountBox.DropDownWidth < _columnWidth[0]+_columnWidth[1]+2)
				sbaAccountBox.DropDownWidth = _columnWidth[0]+_columnWidth[1]+2;
		}
		#endregion
		
		/// <summary>
		/// With OwnerDrawFixed, both the edit area and every list item are painted here. The edit
		/// area, and account rows with an empty code such as the no-map row, show only the name;
		/// other rows are drawn as columns.
		/// </summary>
		private void sbaAccountBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Draw the background
			e.DrawBackground();

			// No item to draw
			if (e.Index < 0)
				return;

			//Get the row to draw
			AccountRow row = sbaAccountBox.Items[e.Index] as AccountRow;
			if (row == null)
				return;

			// Check if this row is currently selected
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

			// Draw the name only in the edit portion and for rows without a code
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit
				|| (!row.TaxRow && row.Code.Length == 0))
			{
				using (Brush textBrush = new SolidBrush(selected ? SystemColors.HighlightText : sbaAccountBox.ForeColor))
				{
					e.Graphics.DrawString(row.Name, this.sbaAccountBox.Font, textBrush, e.Bounds);
				}
				return;
			}
			
			// This copy of the item bounds is narrowed and moved for each column in turn.
			Rectangle r = new Rectangle(e.Bounds.Location, e.Bounds.Size);

			// account
			if (!row.TaxRow)
			{
				// This brush should be disposed
				Brush textBrush = new SolidBrush(selected ? SystemColors.HighlightText : sbaAccountBox.ForeColor);

				try
				{
					r.Width = _columnWidth[0];
					e.Graphics.DrawString(row.Code, this.sbaAccountBox.Font, textBrush, r);

					// The name starts after the code column plus a 2-pixel gap: with bounds at X 0
					// and a code width of 40, the name is drawn from X 42.
					r.Offset(_columnWidth[0]+2, 0);
					r.Width = _columnWidth[1];
					e.Graphics.DrawString(row.Name, this.sbaAccountBox.Font, textBrush, r);

					// The type is right-aligned against the item's right edge. With Right 300 and
					// a width of 60, it is drawn from X 240.
					r.X = e.Bounds.Right - _columnWidth[2];
					r.Width = _columnWidth[2];
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Far;
					e.Graphics.DrawString(row.Type, this.sbaAccountBox.Font, textBrush, r, sf);
				}
				finally
				{
					if (textBrush != null)
					{
						textBrush.Dispose();
						textBrush = null;
					}
				}
			}
			// tax code
			else
			{
				// This brush should be disposed
				Brush textBrush = new SolidBrush(selected ? SystemColors.HighlightText : sbaAccountBox.ForeColor);

				try
				{
					r.Width = _columnWidth[0];
					e.Graphics.DrawString(row.Name, this.sbaAccountBox.Font, textBrush, r);

					// The vendor is right-aligned at the right edge in the same way as the account
					// type.
					r.X = e.Bounds.Right - _columnWidth[1];
					r.Width = _columnWidth[1];
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Far;
					e.Graphics.DrawString(row.TaxVendor, this.sbaAccountBox.Font, textBrush, r, sf);
				}
				finally
				{
					if (textBrush != null)
					{
						textBrush.Dispose();
						textBrush = null;
					}
				}
			}
		}

		#region AccountRow Class
		/// <summary>
		/// One combo item, either a financial account or a tax code. Equals compares Id alone, so
		/// two tax codes with the same vendor account compare equal.
		/// </summary>
		internal class AccountRow
		{
			private bool _taxRow = false;
			private int _id;
			private int _taxCode;
			private string _name;
			private string _code;
			private string _type;
			private string _vendor;

			public override bool Equals(object obj)
			{
				AccountRow toComp = obj as AccountRow;
				return toComp != null && this._id == toComp._id;
			}
			
			/// <summary>
			/// This text drives the sorted order and FindString. The no-map row has code "" rather
			/// than null, so its text is " &lt;No Map Selected&gt;" with a leading space.
			/// </summary>
			public override string ToString()
			{
				if (_code != null)
					return _code + " " + _name;

				return _name;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}

			/// <summary>
			/// Tax rows pass null code and type and set TaxRow, TaxCode and TaxVendor afterward.
			/// </summary>
			public AccountRow(int id, string code, string name, string type)
			{
				_id = id;
				_code = code;
				_name = name;
				_type = type;
			}

			public bool TaxRow
			{
				get { return _taxRow; }
				set { _taxRow = value; }
			}

			public int Id
			{
				get { return _id; }
				set	{ _id = value; }
			}

			public int TaxCode
			{
				get { return _taxCode; }
				set	{ _taxCode = value; }
			}

			public string Code
			{
				get	{ return _code; }
				set	{ _code = value; }
			}
	
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public string TaxVendor
			{
				get { return _vendor; }
				set { _vendor = value; }
			}

			public string Type
			{
				get { return _type; }
				set { _type = value; }
			}
		}
		#endregion

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			// Opens the help topic at its account-change section, with this form as the owner.
			HelpSupport.ShowHelp(this, "/Map_Accounts.htm#acct_change");
		}

		private void ConfigureAccountForm_Load(object sender, System.EventArgs e)
		{

		}
	}
}
