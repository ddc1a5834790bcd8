/*
 * Shows a registration-offer dialog, reports each showing to a web service, and records the user's
 * choice in the machine-wide registration status. On load, the form reads the point-of-sale target
 * and the stored status, sets a "benefits already shown" flag, calls the service, then fills the
 * text box from an RTF file under the configured folder. The three buttons each rewrite the status
 * by keeping the bits selected by flagMask and OR-ing in one status value. Remind Me also stores a
 * date 30 days ahead. Link labels and the banner open web pages in the shell's default handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using GARLAVEX.SBA;

namespace GARLAVEX.SBA.POSConnect
{
	public class RegistrationBenefits : Form
	{
		// GUI
		private Panel listPanel;
		private Panel buttonPanel;
		private PictureBox bannerPicture;
		private System.Windows.Forms.Button noThanksButton;
		private System.Windows.Forms.Button registerButton;
		private RichTextBox benefitsText;
		private LinkLabel garlavexLink;
		private LinkLabel msftLink;
		private System.Windows.Forms.Button remindMeButton;
		/// <summary>
		/// Stays null unless designer-added components are attached, so Dispose checks it before
		/// disposing.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RegistrationBenefits()
		{
			InitializeComponent();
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
		/// Enter triggers Register (AcceptButton) and Escape triggers Remind Me (CancelButton). No
		/// Thanks and Remind Me both return DialogResult.No, so a caller must read the stored
		/// status to tell them apart.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RegistrationBenefits));
			this.noThanksButton = new System.Windows.Forms.Button();
			this.registerButton = new System.Windows.Forms.Button();
			this.bannerPicture = new System.Windows.Forms.PictureBox();
			this.remindMeButton = new System.Windows.Forms.Button();
			this.listPanel = new System.Windows.Forms.Panel();
			this.benefitsText = new System.Windows.Forms.RichTextBox();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.msftLink = new System.Windows.Forms.LinkLabel();
			this.garlavexLink = new System.Windows.Forms.LinkLabel();
			this.listPanel.SuspendLayout();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// noThanksButton
			// 
			this.noThanksButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.noThanksButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.noThanksButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.noThanksButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.noThanksButton.Location = new System.Drawing.Point(474, 16);
			this.noThanksButton.Name = "noThanksButton";
			this.noThanksButton.TabIndex = 0;
			this.noThanksButton.Text = "&No Thanks";
			this.noThanksButton.Click += new System.EventHandler(this.noThanksButton_Click);
			// 
			// registerButton
			// 
			this.registerButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.registerButton.CausesValidation = false;
			this.registerButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.registerButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.registerButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.registerButton.Location = new System.Drawing.Point(314, 16);
			this.registerButton.Name = "registerButton";
			this.registerButton.TabIndex = 6;
			this.registerButton.Text = "&Register";
			this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
			// 
			// bannerPicture
			// 
			this.bannerPicture.BackColor = System.Drawing.SystemColors.Window;
			this.bannerPicture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.bannerPicture.Cursor = System.Windows.Forms.Cursors.Hand;
			this.bannerPicture.Dock = System.Windows.Forms.DockStyle.Top;
			this.bannerPicture.Image = ((System.Drawing.Image)(resources.GetObject("bannerPicture.Image")));
			this.bannerPicture.Location = new System.Drawing.Point(0, 0);
			this.bannerPicture.Name = "bannerPicture";
			this.bannerPicture.Size = new System.Drawing.Size(594, 72);
			this.bannerPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.bannerPicture.TabIndex = 4;
			this.bannerPicture.TabStop = false;
			this.bannerPicture.Click += new System.EventHandler(this.bannerPicture_Click);
			// 
			// remindMeButton
			// 
			this.remindMeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.remindMeButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.remindMeButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.remindMeButton.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.remindMeButton.Location = new System.Drawing.Point(394, 16);
			this.remindMeButton.Name = "remindMeButton";
			this.remindMeButton.TabIndex = 7;
			this.remindMeButton.Text = "Remind &Me";
			this.remindMeButton.Click += new System.EventHandler(this.remindMeButton_Click);
			// 
			// listPanel
			// 
			this.listPanel.Controls.Add(this.benefitsText);
			this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listPanel.Location = new System.Drawing.Point(0, 72);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(594, 396);
			this.listPanel.TabIndex = 7;
			// 
			// benefitsText
			// 
			this.benefitsText.Location = new System.Drawing.Point(24, 24);
			this.benefitsText.Name = "benefitsText";
			this.benefitsText.Size = new System.Drawing.Size(552, 296);
			this.benefitsText.TabIndex = 0;
			this.benefitsText.Text = "";
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.msftLink);
			this.buttonPanel.Controls.Add(this.garlavexLink);
			this.buttonPanel.Controls.Add(this.registerButton);
			this.buttonPanel.Controls.Add(this.remindMeButton);
			this.buttonPanel.Controls.Add(this.noThanksButton);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(0, 404);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(594, 64);
			this.buttonPanel.TabIndex = 8;
			// 
			// msftLink
			// 
			this.msftLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.msftLink.Location = new System.Drawing.Point(32, 32);
			this.msftLink.Name = "msftLink";
			this.msftLink.Size = new System.Drawing.Size(112, 16);
			this.msftLink.TabIndex = 9;
			this.msftLink.TabStop = true;
			this.msftLink.Text = "www.microsoft.com";
			this.msftLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.msftLink_LinkClicked);
			// 
			// garlavexLink
			// 
			this.garlavexLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			this.garlavexLink.Location = new System.Drawing.Point(32, 8);
			this.garlavexLink.Name = "garlavexLink";
			this.garlavexLink.Size = new System.Drawing.Size(100, 16);
			this.garlavexLink.TabIndex = 8;
			this.garlavexLink.TabStop = true;
			this.garlavexLink.Text = "www.beldavex.com";
			this.garlavexLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.garlavexLink_LinkClicked);
			// 
			// RegistrationBenefits
			// 
			this.AcceptButton = this.registerButton;
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.remindMeButton;
			this.ClientSize = new System.Drawing.Size(594, 468);
			this.Controls.Add(this.buttonPanel);
			this.Controls.Add(this.listPanel);
			this.Controls.Add(this.bannerPicture);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegistrationBenefits";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Point of Sale Connector for Small Business Accounting Registration";
			this.Load += new System.EventHandler(this.RegistrationBenefits_Load);
			this.listPanel.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The reminder date uses local time, for example a click on the 1st gives the 31st of a
		/// 30-day span.
		/// </summary>
		private void remindMeButton_Click(object sender, System.EventArgs e)
		{
			RegistrationHelper.RegistrationStatus Status = (RegistrationHelper.RegistrationStatus)GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus;
			Status = (Status & RegistrationHelper.RegistrationStatus.flagMask)
				| RegistrationHelper.RegistrationStatus.statusReminder;
			GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus = (int)Status;
			GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationReminder = DateTime.Now.AddDays(30);
		}

		private void noThanksButton_Click(object sender, System.EventArgs e)
		{
			RegistrationHelper.RegistrationStatus Status = (RegistrationHelper.RegistrationStatus)GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus;
			Status = (Status & RegistrationHelper.RegistrationStatus.flagMask)
				| RegistrationHelper.RegistrationStatus.statusNoThanks;
			GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus = (int)Status;
		}

		/// <summary>
		/// Any exception, including a missing RTF file or a failed service call, silently closes
		/// the form.
		/// </summary>
		private void RegistrationBenefits_Load(object sender, System.EventArgs e)
		{
			string GARLAVEXFolderPath = GARLAVEX.Platform.GlobalRegistry.MachineConfig.GARLAVEXFolderPath;
			string FilePath = GARLAVEXFolderPath + "\\SBA Connector\\Docs\\Registration Benefits.rtf";
			try
			{
				string appType;
				// Unknown targets report an empty application type rather than failing.
				switch (Utils.PointOfSaleTarget())
				{
					case "MSPOS10":
                        appType = "MSConnecter";
						break;
					case "MSRMS12":
                        appType = "GARLAVEXConnecter";
						break;
					default:
						appType = "";
						break;
				}

				// Determine report log status
				string RepeatStatus;
				RegistrationHelper.RegistrationStatus ClientRegistrationStatus =
					(RegistrationHelper.RegistrationStatus)GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus;

				// The first showing sets and saves the flag before the service call, so later
				// showings report "RepeatBenefits" even if this call throws.
				switch(ClientRegistrationStatus & RegistrationHelper.RegistrationStatus.flagRetryBenefits)
				{
					case RegistrationHelper.RegistrationStatus.flagRetryBenefits:
						RepeatStatus = "RepeatBenefits";
						break;
					default:
						ClientRegistrationStatus |= RegistrationHelper.RegistrationStatus.flagRetryBenefits;
						GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus = (int)ClientRegistrationStatus;
						RepeatStatus = "UniqueBenefits";
						break;
				}

                GARLAVEX.SBA.POSConnect.com.beldavex.Services reportService = new GARLAVEX.SBA.POSConnect.com.beldavex.Services();
				reportService.ConnectorAccessed(appType, RepeatStatus);

				// The file is loaded only after the service call returns, so a service failure
				// leaves the text empty and closes the form.
				benefitsText.LoadFile(FilePath);
			}
			catch
			{
				Close();
			}
		}

		private void msftLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.microsoft.com");
		}

		private void garlavexLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.beldavex.com");
		}

		private void registerButton_Click(object sender, System.EventArgs e)
		{
			RegistrationHelper.RegistrationStatus Status = (RegistrationHelper.RegistrationStatus)GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus;
			// Keeps the flag bits, including the retry-benefits flag, and replaces the status
			// bits.
			Status = (Status & RegistrationHelper.RegistrationStatus.flagMask)
				| RegistrationHelper.RegistrationStatus.statusRetrying;
			GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus = (int)Status;
		}

		private void bannerPicture_Click(object sender, System.EventArgs e)
		{
			Process.Start("http://www.beldavex.com/sba/offers.aspx");	
		}
	}
}
