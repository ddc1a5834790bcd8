/*
 * Decides whether the connector may run by checking, and if needed activating, a license through
 * the platform License class. The license login is chosen by the point-of-sale target. A
 * successful result is cached in a static flag, so later calls skip the license calls, while a
 * failed result is checked again on the next call. Failures are reported to the user in message
 * boxes.
 */
using System.Windows.Forms;

using POSLib = GARLAVEX.Platform;

namespace GARLAVEX.SBA.POSConnect
{
    public class ActivationHelper
    {
        /// <summary>
        /// Static, so it is shared by every caller in the process; once true, it short-circuits all
        /// later checks.
        /// </summary>
        private static bool _activationStatus = false;

        public static bool CheckAndActivate()
        {

            if (_activationStatus == true)
            {
                return true;
            }
            else
            {

                string strCompanyLogin, strProdName;

                POSLib.License posLicense;
                POSLib.License.Status posReturnVal;

                // The target string selects the license login and product name; the MSPOS10 target
                // skips licensing entirely and counts as activated.
                switch (Utils.PointOfSaleTarget())
                {
                    case "MSRMS12":
                        strCompanyLogin = "GARLAVEXConnector";
                        strProdName = "Retail Management System Connector for Small Business Accounting";
                        break;
                    case "MSPOS10":
                        _activationStatus = true;
                        return true;
                    default:
                        strCompanyLogin = "MSConnector";
                        strProdName = "Point of Sale Connector for Small Business Accounting";
                        break;
                }

                posLicense = new POSLib.License(strCompanyLogin);

                posReturnVal = posLicense.CheckLicense();
                // A first run has no license yet: create it, which starts the evaluation.
                if (posReturnVal == POSLib.License.Status.NotFound && posLicense.CreateLicense())
                    posReturnVal = posLicense.CheckLicense();
                // An already activated license ends the check here; any other status falls through
                // to an activation attempt.
                if (posReturnVal == POSLib.License.Status.Activated)
                {
                    _activationStatus = true;
                    return true;
                }

                posReturnVal = posLicense.ActivateLicense();
                // Only NotFound and Expired count as failure; every other status returned by
                // activation lets the connector run.
                switch (posReturnVal)
                {
                    case POSLib.License.Status.NotFound:
                        MessageBox.Show("Unable to find license information, please reinstall product.", strProdName + " Licensing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _activationStatus = false;
                        break;
                    case POSLib.License.Status.Expired:
                        MessageBox.Show("The activation period for this product has expired.  The product must " +
                                        "be activated before further use.\r\n\r\nPlease contact your reseller or GARLAVEX Solutions " +
                                        "at http://www.connector-vendor.example to purchase a valid license", strProdName + " Licensing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _activationStatus = false;
                        break;
                    default:
                        _activationStatus = true;
                        break;
                }


                // False here means one of the two error messages has just been shown.
                return _activationStatus;
            }
        }
    }
}
