/*
 * Shows a fixed thank-you message, and its single Finish button is both accept and cancel button,
 * so Enter, Esc and a click all close it with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Last registration page: thanks the user once the registration data has been sent.
	/// </summary>
	public class RegistrationConfirmation : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Button finishButton;

		public RegistrationConfirmation()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.finishButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Size = new System.Drawing.Size(360, 72);
			this.messageLabel.Text = "Thank you for registering the Point of Sale Connector.\n\nYour registration has been received.";
			this.finishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.finishButton.Location = new System.Drawing.Point(264, 104);
			this.finishButton.Size = new System.Drawing.Size(112, 24);
			this.finishButton.Text = "Finish";
			this.AcceptButton = this.finishButton;
			this.CancelButton = this.finishButton;
			this.ClientSize = new System.Drawing.Size(392, 144);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.finishButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegistrationConfirmation";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Point of Sale Connector Registration";
			this.ResumeLayout(false);
		}
	}
}
