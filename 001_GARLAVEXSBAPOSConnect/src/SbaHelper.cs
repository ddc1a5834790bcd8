using System;
using System.Collections;
using System.Data;

using GARLAVEX.Platform;
using GARLAVEX.Entities;
using GARLAVEX.Platform.BusinessTypes;

using Microsoft.BusinessSolutions.SmallBusinessAccounting;

namespace GARLAVEX.SBA.POSConnect
{
	/// <summary>
	/// Helper functions to encapsulate SBA Object Model.
	/// </summary>
	public class SbaHelper : object
	{
		public SbaHelper()
		{
		}	

		/// <summary>
		/// Create an SBA vendor account from an GARLAVEX supplier account. SBA only recognizes contact information.
		/// </summary>
		/// <returns>True if successful, false otherwise.</returns>
		public static bool CreateSbaVendorFromSupplier(IVendorAccount vendor, Supplier supplier)
		{
		    vendor.Name = (string)supplier.Name;

            // A new contact is created on every call, so calling this again on the same vendor
            // adds another contact.
            IContact contact = vendor.CreateContact();
            contact.Name = (string)supplier.ContactName;

            ICustomerVendorAddress address = vendor.CustomerVendorAddresses.GetByType(CustomerVendorAddressType.MainAddress);
            address.Address1 = (string)supplier.Address1;
            address.Address2 = (string)supplier.Address2;
            address.City = (string)supplier.City;
            address.State = (string)supplier.State;
            address.ZipCode = (string)supplier.Zip;

            ICustomerVendorPhone phone = vendor.CustomerVendorPhones.GetByType(CustomerVendorPhoneType.Business);
            phone.PhoneNumber = (string)supplier.PhoneNumber;

            ICustomerVendorFax fax = vendor.CustomerVendorFaxes.GetByType(CustomerVendorFaxType.Fax);
            fax.FaxNumber = (string)supplier.FaxNumber;

            ICustomerVendorEmail email = vendor.CustomerVendorEmails.GetByType(CustomerVendorEmailType.General);
            email.EmailAddress = (string)supplier.EmailAddress;

            vendor.FederalTaxId = (string)supplier.TaxNumber;

            try
            {
				// Nothing is written to the accounting data until Save runs, so a failed save
				// leaves the vendor unsaved.
				vendor.Save();
            }
            catch (Exception exc)
            {
				// Errors from the accounting library are reported as false. Any other exception is
				// rethrown to the caller.
				if (exc is ISmallBusinessException)
				{
					return false;
				}
				else
				{
					throw;
				}
            }

			return true;
		}

		/// <summary>
		/// Create an GARLAVEX supplier account from an SBA vendor account. SBA only recognizes contact information.
		/// </summary>
		/// <returns>True if successful, false otherwise.</returns>
		public static bool CreateSupplierFromSbaVendor(IVendorAccount vendor, Supplier supplier)
		{
			supplier.Name = new BusinessString(vendor.Name);
				
			// Select the first primary contact as the supplier contact name.
			IContactView contacts = vendor.Contacts;
			IContact contactPrimary = null;
			// Only the first row marked IsPrimary is used. If no row is marked, ContactName is
			// left unchanged.
			foreach (DataRowView rowView in contacts.DataView)
			{
				if (System.Convert.ToBoolean(rowView["IsPrimary"]))
				{
					contactPrimary = contacts.GetContact(System.Convert.ToInt32(rowView["ContactID"]));
					break;
				}
			}

			if (contactPrimary != null)
			{
				supplier.ContactName = new BusinessString(contactPrimary.Name);
			}

			ICustomerVendorAddress address = vendor.CustomerVendorAddresses.GetByType(CustomerVendorAddressType.MainAddress);
			// Each section is copied only when the vendor has it. Otherwise the supplier keeps its
			// existing values for those fields.
			if (address != null)
			{
				supplier.Address1 = new BusinessString(address.Address1);
				supplier.Address2 = new BusinessString(address.Address2);
				supplier.City = new BusinessString(address.City);
				supplier.State = new BusinessString(address.State);
				supplier.Zip = new BusinessString(address.ZipCode);
			}

			ICustomerVendorPhone phone = vendor.CustomerVendorPhones.GetByType(CustomerVendorPhoneType.Business);
			if (phone != null)
			{
				supplier.PhoneNumber = new BusinessString(phone.PhoneNumber);
			}

			ICustomerVendorFax fax = vendor.CustomerVendorFaxes.GetByType(CustomerVendorFaxType.Fax);
			if (fax != null)
			{
				supplier.FaxNumber = new BusinessString(fax.FaxNumber);
			}

			ICustomerVendorEmail email = vendor.CustomerVendorEmails.GetByType(CustomerVendorEmailType.General);
			if (email != null)
			{
				supplier.EmailAddress = new BusinessString(email.EmailAddress);
			}

			supplier.TaxNumber = new BusinessString(vendor.FederalTaxId);

			supplier.Code = new BusinessString(
                GenerateUniqueSupplierCode(
                (vendor.DisplayNumber.Length > 0 ? vendor.DisplayNumber : vendor.Name)));

			supplier.Save();

			return true;
		}

