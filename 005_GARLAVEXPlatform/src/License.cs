using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GARLAVEX.Platform
{
    /// <summary>
    /// Implements licensing for current product. Usage:
    /// 
    /// 1. Call CheckLicense to determine license status.
    /// 2. If NotFound, call CreateLicense. If FirstUse, mark first use to start license time.
    ///   If Unactivated, show Evaluation mode, allow using with limits. If Expired allow only activation, then block.
    ///   If Activated, just proceed.
    ///   
    /// Call ActivateLicense to enter key or contact server.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Every product shares this root. Each license is one string value named after the product
        /// under root\License.
        /// </summary>
        const string licenseRegKeyRoot = @"SOFTWARE\BeldaVex";
        const string licenseRegKeyPath = @"License";
        String _product;
        IActivationService _iActivate;

        /// <summary>
        /// Creates the specified License instance.
        /// </summary>
        /// <param name="product">The product.</param>
        public License(string product)
        {
            // The product name is the registry value name, so two instances with the same name
            // read and write the same license.
            _product = product;
            _iActivate = null;
        }

        /// <summary>
        /// Sets the ActivationService. This must be done before activating
        /// if not available by default (in the UI).
        /// </summary>
        /// <value>The activation service.</value>
        public IActivationService ActivationService
        {
            // Write-only, so a service can be assigned before ActivateLicense but not read back.
            set {_iActivate = value;}
        }

        /// <summary>
        /// Presumes there is no license and creates one.
        /// </summary>
        /// <returns>false if unable to store new license</returns>
        public bool CreateLicense()
        {
            LicenseData  newLicense;

            // Each call makes a new GUID and all-MaxValue dates. Storing it replaces any license
            // already stored for this product, including its evaluation start, so call this only
            // after NotFound.
            CreateLicenseData(out newLicense);
            Logger.LogNotice(Logger.Logs.License, "License.CreateLicense", null, this, string.Format("Creating new license for LicenseId {0}", newLicense.LicenseGuid));
            return StoreLicense(newLicense);
        }

        /// <summary>
        /// Checks the license. If unable to find license or license is out of date return NotFound.
        /// If license has never started, update the license FirstUse time to start clock.
        /// </summary>
        /// <returns>Status</returns>
        public Status CheckLicense()
        {
            LicenseData licenseData;

            if (!RetrieveLicense(out licenseData))
            {
                Logger.LogError(Logger.Logs.License, "License.CheckLicense", null, this, "Unable to retrieve license");
                return Status.NotFound;
            }
            Status status = CheckLicenseData(ref licenseData);

            // check the license status
            if (status == Status.FirstUse)
            {
                Logger.LogNotice(Logger.Logs.License, "License.CheckLicense", null, this, string.Format("First use for LicenseId {0}", licenseData.LicenseGuid));
                // Replacing the MaxValue sentinel starts the clock only once. Later calls see a
                // real FirstUse and skip this branch.
                licenseData.FirstUse = DateTime.Now;
                // The evaluation window is counted from the first check, not from creation.
                // Example: first use at 10:00 on day 1 gives Expired at 10:00 on day 16, and
                // CheckLicenseData returns Expired once Now passes that moment.
                licenseData.Expired = licenseData.FirstUse.AddDays(15); // BeldaVex policy for eval period
                // The store result is ignored. If it fails, the next call finds FirstUse again and
                // restarts the 15 days from that time.
                StoreLicense(licenseData);
                // Callers of CheckLicense never receive FirstUse; it is reported as Unactivated
                // once the clock has started.
                status = Status.Unactivated;
            }
            Logger.LogNotice(Logger.Logs.License, "License.CheckLicense", null, this, string.Format("Status for LicenseId {0} is {1}", licenseData.LicenseGuid, status));
            return status;
        }

        /// <summary>
        /// Opens the activation dialog to let the user enter a license key or having the application try to activate online.
        /// </summary>
        /// <returns>Status</returns>
        public Status ActivateLicense()
        {
            LicenseData licenseData;

            if (!RetrieveLicense(out licenseData))
            {
                Logger.LogError(Logger.Logs.License, "License.ActivateLicense", null, this, "Unable to retrieve license");
                return Status.NotFound;
            }

            // already activated so return quickly
            if (licenseData.Activated < DateTime.Now)
                return Status.Activated;

            // create the default activation service if not already predefined
            if (_iActivate == null)
            {
                // This default is created only when no service was assigned through
                // ActivationService; an assigned service is kept for later calls.
                ActivationService aTemp = new ActivationService();
                _iActivate = aTemp;
                // no activation service so just return
                if (_iActivate == null)
                {
                    Logger.LogWarning(Logger.Logs.License, "License.ActivateLicense", null, this, "Unable to create ActivationService interface");
                    return CheckLicenseData(ref licenseData);
                }
            }

            // show the activation dialog, and try to activate
            using (ActivationUI activationDialog = new ActivationUI(_iActivate, ref licenseData, _product))
            {
                // The dialog gets licenseData by ref and may change it. The changes are persisted
                // only when it closes with OK; otherwise they stay in memory and only affect the
                // status returned below.
                DialogResult result = activationDialog.ShowDialog();
                if (result == DialogResult.OK) // update the license data to reflect new activation details
                {
                    Logger.LogNotice(Logger.Logs.License, "License.ActivateLicense", null, this, string.Format("License Id {0} activated", licenseData.LicenseGuid));
                    StoreLicense(licenseData);
                }
            }
            // at this point always return the status of  potentially new license data
            return CheckLicenseData(ref licenseData);
        }
        #region support methods

        #region store and retrieval

        /// <summary>
        /// Writes the encrypted license data to its own set in the registry.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>False if unable to create registry key</returns>
        private bool StoreLicense(LicenseData data)
        {
            string licenseKeyText;

            EncryptDecrypt edc = new EncryptDecrypt();
            // turn the data into a key text
            using (MemoryStream result = new MemoryStream())
            {
                XmlSerializer xs = new XmlSerializer(typeof(LicenseData));
                xs.Serialize(result, data);
                // The serialized XML bytes are turned into key text before encryption. Null or
                // empty text counts as failure, and nothing is written to the registry.
                licenseKeyText = edc.BytesToKey(result.GetBuffer());
                if ((licenseKeyText == null) || (licenseKeyText.Length == 0))
                {
                    string errorText = "Unable to prepare license for encryption";

                    Logger.LogError(Logger.Logs.Install, "InstallModule", null, this, errorText);
                    return false;
                }
            }
            // now encrypt the key text
            string encryptedLicenseText = edc.EncryptData(licenseKeyText);
            {
                // An empty encrypted result is rejected so the registry never gets an empty value,
                // which RetrieveLicense would treat as no license.
                if ((encryptedLicenseText == null) || (encryptedLicenseText.Length == 0))
                {
                    string errorText = "Unable to encrypt license";

                    Logger.LogError(Logger.Logs.Install, "InstallModule", null, this, errorText);
                    return false;
                }
                // now store the license into 1 key
                Registry.SetStringKey(licenseRegKeyRoot, licenseRegKeyPath, _product, encryptedLicenseText);
                return true;
            }
        }

        /// <summary>
        /// Reads the license data from the registry.
        /// </summary>
        /// <param name="data">The license data read or null.</param>
        /// <returns>true if license data read</returns>
        private bool RetrieveLicense(out LicenseData data)
        {
            // find the key for the product
            string key = Registry.GetStringKey(licenseRegKeyRoot, licenseRegKeyPath, _product, "");

            // This is set before any return so the out parameter is null on every failure path.
            data = null;
            // A missing value comes back as the "" default passed above. It is reported as
            // failure, which callers turn into NotFound.
            if ((key == null) || (key.Length == 0))
            {
                Logger.LogWarning(Logger.Logs.SbaConnector, "License.RetrieveLicense", null, this, "Unable to open license registry key");
                return false;
            }
            // decrypt the key
            EncryptDecrypt edc = new EncryptDecrypt();
            string licenseKeyText = edc.DecryptData(key);
            // convert the key into license data
            using (MemoryStream result = new MemoryStream(edc.KeyToBytes(licenseKeyText), false))
            {
                // A corrupt or foreign payload that cannot be deserialized is logged and reported
                // like a missing license.
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(LicenseData));
                    
                    data = (LicenseData)xs.Deserialize(result);
                }
                catch (Exception ex)
                {
                    Logger.LogError(Logger.Logs.License, "License.RetrieveLicense", "Unable to deserialize", this, ex);
                    data = null;
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region license management

        /// <summary>
        /// Creates the license data.
        /// </summary>
        /// <returns>LicenseData</returns>
        private void CreateLicenseData(out LicenseData data)
        {
            // MaxValue in every date field marks it as not yet set. CheckLicenseData relies on
            // this to detect first use and non-activation.
            data = new LicenseData();
            data.LicenseGuid = Guid.NewGuid();
            data.Created = DateTime.Now;
            data.FirstUse = DateTime.MaxValue;
            data.Expired = DateTime.MaxValue;
            data.Activated = DateTime.MaxValue;
        }

        /// <summary>
        /// Checks the license data to determine the status of license.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Status</returns>
        private Status CheckLicenseData(ref LicenseData data)
        {
            // Activation is tested first, so an activated license never reports Expired. Activated
            // holds MaxValue until activation, and Now is always earlier than that, so an
            // unactivated license falls through. FirstUse must be tested before Expired, because
            // an unstarted license also has Expired at MaxValue.
            if (DateTime.Compare(data.Activated, DateTime.Now) <= 0)
                return Status.Activated; // expired activation is not used
            else if (data.FirstUse == DateTime.MaxValue)
                return Status.FirstUse;
            else if (data.Expired < DateTime.Now)
                return Status.Expired;
            else
                return Status.Unactivated;
        }
        #endregion

        #endregion

        public enum Status
        {
            /// <summary>
            /// NotFound is 0, so a default Status value reads as no license.
            /// </summary>
            NotFound = 0,
            FirstUse = 1,
            Unactivated = 2,
            Expired = 3,
            Activated = 4
        };
    }

    /// <summary>
    /// Structure defining the information about a license. All DateTimes MaxValue means not used (no expiration).
    /// </summary>
    [Serializable]
    public sealed class LicenseData
    {
        private Guid _licenseGuid;
        private string _licenseKey;
        private DateTime _created;
        private DateTime _firstUse;
        private DateTime _expired;
        private DateTime _activated;

        public LicenseData()
        {
            // XmlSerializer builds objects through this constructor, so a date missing from a
            // stored license keeps MaxValue and reads as not set.
            _licenseGuid = Guid.Empty;
            _licenseKey = "";
            _created = DateTime.MaxValue;
            _activated = DateTime.MaxValue;
            _expired = DateTime.MaxValue;
            _firstUse = DateTime.MaxValue;
        }

        /// <summary>
        /// Gets or sets the license GUID.
        /// </summary>
        /// <value>The license GUID.</value>
        public Guid LicenseGuid
        {
            get { return _licenseGuid; }
            set { _licenseGuid = value; }
        }

        /// <summary>
        /// Gets or sets the license key.
        /// </summary>
        /// <value>The license key.</value>
        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        /// <value>The created.</value>
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        /// <summary>
        /// Gets or sets the activated date.
        /// </summary>
        /// <value>The activated.</value>
        public DateTime Activated
        {
            get { return _activated; }
            set { _activated = value; }
        }

        /// <summary>
        /// Gets or sets the expired date.
        /// </summary>
        /// <value>The expired.</value>
        public DateTime Expired
        {
            get { return _expired; }
            set { _expired = value; }
        }

        /// <summary>
        /// Gets or sets the first use.
        /// </summary>
        /// <value>The first use.</value>
        public DateTime FirstUse
        {
            get { return _firstUse; }
            set { _firstUse = value; }
        }
    }
}
