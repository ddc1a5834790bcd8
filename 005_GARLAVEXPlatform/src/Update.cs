/*
 * Decides whether to look for a newer version of Product and takes the user through the result.
 * UpdateCheck reads an auto-check flag and a next-check time kept through Registry under
 * Update\<Product>, then asks the IUpdateService for a newer version. It shows a message or the
 * UpdateUI dialog and records when the next automatic check is due. Product and CurrentVersion
 * must be set before calling, since both feed the key path and the service request.
 */
using System.Windows.Forms;

namespace GARLAVEX.Platform
{
    public class Update
    {
        private const string updateRegKeyRoot = @"SOFTWARE\BeldaVex";
        private const string updateRegKeyPath = @"Update";

        /// <summary>
        /// UpdateService by default; the second constructor or the IUpdate setter substitutes
        /// another implementation.
        /// </summary>
        private IUpdateService _iUpdate = null;
        private System.Version _currentVersion = null;
        private System.Version _newVersion = null;
        private string _product = null;
        private IWin32Window _owner = null;

        /// <summary>
        /// Outcome of UpdateCheck; noCheckNeeded means no service call was made.
        /// </summary>
        public enum Status
        {
            noCheckNeeded,
            noUpdateAvailable,
            checkFailure,
            updateAvailableNotDownloaded,
            updateAvailableDownloaded,
            updateFailure
        }

        public Update()
        {
            _iUpdate = new UpdateService();
        }

        public Update(IUpdateService iUpdate)
        {
            _iUpdate = iUpdate;
        }

        public string Product
        {
            set
            {
                _product = value;
            }
            get
            {
                return _product;
            }
        }

        public System.Version CurrentVersion
        {
            set
            {
                _currentVersion = value;
            }
            get
            {
                return _currentVersion;
            }
        }

        public System.Version NewVersion
        {
            get
            {
                return _newVersion;
            }
        }

        public IUpdateService IUpdate
        {
            set
            {
                _iUpdate = value;
            }
            get
            {
                return _iUpdate;
            }
        }

        public IWin32Window Owner
        {
            set
            {
                _owner = value;
            }
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// When manual is true, the auto-check flag and schedule are skipped and "no update" is
        /// shown in a message box. When false, both are honored and nothing is shown when no update
        /// exists.
        /// </summary>
        public Status UpdateCheck( bool manual)
        {
            bool fAutoUpdate;

            // Stored as an integer, so any nonzero value turns automatic checks on.
            fAutoUpdate = System.Convert.ToBoolean(Registry.GetIntegerKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Auto Check", 1));

            if (!manual)
            {
                if (!fAutoUpdate)
                    return Status.noCheckNeeded;

                string strNextCheck;
                System.DateTime NextCheck;

                strNextCheck = Registry.GetStringKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Next Check", "");
                // With no stored time, the first automatic call only schedules a check seven days
                // out and returns.
                if (strNextCheck == "")
                {
                    Registry.SetStringKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Next Check", System.DateTime.Now.AddDays(7).ToString());
                    return Status.noCheckNeeded;
                }
                else
                {
                    // Written with DateTime.ToString and parsed back with Convert.ToDateTime; a
                    // check runs once the stored time has passed.
                    NextCheck = System.Convert.ToDateTime(strNextCheck);
                    if (NextCheck > System.DateTime.Now)
                        return Status.noCheckNeeded;
                }
            }

            System.Version newVersion;

            // A false result covers both "no newer version" and a failed service call; either way,
            // the next check is set seven days out.
            if (!_iUpdate.CheckForUpdate(Product, CurrentVersion, out newVersion))
            {
                Registry.SetStringKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Next Check", System.DateTime.Now.AddDays(7).ToString());
                if (manual)
                {
                    string message;

                    message = "No updates are available.\n";
                    message += "Current Version: " + CurrentVersion.ToString();
                    MessageBox.Show(_owner, 
                        message, 
                        "Product Updates", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Information);
                }
                return Status.noUpdateAvailable;
            }
            else
            {
                _newVersion = newVersion;
                UpdateUI dlg = new UpdateUI();
                try
                {
                    dlg.AutoUpdate = fAutoUpdate;
                    dlg.Version = CurrentVersion.ToString();
                    dlg.TopMost = true;

                    DialogResult rc = dlg.ShowDialog();
                    // Cancel returns before anything is stored, so the auto-check choice and the
                    // schedule stay as they were.
                    if (rc == DialogResult.Cancel)
                        return Status.updateAvailableNotDownloaded;
                    fAutoUpdate = dlg.AutoUpdate;

                    // Any other button saves the auto-check choice made in the dialog.
                    Registry.SetIntegerKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Auto Check", System.Convert.ToInt32(fAutoUpdate));

                    if (rc == DialogResult.No)
                    {
                        // No postpones the next automatic check by one day.
                        Registry.SetStringKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Next Check", System.DateTime.Now.AddDays(1).ToString());
                        return Status.updateAvailableNotDownloaded;
                    }

                }
                finally
                {
                    // Runs on every path out of the try, including both early returns.
                    if (dlg != null)
                        dlg.Dispose();
                }

                // On success the schedule moves seven days out. On failure it is left unchanged
                // and updateFailure is returned.
                if (_iUpdate.RequestNewVersion(Product, newVersion))
                {
                    Registry.SetStringKey(updateRegKeyRoot, updateRegKeyPath + "\\" + Product, "Next Check", System.DateTime.Now.AddDays(7).ToString());
                    return Status.updateAvailableDownloaded;
                }
                return Status.updateFailure;
            }

        }
    }

}
