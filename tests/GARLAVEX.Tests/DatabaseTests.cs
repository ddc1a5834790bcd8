/*
 * Tests the platform's database classes directly against SQL Server: plain commands and readers,
 * table building, the VSFStatus row, stored procedures built from definitions, database backup,
 * and how SQL errors reach callers. Tests that create objects give them names from UniqueName and
 * never drop them, so runs do not collide. VSFStatus is tested through the connector's own table
 * definitions and with GlobalRegistry.AppConnector set only for the duration of that test.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using GARLAVEX.AppConnectors.RMS12;
using GARLAVEX.Platform;
using GARLAVEX.Platform.DB;
using Xunit;

namespace GARLAVEX.Tests
{
	/// <summary>
	/// Part 005's database classes against the SQL Server stand-in that test.sh starts.
	/// </summary>
	public class DatabaseTests
	{
		public DatabaseTests()
		{
			string folder = TestMachine.Folder;
		}

		/// <summary>
		/// Appends 12 hex digits of a new Guid, so "dbq" becomes "dbq_" followed by 12 characters.
		/// </summary>
		private static string UniqueName(string prefix)
		{
			return prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		[Fact]
		public void DBQueryRunsACommandAndAQuery()
		{
			string table = UniqueName("dbq");
			using (DBQuery db = new DBQuery())
			{
				// ExecuteSqlCommand and ExecuteSqlQuery report success as true; the second takes
				// parameters for the INSERT.
				Assert.True(db.ExecuteSqlCommand("CREATE TABLE " + table + " (Name nvarchar(20) NOT NULL, Qty int NOT NULL)"));
				SqlParameter[] parms = { new SqlParameter("@Name", "Widget"), new SqlParameter("@Qty", 7) };
				Assert.True(db.ExecuteSqlQuery("INSERT INTO " + table + " (Name, Qty) VALUES (@Name, @Qty)", parms));

				Assert.True(db.InitDataReader("SELECT Name, Qty FROM " + table));
				Assert.True(db.QueryDataReader.Read());
				Assert.Equal("Widget", db.QueryDataReader.GetString(0));
				Assert.Equal(7, db.QueryDataReader.GetInt32(1));
				// A second Read returning false proves the table holds exactly the one inserted
				// row.
				Assert.False(db.QueryDataReader.Read());
			}
		}

		[Fact]
		public void DBTableCreatesATableFindsItAndAddsAColumn()
		{
			DBTable table = new DBBuildableTable(UniqueName("dbt"),
				new DBKeyField("Id", new DBConstraint("IDENTITY(1,1) NOT NULL")),
				new DBStringField("Name", 50, new DBConstraint("NULL")));
			// The name is new, so the table cannot exist before CreateTable.
			Assert.False(table.TableExists());

			Assert.True(table.CreateTable());
			Assert.True(table.TableExists());
			// FieldSearch looks for a column by name in the existing table, which is how the added
			// Qty column is confirmed below.
			Assert.True(table.FieldSearch("Name"));
			Assert.False(table.FieldSearch("Qty"));

			Assert.True(table.AddColumn(new DBIntField("Qty", new DBConstraint("NULL"))));
			Assert.True(table.FieldSearch("Qty"));
		}

		[Fact]
		public void VSFStatusSavesAndLoadsItsRow()
		{
			// The connector's installer creates garlavex_VSFStatus from its table definitions.
			string definitions = Path.Combine(Path.GetDirectoryName(typeof(RMS12AppConnector).Assembly.Location),
				RMS12AppConnector.RMS12TableLibraryFilename);
			ArrayList tables = null;
			// Builds DBTable objects from the table-library file next to the connector dll.
			// UpdateTable then creates or alters garlavex_VSFStatus to match and reports the
			// change count through updates.
			DBTable.BuildTables(ref tables, TableConfiguration.ReadTableConfiguration(definitions));
			int updates;
			Assert.True(TableBuilder.FindTable(tables, "garlavex_VSFStatus").UpdateTable(out updates));

			RMS12AppConnector connector = new RMS12AppConnector();
			connector.AppConnectorName = RMS12AppConnector.RMS12ConnectorName;
			// VSFStatus is used only while this connector is set in GlobalRegistry; the finally
			// block clears it again.
			GlobalRegistry.AppConnector = connector;
			try
			{
				VSFStatus status = new VSFStatus();
				status.Load();
				string accessKey = UniqueName("key");
				status.ExternalAppVersion = "12.0.42";
				status.AccessKey = accessKey;
				status.UpdateInProgress = true;
				status.Save();
				Assert.True(status.Id > 0);

				VSFStatus read = new VSFStatus();
				Assert.True(read.Load());
				Assert.Equal(status.Id, read.Id);
				Assert.Equal(status.CommonDBVersion, read.CommonDBVersion);
				Assert.Equal("12.0.42", read.ExternalAppVersion);
				Assert.Equal(accessKey, read.AccessKey);
				Assert.True(read.UpdateInProgress);
				// The stored AccessKey column differs from the key, although Load returned the key
				// itself.
				Assert.NotEqual(accessKey, StoreValue("SELECT AccessKey FROM garlavex_VSFStatus"));

				// Leaves the shared status row with no update in progress.
				read.UpdateInProgress = false;
				read.Save();
			}
			finally
			{
				GlobalRegistry.AppConnector = null;
			}
		}

		[Fact]
		public void StoredProcedureFromItsDefinitionIsCalledByNameWithAnOutputParameter()
		{
			StoredProcDefinition definition = new StoredProcDefinition();
			definition.Name = UniqueName("dbp");
			definition.Procedure = "SET @Total = @Qty * 2";
			definition.Parameters = new StoredParmDefinition[] { Parm("Qty", StoredParmDirection.In), Parm("Total", StoredParmDirection.Out) };
			StoredProcConfiguration config = new StoredProcConfiguration();
			config.StoredProcs = new StoredProcDefinition[] { definition };
			ArrayList procs = null;
			DBStoredProc.BuildStoredProcs(ref procs, config);
			// The procedure body doubles @Qty into the output @Total, so calling it with 21 must
			// give 42.
			Assert.True(StoredProcBuilder.CreateStoredProcedures(procs));

			using (DBQuery db = new DBQuery())
			{
				db.InitConnection();
				SqlCommand command = new SqlCommand(definition.Name, db.QuerySqlConnection);
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.AddWithValue("@Qty", 21);
				SqlParameter total = command.Parameters.Add("@Total", SqlDbType.Int);
				total.Direction = ParameterDirection.Output;
				command.ExecuteNonQuery();
				Assert.Equal(42, total.Value);
			}
		}

		[Fact]
		public void BackupDatabaseWritesItsBackupFile()
		{
			string backupFile = null;
			// BackupDatabase reports the written file's path through the ref argument.
			Assert.True(DBHelper.BackupDatabase(ref backupFile));
			Assert.StartsWith(GlobalRegistry.MachineConfig.BackupDatabasesPath, backupFile);
			Assert.True(File.Exists(backupFile));
			Assert.True(new FileInfo(backupFile).Length > 0);
		}

		[Fact]
		public void FailingStatementReachesTheCallerAsSqlException()
		{
			string missing = UniqueName("missing");
			using (DBQuery db = new DBQuery())
			{
				// 208 is SQL Server's invalid object name error. InitDataReader lets the
				// SqlException through unchanged, while ExecuteSqlCommand wraps it in a
				// VSFException as its InnerException.
				SqlException read = Assert.Throws<SqlException>(() => db.InitDataReader("SELECT * FROM " + missing));
				Assert.Equal(208, read.Number);

				VSFException command = Assert.Throws<VSFException>(() => db.ExecuteSqlCommand("DELETE FROM " + missing));
				Assert.Equal(208, Assert.IsType<SqlException>(command.InnerException).Number);
			}
		}

		/// <summary>
		/// Builds an int parameter definition with the given direction, for the procedure
		/// definition above.
		/// </summary>
		private static StoredParmDefinition Parm(string name, StoredParmDirection direction)
		{
			StoredParmDefinition parm = new StoredParmDefinition();
			parm.Name = name;
			parm.FieldType = FieldTypes.Int;
			parm.ParmDirection = direction;
			return parm;
		}

		private static object StoreValue(string sql)
		{
			using (SqlConnection connection = new SqlConnection(GlobalRegistry.MachineConfig.ConnectionString))
			{
				connection.Open();
				return new SqlCommand(sql, connection).ExecuteScalar();
			}
		}
	}
}
