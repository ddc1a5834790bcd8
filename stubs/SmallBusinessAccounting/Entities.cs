// Stand-in for Small Business Accounting's SDK (outside code, a host program that can't run here): called members only, with a plain ledger behind them.
using System;
using System.Collections;
using System.Data;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.Document;

namespace Microsoft.BusinessSolutions.SmallBusinessAccounting
{
	internal class FinancialAccount : Record, IFinancialAccount
	{
		internal FinancialAccount(SmallBusinessInstance l, DataRow row) : base(l, "FinancialAccount", row) { }

		public string Name { get { return S("Name"); } set { R["Name"] = value ?? ""; } }
		public string DisplayNumber { get { return S("DisplayNumber"); } set { R["DisplayNumber"] = value ?? ""; } }
		public FinancialAccountType FinancialAccountType { get { return (FinancialAccountType)Enum.Parse(typeof(FinancialAccountType), S("FinancialAccountType")); } }
		public bool Active { get { return (bool)R["Active"]; } }
		public bool IsValid { get { return Saved && Name.Length > 0; } }
		public IFinancialAccount ParentFinancialAccount
		{
			get { return L.FinancialAccounts.GetByPrimaryKey((int)R["ParentAccountID"]); }
			set { R["ParentAccountID"] = value == null ? 0 : value.AccountID; }
		}

