/*
 * Configures the FedEx order export by supplying the field list and reformatting values before
 * they are written. The base ExportOrdersProcess calls these overrides, and the constructor fixes
 * the carrier.
 */
using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.DTOs;

namespace GARLAVEX.Processes
{
	/// <summary>
	/// Summary description for ExportFedex.
	/// </summary>
	public class ExportFedExOrdersProcess : ExportOrdersProcess
	{
        /// <summary>
        /// Each pair joins an export field name with a property path, and that path is the string
        /// CustomFieldConversion later tests.
        /// </summary>
        protected override ExportPropertyPair[] GetExportPairs()
        {
            ExportPropertyPair[] pairs =
        	{
				new ExportPropertyPair("AddressOne",    "Address.Address1"),
			   new ExportPropertyPair("AddressTwo",    "Address.Address2"),
				new ExportPropertyPair("City",          "Address.City"),
				new ExportPropertyPair("Company",       "CompanyName"),
				new ExportPropertyPair("Contact",       "Name"),
				new ExportPropertyPair("CountryCode",   "Address.Country"),
				new ExportPropertyPair("PhoneNumber",   "Phone"),
				new ExportPropertyPair("EmailAddress",  "EMail"),
				new ExportPropertyPair("FAXNumber",     "Fax"),
				new ExportPropertyPair("State",         "Address.State"),
				new ExportPropertyPair("Zip",           "Address.Zip")
        	};

            return pairs;
        }

        protected override void CustomFieldConversion(string property, ref string data)
        {
            // Phone and fax values keep only their digits.
            if (property == "Phone" || property == "Fax" || property == "Cell")
            {
                data = StrUtil.RemoveNonDigits(data);
            }
            else if (property == "Address.Country")
            {
                ConvertCountryCodes(ref data);
            }
            else if (property == "Address.State")
            {
                ConvertStateCodes(ref data);
            }
            else if (property == "Address.Zip")
            {
                data = StrUtil.RemoveNonDigits(data);

                if (data != null)
                {
                    // Digit strings shorter than four are zero-padded to five, so "501" becomes
                    // "00501". Lengths six to eight are padded to nine, so "1234567" becomes
                    // "001234567". Lengths four, five and nine or more pass through unchanged.
                    if (data.Length < 4)
                    {
                        int iZip = MiscUtils.ConvertInteger(data);
                        data = string.Format("{0:d5}", iZip);
                    }
                    else if (data.Length > 5 && data.Length < 9)
                    {
                        int iZip = MiscUtils.ConvertInteger(data);
                        data = string.Format("{0:d9}", iZip);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the FedEx carrier to the base export.
        /// </summary>
        public ExportFedExOrdersProcess()
            : base(ExportCarriers.FedEx)
        {

        }
	}
}
