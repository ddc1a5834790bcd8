// Stand-in for Small Business Accounting's SDK (outside code, a host program that can't run here): called members only, with a plain ledger behind them.
//
// The company data is a small XML file (see SampleCompany.xml, copied beside this assembly).
// LogOn(database, server) opens the file named by `database` (a path relative to this assembly's
// folder, or absolute); `server` is not used. Every Save() writes the whole file back.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.Document;

namespace Microsoft.BusinessSolutions.SmallBusinessAccounting
{
	public class SmallBusinessException : Exception, ISmallBusinessException
	{
		SmallBusinessAccountingErrorCause _cause;
		public SmallBusinessException(SmallBusinessAccountingErrorCause cause, string message) : base(message) { _cause = cause; }
		public SmallBusinessAccountingErrorCause ErrorCause { get { return _cause; } }
		public string ErrorString { get { return Message; } }
	}

	public class SmallBusinessInstance : ISmallBusinessInstance, IRegistrationHandler, IAccountFactory, ICompanyView,
		IFinancialAccountView, IVendorAccountView, ITaxCodeView
	{
		internal readonly DataSet Data = new DataSet("Ledger");
		string _path;

		public SmallBusinessInstance()
		{
			Table("Company", "CompanyId", "Name");
			Table("FinancialAccount", "AccountID:int", "Name", "DisplayNumber", "FinancialAccountType", "Active:bool", "ParentAccountID:int");
			Table("Vendor", "AccountID:int", "Name", "DisplayNumber", "FederalTaxId", "Address1", "Address2", "City", "State", "ZipCode",
				"PhoneNumber", "FaxNumber", "EmailAddress");
			Table("Contact", "ContactID:int", "VendorID:int", "Name", "IsPrimary:bool");
			Table("TaxCode", "TaxCodeID:int", "Name", "TaxVendorID:int", "LiabilityAccountID:int", "Active:bool");
			Table("Document", "DocumentID:int", "DocumentType", "Memo", "FinancialDateTime:date", "VendorID:int");
			Table("DocumentLine", "LineID:int", "DocumentID:int", "AccountID:int", "TaxCodeID:int", "Description", "Debit:dec", "Credit:dec");
			Table("AddIn", "AssemblyName", "Location", "Enabled:bool");
		}

		void Table(string name, params string[] columns)
		{
			DataTable t = Data.Tables.Add(name);
			foreach (string c in columns)
			{
				string[] p = c.Split(':');
				string kind = p.Length > 1 ? p[1] : "";
				Type type = kind == "int" ? typeof(int) : kind == "bool" ? typeof(bool) : kind == "dec" ? typeof(decimal) : kind == "date" ? typeof(DateTime) : typeof(string);
				DataColumn col = t.Columns.Add(p[0], type);
				col.DefaultValue = kind == "int" ? (object)0 : kind == "bool" ? (object)true : kind == "dec" ? (object)0m : kind == "date" ? (object)DateTime.MinValue : "";
			}
		}

		public void LogOn(string database, string server)
		{
			string path = Path.IsPathRooted(database) ? database
				: Path.Combine(Path.GetDirectoryName(typeof(SmallBusinessInstance).Assembly.Location), database);
			if (!File.Exists(path)) return;
			Data.Clear();
			Data.ReadXml(path, XmlReadMode.IgnoreSchema);
			_path = path;
		}

		public bool IsConnected { get { return _path != null; } }

		internal void Persist()
		{
			if (_path == null) throw new SmallBusinessException(SmallBusinessAccountingErrorCause.NotConnected, "No company is open.");
			Data.WriteXml(_path);
		}

		/// <summary>One id sequence for every record, so an account id names one account only.</summary>
		internal int NextId()
		{
			int max = 0;
			foreach (DataTable t in Data.Tables)
				if (t.Columns[0].DataType == typeof(int))
					foreach (DataRow r in t.Rows) max = Math.Max(max, (int)r[0]);
			return max + 1;
		}

		internal DataRow Find(string table, int id)
		{
			foreach (DataRow r in Data.Tables[table].Rows)
				if ((int)r[0] == id) return r;
			return null;
		}

		// Saved documents, read back.
		public DataView JournalEntries { get { return new DataView(Data.Tables["Document"], "DocumentType='JournalEntry'", null, DataViewRowState.CurrentRows); } }
		public DataView VendorBills { get { return new DataView(Data.Tables["Document"], "DocumentType='VendorBill'", null, DataViewRowState.CurrentRows); } }
		public DataView DocumentLines { get { return new DataView(Data.Tables["DocumentLine"]); } }

		public IRegistrationHandler RegistrationHandler { get { return this; } }
		public ICompanyView Companies { get { return this; } }
		public IVendorAccountView VendorAccounts { get { return this; } }
		public IFinancialAccountView FinancialAccounts { get { return this; } }
		public ITaxCodeView TaxCodes { get { return this; } }
		public IAccountFactory AccountFactory { get { return this; } }

		public IJournalEntry CreateJournalEntry() { return new JournalEntry(this); }
		public IVendorAccount CreateVendorAccount() { return new VendorAccount(this, null); }
		// Both flags are accepted and not modelled: every bill is an ordinary vendor bill.
		public IVendorBill CreateVendorBill(bool isVendorCredit, bool isRecurring) { return new VendorBill(this); }
		public IFinancialAccount CreateFinancialAccount(FinancialAccountType type)
		{
			FinancialAccount a = new FinancialAccount(this, null);
			a.R["FinancialAccountType"] = type.ToString();
			return a;
		}

		// Registration: the add-in assemblies the company loads.
		void IRegistrationHandler.RegisterAssembly(Assembly assembly, ISmallBusinessInstance instance, bool enable)
		{
			UnregisterAssembly(assembly);
			Data.Tables["AddIn"].Rows.Add(assembly.FullName, assembly.Location, enable);
			Persist();
		}
		void IRegistrationHandler.UnregisterAssembly(Assembly assembly, ISmallBusinessInstance instance) { UnregisterAssembly(assembly); Persist(); }
		void UnregisterAssembly(Assembly assembly)
		{
			foreach (DataRow r in Data.Tables["AddIn"].Select())
				if ((string)r["AssemblyName"] == assembly.FullName) r.Delete();
			Data.Tables["AddIn"].AcceptChanges();
		}

		public IAccount GetAccount(int accountId)
		{
			DataRow r = Find("FinancialAccount", accountId);
			if (r != null) return new FinancialAccount(this, r);
			r = Find("Vendor", accountId);
			return r == null ? null : new VendorAccount(this, r);
		}

		int ICompanyView.Count { get { return Data.Tables["Company"].Rows.Count; } }
		DataView ICompanyView.DataView { get { return new DataView(Data.Tables["Company"]); } }

		DataView IFinancialAccountView.DataView { get { return new DataView(Data.Tables["FinancialAccount"]); } }
		IFinancialAccount IFinancialAccountView.GetByDataRow(DataRow row) { return row == null ? null : new FinancialAccount(this, row); }
		IFinancialAccount IFinancialAccountView.GetByPrimaryKey(int id) { DataRow r = Find("FinancialAccount", id); return r == null ? null : new FinancialAccount(this, r); }

		DataView IVendorAccountView.DataView { get { return new DataView(Data.Tables["Vendor"]); } }
		IVendorAccount IVendorAccountView.GetByDataRow(DataRow row) { return row == null ? null : new VendorAccount(this, row); }
		IVendorAccount IVendorAccountView.GetByPrimaryKey(int id) { DataRow r = Find("Vendor", id); return r == null ? null : new VendorAccount(this, r); }

		DataView ITaxCodeView.DataView { get { return new DataView(Data.Tables["TaxCode"]); } }
		ITaxCode ITaxCodeView.GetByDataRow(DataRow row) { return row == null ? null : new TaxCode(this, row); }
		ITaxCode ITaxCodeView.GetByPrimaryKey(int id) { DataRow r = Find("TaxCode", id); return r == null ? null : new TaxCode(this, r); }
	}

	/// <summary>A record edited on a detached copy of its row; Save writes the copy into the table.</summary>
	internal abstract class Record
	{
		protected readonly SmallBusinessInstance L;
		internal DataRow R;
		DataRow _live;

		protected Record(SmallBusinessInstance l, string table, DataRow live)
		{
			L = l;
			_live = live;
			R = l.Data.Tables[table].NewRow();
			if (live != null) R.ItemArray = live.ItemArray;
		}

		protected string S(string column) { return R[column] as string ?? ""; }
		protected bool Saved { get { return _live != null; } }

		protected void Commit()
		{
			if (_live == null)
			{
				R[0] = L.NextId();
				R.Table.Rows.Add(R);
				_live = R;
				R = R.Table.NewRow();
			}
			else
				_live.ItemArray = R.ItemArray;
			R.ItemArray = _live.ItemArray;
			L.Persist();
		}

		public int AccountID { get { return (int)R[0]; } }
	}
}
