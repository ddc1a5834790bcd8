/*
 * Edits the machine's database connection settings held in
 * GlobalRegistry.MachineConfig.DatabaseConfig. LoadFields and SaveFields copy between that shared
 * object and the text boxes. OK goes through the virtual Apply, which subclasses replace to do
 * other work with the same fields. The dialog closes only when Apply sets DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GARLAVEX.Platform;

namespace GARLAVEX.VSF.Admin
{
	/// <summary>
	/// Database settings dialog. The fields start from the machine's database settings; OK stores
	/// them and saves them through the machine configuration, Cancel leaves them unchanged.
	/// </summary>
	public class VSFAdmin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label serverLabel;
		private System.Windows.Forms.TextBox serverText;
		private System.Windows.Forms.Label databaseLabel;
		private System.Windows.Forms.TextBox databaseText;
		private System.Windows.Forms.CheckBox integratedCheck;
		private System.Windows.Forms.Label userLabel;
		private System.Windows.Forms.TextBox userText;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox passwordText;
		/// <summary>
		/// Protected so that subclasses can relabel it.
		/// </summary>
		protected System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public VSFAdmin()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the dialog. The database name can be typed only when runningAsRoute is set (the
		/// MSPOS connector); otherwise the configured name is shown as it is.
		/// </summary>
		public DialogResult ShowDBConfigUI(Form owner, bool runningAsRoute)
		{
			// The fields are reloaded on each show, so edits left over from an earlier Cancel are
			// dropped.
			LoadFields();
			databaseText.ReadOnly = !runningAsRoute;
			return this.ShowDialog(owner);
		}

		/// <summary>
		/// Fills the fields from the machine's database settings.
		/// </summary>
		protected void LoadFields()
		{
			CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
			serverText.Text = dbConfig.Server;
			databaseText.Text = dbConfig.Database;
			integratedCheck.Checked = dbConfig.IntegratedSecurity;
			userText.Text = dbConfig.Username;
			passwordText.Text = dbConfig.Password;
		}

		/// <summary>
		/// Puts the fields into the machine's database settings, in memory only.
		/// </summary>
		protected void SaveFields()
		{
			CDatabaseConfig dbConfig = GlobalRegistry.MachineConfig.DatabaseConfig;
			dbConfig.Server = serverText.Text;
			dbConfig.Database = databaseText.Text;
			dbConfig.IntegratedSecurity = integratedCheck.Checked;
			dbConfig.Username = userText.Text;
			dbConfig.Password = passwordText.Text;
		}

		/// <summary>
		/// OK: the fields become the machine's saved database settings.
		/// </summary>
		protected virtual void Apply()
		{
			// SaveFields must run first, or InstallSettings would save the settings as they were
			// before the edit.
			SaveFields();
			GlobalRegistry.MachineConfig.InstallSettings();
			this.DialogResult = DialogResult.OK;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// If an override of Apply leaves DialogResult unset, the dialog stays open.
			Apply();
		}

		private void integratedCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			// CheckedChanged fires only on a change, so fields loaded unchecked stay enabled,
			// while loading a checked box disables them.
			userText.Enabled = !integratedCheck.Checked;
			passwordText.Enabled = !integratedCheck.Checked;
		}

		private void InitializeComponent()
		{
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
			this.serverLabel.Location = new System.Drawing.Point(16, 16);
			this.serverLabel.Size = new System.Drawing.Size(104, 20);
			this.serverLabel.Text = "Server:";
			this.serverText.Location = new System.Drawing.Point(128, 16);
			this.serverText.Size = new System.Drawing.Size(232, 20);
			this.databaseLabel.Location = new System.Drawing.Point(16, 44);
			this.databaseLabel.Size = new System.Drawing.Size(104, 20);
			this.databaseLabel.Text = "Database:";
			this.databaseText.Location = new System.Drawing.Point(128, 44);
			this.databaseText.Size = new System.Drawing.Size(232, 20);
			this.integratedCheck.Location = new System.Drawing.Point(128, 72);
			this.integratedCheck.Size = new System.Drawing.Size(232, 24);
			this.integratedCheck.Text = "Use Windows authentication";
			this.integratedCheck.CheckedChanged += new System.EventHandler(this.integratedCheck_CheckedChanged);
			this.userLabel.Location = new System.Drawing.Point(16, 104);
			this.userLabel.Size = new System.Drawing.Size(104, 20);
			this.userLabel.Text = "User name:";
			this.userText.Location = new System.Drawing.Point(128, 104);
			this.userText.Size = new System.Drawing.Size(232, 20);
			this.passwordLabel.Location = new System.Drawing.Point(16, 132);
			this.passwordLabel.Size = new System.Drawing.Size(104, 20);
			this.passwordLabel.Text = "Password:";
			this.passwordText.Location = new System.Drawing.Point(128, 132);
			this.passwordText.PasswordChar = '*';
			this.passwordText.Size = new System.Drawing.Size(232, 20);
			this.okButton.Location = new System.Drawing.Point(168, 172);
			this.okButton.Size = new System.Drawing.Size(88, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(272, 172);
			this.cancelButton.Size = new System.Drawing.Size(88, 24);
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(376, 212);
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
			this.Name = "VSFAdmin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Database Settings";
			this.ResumeLayout(false);
		}
	}
}
