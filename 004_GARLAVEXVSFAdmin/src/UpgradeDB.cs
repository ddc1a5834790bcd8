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
	public class UpgradeDB : VSFAdmin
	{
		public UpgradeDB()
		{
			this.Name = "UpgradeDB";
			this.Text = "Database Upgrade - enter an account allowed to change the database";
			this.okButton.Text = "Upgrade";
			LoadFields();
		}

		protected override void Apply()
		{
			SaveFields();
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
	}
}