		public void Save()
		{
			if (Name.Length == 0)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "An account needs a name.");
			foreach (DataRow r in L.Data.Tables["FinancialAccount"].Rows)
				if ((int)r["AccountID"] != AccountID && DisplayNumber.Length > 0 && (string)r["DisplayNumber"] == DisplayNumber)
					throw new SmallBusinessException(SmallBusinessAccountingErrorCause.DuplicateValue, "Account number " + DisplayNumber + " is already in use.");
			Commit();
		}
	}

	internal class VendorAccount : Record, IVendorAccount, ICustomerVendorAddressView, ICustomerVendorAddress, ICustomerVendorPhoneView, ICustomerVendorPhone,
		ICustomerVendorFaxView, ICustomerVendorFax, ICustomerVendorEmailView, ICustomerVendorEmail, IContactView
	{
		readonly ArrayList _newContacts = new ArrayList();

		internal VendorAccount(SmallBusinessInstance l, DataRow row) : base(l, "Vendor", row) { }

		public string Name { get { return S("Name"); } set { R["Name"] = value ?? ""; } }
		public string DisplayNumber { get { return S("DisplayNumber"); } set { R["DisplayNumber"] = value ?? ""; } }
		public string FederalTaxId { get { return S("FederalTaxId"); } set { R["FederalTaxId"] = value ?? ""; } }

		public void Save()
		{
			if (Name.Length == 0)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "A vendor needs a name.");
			Commit();
			DataTable contacts = L.Data.Tables["Contact"];
			foreach (Contact c in _newContacts)
			{
				c.Row["ContactID"] = L.NextId();
				c.Row["VendorID"] = AccountID;
				c.Row["IsPrimary"] = contacts.Select("VendorID=" + AccountID).Length == 0;
				contacts.Rows.Add(c.Row);
			}
			_newContacts.Clear();
			L.Persist();
		}

		public IContact CreateContact()
		{
			Contact c = new Contact(L.Data.Tables["Contact"].NewRow());
			_newContacts.Add(c);
			return c;
		}

		public IContactView Contacts { get { return this; } }
		DataView IContactView.DataView { get { return new DataView(L.Data.Tables["Contact"], "VendorID=" + AccountID, null, DataViewRowState.CurrentRows); } }
		IContact IContactView.GetContact(int contactId) { DataRow r = L.Find("Contact", contactId); return r == null ? null : new Contact(r); }

		// One main address, phone, fax and e-mail per vendor, kept on the vendor record.
		public ICustomerVendorAddressView CustomerVendorAddresses { get { return this; } }
		public ICustomerVendorPhoneView CustomerVendorPhones { get { return this; } }
		public ICustomerVendorFaxView CustomerVendorFaxes { get { return this; } }
		public ICustomerVendorEmailView CustomerVendorEmails { get { return this; } }

		static readonly string[] AddressColumns = { "Address1", "Address2", "City", "State", "ZipCode" };
		int ICustomerVendorAddressView.Count { get { foreach (string c in AddressColumns) if (S(c).Length > 0) return 1; return 0; } }
		DataView ICustomerVendorAddressView.DataView
		{
			get
			{
				DataTable t = new DataTable("CustomerVendorAddress");
				foreach (string c in AddressColumns) t.Columns.Add(c);
				if (((ICustomerVendorAddressView)this).Count > 0)
					t.Rows.Add(S("Address1"), S("Address2"), S("City"), S("State"), S("ZipCode"));
				return new DataView(t);
			}
		}
		ICustomerVendorAddress ICustomerVendorAddressView.GetByType(CustomerVendorAddressType type) { return this; }
		public string Address1 { get { return S("Address1"); } set { R["Address1"] = value ?? ""; } }
		public string Address2 { get { return S("Address2"); } set { R["Address2"] = value ?? ""; } }
		public string City { get { return S("City"); } set { R["City"] = value ?? ""; } }
		public string State { get { return S("State"); } set { R["State"] = value ?? ""; } }
		public string ZipCode { get { return S("ZipCode"); } set { R["ZipCode"] = value ?? ""; } }
		ICustomerVendorPhone ICustomerVendorPhoneView.GetByType(CustomerVendorPhoneType type) { return this; }
		public string PhoneNumber { get { return S("PhoneNumber"); } set { R["PhoneNumber"] = value ?? ""; } }
		ICustomerVendorFax ICustomerVendorFaxView.GetByType(CustomerVendorFaxType type) { return this; }
		public string FaxNumber { get { return S("FaxNumber"); } set { R["FaxNumber"] = value ?? ""; } }
		ICustomerVendorEmail ICustomerVendorEmailView.GetByType(CustomerVendorEmailType type) { return this; }
		public string EmailAddress { get { return S("EmailAddress"); } set { R["EmailAddress"] = value ?? ""; } }
	}

	internal class Contact : IContact
	{
		internal readonly DataRow Row;
		internal Contact(DataRow row) { Row = row; }
		public string Name { get { return Row["Name"] as string ?? ""; } set { Row["Name"] = value ?? ""; } }
	}

	internal class TaxCode : ITaxCode
	{
		readonly SmallBusinessInstance L;
		readonly DataRow _row;
		internal TaxCode(SmallBusinessInstance l, DataRow row) { L = l; _row = row; }
		public string Name { get { return (string)_row["Name"]; } }
		public int TaxCodeID { get { return (int)_row["TaxCodeID"]; } }
		internal int LiabilityAccountID { get { return (int)_row["LiabilityAccountID"]; } }
		public IAccount TaxVendor { get { return L.GetAccount((int)_row["TaxVendorID"]); } }
		public bool Active { get { return (bool)_row["Active"]; } }
		public bool IsValid { get { return TaxVendor != null && L.Find("FinancialAccount", LiabilityAccountID) != null; } }
	}

	/// <summary>One debit or credit on one account; also the tax and expense lines.</summary>
	internal class Line : IJournalEntryLine, IJournalEntryTaxLine, IExpenseLine
	{
		internal int AccountId;
		ITaxCode _taxCode;
		IFinancialAccount _financialAccount;
		IAccount _account;
		public decimal Debit { get; set; }
		public decimal Credit { get; set; }
		public string Description { get; set; }
		public IAccount Account { get { return _account; } set { _account = value; AccountId = value == null ? 0 : value.AccountID; } }
		public ITaxCode TaxCode
		{
			get { return _taxCode; }
			set { _taxCode = value; AccountId = value == null ? 0 : ((TaxCode)value).LiabilityAccountID; }
		}
		// An expense line debits its account by the price; the bill credits payables with the total.
		public decimal UnitPrice { get { return Debit - Credit; } set { Debit = Math.Max(value, 0); Credit = Math.Max(-value, 0); } }
		public IFinancialAccount FinancialAccount { get { return _financialAccount; } set { _financialAccount = value; Account = value; } }
	}

	internal class Lines : ILineCollection
	{
		internal readonly ArrayList Items = new ArrayList();
		public int Count { get { return Items.Count; } }
	}

	internal class JournalEntry : IJournalEntry, IDocument
	{
		protected readonly SmallBusinessInstance L;
		protected readonly Lines _lines = new Lines();
		protected string DocumentType = "JournalEntry";
		protected int VendorId;
		public string Memo { get; set; }
		public DateTime FinancialDateTime { get; set; }

		internal JournalEntry(SmallBusinessInstance l) { L = l; FinancialDateTime = DateTime.Today; }

		public IDocumentLine CreateJournalEntryLine(DocumentLineType type) { Line line = new Line(); _lines.Items.Add(line); return line; }
		public ILineCollection JournalEntryLines { get { return _lines; } }

		/// <summary>Posts the entry: every line needs an account, and debits must equal credits.</summary>
		public virtual void Save()
		{
			Post(_lines.Items);
		}

		protected void Post(ArrayList lines)
		{
			decimal balance = 0;
			foreach (Line line in lines)
			{
				if (L.Find("FinancialAccount", line.AccountId) == null && L.Find("Vendor", line.AccountId) == null)
					throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "Every line needs an account.");
				balance += line.Debit - line.Credit;
			}
			if (lines.Count == 0)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "A document needs at least one line.");
			if (balance != 0)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.BalanceNotEqualsZero, "Debits do not equal credits.");
			int id = L.NextId();
			L.Data.Tables["Document"].Rows.Add(id, DocumentType, Memo ?? "", FinancialDateTime, VendorId);
			foreach (Line line in lines)
				L.Data.Tables["DocumentLine"].Rows.Add(L.NextId(), id, line.AccountId, line.TaxCode == null ? 0 : line.TaxCode.TaxCodeID, line.Description ?? "", line.Debit, line.Credit);
			L.Persist();
		}
	}

	internal class VendorBill : JournalEntry, IVendorBill
	{
		internal VendorBill(SmallBusinessInstance l) : base(l) { DocumentType = "VendorBill"; }

		public IVendorAccount VendorAccount { get; set; }
		public IDocument Document { get { return this; } }
		public IDocumentLine CreateVendorBillLine(DocumentLineType type) { return CreateJournalEntryLine(type); }
		public ILineCollection VendorBillLines { get { return _lines; } }

		public override void Save()
		{
			if (VendorAccount == null)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "A bill needs a vendor.");
			DataRow[] payables = L.Data.Tables["FinancialAccount"].Select("FinancialAccountType='AccountsPayable'");
			if (payables.Length == 0)
				throw new SmallBusinessException(SmallBusinessAccountingErrorCause.RequiredFieldMissing, "The company has no accounts payable account.");
			VendorId = VendorAccount.AccountID;
			Line payable = new Line();
			payable.AccountId = (int)payables[0]["AccountID"];
			payable.Description = VendorAccount.Name;
			foreach (Line line in _lines.Items) payable.UnitPrice -= line.UnitPrice;
			ArrayList all = new ArrayList(_lines.Items);
			all.Add(payable);
			Post(all);
		}
	}
}
