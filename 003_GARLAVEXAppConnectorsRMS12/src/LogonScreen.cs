/*
 * Collects Windows credentials and tries a logon with them through ImpersonationContext; the
 * context is exposed only after it succeeds.
 */
using System;
using System.Windows.Forms;
using GARLAVEX.Platform;

namespace GARLAVEX.AppConnectors.RMS12
{
	/// <summary>
	/// Asks for the Windows account (user, domain, password) the MSPOS connector runs its
	/// connections under. OK logs on and closes with Yes when the logon succeeds; a failed
	/// logon keeps the form open; Cancel closes with Cancel.
	/// </summary>
	public class LogonScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label userLabel;
		private System.Windows.Forms.Label domainLabel;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox userText;
		private System.Windows.Forms.TextBox domainText;
		private System.Windows.Forms.TextBox passwordText;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ImpersonationContext _impersonationContext = null;

		public LogonScreen()
		{
			InitializeComponent();
		}

		/// <summary> the logged-on context; null until a logon succeeds </summary>
		public ImpersonationContext ImpersonationContext
		{
			get { return _impersonationContext; }
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			ImpersonationContext context = new ImpersonationContext();
			if (context.Logon(userText.Text, domainText.Text, passwordText.Text))
			{
				_impersonationContext = context;
				// Setting DialogResult closes the modal form, and Yes marks a successful logon for
				// the caller, who then holds the context, since nothing here disposes it.
				this.DialogResult = DialogResult.Yes;
			}
			else
			{
				// A failed context is disposed at once, and the form stays open because
				// DialogResult is left unset, so the user can try again.
				context.Dispose();
				MessageBox.Show(this, "Logon failed. Check the user name, domain and password.", this.Text);
			}
		}

		private void InitializeComponent()
		{
			this.userLabel = new System.Windows.Forms.Label();
			this.domainLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.userText = new System.Windows.Forms.TextBox();
			this.domainText = new System.Windows.Forms.TextBox();
			this.passwordText = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.userLabel.Location = new System.Drawing.Point(16, 16);
			this.userLabel.Size = new System.Drawing.Size(80, 20);
			this.userLabel.Text = "User name:";
			this.userText.Location = new System.Drawing.Point(104, 16);
			this.userText.Size = new System.Drawing.Size(200, 20);
			this.domainLabel.Location = new System.Drawing.Point(16, 48);
			this.domainLabel.Size = new System.Drawing.Size(80, 20);
			this.domainLabel.Text = "Domain:";
			this.domainText.Location = new System.Drawing.Point(104, 48);
			this.domainText.Size = new System.Drawing.Size(200, 20);
			this.passwordLabel.Location = new System.Drawing.Point(16, 80);
			this.passwordLabel.Size = new System.Drawing.Size(80, 20);
			this.passwordLabel.Text = "Password:";
			this.passwordText.Location = new System.Drawing.Point(104, 80);
			this.passwordText.Size = new System.Drawing.Size(200, 20);
			this.passwordText.UseSystemPasswordChar = true;
			this.okButton.Location = new System.Drawing.Point(104, 120);
			this.okButton.Size = new System.Drawing.Size(96, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(208, 120);
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(320, 160);
			this.Controls.Add(this.userLabel);
			this.Controls.Add(this.userText);
			this.Controls.Add(this.domainLabel);
			this.Controls.Add(this.domainText);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.passwordText);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LogonScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Point of Sale Logon";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
