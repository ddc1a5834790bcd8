using System;
using System.Windows.Forms;
using GARLAVEX.Platform;


namespace GARLAVEX.SBA.POSConnect
{
    public class RegistrationHelper : object
    {
        public enum RegistrationStatus
        {
            // Set these values in MachineConfig.RegistrationStatus
            statusFirstTime = 0,    // Not used internally; just guarantees no value of 0
            statusRetrying = 1,     // Trying to register, but the registration server was not available
            statusNoThanks = 2,     // User declined to register
            statusReminder = 3,     // User asked to be reminded to register
            statusRegistered = 4,   // User has registered
            statusMask = 0x00FF,    // used to mask out flag bits defined below
            
            // The following values represent bit flags that can combined with any of the
            // values above, to indicate that some portion of the registration wizard
            // should not be skipped even if status indicates that it has already been done.
            flagRetryBenefits      = 0x0100, // Retry the Registration Benefits sceen
            flagRetryRegistration  = 0x0200, // Retry the Register Info collection sceen
            flagMask               = 0xFF00, // Masks out all status values; result is BOTH flag bits.
        }

        public RegistrationHelper() : base()
        {
        }

        private static bool _statusChecked = false;

        public static void CheckRegistrationStatus()
        {
            // Runs at most once per process, because the static flag is set before the check. A
            // second call does nothing even if registration is still needed.
            if (_statusChecked)
                return;
            _statusChecked = true;

            if (IsRegistrationNeeded())
                ShowRegistrationPages();
        }

        /// <summary>
        /// Returns TRUE if the registration information screens SHOULD be shown; false otherwise.
        /// Note: Never actually shows the screens.
        /// </summary>
        public static bool IsRegistrationNeeded()
        {
            RegistrationStatus registrationStatus = (RegistrationStatus)GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus;
            // Flag bits in the high byte are dropped so that a status combined with
            // flagRetryBenefits or flagRetryRegistration still matches its case below.
            registrationStatus &= RegistrationStatus.statusMask;
            switch (registrationStatus)
            {
                case RegistrationStatus.statusFirstTime :
                case RegistrationStatus.statusRetrying :
                    return true;
                    
                case RegistrationStatus.statusReminder :
                    // A reminder date in the past triggers registration; a future date keeps the
                    // pages hidden until that moment.
                    if (GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationReminder < DateTime.Now)
                    {
                        // Doing the following will cause us to forget that the user previously asked to be
                        // reminded. If the user registers, that will indicate that he's been asked.
                        GARLAVEX.Platform.GlobalRegistry.MachineConfig.RegistrationStatus = (int)RegistrationStatus.statusRetrying;
                        return true;
                    }
                    else
                        return false;

                case RegistrationStatus.statusRegistered :
                // Unknown status values are treated like a completed registration, so the pages
                // are not shown.
                default :
                    return false;

            }
        }

        /// <summary>
        /// Brings up all registration pages, and file in any data if the user wants to register.
        /// Note: Always shows the screens, regardless of the user's settings.
        /// </summary>
        public static void ShowRegistrationPages()
        {

            Form frm = new RegistrationBenefits();
            DialogResult result = frm.ShowDialog();
            // Each page opens only when the previous one returns Yes. Any other result ends the
            // wizard early.
            if (result == DialogResult.Yes)
            {
                // Get information from user and store in xml file.
                frm = new RegistrationCollectData();
                result = frm.ShowDialog();
                if (result == DialogResult.Yes)
                {
                    frm = new RegistrationConfirmation();
                    frm.ShowDialog();
                }
            }
            // Settings are saved however the wizard ended, so any status changes made while it ran
            // are kept.
            GlobalRegistry.MachineConfig.SaveSettings();
        }


    }
}
