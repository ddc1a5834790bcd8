/*
 * Tests the store database connector against a live SQL Server: saving, loading, searching and
 * deleting entities, reading batch totals from seeded rows, and running the installer's steps.
 * Each test instance first calls StoreConnector.Install. Install loads the seed script at most
 * once and runs the installer only when the solution manifest has no connector module, so all
 * tests share one installed connector and one database. StoreConnector's query helpers open a
 * fresh connection for each call from the machine's database settings. Its installer runs answer
 * the settings dialog from a WinForms timer.
 */
using System;
using System.Collections;
using System.Data;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using GARLAVEX.AppConnectors.RMS12;
using GARLAVEX.Entities;
using GARLAVEX.Platform;
using GARLAVEX.Platform.BusinessTypes;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// The store database connector (003): its installer, and entities kept in the store database
	/// (stubs/StoreDatabase/store.sql, loaded into the stand-in's Store database) through its maps.
	/// </summary>
	public class ConnectorTests
	{
		public ConnectorTests()
		{
			StoreConnector.Install();
		}

		/// <summary>
		/// Runs a full save, load, search and delete cycle for three entity kinds in turn. Each
		/// ends by deleting its row, so a search for the same value in a later run still finds
		/// exactly one row.
		/// </summary>
		[Fact]
		public void SupplierDepartmentAndAccountMapAreSavedLoadedSearchedAndDeleted()
		{
			Supplier supplier = new Supplier();
			supplier.Name = new BusinessString("Harbor Goods");
			supplier.City = new BusinessString("Portside");
			supplier.SbaVendorId = new BusinessId(77);
			supplier.Save();
			// Save fills in Id, so a positive value shows the row was inserted.
			Assert.True(supplier.Id.Value > 0);
			Supplier readSupplier = new Supplier();
			Assert.True(readSupplier.Load(supplier.Id));
			Assert.Equal("Harbor Goods", (string)readSupplier.Name);
			Assert.Equal("Portside", (string)readSupplier.City);
			Assert.Equal(77, readSupplier.SbaVendorId.Value);
			readSupplier.City = new BusinessString("Bayview");
			readSupplier.Save();
			// Search takes a property name and a value and returns the matching entities. The
			// match has the city changed just before, which shows the second Save updated the row
			// rather than adding one.
			ArrayList found = new Supplier().Search("Name", new BusinessString("Harbor Goods"));
			Assert.Single(found);
			Assert.Equal("Bayview", (string)((Supplier)found[0]).City);
			readSupplier.Delete();
			// Load returns false once the row is gone, rather than throwing.
			Assert.False(new Supplier().Load(supplier.Id));

			Department department = new Department();
			department.Name = new BusinessString("Garden");
			department.Code = new BusinessString("GRD");
			department.Save();
			Department readDepartment = new Department();
			Assert.True(readDepartment.Load(department.Id));
			Assert.Equal("GRD", (string)readDepartment.Code);
			Assert.Single(new Department().Search("Code", new BusinessString("GRD")));
			readDepartment.Delete();
			Assert.Empty(new Department().Search("Code", new BusinessString("GRD")));

			SimpleAccountMap map = new SimpleAccountMap();
			// The map keys a POS account id to a business account id; 4100 is the value searched
			// on below.
			map.PosAcctId = AccountMap.AcctId.AcctIdDiscounts;
			map.SbaAcctId = new BusinessId(4100);
			map.Save();
			SimpleAccountMap readMap = new SimpleAccountMap();
			Assert.True(readMap.Load(map.Id));
			Assert.Equal(4100, readMap.SbaAcctId.Value);
			Assert.Single(new SimpleAccountMap().Search("SbaAcctId", new BusinessId(4100)));
			readMap.Delete();
			Assert.Empty(new SimpleAccountMap().Search("SbaAcctId", new BusinessId(4100)));
		}

		/// <summary>
		/// Relies on the rows store.sql seeds: two closed batches, and batch 1 with its sales, tax
		/// and tender rows.
		/// </summary>
		[Fact]
		public void TransactionBatchQueryGivesTheClosedBatchesAndTheTotalsOfOne()
		{
			ITransactionBatchQuery query = new TransactionBatch().Query;
			DataTable closed = query.QueryClosedBatches(new string[] { "Id" }).Tables[0];
			Assert.Equal(2, closed.Rows.Count);

			BusinessId batch = new BusinessId(1);
			// Each query takes the column names to return and answers with a DataSet; the first
			// table holds the rows.
			DataRow sales = query.QueryTotalSalesData(new string[] { "FullPrice", "Price" }, batch).Tables[0].Rows[0];
			Assert.Equal(45.00m, Convert.ToDecimal(sales["FullPrice"]));
			Assert.Equal(44.00m, Convert.ToDecimal(sales["Price"]));
			DataRow tax = query.QueryTaxData(new string[] { "TaxAmount" }, batch, 0).Tables[0].Rows[0];
			Assert.Equal(2.34m, Convert.ToDecimal(tax["TaxAmount"]));
			DataTable tenders = query.QueryTenderData(new string[] { "TenderAmount", "TenderId" }, batch, 1).Tables[0];
			Assert.Equal(2, tenders.Rows.Count);
			decimal tendered = 0;
			foreach (DataRow row in tenders.Rows)
				tendered += Convert.ToDecimal(row["TenderAmount"]);
			// The tenders cover the net price plus tax: 44.00 + 2.34 = 46.34, split over two
			// tender rows.
			Assert.Equal(46.34m, tendered);
		}

		/// <summary>
		/// Saving entities that were loaded, rather than newly made, must find their existing
		/// connector rows by RMSId instead of inserting duplicates.
		/// </summary>
		[Fact]
		public void ALoadedSalesOrderAndShipToAreSavedAgainIntoTheirOwnRows()
		{
			Customer customer = ProcessTests.NewCustomer("Sol", 0m);
			Location shipTo = new Location(customer.Id, new GARLAVEX.Platform.Entities.Address("7 Quay Lane", "Millbrook", "WA", "98001", "USA"));
			shipTo.Save();
			SalesOrder order = BusinessRegistry.Factory.CreateSalesOrder();
			order.Purchaser = customer.PersonSummary;
			order.ShipToId = shipTo.Id;
			order.Save();

			Location loadedShipTo = BusinessRegistry.Factory.CreateLocation();
			Assert.True(loadedShipTo.Load(shipTo.Id));
			loadedShipTo.Save();
			SalesOrder loaded = BusinessRegistry.Factory.CreateSalesOrder();
			Assert.True(loaded.Load(order.Id));
			loaded.Save();
			// Exactly one row per RMSId after two saves of each entity; a second insert would make
			// this 2.
			Assert.Equal(1, StoreConnector.Execute("SELECT COUNT(*) FROM garlavex_SalesOrder WHERE RMSId = " + order.Id.Value));
			Assert.Equal(1, StoreConnector.Execute("SELECT COUNT(*) FROM garlavex_Location WHERE RMSId = " + shipTo.Id.Value));
		}

		/// <summary>
		/// Removes every trace of the connector first, so each assertion after Install shows
		/// something the installer itself did.
		/// </summary>
		[Fact]
		public void InstallerInstallsTheConnectorAndRollbackOrUninstallRemovesIt()
		{
			string common = GlobalRegistry.MachineConfig.CommonConfigPath;
			File.Delete(Path.Combine(common, RMS12AppConnector.RMS12EntityMapFilename));
			GlobalRegistry.SolutionManifest.RemoveModule(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector);
			// The table is dropped so that the COUNT(*) below only succeeds if Install recreates
			// it; a missing table makes the query throw.
			StoreConnector.Execute("IF EXISTS (SELECT * FROM sysobjects WHERE id = object_id('garlavex_SimpleAccountMap')) DROP TABLE garlavex_SimpleAccountMap");

			string backups = GlobalRegistry.MachineConfig.BackupDatabasesPath;
			Directory.CreateDirectory(backups);
			foreach (string file in Directory.GetFiles(backups)) File.Delete(file);

			StoreConnector.RunInstaller("Install");
			Assert.NotNull(GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector));
			Assert.True(File.Exists(Path.Combine(common, RMS12AppConnector.RMS12EntityMapFilename)));
			Assert.Equal(0, StoreConnector.Execute("SELECT COUNT(*) FROM garlavex_SimpleAccountMap"));
			// The backup folder was emptied above, so any file here was written during this
			// Install.
			Assert.NotEmpty(Directory.GetFiles(backups));

			// Rollback and Uninstall must each take the module back out of the manifest, with an
			// Install between them so Uninstall has something to remove.
			StoreConnector.RunInstaller("Rollback");
			Assert.Null(GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector));
			StoreConnector.RunInstaller("Install");
			Assert.NotNull(GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector));
			StoreConnector.RunInstaller("Uninstall");
			Assert.Null(GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector));
		}
	}

	/// <summary>
	/// Loads the store database seed and installs the connector through its installer with
	/// InstallHost, as the README does (/POSAPP=RMS12 /TargetPath=the dll's folder, which holds the maps). The
	/// installer shows the database settings dialog; it is answered with OK, keeping the settings
	/// TestMachine saved. Needs a display (test.sh runs the tests under Xvfb).
	/// </summary>
	public static class StoreConnector
	{
		/// <summary>
		/// Set once the seed check has run, so later Install calls skip the database round trip.
		/// </summary>
		private static bool _storeLoaded;

		public static void Install()
		{
			LoadStore();
			// Installs only when the manifest lacks the connector, so each test's constructor
			// reuses an install made by an earlier test.
			if (GlobalRegistry.SolutionManifest.GetModuleConfig(RMS12AppConnector.RMS12ConnectorName, VSFLayer.Connector) == null)
				RunInstaller("Install");
		}

		public static void RunInstaller(string step)
		{
			string dll = typeof(RMS12Installer).Assembly.Location;
			// The same two arguments go to InstallHost for Install and Uninstall, and are rebuilt
			// without slashes for Rollback's InstallContext.
			string[] parameters = { "/POSAPP=RMS12", "/TargetPath=" + Path.GetDirectoryName(dll) };
			Timer answer = new Timer();
			answer.Interval = 100;
			// The installer shows the settings dialog modally, which blocks this thread's call, so
			// a timer on the same message loop clicks its accept button.
			answer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is GARLAVEX.VSF.Admin.VSFAdmin)
					{
						// Stopped before clicking so the dialog is answered once, even if more
						// ticks arrive while it closes.
						answer.Stop();
						((Button)form.AcceptButton).PerformClick();
						return;
					}
				}
			};
			answer.Start();
			try
			{
				if (step == "Rollback")
				{
					// InstallHost runs Rollback only when Install fails, so it is called here.
					RMS12Installer installer = new RMS12Installer();
					installer.Context = new InstallContext();
					installer.Context.Parameters["POSAPP"] = "RMS12";
					installer.Context.Parameters["TargetPath"] = Path.GetDirectoryName(dll);
					installer.Rollback(new Hashtable());
				}
				else if (step == "Uninstall")
				{
					// "/u" as the first argument makes InstallHost uninstall instead of install.
					InstallHost.Program.Run("/u", parameters[0], parameters[1], dll);
				}
				else
				{
					InstallHost.Program.Run(parameters[0], parameters[1], dll);
				}
			}
			finally
			{
				answer.Dispose();
				// Runs after every step, whether it succeeded or threw, so no step leaves a
				// connector set in GlobalRegistry.AppConnector.
				GlobalRegistry.AppConnector = null;
			}
		}

		public static object ExecuteScalar(string sql)
		{
			using (SqlConnection connection = new SqlConnection(GlobalRegistry.MachineConfig.DatabaseConfig.ConnectString))
			{
				connection.Open();
				return new SqlCommand(sql, connection).ExecuteScalar();
			}
		}

		/// <summary>
		/// Returns the first row of the result; a query with no rows makes Rows[0] throw.
		/// </summary>
		public static DataRow Row(string sql)
		{
			DataTable table = new DataTable();
			using (SqlConnection connection = new SqlConnection(GlobalRegistry.MachineConfig.DatabaseConfig.ConnectString))
				new SqlDataAdapter(sql, connection).Fill(table);
			return table.Rows[0];
		}

		public static int Execute(string sql)
		{
			object value = ExecuteScalar(sql);
			// Maps a missing result (null, for no row) or a SQL NULL to -1; otherwise converts, so
			// COUNT(*) on an empty table gives 0.
			return value == null || value is DBNull ? -1 : Convert.ToInt32(value);
		}

		private static void LoadStore()
		{
			string folder = TestMachine.Folder;
			if (_storeLoaded) return;
			// IsNull turns the subquery into 1 when the Batch table exists and 2 when it does not,
			// so any result but 1 runs the whole seed script as one batch.
			if (Execute("SELECT Found=IsNull((SELECT 1 FROM sysobjects WHERE id=object_id('Batch')),2)") != 1)
			{
				ExecuteScalar(File.ReadAllText(Path.Combine(TestMachine.Checkout, "stubs/StoreDatabase/store.sql")));
			}
			_storeLoaded = true;
		}
	}
}
