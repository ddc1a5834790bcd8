/*
 * A fixed-size update prompt: the caller sets Version for the message and AutoUpdate for the check
 * box, shows the form, then reads the chosen button's DialogResult (Yes, No or Cancel) and
 * AutoUpdate again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// Tells the user that a product update is available. Yes downloads it, No asks again in a
	/// day, Cancel asks again later; the check box keeps the automatic check on or off.
	/// </summary>
	public class UpdateUI : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.CheckBox autoUpdateCheck;
		private System.Windows.Forms.Button downloadButton;
		private System.Windows.Forms.Button tomorrowButton;
		private System.Windows.Forms.Button laterButton;

		public UpdateUI()
		{
			InitializeComponent();
		}

		public bool AutoUpdate
		{
			get { return autoUpdateCheck.Checked; }
			set { autoUpdateCheck.Checked = value; }
		}

		/// <summary>
		/// Write-only; each set replaces the whole label text, including the default that
		/// InitializeComponent gives it.
		/// </summary>
		public string Version
		{
			set { messageLabel.Text = String.Format("A product update is available.\nCurrent Version: {0}\n\nDownload it now?", value); }
		}

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.autoUpdateCheck = new System.Windows.Forms.CheckBox();
			this.downloadButton = new System.Windows.Forms.Button();
			this.tomorrowButton = new System.Windows.Forms.Button();
			this.laterButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Size = new System.Drawing.Size(360, 72);
			this.messageLabel.Text = "A product update is available.";
			this.autoUpdateCheck.Location = new System.Drawing.Point(16, 96);
			this.autoUpdateCheck.Size = new System.Drawing.Size(360, 24);
			this.autoUpdateCheck.Text = "Check for updates automatically";
			this.downloadButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.downloadButton.Location = new System.Drawing.Point(16, 136);
			this.downloadButton.Size = new System.Drawing.Size(112, 24);
			this.downloadButton.Text = "Download";
			this.tomorrowButton.DialogResult = System.Windows.Forms.DialogResult.No;
			this.tomorrowButton.Location = new System.Drawing.Point(140, 136);
			this.tomorrowButton.Size = new System.Drawing.Size(112, 24);
			this.tomorrowButton.Text = "Remind Tomorrow";
			this.laterButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.laterButton.Location = new System.Drawing.Point(264, 136);
			this.laterButton.Size = new System.Drawing.Size(112, 24);
			this.laterButton.Text = "Later";
			this.AcceptButton = this.downloadButton;
			this.CancelButton = this.laterButton;
			this.ClientSize = new System.Drawing.Size(392, 176);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.autoUpdateCheck);
			this.Controls.Add(this.downloadButton);
			this.Controls.Add(this.tomorrowButton);
			this.Controls.Add(this.laterButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateUI";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Product Updates";
			this.ResumeLayout(false);
		}
	}
}
