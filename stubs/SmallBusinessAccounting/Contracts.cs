// Stand-in for Small Business Accounting's SDK (outside code, a host program that can't run here): called members only, with a plain ledger behind them.
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.ActionSupport;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.Document;

namespace Microsoft.BusinessSolutions.SmallBusinessAccounting
{
	public enum DocumentLineType { StandardAccount, StandardTax, Expense }
	public enum SmallBusinessAccountingErrorCause { BalanceNotEqualsZero, RequiredFieldMissing, DuplicateValue, NotConnected }
	public enum DriverType { UIAddInDriver }
	public enum CustomerVendorAddressType { MainAddress }
	public enum CustomerVendorPhoneType { Business }
	public enum CustomerVendorFaxType { Fax }
	public enum CustomerVendorEmailType { General }
	public enum FinancialAccountType
	{
		AccountsPayable, AccountsReceivable, Bank, Cash, CostOfGoodsSold, CurrentLiability, Employer, Equity, Expense, FixedAsset,
		Income, InventoryAsset, LongTermLiability, OtherAsset, OtherCurrentAsset, OtherExpense, OtherIncome,
		TrackingMemoChecksToPrint, TrackingMemoDepositsPending
	}
	public enum AccountType { Bank, Company, CreditCard, Customer, Employee, Financial, Invalid, Inventory, Job, KitItem, NonInventory, ServiceItem, TaxVendor, Vendor }

	public interface ISmallBusinessException { SmallBusinessAccountingErrorCause ErrorCause { get; } string ErrorString { get; } }

	public interface ISmallBusinessInstance
	{
		IRegistrationHandler RegistrationHandler { get; }
		ICompanyView Companies { get; }
		IVendorAccountView VendorAccounts { get; }
		IFinancialAccountView FinancialAccounts { get; }
		ITaxCodeView TaxCodes { get; }
		IAccountFactory AccountFactory { get; }
		IJournalEntry CreateJournalEntry();
		IVendorAccount CreateVendorAccount();
		IVendorBill CreateVendorBill(bool isVendorCredit, bool isRecurring);
		IFinancialAccount CreateFinancialAccount(FinancialAccountType type);
		void LogOn(string database, string server);
		bool IsConnected { get; }
	}

	public interface IRegistrationHandler
	{
		void RegisterAssembly(Assembly assembly, ISmallBusinessInstance instance, bool enable);
		void UnregisterAssembly(Assembly assembly, ISmallBusinessInstance instance);
	}

	public interface IAccountFactory { IAccount GetAccount(int accountId); }
	public interface ICompanyView { int Count { get; } DataView DataView { get; } }
	public interface IFinancialAccountView { DataView DataView { get; } IFinancialAccount GetByDataRow(DataRow row); IFinancialAccount GetByPrimaryKey(int id); }
	public interface IVendorAccountView { DataView DataView { get; } IVendorAccount GetByDataRow(DataRow row); IVendorAccount GetByPrimaryKey(int id); }
	public interface ITaxCodeView { DataView DataView { get; } ITaxCode GetByDataRow(DataRow row); ITaxCode GetByPrimaryKey(int id); }

	public interface IBaseMasterEntity { }
	public interface IAccount : IBaseMasterEntity { int AccountID { get; } string Name { get; set; } }

	public interface IFinancialAccount : IAccount
	{
		string DisplayNumber { get; set; }
		FinancialAccountType FinancialAccountType { get; }
		bool Active { get; }
		bool IsValid { get; }
		IFinancialAccount ParentFinancialAccount { get; set; }
		void Save();
	}

	public interface IVendorAccount : IAccount
	{
		string DisplayNumber { get; set; }
		string FederalTaxId { get; set; }
		void Save();
		IContact CreateContact();
		IContactView Contacts { get; }
		ICustomerVendorAddressView CustomerVendorAddresses { get; }
		ICustomerVendorPhoneView CustomerVendorPhones { get; }
		ICustomerVendorFaxView CustomerVendorFaxes { get; }
		ICustomerVendorEmailView CustomerVendorEmails { get; }
	}

