using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using GARLAVEX.Platform.Entities;
using GARLAVEX.SBA.POSConnect;
using Microsoft.BusinessSolutions.SmallBusinessAccounting;
using Microsoft.BusinessSolutions.SmallBusinessAccounting.ActionSupport;
using Microsoft.Win32;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The accounting add-in (001) as its host runs it: DoAction's checks and the account and
	/// vendor mapping screens against the store database and a copy of the stand-in ledger
	/// (stubs/SmallBusinessAccounting/SampleCompany.xml); and its setup (002) through InstallHost.
	/// The screens' dialogs are answered as a user would, under Xvfb.
	/// </summary>
	public class AddInTests : IDisposable
	{
		private readonly string _ledgerFile;
		private readonly SmallBusinessInstance _ledger = new SmallBusinessInstance();
		private readonly Form _owner = new Form();

		public AddInTests()
		{
			StoreConnector.Install();
			// The screens start from unmapped suppliers and accounts, whatever other tests mapped.
			StoreConnector.Execute("DELETE FROM garlavex_Supplier");
			foreach (string kind in new string[] { "Simple", "Item", "Tender", "Tax" })
				StoreConnector.Execute("UPDATE garlavex_" + kind + "AccountMap SET SbaAcctId = 0");
			string sdk = Path.GetDirectoryName(typeof(SmallBusinessInstance).Assembly.Location);
			_ledgerFile = Path.Combine(TestMachine.Folder, "Ledger-" + Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(Path.Combine(sdk, "SampleCompany.xml"), _ledgerFile);
			_ledger.LogOn(_ledgerFile, "");
		}

		public void Dispose()
		{
			foreach (Form form in new ArrayList(Application.OpenForms))
				form.Dispose();
			File.Delete(_ledgerFile);
		}

		[Fact]
		public void MapAccountsListsTheStoreAccountsAndSavesAMapToALedgerAccount()
		{
			Form screen = Open("POS_MapAccounts", typeof(ConfigureAccountsForm));
			ListBox list = (ListBox)screen.Controls.Find("acctListBox", true)[0];
			Assert.Equal("Sales", Row(list, "Sales", "SbaAccountName"));
			Assert.Equal("Cash Over/Short", Row(list, "Tender Over/Short", "SbaAccountName"));
			Assert.Equal("State Sales Tax", Row(list, "Tax Collected", "SbaAccountName"));
			Assert.Null(Row(list, "Tender Received", "SbaAccountName"));

			// The Sales row opens on the store's departments, and a department on its categories.
			int sales = Index(list, "Sales");
			screen.GetType().GetMethod("ExpandListItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { sales });
			Assert.Equal(1, Row(list, "Grocery", "Level"));
			screen.GetType().GetMethod("ExpandListItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { Index(list, "Grocery") });
			Assert.Equal(2, Row(list, "Snacks", "Level"));

			// A map left on "<No Map Selected>" is deleted, a chosen account is saved.
			list.SelectedIndex = Index(list, "Tender Received");
			Configure(screen, "sbaAccountBox", "okButton", "Petty Cash");
			TenderAccountMap map = BusinessRegistry.Factory.CreateTenderAccountMap().Query.GetAccountMap(new BusinessId((int)AccountMap.AcctId.AcctIdTenderReceived), null);
			Assert.Equal(2, map.SbaAcctId.Value);
			Assert.Equal("Petty Cash", Row(list, "Tender Received", "SbaAccountName"));

			// A simple account is listed, and its map is saved.
			list.SelectedIndex = Index(list, "Debit Surcharge");
			Configure(screen, "sbaAccountBox", "okButton", "Bank Charges");
			SimpleAccountMap surcharge = new SimpleAccountMap();
			Assert.True(surcharge.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdSurchargeDebit));
			Assert.Equal(15, surcharge.SbaAcctId.Value);
			Assert.Equal("Bank Charges", Row(list, "Debit Surcharge", "SbaAccountName"));

			// The ledger has no account for the store's customer accounts: the screen creates it.
			Assert.Equal("Customer Accounts - POS", Row(list, "Customer Accounts", "SbaAccountName"));
			SmallBusinessInstance saved = new SmallBusinessInstance();
			saved.LogOn(_ledgerFile, "");
			DataView created = saved.FinancialAccounts.DataView;
			created.RowFilter = "Name = 'Customer Accounts - POS'";
			IFinancialAccount account = saved.FinancialAccounts.GetByDataRow(created[0].Row);
			Assert.Equal("1260", account.DisplayNumber);
			SimpleAccountMap customers = new SimpleAccountMap();
			Assert.True(customers.LoadByExternalId("PosAcctId", (int)AccountMap.AcctId.AcctIdCustomerAccount));
			Assert.Equal(account.AccountID, customers.SbaAcctId.Value);
		}

		[Fact]
		public void MapVendorsMapsOneSupplierAndCreatesALedgerVendorFromAnother()
		{
			Form screen = Open("POS_MapVendors", typeof(ConfigureVendorsForm));
			ListBox list = (ListBox)screen.Controls.Find("vendorListBox", true)[0];
			Assert.True(Index(list, "Alder Creek Provisions") > 0);

			list.SelectedIndex = Index(list, "Alder Creek Provisions");
			Configure(screen, "sbaVendorBox", "okButton", "Northfield Seed Co.");
			Supplier alder = (Supplier)new Supplier().Search("Name", new BusinessString("Alder Creek Provisions"))[0];
			Assert.Equal("Northfield Seed Co.", ((IVendorAccount)_ledger.VendorAccounts.GetByPrimaryKey(alder.SbaVendorId.Value)).Name);

			// No row chosen: the form saves nothing.
			list.SelectedIndex = Index(list, "Cedar Lane Kitchenware");
			Configure(screen, "sbaVendorBox", "okButton", null);
			Supplier cedar = (Supplier)new Supplier().Search("Name", new BusinessString("Cedar Lane Kitchenware"))[0];
			Assert.True(cedar.SbaVendorId == null || cedar.SbaVendorId.Value == 0);

			// The dialog opens on "<No Map Selected>" for a supplier with no vendor: OK on it creates none.
			Configure(screen, "sbaVendorBox", "okButton", "");
			cedar = (Supplier)new Supplier().Search("Name", new BusinessString("Cedar Lane Kitchenware"))[0];
			Assert.True(cedar.SbaVendorId == null || cedar.SbaVendorId.Value == 0);

			list.SelectedIndex = Index(list, "Bluefin Snack Company");
			Configure(screen, "sbaVendorBox", "okButton", "<Create this vendor>");
			Supplier bluefin = (Supplier)new Supplier().Search("Name", new BusinessString("Bluefin Snack Company"))[0];
			SmallBusinessInstance saved = new SmallBusinessInstance();
			saved.LogOn(_ledgerFile, "");
			IVendorAccount vendor = (IVendorAccount)saved.VendorAccounts.GetByPrimaryKey(bluefin.SbaVendorId.Value);
			Assert.Equal("Bluefin Snack Company", vendor.Name);
			Assert.Equal("45 Harbor Street", vendor.CustomerVendorAddresses.GetByType(CustomerVendorAddressType.MainAddress).Address1);
			Assert.Equal("555-0201", vendor.CustomerVendorPhones.GetByType(CustomerVendorPhoneType.Business).PhoneNumber);
			Assert.Equal("555-0202", vendor.CustomerVendorFaxes.GetByType(CustomerVendorFaxType.Fax).FaxNumber);
			Assert.Equal("sales@bluefinsnacks.example", vendor.CustomerVendorEmails.GetByType(CustomerVendorEmailType.General).EmailAddress);
			Assert.Equal("93-2345678", vendor.FederalTaxId);
			DataRowView contact = vendor.Contacts.DataView[0];
			Assert.Equal("Tom Reyes", vendor.Contacts.GetContact(Convert.ToInt32(contact["ContactID"])).Name);
		}

		[Fact]
		public void SetupCopiesTheAddInIntoTheAccountingFolderAndUninstallRemovesIt()
		{
			string sbaFolder = InstallAddIn();
			string benefits = TestMachine.Folder + @"SBA Connector/Docs/Registration Benefits.rtf";
			Assert.True(File.Exists(sbaFolder + "BrileNex.DLL"));
			Assert.True(File.Exists(sbaFolder + "ValteDex.DLL"));
			Assert.True(File.Exists(benefits));
			Assert.NotNull(GlobalRegistry.SolutionManifest.GetModuleConfig("SBA_Connector", VSFLayer.Business));
			Assert.Equal("MSRMS12", GARLAVEX.SBA.POSConnect.Utils.PointOfSaleTarget());

			InstallHost.Program.Run("/u", typeof(SBAConnectInstaller).Assembly.Location);
			Assert.False(File.Exists(sbaFolder + "BrileNex.DLL"));
			Assert.False(File.Exists(benefits));
			Assert.Null(GlobalRegistry.SolutionManifest.GetModuleConfig("SBA_Connector", VSFLayer.Business));
		}

		/// <summary>
		/// Runs the add-in's setup (002) as the README does, with the accounting program's folder
		/// (which that program's own setup records) in the test run; returns that folder.
		/// </summary>
		internal static string InstallAddIn()
		{
			StoreConnector.Install();
			string sbaFolder = Path.Combine(TestMachine.Folder, "Small Business Accounting") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(sbaFolder);
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft Small Business");
			key.SetValue("InstallPath", sbaFolder);
			key.Close();
			string setup = typeof(SBAConnectInstaller).Assembly.Location;
			InstallHost.Program.Run("/TARGETDIR=" + Path.GetDirectoryName(setup) + Path.DirectorySeparatorChar, setup);
			return sbaFolder;
		}

		[Fact]
		public void DecliningTheCompanyResetOpensNoScreenAndTheNextActionAsksAgain()
		{
			// The store database is mapped to another accounting company.
			string companyKey = "80B9FA9C-E0F5-4fd4-B819-FF23C53BD283";
			ConfigData.SaveConfig(companyKey, Guid.NewGuid().ToString());
			IUIAddInDriver driver = Driver();
			try
			{
				for (int action = 0; action < 2; action++)
				{
					List<Form> shown = ConnectorHubTests.Answering(delegate { driver.DoAction("POS_MapVendors", null, _ledger, null, _owner); }, delegate(Form form)
					{
						if (form.Text != "Point of Sale Connector")
							ConnectorHubTests.Dismiss(form);
						else
							foreach (Control button in form.Controls)
								if (button is Button && button.Text.Replace("&", "") == "No")
									((Button)button).PerformClick();
					});
					Assert.Contains(shown, delegate(Form form) { return form.Text == "Point of Sale Connector"; });
					foreach (Form form in Application.OpenForms)
						Assert.IsNotType<ConfigureVendorsForm>(form);
				}
			}
			finally
			{
				ConfigData.SaveConfig(companyKey, Convert.ToString(_ledger.Companies.DataView.Table.Rows[0]["CompanyId"]));
			}
		}

		/// <summary>The add-in's driver, as the host loads it for a session.</summary>
		private IUIAddInDriver Driver()
		{
			IDriverFactory factory = new BrileNexDriverRegistration();
			IUIAddInDriver driver = null;
			foreach (IDriverInfo info in new BrileNexDriverRegistration().GetDriverInfos(_ledger))
				driver = factory.LoadUIAddInDriver(info.DriverGuid);
			return driver;
		}

		/// <summary>Runs a menu action as the host does and returns the screen it opened.</summary>
		private Form Open(string action, Type screenType)
		{
			IUIAddInDriver driver = Driver();
			// Registration and licence dialogs, when they come first, are closed as a user closes them.
			ConnectorHubTests.Answering(delegate { driver.DoAction(action, null, _ledger, null, _owner); }, ConnectorHubTests.Dismiss);
			foreach (Form form in Application.OpenForms)
				if (form.GetType() == screenType)
					return form;
			throw new Exception(action + " opened no " + screenType.Name);
		}

		/// <summary>
		/// Clicks the screen's Configure button and answers the dialog: picks the row shown as
		/// <paramref name="choice"/> (none when null, the dialog's own when empty) and clicks OK.
		/// </summary>
		private static void Configure(Form screen, string box, string ok, string choice)
		{
			Timer answer = new Timer();
			answer.Interval = 100;
			answer.Tick += delegate
			{
				Form dialog = Form.ActiveForm;
				foreach (Form form in Application.OpenForms)
					if (form.Modal) dialog = form;
				if (dialog == null || !dialog.Modal) return;
				answer.Stop();
				ComboBox combo = (ComboBox)dialog.Controls.Find(box, true)[0];
				if (choice != "")
					combo.SelectedIndex = -1;
				foreach (object item in combo.Items)
					if (choice != null && (string)item.GetType().GetProperty("Name").GetValue(item, null) == choice)
						combo.SelectedItem = item;
				((Button)dialog.Controls.Find(ok, true)[0]).PerformClick();
			};
			answer.Start();
			try
			{
				((Button)screen.Controls.Find("configureButton", true)[0]).PerformClick();
			}
			finally
			{
				answer.Dispose();
			}
		}

		private static int Index(ListBox list, string name)
		{
			for (int i = 1; i < list.Items.Count; i++)
			{
				object item = list.Items[i];
				PropertyInfo p = item.GetType().GetProperty("ItemName") ?? item.GetType().GetProperty("PosSupplierName");
				if (p != null && (string)p.GetValue(item, null) == name)
					return i;
			}
			return -1;
		}

		private static object Row(ListBox list, string name, string property)
		{
			int index = Index(list, name);
			Assert.True(index > 0, name + " is not listed");
			object item = list.Items[index];
			return item.GetType().GetProperty(property).GetValue(item, null);
		}
	}
}
