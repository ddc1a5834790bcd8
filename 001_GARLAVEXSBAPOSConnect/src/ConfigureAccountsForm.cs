/*
 * Builds and runs a dialog that maps point-of-sale accounts to Small Business Accounting accounts
 * in an owner-drawn, two-column tree list. On load, each top-level account map is read, linked
 * where possible to an existing or newly created accounting account (or tax code), and saved. Each
 * row becomes an AcctListData. Clicking a row's glyph inserts or removes child rows for
 * departments, categories, tenders or taxes. Double-clicking a row or pressing Configure opens
 * ConfigureAccountForm for it and refreshes the row from the saved map. The list's row order and
 * each row's Level are the shared state that drawing, expanding and hit-testing all depend on.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.Reflection;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.SBA;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using AMS = GARLAVEX.Entities.AccountMap;
using ATS = GARLAVEX.Entities.TypeSpecificMap;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Serves either as a wizard page or as a standalone dialog, chosen by the constructor's wizard
	/// flag. In standalone mode the wizard navigation properties return null and the Next button
	/// closes the form.
	/// </summary>
	public class ConfigureAccountsForm : Form, IWizardDialog
	{
		private System.Windows.Forms.Panel ConfigPanel;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.ListBox acctListBox;
		/// <summary>
		/// One list row: the account map it belongs to, the type-specific map holding the chosen
		/// accounting account, the two column texts, its tree depth and its expand state.
		/// </summary>
		internal class AcctListData
		{
			/// <summary>
			/// Title marks the header row. Rows with NeedValue have no account name and are drawn
			/// with a highlighted gradient. Normal rows have an account.
			/// </summary>
			internal enum RowStatus
			{
				Title,
				Normal,
				Changed,
				SystemChanged,
				NeedValue
			}
			/// <summary>
			/// Shared by every row under one top-level account. Child rows reuse the parent's
			/// AccountMap and carry their own type-specific map.
			/// </summary>
			private GARLAVEX.Entities.AccountMap _accountMap;
			private GARLAVEX.Entities.TypeSpecificMap _typeSpecificMap;
			string _itemName;
			string _sbaAccountName;
			int _level;
			bool _expanded;
			bool _expandable;
			RowStatus _status;

			/// <summary>
			/// Level is 0 for top-level accounts, 1 for departments, tenders and taxes, and 2 for
			/// department categories. Drawing indents by Level, and collapsing removes following
			/// rows whose Level is deeper.
			/// </summary>
			public AcctListData(GARLAVEX.Entities.AccountMap accountMap, GARLAVEX.Entities.TypeSpecificMap typeSpecificMap, string itemName, string sbaAccountName, int level, bool expandable, RowStatus status)
			{
				_accountMap = accountMap;
				_typeSpecificMap = typeSpecificMap;
				_itemName = itemName;
				_sbaAccountName = sbaAccountName;
				_level = level;
				_expanded = false;
				_expandable = expandable;
				_status = status;
			}
      
			// this ctor is for titles...
			public AcctListData(string itemName, string sbaAccountName, RowStatus status)
			{
				// Map and SpecificMap stay null on title rows. Code that reads them must therefore
				// skip index 0, as ConfigureAccount and the mouse handlers do.
				_status = status;
				_itemName = itemName;
				_sbaAccountName = sbaAccountName;

				// these are to prevent expansion...
				_level = 0;
				_expanded = false;
				_expandable = false;
			}

			public GARLAVEX.Entities.AccountMap Map
			{
				get { return _accountMap; }
				set { _accountMap = value; }
			}

			public GARLAVEX.Entities.TypeSpecificMap SpecificMap
			{
				get { return _typeSpecificMap; }
				set { _typeSpecificMap = value; }
			}

			public string ItemName
			{
				get { return _itemName; }
			}

			public string SbaAccountName
			{
				get { return _sbaAccountName; }
				set { _sbaAccountName = value; }
			}

			public int Level
			{
				get { return _level; }
			}

			public bool Expanded
			{
				set { _expanded = value; }
				get { return _expanded; }
			}

			public bool Expandable
			{
				set { _expandable = value; }
				get { return _expandable; }
			}

			public RowStatus Status
			{
				get { return _status; }
				set { _status = value; }
			}
		}

		/// <summary>
		/// Glyphs are drawn and hit-tested as 15x15 squares, inset 4 pixels from the left of their
		/// indent column.
		/// </summary>
		private const int _bitmapHeight = 15;
		private const int _bitmapWidth = 15;
		private const int _bitmapBuffer = 4;
		private System.Drawing.Bitmap _openedBitmap;
		private System.Drawing.Bitmap _closedBitmap;
		private System.Drawing.Bitmap _verticalBitmap;
		private System.Drawing.Bitmap _bottomBitmap;
		/// <summary>
		/// Row index where a left press landed on an expand glyph, or -1 when no press is pending.
		/// MouseUp reads it and always resets it.
		/// </summary>
		private int _mouseDownIndex;
		private bool _wizard;
		private Microsoft.BusinessSolutions.SmallBusinessAccounting.ISmallBusinessInstance _iSbi;
		private System.Windows.Forms.PictureBox BannerPicture;
		private System.Windows.Forms.Label configureLabel;
		private System.Windows.Forms.Button configureButton;
    private System.Windows.Forms.Button backButton;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The caller supplies the accounting instance used for every account and tax-code lookup.
		/// The wizard flag decides which buttons appear.
		/// </summary>
		public ConfigureAccountsForm(Microsoft.BusinessSolutions.SmallBusinessAccounting.ISmallBusinessInstance iSbi, bool wizard)
		{
			InitializeComponent();

			// get the bitmaps
			Assembly a = Assembly.GetExecutingAssembly();
      
			// The four tree glyphs are read from embedded resources. A missing resource name would
			// fail here, before the form is shown.
			_openedBitmap = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(a.GetManifestResourceStream("GARLAVEX.SBA.POSConnect.Opened.bmp"));
			_closedBitmap = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(a.GetManifestResourceStream("GARLAVEX.SBA.POSConnect.Closed.bmp"));
			_verticalBitmap = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(a.GetManifestResourceStream("GARLAVEX.SBA.POSConnect.Vertical.bmp"));
			_bottomBitmap = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromStream(a.GetManifestResourceStream("GARLAVEX.SBA.POSConnect.Bottom.bmp"));
			
			_iSbi = iSbi;
			// No glyph press is pending until MouseDown records one.
			_mouseDownIndex = -1;

			_wizard = wizard;
			// In standalone mode Back and Cancel are hidden and Configure takes Back's place. Next
			// is relabelled Close and becomes the form's CancelButton, so Escape also closes the
			// form.
			if (_wizard == false)
			{
				// hide cancel and back buttons
				cancelButton.Hide();
        backButton.Hide();
        configureButton.Location = backButton.Location;
				// next becomes close button
				nextButton.Text = "&Close";
				CancelButton = nextButton;

			}
		}

	/// <summary>
	/// Exposes the accounting instance the form was built with.
	/// </summary>
	public Microsoft.BusinessSolutions.SmallBusinessAccounting.ISmallBusinessInstance SbaInstance
	  {
	    get { 
	      return _iSbi;
      }
    }

		/// <summary>
		/// Frees the four glyph bitmaps loaded in the constructor, along with the designer
		/// components.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (_openedBitmap != null)
					_openedBitmap.Dispose();
				if (_closedBitmap != null)
					_closedBitmap.Dispose();
				if (_verticalBitmap != null)
					_verticalBitmap.Dispose();
				if (_bottomBitmap != null)
					_bottomBitmap.Dispose();
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout: a banner at the top, the owner-drawn list with 20-pixel rows in the
		/// fill panel, and the button bar at the bottom. It wires the list's mouse, draw and
		/// selection events.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigureAccountsForm));
			this.BannerPicture = new System.Windows.Forms.PictureBox();
			this.ConfigPanel = new System.Windows.Forms.Panel();
			this.configureLabel = new System.Windows.Forms.Label();
			this.acctListBox = new System.Windows.Forms.ListBox();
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
			this.ConfigPanel.Controls.Add(this.acctListBox);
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
			this.configureLabel.Text = "Configure account mapping";
			// 
			// acctListBox
			// 
			this.acctListBox.CausesValidation = false;
			this.acctListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.acctListBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.acctListBox.ItemHeight = 20;
			this.acctListBox.Location = new System.Drawing.Point(24, 48);
			this.acctListBox.Name = "acctListBox";
			this.acctListBox.Size = new System.Drawing.Size(544, 224);
			this.acctListBox.TabIndex = 2;
			this.acctListBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.acctListBox_MouseDown);
			this.acctListBox.DoubleClick += new System.EventHandler(this.acctListBox_DoubleClick);
			this.acctListBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.acctListBox_MouseUp);
			this.acctListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.acctListBox_DrawItem);
			this.acctListBox.SelectedIndexChanged += new System.EventHandler(this.acctListBox_SelectedIndexChanged);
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
			this.backButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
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
			this.nextButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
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
			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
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
			this.helpButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpButton.Location = new System.Drawing.Point(56, 16);
			this.helpButton.Name = "helpButton";
			this.helpButton.TabIndex = 3;
			this.helpButton.Text = "&Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// ConfigureAccountsForm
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
			this.Name = "ConfigureAccountsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Configure Account Mapping";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.acctListBox_MouseDown);
			this.Load += new System.EventHandler(this.ConfigureAccountsForm_Load);
			this.DoubleClick += new System.EventHandler(this.acctListBox_DoubleClick);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.acctListBox_MouseUp);
			this.ConfigPanel.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
  
		/// <summary>
		/// Paints one row. Each row is split at half its width: the point-of-sale name is on the
		/// left and the accounting account name on the right. Title rows get a silver vertical
		/// gradient and return early. Other rows get a background, an optional NeedValue gradient,
		/// tree glyphs, the two texts and silver grid lines.
		/// </summary>
		private void acctListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			bool isSelected = (DrawItemState.Selected == (e.State & DrawItemState.Selected));
			Rectangle rect;
			// Blend factors give the share of the end colour at each relative position. With these
			// values the gradient reaches 20% of the end colour a third of the way down and 50% at
			// the bottom.
			float[] relativeIntensities = { 0.0f, 0.20f, 0.50f };
			float[] relativePositions = { 0.0f, 0.333f, 1.0f };
			Blend blend = new Blend();
			blend.Factors = relativeIntensities;
			blend.Positions = relativePositions;
			AcctListData listData;

			// The index is used unchecked. Every item in the list is an AcctListData, and index 0
			// is the title row.
			listData = (AcctListData) acctListBox.Items[e.Index];
			if (listData.Status == AcctListData.RowStatus.Title)
			{
				using (LinearGradientBrush titleBkBrush = new LinearGradientBrush(e.Bounds, SystemColors.Window, Color.Silver, 90.0f))
				{
					blend.Factors = relativeIntensities;
					blend.Positions = relativePositions;
					titleBkBrush.Blend = blend;
					e.Graphics.FillRectangle(titleBkBrush, e.Bounds);
					// Vertically centres the text: with a 20-pixel row and a 13-pixel font, the
					// top offset is 10 - 6 = 4.
					rect = new Rectangle(e.Bounds.X, e.Bounds.Y + ((e.Bounds.Height / 2) - (acctListBox.Font.Height / 2)), e.Bounds.Width / 2, acctListBox.Font.Height);
					using (SolidBrush foreColorBrush = new SolidBrush(acctListBox.ForeColor))
					{
						e.Graphics.DrawString(listData.ItemName, acctListBox.Font, foreColorBrush, rect);	
	          rect = new Rectangle(e.Bounds.X + (e.Bounds.Width / 2) + 1, e.Bounds.Y + ((e.Bounds.Height / 2) - (acctListBox.Font.Height / 2)), e.Bounds.Width / 2, acctListBox.Font.Height);
						e.Graphics.DrawString(listData.SbaAccountName, acctListBox.Font, foreColorBrush, rect);
					}
					int xValue;
					using (Pen linePen = new Pen(System.Drawing.Brushes.Silver, 2))
					{
						// The 2-pixel column divider and bottom rule mark the header off from the
						// data rows.
						xValue = e.Bounds.X + (e.Bounds.Width / 2);
						e.Graphics.DrawLine(linePen, xValue, e.Bounds.Y, xValue, e.Bounds.Y + e.Bounds.Height);
						e.Graphics.DrawLine(linePen, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 2, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 2);
					}
				}
				return;
			}
			// Selected rows are filled with the system highlight colour. Other rows use the list's
			// own background.
			using (Brush bkBrush = new SolidBrush(acctListBox.BackColor))
				e.Graphics.FillRectangle((isSelected ? SystemBrushes.Highlight : bkBrush), e.Bounds);
			// The text column starts after one 19-pixel indent per level plus one for the glyph.
			// Level 0 starts at 19, level 1 at 38 and level 2 at 57.
			rect = new Rectangle(e.Bounds.X + (_bitmapHeight + 4) * (listData.Level + 1), e.Bounds.Y, e.Bounds.Width - (_bitmapHeight + 4) * (listData.Level + 1), e.Bounds.Height);
			// Rows still needing an account are painted yellow, or dark green when selected, with
			// stronger intensities so the highlight stays visible.
			if (listData.Status == AcctListData.RowStatus.NeedValue)
			{
				if (isSelected)
				{
					relativeIntensities[0] = 0.10f;
					relativeIntensities[1] = 0.40f;
					relativeIntensities[2] = 0.70f;
				}
				using (LinearGradientBrush needValueBkBrush = new LinearGradientBrush(e.Bounds, SystemColors.Window, (isSelected ? Color.DarkGreen : Color.Yellow), 90.0f))
				{
					needValueBkBrush.Blend = blend;
					e.Graphics.FillRectangle(needValueBkBrush, e.Bounds);
				}
			}

			// Column x holds this row's own expand glyph when x equals Level, and a connector line
			// for each shallower ancestor level otherwise. Columns are spaced by the row height,
			// so 20 pixels each.
			for (int x = 0; x <= listData.Level; x++)
			{
				// Only expandable rows show a glyph. Opened or closed follows the Expanded flag.
				if (listData.Level == x)
				{
					if (listData.Expandable)
						e.Graphics.DrawImageUnscaled((listData.Expanded ? OpenedBitmap : ClosedBitmap), e.Bounds.X + (e.Bounds.Height * x) + _bitmapBuffer, e.Bounds.Y + ((e.Bounds.Height - _bitmapHeight) / 2));
				}
				else
				{
					// An elbow is drawn when this is the last row or the next row is not deeper
					// than x, which ends the branch. Otherwise a vertical line continues it.
					// Example: a level-2 row followed by a level-1 row gets a vertical line in
					// column 0 and an elbow in column 1.
					if (e.Index == acctListBox.Items.Count - 1 || ((AcctListData) acctListBox.Items[e.Index + 1]).Level <= x)
						e.Graphics.DrawImageUnscaled(BottomBitmap, e.Bounds.X + (e.Bounds.Height * x) + _bitmapBuffer, e.Bounds.Y, _bitmapHeight, _bitmapHeight - 2);
					else
						e.Graphics.DrawImageUnscaled(VerticalBitmap, e.Bounds.X + (e.Bounds.Height * x) + _bitmapBuffer, e.Bounds.Y, _bitmapHeight, _bitmapHeight + 5);
				}
			}
			using (SolidBrush foreColorBrush = new SolidBrush(acctListBox.ForeColor))
			{
				// Text is clipped to half the row width, so long names do not run into the account
				// column.
				rect = new Rectangle(e.Bounds.X + (_bitmapHeight + 4) * (listData.Level + 1), e.Bounds.Y + ((e.Bounds.Height / 2) - (acctListBox.Font.Height / 2)), e.Bounds.Width / 2, acctListBox.Font.Height);
				e.Graphics.DrawString(listData.ItemName, acctListBox.Font, (isSelected ? SystemBrushes.HighlightText : foreColorBrush), rect);
        // Rows with no account name show a prompt telling the user how to pick one.
        string accountName =  "<Double-click to choose account>";
				if (listData.SbaAccountName != null)
            accountName = listData.SbaAccountName;
					
					rect = new Rectangle(e.Bounds.X + (e.Bounds.Width / 2) + 1, e.Bounds.Y + ((e.Bounds.Height / 2) - (acctListBox.Font.Height / 2)), e.Bounds.Width / 2, acctListBox.Font.Height);
					e.Graphics.DrawString(accountName, acctListBox.Font, (isSelected ? SystemBrushes.HighlightText : foreColorBrush), rect);
				}
			// Single-pixel divider and rule for ordinary rows. The header uses 2 pixels.
			int x2 = e.Bounds.X + (e.Bounds.Width / 2);
			using (Pen linePen = new Pen(System.Drawing.Brushes.Silver, 1))
			{
				e.Graphics.DrawLine(linePen, x2, e.Bounds.Y, x2, e.Bounds.Y + e.Bounds.Height);
				e.Graphics.DrawLine(linePen, e.Bounds.X, e.Bounds.Y + e.Bounds.Height - 1, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height - 1);
			}
		}

		/// <summary>
		/// Fills the list in a fixed order: the header, then item, tax, tender and simple accounts.
		/// BeginUpdate and EndUpdate suppress repainting while rows are added. Each Add call may
		/// save map changes as a side effect.
		/// </summary>
		private void ConfigureAccountsForm_Load(object sender, System.EventArgs e)
		{
			acctListBox.BeginUpdate();

			// The header is always index 0, and every index check in this class relies on that.
			acctListBox.Items.Add(new AcctListData("Point of Sale Account", "Small Business Accounting Account", (AcctListData.RowStatus) AcctListData.RowStatus.Title));
			
			// item accounts
			AddItemAccount(AMS.AcctId.AcctIdSales);
			AddItemAccount(AMS.AcctId.AcctIdDiscounts);
			AddItemAccount(AMS.AcctId.AcctIdVoids);
			
			// tax account
			AddTaxAccount(AMS.AcctId.AcctIdTaxCollected);

			// tender accounts
			AddTenderAccount(AMS.AcctId.AcctIdTenderOverShort);
			AddTenderAccount(AMS.AcctId.AcctIdTenderReceived);
			AddTenderAccount(AMS.AcctId.AcctIdMyTender1);
			AddTenderAccount(AMS.AcctId.AcctIdMyTender2);
			
			// simple accounts
			AddSimpleAccount(AMS.AcctId.AcctIdTips);
			AddSimpleAccount(AMS.AcctId.AcctIdRefNumDiscrepancy);
			AddSimpleAccount(AMS.AcctId.AcctIdPayout);
			AddSimpleAccount(AMS.AcctId.AcctIdPayrollCredit);
			AddSimpleAccount(AMS.AcctId.AcctIdMyPayment1);
			
			// RMS 12 accounts
			if (Utils.PointOfSaleTarget() == "MSRMS12")
			{
				// These stock accounts are added only for one specific point-of-sale target.
				AddSimpleAccount(AMS.AcctId.AcctIdStockPurchases);
				AddSimpleAccount(AMS.AcctId.AcctIdStockSales);
				AddSimpleAccount(AMS.AcctId.AcctIdStockAdjustments);
				AddSimpleAccount(AMS.AcctId.AcctIdStockTransfersDifference);
				AddSimpleAccount(AMS.AcctId.AcctIdStockInventoryShrink);
			}

			// select the first item if we have one...
			if (acctListBox.Items.Count > 1)
			{
				// Row 1 is the first account row. It is selected only if at least one account map
				// was found, and Configure is enabled with it.
				acctListBox.SelectedIndex = 1;
				configureButton.Enabled = true;
			}
			
			acctListBox.EndUpdate();
		}

		/// <summary>
		/// Adds a top-level item account row when its account map exists. It resolves an accounting
		/// account in this order: the one already on the item map, if it is still usable; the
		/// account named by the map's default name; and, for discounts only, a newly created Income
		/// account. A found account is saved onto the map. If none is found, the row is added with
		/// NeedValue.
		/// </summary>
		private void AddItemAccount(AMS.AcctId acctId)
		{
			GARLAVEX.Entities.AccountMap accountMap = BusinessRegistry.Factory.CreateAccountMap();
			if (accountMap.LoadByExternalId("PosAcctId", (int) acctId) == true)
			{			
				string sbaAcctName = null;
				// The null department, category and third arguments select the account-wide item
				// map rather than a per-department or per-category one.
				ItemAccountMap itemMap = (ItemAccountMap) BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(new BusinessId((int) acctId), null, null, null);
				// A missing top-level item map is created through MapUtils, so later steps have a
				// map to link.
				if (itemMap == null)
					itemMap = MapUtils.CreateItemAccountMap(new BusinessId((int) acctId), null, null);
				
				// If creation also fails, the row is still added with a null SpecificMap and
				// NeedValue status.
				if (itemMap != null)
				{
					// item map exists, see if it has an sba acct tied to it...
					if (itemMap.SbaAcctId.Value != 0)
					{
						// get the sba account
						IFinancialAccount finAcct = SbaHelper.GetSbaAccountById(_iSbi, itemMap.SbaAcctId);
						// if the item's sba account is not useable for this type of account, treat it as non-existant...
						if (finAcct != null && MapUtils.IsSBAAccountUseable(finAcct))
							sbaAcctName = finAcct.Name;
					}

					// A null name here covers both cases: no account linked yet, or a linked
					// account that is gone or not usable.
					if (sbaAcctName == null)
					{
						// either the itemmap does not have an sba account or it's not useable, 
						// see if the template account we want to use exists and is not in use...
						IFinancialAccount finAcct = GetSbaAccountByName((string)accountMap.DefaultAcctName);
						// if there is no template account and this is the discounts account we have to create one on the fly...
						if (finAcct == null && accountMap.PosAcctId == AMS.AcctId.AcctIdDiscounts)
							finAcct = CreateSbaAccount(accountMap, FinancialAccountType.Income);

						// The created discounts account goes through the same usability check
						// before it is linked.
						if (finAcct != null && MapUtils.IsSBAAccountUseable(finAcct))
						{
							// the template exists and is good to use, make the connection...
							itemMap.SbaAcctId = new BusinessId(finAcct.AccountID);
							// The link is saved immediately, so merely opening this dialog can
							// update stored mappings.
							itemMap.Save();
							sbaAcctName = finAcct.Name;
						}
						
						// if we didn't have any luck, leave if null, the user will have to pick something.
					}
				}
				// add the item...
				AcctListData item = new AcctListData(accountMap, itemMap, (string)accountMap.PosAcctName, sbaAcctName, 0, true, (sbaAcctName != null ?
					AcctListData.RowStatus.Normal : AcctListData.RowStatus.NeedValue));
				// Top-level item rows are expandable. Their children are departments.
				acctListBox.Items.Add(item);
			}
		}

		/// <summary>
		/// Same resolution as AddItemAccount, for tender maps. It has no on-the-fly creation, and
		/// an existing linked account is kept without a usability check.
		/// </summary>
		private void AddTenderAccount(AMS.AcctId acctId)
		{
			GARLAVEX.Entities.AccountMap accountMap = BusinessRegistry.Factory.CreateAccountMap();
			if (accountMap.LoadByExternalId("PosAcctId", (int) acctId) == true)
			{			
				string sbaAcctName = null;
				// The null tender argument selects the account-wide tender map, not one for a
				// specific tender.
				TenderAccountMap tenderMap = (TenderAccountMap) BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(new BusinessId((int) acctId), null);
				if (tenderMap == null)
					tenderMap = MapUtils.CreateTenderAccountMap(new BusinessId((int) acctId), null);
				
				if (tenderMap != null)
				{
					// item map exists, see if it has an sba acct tied to it...
					if (tenderMap.SbaAcctId.Value != 0)
					{
						// get the sba account
						IFinancialAccount finAcct = SbaHelper.GetSbaAccountById(_iSbi, tenderMap.SbaAcctId);
						// Only the account's existence is checked here. GetSbaAccountByName, used
						// below, is the step that applies the usability test.
						if (finAcct != null)
							sbaAcctName = finAcct.Name;
					}

					if (sbaAcctName == null)
					{
						// either the itemmap does not have an sba account or it's not useable, 
						// see if the template account we want to use exists and is not in use...
						IFinancialAccount finAcct = GetSbaAccountByName((string)accountMap.DefaultAcctName);
						// A usable account with the default name is linked and saved, just as for
						// item accounts.
						if (finAcct != null)
						{
							// the template exists and is good to use, make the connection...
							tenderMap.SbaAcctId = new BusinessId(finAcct.AccountID);
							tenderMap.Save();
							sbaAcctName = finAcct.Name;
						}
						
						// if we didn't have any luck, leave if null, the user will have to pick something.
					}
				}
			    // add the item...
				AcctListData item = new AcctListData(accountMap, tenderMap, (string)accountMap.PosAcctName, sbaAcctName, 0, true, (sbaAcctName != null ?
					AcctListData.RowStatus.Normal : AcctListData.RowStatus.NeedValue));
				acctListBox.Items.Add(item);
			}
		}

		/// <summary>
		/// Adds the tax row. Its right column shows a tax code name rather than an account name.
		/// The row is added only when both the account map and the account-wide tax map already
		/// exist. No tax map is created here.
		/// </summary>
		private void AddTaxAccount(AMS.AcctId acctId)
		{
			GARLAVEX.Entities.AccountMap accountMap = BusinessRegistry.Factory.CreateAccountMap();
			if (accountMap.LoadByExternalId("PosAcctId", (int) acctId) == true)
			{			
				string sbaAcctName = null;
				TaxAccountMap taxMap = (TaxAccountMap) BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(new BusinessId((int) acctId), null);
				// Unlike the item and tender paths, a missing tax map means no row at all.
				if (taxMap != null)
				{
					// see if we have a tax code connected to this tax map
					ITaxCode taxCode = null;
          // A zero or null tax code id means no code is linked.
          if (taxMap.SbaTaxCodeId != null && taxMap.SbaTaxCodeId.Value != 0)
					{
						taxCode = _iSbi.TaxCodes.GetByPrimaryKey(taxMap.SbaTaxCodeId.Value) as ITaxCode;
						if (taxCode != null)
							sbaAcctName = taxCode.Name;
					}

					if (sbaAcctName == null)
					{
						// no tax code tied to the map, use the first active one...
            ITaxCode tc;
						// Walks the tax codes in view order and takes the first active one.
						foreach (System.Data.DataRowView view in _iSbi.TaxCodes.DataView)
						{
              tc = _iSbi.TaxCodes.GetByDataRow(view.Row) as ITaxCode;
              if (tc != null && tc.Active)
              {
                taxCode = tc;
                break;
              }
						}
						
						if (taxCode != null)
						{
							// Both the tax code and its tax vendor's account are stored on the
							// map. ConfigureAccount later checks SbaAcctId to decide whether the
							// row still needs a value.
							taxMap.SbaTaxCodeId = new BusinessId(taxCode.TaxCodeID);
							taxMap.SbaAcctId = new BusinessId(taxCode.TaxVendor.AccountID);
							taxMap.Save();
							sbaAcctName = taxCode.Name;
						}
					}
					// add the item...
					AcctListData item = new AcctListData(accountMap, taxMap, (string)accountMap.PosAcctName, sbaAcctName, 0, true, (sbaAcctName != null ?
						AcctListData.RowStatus.Normal : AcctListData.RowStatus.NeedValue));
					acctListBox.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Adds a non-expandable row for accounts with no per-department, per-tender or per-tax
		/// breakdown. The simple map is loaded by the same external id as the account map. If it is
		/// not found, the row is still added with that unloaded map and NeedValue status.
		/// </summary>
		private void AddSimpleAccount(AMS.AcctId acctId)
		{
			GARLAVEX.Entities.AccountMap accountMap = BusinessRegistry.Factory.CreateAccountMap();
			if (accountMap.LoadByExternalId("PosAcctId", (int) acctId) == true)
			{			
				string sbaAcctName = null;
				SimpleAccountMap simpleMap = BusinessRegistry.Factory.CreateSimpleAccountMap();
				// Linking, and any account creation, happens only for a simple map that loaded
				// successfully.
				if (simpleMap != null && simpleMap.LoadByExternalId("PosAcctId", (int) acctId) == true)
				{
					// item map exists, see if it has an sba acct tied to it...
					if (simpleMap.SbaAcctId.Value != 0)
					{
						// get the sba account
						IFinancialAccount finAcct = SbaHelper.GetSbaAccountById(_iSbi, simpleMap.SbaAcctId);
						if (finAcct != null)
							sbaAcctName = finAcct.Name;
					}

					if (sbaAcctName == null)
					{
						// either the itemmap does not have an sba account or it's not useable, 
						// see if the template account we want to use exists and is not in use...
						IFinancialAccount finAcct = GetSbaAccountByName((string)accountMap.DefaultAcctName);
						// if there is no template account and this is one of the rms12 stock accounts we have to create it on the fly...
						if (finAcct == null)
						{
							// Each stock account with no default-named account is created with a
							// fixed type: purchases, transfers difference and shrink as cost of
							// goods sold, and sales as income. Stock adjustments are never
							// created.
							if (accountMap.PosAcctId == GARLAVEX.Entities.AccountMap.AcctId.AcctIdStockPurchases)
								finAcct = CreateSbaAccount(accountMap, FinancialAccountType.CostOfGoodsSold);
							if (accountMap.PosAcctId == GARLAVEX.Entities.AccountMap.AcctId.AcctIdStockSales)
								finAcct = CreateSbaAccount(accountMap, FinancialAccountType.Income);
							if (accountMap.PosAcctId == GARLAVEX.Entities.AccountMap.AcctId.AcctIdStockTransfersDifference)
								finAcct = CreateSbaAccount(accountMap, FinancialAccountType.CostOfGoodsSold);
							if (accountMap.PosAcctId == GARLAVEX.Entities.AccountMap.AcctId.AcctIdStockInventoryShrink)
								finAcct = CreateSbaAccount(accountMap, FinancialAccountType.CostOfGoodsSold);
						}

						if (finAcct != null)
						{
							// the template exists and is good to use, make the connection...
							simpleMap.SbaAcctId = new BusinessId(finAcct.AccountID);
							simpleMap.Save();
							sbaAcctName = finAcct.Name;
						}
						
						// if we didn't have any luck, leave if null, the user will have to pick something.
					}
				}
				// add the item...
				AcctListData item = new AcctListData(accountMap, simpleMap, (string)accountMap.PosAcctName, sbaAcctName, 0, false, (sbaAcctName != null ?
					AcctListData.RowStatus.Normal : AcctListData.RowStatus.NeedValue));
				acctListBox.Items.Add(item);
			}
		}

		/// <summary>
		/// Toggles the row at index. Collapsing removes every directly following row with a deeper
		/// Level. Expanding dispatches on the account type to insert child rows just below. Either
		/// way, only this row's rectangle is invalidated, because inserting and removing items
		/// repaints the rows that moved.
		/// </summary>
		private void ExpandListItem(int index)
		{
			AcctListData listData = acctListBox.Items[index] as AcctListData;

			if (listData == null)
				return;

			if (listData.Expandable == false)
				return;

			// Collapse path. The flag is cleared even if the row is last and has no children to
			// remove.
			if (listData.Expanded == true)
			{
				if (acctListBox.Items.Count <= index + 1)
				{
					listData.Expanded = false;
					return;
				}
				AcctListData nextItem = acctListBox.Items[index + 1] as AcctListData;
				// Grandchildren have a deeper level too, so an expanded department's categories
				// are removed along with it.
				while (nextItem.Level > listData.Level)
				{
					acctListBox.Items.RemoveAt(index + 1);
					if (acctListBox.Items.Count <= index + 1)
						break;
					nextItem = acctListBox.Items[index + 1] as AcctListData;
				}
				listData.Expanded = false;
			}
			else
			{
				// Only tender, item and tax types have child rows; for any other type the
				// switch adds nothing, yet the row is still marked expanded and draws the opened
				// glyph.
				switch (listData.Map.PosAcctType)
				{
					case AMS.AcctType.AcctTypeTender:
						ExpandTenderItem(listData, index);
						break;
					case AMS.AcctType.AcctTypeItem:
						ExpandItemItem(listData, index);
						break;
					case AMS.AcctType.AcctTypeTax:
						ExpandTaxItem(listData, index);
						break;
				}
				// The Expand* methods also set this flag, unless they clear Expandable on empty
				// data.
				listData.Expanded = true;
			}
	
			// Restricts the repaint to this row's own rectangle so its glyph redraws with the new
			// state.
			acctListBox.Invalidate(acctListBox.GetItemRectangle(index));
		}

		/// <summary>
		/// Level 0 inserts one level-1 row per department. Level 1 inserts one level-2 row per
		/// category of that department. Each child shows the account on its own stored item map, if
		/// one exists. Otherwise it gets a new unsaved map carrying its ids, which
		/// ConfigureAccountForm receives when the row is configured.
		/// </summary>
		private void ExpandItemItem(AcctListData listData, int index)
		{
			if (listData.Level == 0)
			{
				// department...
				ArrayList departments = BusinessRegistry.Factory.CreateDepartment().GetAll();
				// With no departments the row stops being expandable, so its glyph disappears and
				// clicks on it are ignored.
				if (departments.Count == 0)
				{
					listData.Expandable = false;
					return;
				}
				listData.Expanded = true;
				// newIndex++ keeps the children in the order the query returned them, directly
				// below the parent.
				int newIndex = index + 1;
				foreach (GARLAVEX.Entities.Department dept in departments)
				{
					string sbaAcctName = null;
					// This per-department lookup passes the department id and a null category. The
					// category branch below passes both ids.
					ItemAccountMap itemAccountMap = (ItemAccountMap) BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(new BusinessId((int) listData.Map.PosAcctId), dept.Id, null, null);
					if (itemAccountMap != null)
					{
						// item map exists, see if it has an sba acct tied to it...
						IFinancialAccount finAcct = (IFinancialAccount) SbaHelper.GetSbaAccountById(_iSbi, itemAccountMap.SbaAcctId);
						if (finAcct != null)
							sbaAcctName = finAcct.Name;
					}
					else
					{
						// create an unstored itemaccountmap to be determined when we configure or save this one...
						itemAccountMap = BusinessRegistry.Factory.CreateItemAccountMap();
						itemAccountMap.PosAcctId = listData.Map.PosAcctId;
						itemAccountMap.DepartmentId = dept.Id;
					}

					// create and add a listdata object for it...
					AcctListData newListData = new AcctListData(listData.Map, itemAccountMap, dept.Name.Value, sbaAcctName, 1, true, (sbaAcctName == null ?
						AcctListData.RowStatus.NeedValue : AcctListData.RowStatus.Normal));
					// Department rows are themselves expandable, to reach their categories.
					acctListBox.Items.Insert(newIndex++, newListData);
				}
			}
			else
			{
				// departmentcategory...
				ArrayList departmentCategories = BusinessRegistry.Factory.CreateDepartmentCategory().Search("DepartmentId", ((ItemAccountMap) listData.SpecificMap).DepartmentId.Value);
				// A department without categories becomes non-expandable in the same way.
				if (departmentCategories.Count == 0)
				{
					listData.Expandable = false;
					return;
				}
				listData.Expanded = true;
				int newIndex = index + 1;
				foreach (GARLAVEX.Entities.DepartmentCategory category in departmentCategories)
				{
					string sbaAcctName = null;
					// The category's own DepartmentId is used, so the map is keyed by both the
					// department and the category.
					ItemAccountMap itemAccountMap = (ItemAccountMap) BusinessRegistry.Factory.CreateItemAccountMap().Query.GetAccountMap(new BusinessId((int) listData.Map.PosAcctId), category.DepartmentId, category.Id, null);
					if (itemAccountMap != null)
					{
						// item map exists, see if it has an sba acct tied to it...
						IFinancialAccount finAcct = (IFinancialAccount) SbaHelper.GetSbaAccountById(_iSbi, itemAccountMap.SbaAcctId);
						if (finAcct != null)
							sbaAcctName = finAcct.Name;
					}
					else
					{
						// create an unstored itemaccountmap to be determined when we configure or save this one...
						itemAccountMap = BusinessRegistry.Factory.CreateItemAccountMap();
						itemAccountMap.PosAcctId = listData.Map.PosAcctId;
						itemAccountMap.DepartmentId = category.DepartmentId;
						itemAccountMap.CategoryId = category.Id;
					}

					// create and add a listdata object for it...
					AcctListData newListData = new AcctListData(listData.Map, itemAccountMap, category.Name.Value, sbaAcctName, 2, false, (sbaAcctName == null ?
						AcctListData.RowStatus.NeedValue : AcctListData.RowStatus.Normal));
					acctListBox.Items.Insert(newIndex++, newListData);
				}
			}
		}

		/// <summary>
		/// Inserts one level-1 row per tender for a tender account. Existing tender maps supply the
		/// account name, and missing ones get unsaved maps keyed by tender id.
		/// </summary>
		private void ExpandTenderItem(AcctListData listData, int index)
		{
			ArrayList tenders = BusinessRegistry.Factory.CreateTender().GetAll();
			if (tenders.Count == 0)
			{
				listData.Expandable = false;
				return;
			}
			listData.Expanded = true;
			int newIndex = index + 1;
			foreach (GARLAVEX.Entities.Tender tender in tenders)
			{
				string sbaAcctName = null;
				// Tenders of type NonTender get no row. If every tender is NonTender, nothing is
				// inserted, yet the row still reads as expanded.
				if (tender.Type != Tender.TenderType.NonTender)
				{
					TenderAccountMap tenderAccountMap = (TenderAccountMap) BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(new BusinessId((int) listData.Map.PosAcctId), tender.Id);
					if (tenderAccountMap != null)
					{
						// item map exists, see if it has an sba acct tied to it...
						IFinancialAccount finAcct = (IFinancialAccount) SbaHelper.GetSbaAccountById(_iSbi, tenderAccountMap.SbaAcctId);
						if (finAcct != null)
							sbaAcctName = finAcct.Name;
					}
					else
					{
						// create an unstored tenderaccountmap to be determined when we configure or save this one...
						tenderAccountMap = BusinessRegistry.Factory.CreateTenderAccountMap();
						tenderAccountMap.PosAcctId = listData.Map.PosAcctId;
						tenderAccountMap.TenderId = tender.Id;
					}

					// create and add a listdata object for it...
					AcctListData newListData = new AcctListData(listData.Map, tenderAccountMap, tender.Name.Value, sbaAcctName, 1, false, (sbaAcctName == null ?
						AcctListData.RowStatus.NeedValue : AcctListData.RowStatus.Normal));
					// Tender children are leaves, so they are added as non-expandable.
					acctListBox.Items.Insert(newIndex++, newListData);
				}
			}
		}

		/// <summary>
		/// Inserts one level-1 row per tax. The right column shows the tax code linked to that
		/// tax's map, and missing maps are created unsaved and keyed by tax id.
		/// </summary>
		private void ExpandTaxItem(AcctListData listData, int index)
		{
			ArrayList taxes = BusinessRegistry.Factory.CreateTax().GetAll();
			if (taxes.Count == 0)
			{
				listData.Expandable = false;
				return;
			}
			listData.Expanded = true;
			int newIndex = index + 1;
			foreach (GARLAVEX.Entities.Tax tax in taxes)
			{
				string sbaAcctName = null;
				TaxAccountMap taxAccountMap = (TaxAccountMap) BusinessRegistry.Factory.CreateTaxAccountMap().Query.GetAccountMap(new BusinessId((int) listData.Map.PosAcctId), tax.Id);
				if (taxAccountMap != null)
				{
					// item map exists, see if it has an sba acct tied to it...
					ITaxCode taxCode = (taxAccountMap.SbaTaxCodeId == null ? null : _iSbi.TaxCodes.GetByPrimaryKey(taxAccountMap.SbaTaxCodeId.Value) as ITaxCode);
					if (taxCode != null)
						sbaAcctName = taxCode.Name;
				}
				else
				{
					// create an unstored taxaccountmap to be determined when we configure or save this one...
					taxAccountMap = BusinessRegistry.Factory.CreateTaxAccountMap();
					taxAccountMap.PosAcctId = listData.Map.PosAcctId;
					taxAccountMap.TaxId = tax.Id;
				}

				// create and add a listdata object for it...
				AcctListData newListData = new AcctListData(listData.Map, taxAccountMap, tax.Name.Value, sbaAcctName, 1, false, (sbaAcctName == null ?
					AcctListData.RowStatus.NeedValue : AcctListData.RowStatus.Normal));
				// Tax children are leaves. Their status is NeedValue until a tax code is linked.
				acctListBox.Items.Insert(newIndex++, newListData);
			}
		}

		/// <summary>
		/// Double-clicking any row opens the same per-row configuration as the Configure button.
		/// </summary>
		private void acctListBox_DoubleClick(object sender, System.EventArgs e)
		{
			ConfigureAccount();
		}

		/// <summary>
		/// Returns the first usable account whose name matches exactly, or null. It works by
		/// filtering the instance's shared account DataView.
		/// </summary>
		private IFinancialAccount GetSbaAccountByName(string name)
		{
			IFinancialAccountView finAcctView = _iSbi.FinancialAccounts;
			System.Data.DataView dataView = finAcctView.DataView;
			IFinancialAccount returnAccount = null;
			
			// Single quotes are doubled for the RowFilter expression syntax. For example, a name
			// like Owner's Draw becomes Name='Owner''s Draw'. A null name filters on the empty
			// string.
			dataView.RowFilter = "Name='" + (name == null ? "" : name.Replace("'", "''")) + "'";
			foreach (System.Data.DataRowView view in dataView)
			{
				IFinancialAccount finAcct = finAcctView.GetByDataRow(view.Row) as IFinancialAccount;
        // Accounts with a matching name that are not usable are skipped, so a later match can
        // still be returned.
        if (finAcct != null && MapUtils.IsSBAAccountUseable(finAcct))
        {
          returnAccount = finAcct;
          break;
        }
			}
 
      return returnAccount;
		}

		/// <summary>
		/// Returns false when the accounting library rejects the save. Any other exception
		/// propagates to the caller.
		/// </summary>
		private bool SaveNewSbaAccount(IFinancialAccount finAccount)
		{
			bool saveSucceeded = false;

			try
			{
				finAccount.Save();
				saveSucceeded = true;
			}
			catch (Exception e)
			{
				// Only the library's own failure type counts as a rejected save. CreateSbaAccount
				// relies on this to retry with another display number.
				if (e is ISmallBusinessException)
					saveSucceeded = false;
				else
					throw;
			}
			return saveSucceeded;
		}

		/// <summary>
		/// Creates an account of the given type named after the map's default name. It retries
		/// display numbers upward from the map's default code until a save succeeds, and returns
		/// null if all attempts fail.
		/// </summary>
		private IFinancialAccount CreateSbaAccount(GARLAVEX.Entities.AccountMap map, FinancialAccountType acctType)
		{
			IFinancialAccount finAccount = _iSbi.CreateFinancialAccount(acctType);
			finAccount.Name = (string)map.DefaultAcctName;
			// Tries up to 1000 consecutive numbers. For example, a default code of 4100 tries 4100
			// through 5099.
			for (int displayNumber = Convert.ToInt32(map.DefaultAcctCode.Value) + 1000, i = Convert.ToInt32(map.DefaultAcctCode.Value); i < displayNumber; i++)
			{
				finAccount.DisplayNumber = i.ToString();
				// This one account is created under the account named Payroll Liabilities. The
				// parent is looked up again on every attempt.
				if (map.PosAcctId == AMS.AcctId.AcctIdStockTransfersDifference)
					finAccount.ParentFinancialAccount = GetSbaAccountByName("Payroll Liabilities");
				// The first number the library accepts wins. Rejected saves leave the same object
				// to be tried with the next number.
				if (SaveNewSbaAccount(finAccount) == true)
					return(finAccount);
			}
			return null;
		}

		/// <summary>
		/// Reports whether the given buttons include the primary button, which is Right when the
		/// system has the mouse buttons swapped.
		/// </summary>
		private bool LeftButtonClick(System.Windows.Forms.MouseButtons buttonToCheck)
		{
			MouseButtons leftButton = MouseButtons.Left;
			if (SystemInformation.MouseButtonsSwapped)
				leftButton = MouseButtons.Right;
			// A mask test, so a press that includes the primary button along with others still
			// counts.
			return ((leftButton & buttonToCheck) == leftButton);
		}

		/// <summary>
		/// Starts a glyph click. It records the row and captures the mouse only when a primary
		/// press lands inside the row's expand glyph. The toggle itself happens in MouseUp.
		/// </summary>
		private void acctListBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (LeftButtonClick(e.Button) != true)        
				return;
			
			// IndexFromPoint returns -1 below the last row, so clicks on empty list space are
			// ignored.
			int index = acctListBox.IndexFromPoint(e.X, e.Y);
			if (index == -1 || index >= acctListBox.Items.Count)
				return;

			AcctListData listData = acctListBox.Items[index] as AcctListData;
			if (listData == null)
				return;			
			if (listData.Expandable == false)
				return;

			Rectangle bmpRect = acctListBox.GetItemRectangle(index);
			// Reproduces the glyph position used in DrawItem. With 20-pixel rows, a level-1 glyph
			// box spans x from 24 to 39 and starts 2 pixels down.
			bmpRect.Offset(bmpRect.Height * listData.Level + _bitmapBuffer, (bmpRect.Height - _bitmapHeight) / 2);
			bmpRect.Height = _bitmapHeight;
			bmpRect.Width = _bitmapWidth;
			if (bmpRect.Contains(e.X, e.Y))
			{
				// Capture keeps MouseUp coming to the list even if the pointer leaves it before
				// release.
				acctListBox.Capture = true;
				_mouseDownIndex = index;
			}
		}

		/// <summary>
		/// Completes a glyph click. The row expands or collapses only when the release is on the
		/// same row's glyph where the press was recorded.
		/// </summary>
		private void acctListBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Capture and the pending index are cleared first, so every exit path below leaves no
			// stale state.
			acctListBox.Capture = false;

			int index = _mouseDownIndex;
			_mouseDownIndex = -1;
			if (LeftButtonClick(e.Button) != true)
				return;

			// Releasing over a different row cancels the click.
			if (acctListBox.IndexFromPoint(e.X, e.Y) != index)
				return;

			// Index 0 is the header, and -1 means no press was recorded, so both are rejected.
			if (index <= 0 || index >= acctListBox.Items.Count)
				return;
			
			AcctListData listData = acctListBox.Items[index] as AcctListData;
			if (listData == null)
				return;			
			if (listData.Expandable == false)
				return;

			Rectangle bmpRect = acctListBox.GetItemRectangle(index);
			bmpRect.Offset(bmpRect.Height * listData.Level + _bitmapBuffer, (bmpRect.Height - _bitmapHeight) / 2);
			bmpRect.Height = _bitmapHeight;
			bmpRect.Width = _bitmapWidth;
			// Re-checks the glyph box, so dragging off the glyph within the same row also cancels.
			if (bmpRect.Contains(e.X, e.Y))
			{
				ExpandListItem(index);
			}
		}

		/// <summary>
		/// In wizard mode this handler does nothing. In standalone mode the button acts as Close.
		/// </summary>
		private void nextButton_Click(object sender, System.EventArgs e)
		{
			if (_wizard == false)
				Close();
		}

    /// <summary>
    /// Wizard navigation exposes the Back, Next and Cancel buttons only in wizard mode. In
    /// standalone mode all three properties return null.
    /// </summary>
    public Control NavigatePrevious
    {
      get
      {
        if (_wizard == false)
          return null;
        return backButton;
      }
    }

    public Control NavigateNext
    {
      get
      {
        if (_wizard == false)
          return null;
        return nextButton;
      }
    }

    /// <summary>
    /// The finish control reported here is the Cancel button.
    /// </summary>
    public Control NavigateFinish
    {
      get
      {
        if (_wizard == false)
          return null;
        return cancelButton;
      }
    }

		/// <summary>
		/// Opens the help topic for the account mapping view.
		/// </summary>
		private void helpButton_Click(object sender, System.EventArgs e)
		{
			HelpSupport.ShowHelp(this, "/Map_Accounts.htm#acct_view");
		}

		/// <summary>
		/// Configures the currently selected row.
		/// </summary>
		private void configureButton_Click(object sender, System.EventArgs e)
		{
			ConfigureAccount();
		}
		/// <summary>
		/// Opens the single-account editor for the selected row. On OK it re-reads the row's
		/// type-specific map to set the displayed name and status, and records the deepest level
		/// the top-level map has been configured at. Cancelling leaves the row unchanged.
		/// </summary>
		private void ConfigureAccount()
		{
			// Index 0 is the header, which has no maps to configure.
			if (acctListBox.SelectedIndex <= 0 || acctListBox.SelectedIndex >= acctListBox.Items.Count)
				return;
			
			AcctListData listData = acctListBox.SelectedItem as AcctListData;

			// The editor receives the row's own map objects, so changes it makes to them are
			// visible here after it closes.
			ConfigureAccountForm configAcctForm = new ConfigureAccountForm(_iSbi, listData.Map, listData.SpecificMap, true);
			if (configAcctForm.ShowDialog() == DialogResult.OK)
			{
				// The name is cleared first, so it stays null and shows the prompt if the linked
				// account or tax code can no longer be found.
				listData.SbaAccountName = null;
				TypeSpecificMap specificMap = listData.SpecificMap;
				if (specificMap != null)
				{
					// No linked account id means the user cleared or did not set a value.
					if (specificMap.SbaAcctId == null || specificMap.SbaAcctId.Value == 0)
					{
						listData.Status = AcctListData.RowStatus.NeedValue;
					}
					else
					{
						listData.Status = AcctListData.RowStatus.Normal;
						// Tax rows display the tax code name. Every other row displays the
						// financial account name.
						if (specificMap is TaxAccountMap)
						{
							TaxAccountMap taxMap = (TaxAccountMap) specificMap;
							ITaxCode taxCode = SbaHelper.GetSbaTaxCodeById(_iSbi, taxMap.SbaTaxCodeId);
							if (taxCode != null)
								listData.SbaAccountName = taxCode.Name;
						}
						else
						{
							IFinancialAccount finAcct = SbaHelper.GetSbaAccountById(_iSbi, specificMap.SbaAcctId);
							if (finAcct != null)
								listData.SbaAccountName = finAcct.Name;
						}
						// Map.Level only ever rises. For example, configuring a category row
						// (level 2) under a map at level 0 sets it to 2 and saves the map.
						if (listData.Level > listData.Map.Level)
						{
							listData.Map.Level = listData.Level;
							listData.Map.Save();
						}
					}
				}
				acctListBox.Invalidate(acctListBox.GetItemRectangle(acctListBox.SelectedIndex));
			}
		}

		/// <summary>
		/// Configure is enabled only for a real account row, never for the header or when nothing
		/// is selected.
		/// </summary>
		private void acctListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			configureButton.Enabled = (acctListBox.SelectedIndex > 0 && acctListBox.SelectedIndex < acctListBox.Items.Count);
		}

		private void BannerPicture_Click(object sender, System.EventArgs e)
		{
			Process.Start("http://www.vendor.example/sba/offers.aspx");
		}

		/// <summary>
		/// Read-only access to the glyphs loaded in the constructor. DrawItem draws through these
		/// properties.
		/// </summary>
		public System.Drawing.Bitmap OpenedBitmap
		{
			get { return _openedBitmap; }
		}

		public System.Drawing.Bitmap ClosedBitmap
		{
			get { return _closedBitmap; }
		}

		public System.Drawing.Bitmap VerticalBitmap
		{
			get { return _verticalBitmap; }
		}

		public System.Drawing.Bitmap BottomBitmap
		{
			get { return _bottomBitmap; }
		}
	}
}
