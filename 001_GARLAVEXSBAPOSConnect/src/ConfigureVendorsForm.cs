/*
 * Shows every point-of-sale supplier next to the Small Business Accounting vendor it is mapped to,
 * in an owner-drawn list box, and lets the user change one mapping at a time. On load the list
 * gets a title row at index 0, then one VendorListData row per supplier, sorted by name, with the
 * vendor name looked up through the shared _iSbi instance. A double-click or the Configure button
 * opens ConfigureVendorForm for the selected row. After an OK result, only that row's name and
 * status are reloaded and repainted. The drawing, selection and configure code all treat index 0
 * as the non-editable header.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using System.Data;

namespace GARLAVEX.SBA.POSConnect {
	/// <summary>
	/// This form prompts the user to configure vendors
	/// </summary>
	public class ConfigureVendorsForm : System.Windows.Forms.Form 
	{
		private System.Windows.Forms.Panel ConfigPanel;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button nextButton;
		/// <summary>
		/// Accounting instance passed in by the caller and kept for the form's lifetime; it is used
		/// for every vendor lookup and handed on to ConfigureVendorForm.
		/// </summary>
		private ISmallBusinessInstance _iSbi;
		private PictureBox BannerPicture;
		private System.ComponentModel.Container components = null;
		private Label configureLabel;
		private ListBox vendorListBox;
		private Button configureButton;
		private Button backButton;

		/// <summary>
		/// Row model for vendorListBox. The three-argument constructor builds the title row, which
		/// has no supplier. PosSupplier is then null, so code that reads it must skip index 0.
		/// </summary>
		internal class VendorListData
		{
			private GARLAVEX.Entities.Supplier _supplier;
			private string _posSupplierName;
			private string _sbaVendorName;
			private RowStatus _status;

			public GARLAVEX.Entities.Supplier PosSupplier
			{
				get { return _supplier; }
				set { _supplier = value; }
			}

			public string PosSupplierName
			{
				get { return _posSupplierName; }
			}

			public string SbaVendorName
			{
				get { return _sbaVendorName; }
				set { _sbaVendorName = value; }
			}

			public RowStatus Status
			{
				get { return _status; }
				set { _status = value; }
			}

			/// <summary>
			/// The drawing code checks only Title and NeedValue: Title rows get the header style
			/// and NeedValue rows get a highlighted background; other values draw as plain rows.
			/// </summary>
			public enum RowStatus
			{
				Title = 0,
				Normal = 1,
				Changed = 2,
				SystemChanged = 3,
				NeedValue = 4,
			}

			public VendorListData(GARLAVEX.Entities.Supplier supplier, string posSupplierName, string sbaVendorName, RowStatus status)
			{
				_supplier = supplier;
				_status = status;
				_posSupplierName = posSupplierName;
				_sbaVendorName = sbaVendorName;
			}

			public VendorListData(string posSupplierName, string sbaVendorName, RowStatus status)
			{
				_status = status;
				_posSupplierName = posSupplierName;
				_sbaVendorName = sbaVendorName;
			}
		}

		/// <summary>
		/// Initializes a new instance of the ConfigureVendorsForm class.
		/// </summary>
		public ConfigureVendorsForm(ISmallBusinessInstance iSbi) 
		{
			///
			/// Required for Windows Form Designer support
			/// 
			InitializeComponent();
            _iSbi = iSbi;

            // remove non-desired buttons
            this.cancelButton.Hide();
            // Only Close, Configure and Help stay visible.
            this.backButton.Hide();

            // Moves Configure into the slot of the hidden Back button (394,16), so it sits next to
            // Close instead of leaving a gap.
            this.configureButton.Location = this.backButton.Location;

            this.nextButton.Text = "&Close";

            // Overrides the designer's CancelButton, because cancelButton is hidden; Esc now
            // clicks nextButton, whose handler closes the form.
            this.CancelButton = nextButton;            
		}

        public ISmallBusinessInstance SbaInstance
        {
            get {return _iSbi;}
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if(disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(GARLAVEX.SBA.POSConnect.ConfigureVendorsForm));
            this.BannerPicture = new System.Windows.Forms.PictureBox();
            this.ConfigPanel = new System.Windows.Forms.Panel();
            this.configureLabel = new System.Windows.Forms.Label();
            this.vendorListBox = new System.Windows.Forms.ListBox();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.configureButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.ConfigPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // BannerPicture
            // 
            this.BannerPicture.BackColor = System.Drawing.SystemColors.Window;
            this.BannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.BannerPicture.Cursor = System.Windows.Forms.Cursors.Default;
            this.BannerPicture.Dock = System.Windows.Forms.DockStyle.Top;
            this.BannerPicture.Image = ((System.Drawing.Image)(resources.GetObject("BannerPicture.Image")));
            this.BannerPicture.Location = new System.Drawing.Point(0, 0);
            this.BannerPicture.Name = "BannerPicture";
            this.BannerPicture.Size = new System.Drawing.Size(592, 72);
            this.BannerPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.BannerPicture.TabIndex = 0;
            this.BannerPicture.TabStop = false;
            // 
            // ConfigPanel
            // 
            this.ConfigPanel.AutoScroll = true;
            this.ConfigPanel.Controls.Add(this.configureLabel);
            this.ConfigPanel.Controls.Add(this.vendorListBox);
            this.ConfigPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConfigPanel.Location = new System.Drawing.Point(0, 72);
            this.ConfigPanel.Name = "ConfigPanel";
            this.ConfigPanel.Size = new System.Drawing.Size(592, 330);
            this.ConfigPanel.TabIndex = 1;
            // 
            // configureLabel
            // 
            this.configureLabel.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.configureLabel.Location = new System.Drawing.Point(24, 16);
            this.configureLabel.Name = "configureLabel";
            this.configureLabel.Size = new System.Drawing.Size(200, 23);
            this.configureLabel.TabIndex = 1;
            this.configureLabel.Text = "Configure vendor mapping";
            // 
            // vendorListBox
            // 
            this.vendorListBox.CausesValidation = false;
            this.vendorListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.vendorListBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.vendorListBox.ItemHeight = 20;
            this.vendorListBox.Location = new System.Drawing.Point(24, 53);
            this.vendorListBox.Name = "vendorListBox";
            this.vendorListBox.Size = new System.Drawing.Size(544, 224);
            this.vendorListBox.TabIndex = 3;
            this.vendorListBox.DoubleClick += new System.EventHandler(this.vendorListBox_DoubleClick);
            this.vendorListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.vendorListBox_DrawItem);
            this.vendorListBox.SelectedIndexChanged += new System.EventHandler(this.vendorListBox_SelectedIndexChanged);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.configureButton);
            this.buttonPanel.Controls.Add(this.backButton);
            this.buttonPanel.Controls.Add(this.nextButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.helpButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Location = new System.Drawing.Point(0, 402);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(592, 64);
            this.buttonPanel.TabIndex = 2;
            // 
            // configureButton
            // 
            this.configureButton.Enabled = false;
            this.configureButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.configureButton.Location = new System.Drawing.Point(232, 16);
            this.configureButton.Name = "configureButton";
            this.configureButton.TabIndex = 6;
            this.configureButton.Text = "Confi&gure...";
            this.configureButton.Click += new System.EventHandler(this.configureButton_Click);
            // 
            // backButton
            // 
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backButton.Enabled = false;
            this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.backButton.Location = new System.Drawing.Point(394, 16);
            this.backButton.Name = "backButton";
            this.backButton.TabIndex = 5;
            this.backButton.Text = "&Back";
            // 
            // nextButton
            // 
            this.nextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nextButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.nextButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.nextButton.Location = new System.Drawing.Point(474, 16);
            this.nextButton.Name = "nextButton";
            this.nextButton.TabIndex = 0;
            this.nextButton.Text = "&Next";
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(314, 16);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpButton.Location = new System.Drawing.Point(56, 16);
            this.helpButton.Name = "helpButton";
            this.helpButton.TabIndex = 3;
            this.helpButton.Text = "&Help";
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // ConfigureVendorsForm
            // 
            this.AcceptButton = this.nextButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(592, 466);
            this.Controls.Add(this.ConfigPanel);
            this.Controls.Add(this.BannerPicture);
            this.Controls.Add(this.buttonPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConfigureVendorsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configure Vendor Mapping";
            this.Load += new System.EventHandler(this.ConfigureVendorsForm_Load);
            this.ConfigPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Draws a row of the vendor list.
		/// </summary>
		private void vendorListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// Computed once because selection changes the fill, text brush and gradient strength
			// of normal rows.
			bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;

			// Index 0 holds the Title row. It gets a white-to-silver vertical gradient, header
			// text and 2-pixel separators, and ignores selection.
			if (((VendorListData)vendorListBox.Items[e.Index]).Status == VendorListData.RowStatus.Title)
			{
				System.Drawing.Drawing2D.LinearGradientBrush brushTitle = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, System.Drawing.SystemColors.Window, System.Drawing.Color.Silver, 90f);
				// Modify the Blend property to make the Color toward the edges 
				// of the gradient strongly represented. 
				// Blend factors make the transition sharper than before.

				float[] relativeIntensities = {0.0f, 0.200f, .500f};
				// Blend positions 0, .333 and 1 map to factors 0, .2 and .5, so the silver tint
				// reaches only half strength at the bottom edge.
				float[] relativePositions   = {0.0f, .333f, 1.0f};
				System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
				blend.Factors   = relativeIntensities;
				blend.Positions = relativePositions;
				try
				{
					blend.Factors   = relativeIntensities;
					blend.Positions = relativePositions;
					brushTitle.Blend = blend;
					e.Graphics.FillRectangle(brushTitle, e.Bounds);
				}
				finally
				{
					brushTitle.Dispose();
				}

				SolidBrush brush = new SolidBrush(vendorListBox.ForeColor);
				try
				{
					// Centres the text vertically in the left half. With the 20-pixel ItemHeight
					// and a 13-pixel font, the top is Y + 10 - 6 = Y + 4.
					Rectangle fullRect = new Rectangle(e.Bounds.X, 
						e.Bounds.Y + (e.Bounds.Height / 2) - (vendorListBox.Font.Height / 2), e.Bounds.Width / 2, vendorListBox.Font.Height);

					e.Graphics.DrawString(((VendorListData)vendorListBox.Items[e.Index]).PosSupplierName, 
						vendorListBox.Font, new SolidBrush(vendorListBox.ForeColor), fullRect);

					// The right column starts one pixel past the centre line. For the 544-pixel
					// list, the left column spans 0 to 271 and the right starts at 273.
					fullRect = new Rectangle(e.Bounds.X + (e.Bounds.Width / 2) + 1, 
						e.Bounds.Y + (e.Bounds.Height / 2) - (vendorListBox.Font.Height / 2), e.Bounds.Width / 2, vendorListBox.Font.Height);
    
					e.Graphics.DrawString(((VendorListData)vendorListBox.Items[e.Index]).SbaVendorName, 
						vendorListBox.Font, new SolidBrush(vendorListBox.ForeColor), fullRect);
				}
				finally
				{
					brush.Dispose();
				}

				// draw the lines
				Pen linepen = new Pen(Brushes.Silver, 2);
				try
				{
					int centerColumn = e.Bounds.X + (e.Bounds.Width / 2);

					e.Graphics.DrawLine(linepen, centerColumn, e.Bounds.Y, 
						centerColumn, e.Bounds.Y + e.Bounds.Height);

					// A 2-pixel pen is centred on its line, so drawing at Height - 2 keeps the
					// separator inside this row's bounds; the normal rows use a 1-pixel pen at
					// Height - 1 for the same reason.
					e.Graphics.DrawLine(linepen, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 2, 
						e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 2);
				}
				finally
				{
					linepen.Dispose();
				}
			}
			else
			{
				// Selected rows use the system highlight instead of the list's own back colour.
				SolidBrush background = new SolidBrush(this.vendorListBox.BackColor);
				try
				{
					e.Graphics.FillRectangle(isSelected ?
						System.Drawing.SystemBrushes.Highlight : background, e.Bounds);
				}
				finally
				{
					background.Dispose();
				}

				// draw a case to let this supplier choose a vendor
				if (((VendorListData)vendorListBox.Items[e.Index]).Status == VendorListData.RowStatus.NeedValue)
				{
					float[] relativeIntensities = {0.0f, 0.200f, 0.5f};
					// A stronger blend for the selected row keeps the tint visible against the
					// highlight.
					if (isSelected)
					{
						relativeIntensities[0] = 0.1f;
						relativeIntensities[1] = 0.4f;
						relativeIntensities[2] = 0.7f;
					}

					float[] relativePositions   = {0.0f, .333f, 1.0f};
					System.Drawing.Drawing2D.Blend blend = new System.Drawing.Drawing2D.Blend();
					blend.Factors   = relativeIntensities;
					blend.Positions = relativePositions;

					System.Drawing.Drawing2D.LinearGradientBrush brushTitle = new System.Drawing.Drawing2D.LinearGradientBrush(e.Bounds, 
						System.Drawing.SystemColors.Window, isSelected ? System.Drawing.Color.DarkGreen : System.Drawing.Color.Yellow, 90f);
					// Modify the Blend property to make the Color toward the edges 
					// of the gradient strongly represented. 
					// Blend factors make the transition sharper than before.

					try
					{
						brushTitle.Blend = blend;
						e.Graphics.FillRectangle(brushTitle, e.Bounds);
					}
					finally
					{
						brushTitle.Dispose();
					}
				}

				SolidBrush brush = new SolidBrush(vendorListBox.ForeColor);
				try
				{
					Rectangle fullRect = new Rectangle(e.Bounds.X, 
						e.Bounds.Y + (e.Bounds.Height / 2) - (vendorListBox.Font.Height / 2), e.Bounds.Width / 2, vendorListBox.Font.Height);

					e.Graphics.DrawString(((VendorListData)vendorListBox.Items[e.Index]).PosSupplierName, vendorListBox.Font, 
						isSelected ? System.Drawing.SystemBrushes.HighlightText : brush, fullRect);

                    // A null SbaVendorName means no vendor was found, so the row shows this prompt
                    // instead.
                    string vendor = "<Double-click to choose vendor>";

                    if (((VendorListData)vendorListBox.Items[e.Index]).SbaVendorName != null)
                    {
                        vendor = ((VendorListData)vendorListBox.Items[e.Index]).SbaVendorName;
                    }

					fullRect = new Rectangle(e.Bounds.X + (e.Bounds.Width / 2) + 1, 
						e.Bounds.Y + (e.Bounds.Height / 2) - (vendorListBox.Font.Height / 2), e.Bounds.Width / 2, vendorListBox.Font.Height);
    
					e.Graphics.DrawString(vendor, vendorListBox.Font, 
						isSelected ? System.Drawing.SystemBrushes.HighlightText : brush, fullRect);
				}
				finally
				{
					brush.Dispose();
				}

				// Thinner separators than the title row give the header a heavier outline.
				int centerColumn = e.Bounds.X + (e.Bounds.Width / 2);
				Pen linepen = new Pen(Brushes.Silver, 1);
				try
				{
					e.Graphics.DrawLine(linepen, centerColumn, e.Bounds.Y, 
						centerColumn, e.Bounds.Y + e.Bounds.Height);
					e.Graphics.DrawLine(linepen, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, 
						e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1);
				}
				finally
				{
					linepen.Dispose();
				}

			}
		}

		#endregion

		private void ConfigureVendorsForm_Load(object sender, System.EventArgs e)
		{
			// Suppresses repainting while all rows are added, until EndUpdate.
			vendorListBox.BeginUpdate();

            vendorListBox.Items.Add(new VendorListData("Point of Sale Supplier Name", "Small Business Accounting Vendor Name", VendorListData.RowStatus.Title));

            // Suppliers come back ordered by the "Name" argument; the list shows them in that
            // order beneath the title.
            ArrayList supplierList = GARLAVEX.Entities.BusinessRegistry.Factory.CreateSupplier().GetAll("Name");

            foreach (GARLAVEX.Entities.Supplier s in supplierList)
            {
                string vendorName = null;

                // A null or zero vendor id means the supplier is unmapped. The row is marked
                // NeedValue, as it also is when the id no longer resolves to a vendor.
                if (s.SbaVendorId != null && s.SbaVendorId.Value != 0)
                {
                    IVendorAccount vendor = SbaHelper.GetSbaVendorById(_iSbi, s.SbaVendorId);

                    if (vendor != null)
                    {
                        vendorName = vendor.Name;
                    }
                }
                VendorListData dataRow = new VendorListData(s, (string)s.Name, vendorName, 
                    vendorName == null ? VendorListData.RowStatus.NeedValue : VendorListData.RowStatus.Normal);
                vendorListBox.Items.Add(dataRow);
            }

            // More than one item means at least one supplier exists besides the title. The first
            // supplier is selected so that Configure has a target.
            if (vendorListBox.Items.Count > 1)
            {
                vendorListBox.SelectedIndex = 1;
                this.configureButton.Enabled = true;
            }

			vendorListBox.EndUpdate();
		}

		private void vendorListBox_DoubleClick(object sender, System.EventArgs e)
		{
			// Same action as the Configure button.
			ConfigureVendor();
		}
		private IFinancialAccount GetSbaAccountByName(string name)
		{
			IFinancialAccountView customerView = this._iSbi.FinancialAccounts;	
			DataView dv = customerView.DataView;

			IFinancialAccount acctFound = null;
			dv.RowFilter = "Name='" + (name ?? string.Empty).Replace("'", "''") + "'";
			foreach (DataRowView dr in dv )
			{
			    IFinancialAccount acctMaster = customerView.GetByDataRow(dr.Row) as IFinancialAccount;

				if (acctMaster != null && acctMaster.IsValid && acctMaster.Active)
				{
					acctFound = acctMaster;
					break;
				}
			}
			return acctFound;
		}

		private void nextButton_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
            // Opens the vendor-mapping help topic with this form as owner.
            HelpSupport.ShowHelp(this, "/Map_Vendors.htm#vendor_view");
		}

		private void configureButton_Click(object sender, System.EventArgs e)
		{
			ConfigureVendor();
		}

		private void ConfigureVendor()
		{
			// Rejects no selection (-1) and the title row (0), neither of which has a supplier to
			// configure.
			if (vendorListBox.SelectedIndex <= 0 || vendorListBox.SelectedIndex >= vendorListBox.Items.Count)
				return;

			VendorListData setSupplier = (vendorListBox.SelectedItem as VendorListData);
			// The dialog works on the supplier object held by this row, so the row can read the
			// updated SbaVendorId once the dialog closes.
			ConfigureVendorForm form = new ConfigureVendorForm(_iSbi, setSupplier.PosSupplier, true);
			
			if (form.ShowDialog() == DialogResult.OK)
			{
				// Reload the changed name
				setSupplier.SbaVendorName = null;

				GARLAVEX.Platform.BusinessTypes.BusinessId sbaVendorId = setSupplier.PosSupplier.SbaVendorId;
				if (sbaVendorId != null && sbaVendorId.Value != 0)
				{
					IVendorAccount vendor = SbaHelper.GetSbaVendorById(_iSbi, setSupplier.PosSupplier.SbaVendorId);

					if (vendor != null)
					{
						setSupplier.SbaVendorName = vendor.Name;
					}
				}

				if (setSupplier.SbaVendorName == null)
				{
					setSupplier.Status = VendorListData.RowStatus.NeedValue;
				}
				else
				{
					setSupplier.Status = VendorListData.RowStatus.Normal;
				}
				// Repaints only the edited row, so its new name and status colour appear without
				// redrawing the whole list.
				this.vendorListBox.Invalidate(this.vendorListBox.GetItemRectangle(vendorListBox.SelectedIndex));
			}
		}

		private void vendorListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Uses the same index rule as ConfigureVendor, so the button is never enabled for the
			// title row.
			this.configureButton.Enabled = vendorListBox.SelectedIndex > 0 && vendorListBox.SelectedIndex < vendorListBox.Items.Count;
		}

		private void BannerPicture_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor-offers.example/sba/offers.aspx");
		}
	}
}