		public static string SbaFinancialAccountTypeString(FinancialAccountType type)
		{
			switch (type)
			{
				case FinancialAccountType.AccountsPayable:
					return "Accounts Payable";

				case FinancialAccountType.AccountsReceivable:
					return "Accounts Receivable";

				case FinancialAccountType.Cash:
					return "Cash";

				case FinancialAccountType.CostOfGoodsSold:
					return "Cost of Goods Sold";

				case FinancialAccountType.CurrentLiability:
					return "Current Liability";

				case FinancialAccountType.Equity:
					return "Equity";

				case FinancialAccountType.Expense:
					return "Expense";

				case FinancialAccountType.FixedAsset:
					return "Fixed Asset";

				case FinancialAccountType.Income:
					return "Income";

				case FinancialAccountType.InventoryAsset:
					return "Inventory Asset";

				case FinancialAccountType.LongTermLiability:
					return "Long Term Liability";

				case FinancialAccountType.OtherAsset:
					return "Other Asset";

				case FinancialAccountType.OtherCurrentAsset:
					return "Other Current Asset";

				case FinancialAccountType.OtherExpense:
					return "Other Expense";

				case FinancialAccountType.OtherIncome:
					return "Other Income";

				default:
					// Types not listed here fall back to the enum member name.
					return type.ToString();
			}
		}

		public static string SbaAccountTypeString(AccountType type)
		{
			switch (type)
			{
				case AccountType.Bank:
					return "Bank";

				case AccountType.Company:
					return "Company";

				case AccountType.CreditCard:
					return "Credit Card";

				case AccountType.Customer:
					return "Customer";

				case AccountType.Employee:
					return "Employee";

				case AccountType.Financial:
					return "Financial";

				case AccountType.Invalid:
					return "Invalid";

				case AccountType.Inventory:
					return "Inventory Item";

				case AccountType.Job:
					return "Job";

				case AccountType.KitItem:
					return "Kit Item";

				case AccountType.NonInventory:
					return "Non-inventory Item";

				case AccountType.ServiceItem:
					return "Service Item";

				case AccountType.TaxVendor:
					return "Tax Vendor";

				case AccountType.Vendor:
					return "Vendor";

				default:
					// Types not listed here fall back to the enum member name.
					return type.ToString();
			}
		}

		internal static Guid GetCompanyGuid(ISmallBusinessInstance iSbi)
		{
			// Guid.Empty is returned when there is no instance or no company.
			Guid g = Guid.Empty;

			// There should only be one company. Check for null just to be safe.
			if (iSbi != null && iSbi.Companies.Count > 0)
			{
				// This is perhaps the only way to retrieve the company guid from SBA API. There doesn't seem to be an official API method
				// to retrieve a guid.
				String s = System.Convert.ToString(iSbi.Companies.DataView.Table.Rows[0]["CompanyId"]);
				
				// The company id is stored as text and parsed into a Guid. Text that is not in
				// Guid format makes the Guid constructor throw.
				if (s != null)
					g = new Guid(s);
			}

			return g;
		}