	public interface IContact { string Name { get; set; } }
	public interface IContactView { DataView DataView { get; } IContact GetContact(int contactId); }
	public interface ICustomerVendorAddress { string Address1 { get; set; } string Address2 { get; set; } string City { get; set; } string State { get; set; } string ZipCode { get; set; } }
	public interface ICustomerVendorAddressView { int Count { get; } DataView DataView { get; } ICustomerVendorAddress GetByType(CustomerVendorAddressType type); }
	public interface ICustomerVendorPhone { string PhoneNumber { get; set; } }
	public interface ICustomerVendorPhoneView { ICustomerVendorPhone GetByType(CustomerVendorPhoneType type); }
	public interface ICustomerVendorFax { string FaxNumber { get; set; } }
	public interface ICustomerVendorFaxView { ICustomerVendorFax GetByType(CustomerVendorFaxType type); }
	public interface ICustomerVendorEmail { string EmailAddress { get; set; } }
	public interface ICustomerVendorEmailView { ICustomerVendorEmail GetByType(CustomerVendorEmailType type); }

	public interface ITaxCode : IBaseMasterEntity { string Name { get; } int TaxCodeID { get; } IAccount TaxVendor { get; } bool Active { get; } bool IsValid { get; } }

	public interface IDocument { DateTime FinancialDateTime { get; set; } void Save(); }
	public interface IDocumentLine { }
	public interface IJournalEntryLine : IDocumentLine { IAccount Account { get; set; } decimal Debit { get; set; } decimal Credit { get; set; } }
	public interface IJournalEntryTaxLine : IDocumentLine { ITaxCode TaxCode { get; set; } decimal Debit { get; set; } decimal Credit { get; set; } }
	public interface ILineCollection { int Count { get; } }

	public interface IJournalEntry
	{
		string Memo { get; set; }
		DateTime FinancialDateTime { get; set; }
		IDocumentLine CreateJournalEntryLine(DocumentLineType type);
		ILineCollection JournalEntryLines { get; }
		void Save();
	}

	// Driver contracts an add-in implements and the host calls.
	public interface IDriverInfo
	{
		Guid DriverGuid { get; }
		DriverType DriverType { get; }
		bool IsForPayingBills { get; }
		string MethodName { get; }
		string AddinName { get; }
		string Description { get; }
		Guid OwnerGuid { get; }
		string DriverInstanceTypeFullName { get; }
		Type[] AppliedTypes { get; }
	}
	public interface IDriverRegistrationFactory { ICollection GetDriverInfos(ISmallBusinessInstance instance); }
	public interface ISdkAddInDriver { }
	public interface IPaymentMethodDriver { }
	public interface ISmallBusinessApplicationOnlineBanking { }
	public interface IDriverFactory
	{
		IUIAddInDriver LoadUIAddInDriver(Guid driverGuid);
		ISmallBusinessApplicationOnlineBanking LoadOnlineBankingDriver(Guid driverGuid);
		IPaymentMethodDriver LoadPaymentMethodDriver(Guid driverGuid, IDocument ownerDocument);
		ISdkAddInDriver LoadSdkAddInDriver(Guid driverGuid, IBaseMasterEntity ownerEntity);
	}
}

namespace Microsoft.BusinessSolutions.SmallBusinessAccounting.ActionSupport
{
	public interface IUIAddInDriver
	{
		string GetXMLUIInfo();
		void DoAction(string id, IBaseMasterEntity entity, ISmallBusinessInstance instance, object formsFactory, IWin32Window owner);
	}
}

namespace Microsoft.BusinessSolutions.SmallBusinessAccounting.Document
{
	public interface IExpenseLine : IDocumentLine { string Description { get; set; } decimal UnitPrice { get; set; } IFinancialAccount FinancialAccount { get; set; } }
	public interface IVendorBill
	{
		IVendorAccount VendorAccount { get; set; }
		IDocument Document { get; }
		IDocumentLine CreateVendorBillLine(DocumentLineType type);
		ILineCollection VendorBillLines { get; }
	}
}
