using System;
using System.Drawing;
using System.Windows.Forms;

using GARLAVEX.Platform;

namespace GARLAVEX.VSF.Admin
{
	/// <summary>
	/// Asks for the database settings of an account allowed to change the database and upgrades
	/// it with them. Upgrade puts the fields into the machine's database settings (in memory only)
	/// and installs the connector's tables and procedures through ModuleAdmin; the dialog closes
	/// with OK only when that succeeded. After a failed try, Cancel leaves the settings put in
	/// place for the caller to restore.
	/// </summary>
	public class UpgradeDB : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Label serverLabel;
		private System.Windows.Forms.TextBox serverText;
		private System.Windows.Forms.Label databaseLabel;
		private System.Windows.Forms.TextBox databaseText;
		private System.Windows.Forms.CheckBox integratedCheck;
		private System.Windows.Forms.Label userLabel;
		private System.Windows.Forms.TextBox userText;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox passwordText;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public UpgradeDB()
		{
			InitializeComponent();
			CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
			serverText.Text = dbConfig.Server;
			databaseText.Text = dbConfig.Database;
			integratedCheck.Checked = dbConfig.IntegratedSecurity;
			userText.Text = dbConfig.Username;
			passwordText.Text = dbConfig.Password;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
			dbConfig.Server = serverText.Text;
			dbConfig.Database = databaseText.Text;
			dbConfig.IntegratedSecurity = integratedCheck.Checked;
			dbConfig.Username = userText.Text;
			dbConfig.Password = passwordText.Text;
			try
			{
				ModuleAdmin.InstallDatabase();
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, String.Format("Unable to upgrade the database. {0}", ex.Message), this.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void integratedCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			userText.Enabled = !integratedCheck.Checked;
			passwordText.Enabled = !integratedCheck.Checked;
		}

		private void InitializeComponent()
		{
			this.messageLabel = new System.Windows.Forms.Label();
			this.serverLabel = new System.Windows.Forms.Label();
			this.serverText = new System.Windows.Forms.TextBox();
			this.databaseLabel = new System.Windows.Forms.Label();
			this.databaseText = new System.Windows.Forms.TextBox();
			this.integratedCheck = new System.Windows.Forms.CheckBox();
			this.userLabel = new System.Windows.Forms.Label();
			this.userText = new System.Windows.Forms.TextBox();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.passwordText = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.messageLabel.Location = new System.Drawing.Point(16, 16);
			this.messageLabel.Size = new System.Drawing.Size(344, 40);
			this.messageLabel.Text = "The database must be upgraded for this version. Enter the settings of an account allowed to change the database.";
			this.serverLabel.Location = new System.Drawing.Point(16, 64);
			this.serverLabel.Size = new System.Drawing.Size(104, 20);
			this.serverLabel.Text = "Server:";
			this.serverText.Location = new System.Drawing.Point(128, 64);
			this.serverText.Size = new System.Drawing.Size(232, 20);
			this.databaseLabel.Location = new System.Drawing.Point(16, 92);
			this.databaseLabel.Size = new System.Drawing.Size(104, 20);
			this.databaseLabel.Text = "Database:";
			this.databaseText.Location = new System.Drawing.Point(128, 92);
			this.databaseText.Size = new System.Drawing.Size(232, 20);
			this.integratedCheck.Location = new System.Drawing.Point(128, 120);
			this.integratedCheck.Size = new System.Drawing.Size(232, 24);
			this.integratedCheck.Text = "Use Windows authentication";
			this.integratedCheck.CheckedChanged += new System.EventHandler(this.integratedCheck_CheckedChanged);
			this.userLabel.Location = new System.Drawing.Point(16, 152);
			this.userLabel.Size = new System.Drawing.Size(104, 20);
			this.userLabel.Text = "User name:";
			this.userText.Location = new System.Drawing.Point(128, 152);
			this.userText.Size = new System.Drawing.Size(232, 20);
			this.passwordLabel.Location = new System.Drawing.Point(16, 180);
			this.passwordLabel.Size = new System.Drawing.Size(104, 20);
			this.passwordLabel.Text = "Password:";
			this.passwordText.Location = new System.Drawing.Point(128, 180);
			this.passwordText.PasswordChar = '*';
			this.passwordText.Size = new System.Drawing.Size(232, 20);
			this.okButton.Location = new System.Drawing.Point(168, 220);
			this.okButton.Size = new System.Drawing.Size(88, 24);
			this.okButton.Text = "Upgrade";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(272, 220);
			this.cancelButton.Size = new System.Drawing.Size(88, 24);
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(376, 260);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.serverLabel);
			this.Controls.Add(this.serverText);
			this.Controls.Add(this.databaseLabel);
			this.Controls.Add(this.databaseText);
			this.Controls.Add(this.integratedCheck);
			this.Controls.Add(this.userLabel);
			this.Controls.Add(this.userText);
			this.Controls.Add(this.passwordLabel);
			this.Controls.Add(this.passwordText);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpgradeDB";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Database Upgrade";
			this.ResumeLayout(false);
		}
	}
}