		/// <summary>
		/// Helper method to quickly get a list of vendors.
		/// </summary>
		/// <param name="iSbi"></param>
		/// <returns></returns>
		internal static ArrayList GetVendorListByName(ISmallBusinessInstance iSbi, String name)
		{
			// Retrieve vendors with the specified name. We need to get the datatable and manually iterate over it
			// because SBA doesn't provide a method that retrieves a vendor by a field value secondary to primary key.
			IVendorAccountView accountView = iSbi.VendorAccounts;

			// The capacity is set to the total number of vendors, which is an upper bound on the
			// number of matches.
			ArrayList vendorList = new ArrayList(accountView.DataView.Count);
			IVendorAccount vendor;

			foreach (DataRowView rowView in accountView.DataView)
			{
				vendor = accountView.GetByDataRow(rowView.Row) as IVendorAccount;
				
				// The match is an exact, case-sensitive string comparison. The result list is
				// empty when no vendor has that name.
				if (vendor != null && vendor.Name == name)
				{
					vendorList.Add(vendor);
				}
			}

			return vendorList;
		}

		/// <summary>
		/// Use this to get a vendor account that is guaranteed to exist
		/// </summary>
		/// <returns></returns>
		internal static IVendorAccount GetSbaVendorById(ISmallBusinessInstance iSbi, BusinessId id)
		{
			IVendorAccountView accountView = iSbi.VendorAccounts;
			// The as-cast yields null when the key is not found or the record is not a vendor.
			IVendorAccount iva = accountView.GetByPrimaryKey(id.Value) as IVendorAccount;
			
			return iva;
		}

		/// <summary>
		/// Use this to get a ledger account that is guaranteed to exist
		/// </summary>
		/// <returns></returns>
		internal static IFinancialAccount GetSbaAccountById(ISmallBusinessInstance iSbi, BusinessId id)
		{
			IFinancialAccountView accountView = iSbi.FinancialAccounts;
			IFinancialAccount acc = accountView.GetByPrimaryKey(id.Value) as IFinancialAccount;
			return acc;
		}

		/// <summary>
		/// Use this to get a tax code that is guaranteed to exist.
		/// </summary>
		/// <param name="iSbi"></param>
		/// <param name="id"></param>
		/// <returns></returns>
		internal static ITaxCode GetSbaTaxCodeById(ISmallBusinessInstance iSbi, BusinessId id)
		{
			ITaxCodeView taxCodeView = iSbi.TaxCodes;
			ITaxCode taxCode = taxCodeView.GetByPrimaryKey(id.Value) as ITaxCode;

			return taxCode;
		}

		/// <summary>
		/// The SBA supplier does not have a code but GARLAVEX uses it as the display name. It should be derived from the name or account id.
		/// </summary>
		/// <param name="suggest"></param>
		/// <returns></returns>
		internal static string GenerateUniqueSupplierCode(String suggest)
		{
			// Maximum of 17 characters.
			int MAX_CODE_LENGTH = 17;
			// A suggestion shorter than 17 characters is used at its full length. An empty
			// suggestion gives an empty first attempt.
			if (suggest.Length < MAX_CODE_LENGTH)
				MAX_CODE_LENGTH = suggest.Length;
			Supplier supplierTemp = BusinessRegistry.Factory.CreateSupplier();
			String s = suggest.Substring(0, MAX_CODE_LENGTH);
			int dupCount = 0;

			// The loop repeats until no supplier already has the code s. The first attempt is the
			// plain truncated suggestion with no suffix.
			while (supplierTemp.LoadByExternalId("Code", s))
			{
				String no = dupCount.ToString();
				dupCount++;
				// The counter suffix replaces the end of the truncated text so the code stays
				// within 17 characters. For example, a 17-character suggestion "ABCDEFGHIJKLMNOPQ"
				// becomes "ABCDEFGHIJKLMNOP0", then "ABCDEFGHIJKLMNOP1", and so on. Once the
				// counter reaches 10, one more character is cut to make room.
				s = suggest.Substring(0, System.Math.Min(MAX_CODE_LENGTH, 17 - no.Length)) + no;
			}

			return s;
		}
	}
}
