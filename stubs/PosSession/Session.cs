// Stand-in for the point of sale's COM session library (outside code), for this project's build and runs.
using System;
using System.Collections;
using System.Data.SqlClient;
using ADODB;

namespace EVTRMSWrapper
{
	public enum StatusCategoryEnum
	{
		StatusSuccess,
		StatusError
	}

	public enum StatusCodeEnum
	{
		StatusCodeSuccess,
		StatusCodeNotFound
	}

	public enum applicationModeEnum
	{
		applicationModeRMS
	}

	public enum recallEnum
	{
		recallWorkorderCode
	}

	public class SessionType
	{
	}

	public class Status
	{
		public StatusCategoryEnum Category;
		public StatusCodeEnum Code;
	}

	public class ConnectionInfoClass
	{
		public applicationModeEnum ApplicationMode;
		public string ConnectTimeout;
		public string DataSource;
		public string InitialCatalog;
		public string Password;
		public string UserID;
		public int RegisterNumber;
		public string Provider;
	}

	/// <summary>
	/// Holds the store database connection; recordsets are read through System.Data.SqlClient.
	/// </summary>
	public class Database
	{
		internal string ConnectionString;

		public void OpenConnection(ConnectionInfoClass info, ref bool connectionExists)
		{
			connectionExists = ConnectionString != null;
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = info.DataSource;
			builder.InitialCatalog = info.InitialCatalog;
			builder.ConnectTimeout = Int32.Parse(info.ConnectTimeout);
			if (String.IsNullOrEmpty(info.UserID))
				builder.IntegratedSecurity = true;
			else {
				builder.UserID = info.UserID;
				builder.Password = info.Password;
			}
			ConnectionString = builder.ConnectionString;
		}

		public object OpenRecordset(string sql, bool readOnly)
		{
			Recordset rs = new Recordset();
			rs.Open(sql, ConnectionString);
			return rs;
		}
	}

	/// <summary>
	/// One register's session. RecallTransaction loads a work order from the store database: its
	/// total due and the store's tenders. The store database keeps no order lines, so Entries
	/// stays empty.
	/// </summary>
	public class SessionClassClass
	{
		private Database _database = new Database();
		private Status _status = new Status();
		private Transaction _transaction;
		private int _registerNumber;

		public Database Database
		{
			get { return _database; }
		}

		public Status Status
		{
			get { return _status; }
		}

		public object Transaction
		{
			get { return _transaction; }
		}

		public StatusCategoryEnum Build(int registerNumber, ref SessionType sessionType)
		{
			_registerNumber = registerNumber;
			return SetStatus(StatusCategoryEnum.StatusSuccess, StatusCodeEnum.StatusCodeSuccess);
		}

		public StatusCategoryEnum RecallTransaction(recallEnum recallType, ref int id)
		{
			_transaction = null;
			using (SqlConnection conn = new SqlConnection(_database.ConnectionString)) {
				conn.Open();
				SqlCommand cmd = new SqlCommand("SELECT Total FROM [Order] WHERE ID = @ID", conn);
				cmd.Parameters.AddWithValue("@ID", id);
				object total = cmd.ExecuteScalar();
				if (total == null)
					return SetStatus(StatusCategoryEnum.StatusError, StatusCodeEnum.StatusCodeNotFound);
				Transaction trans = new Transaction(_database, id, Convert.ToDecimal(total));
				cmd = new SqlCommand("SELECT Description FROM Tender", conn);
				using (SqlDataReader reader = cmd.ExecuteReader()) {
					while (reader.Read())
						trans.Tenders.Add(new Tender(reader.IsDBNull(0) ? "" : reader.GetString(0)));
				}
				_transaction = trans;
			}
			return SetStatus(StatusCategoryEnum.StatusSuccess, StatusCodeEnum.StatusCodeSuccess);
		}

		private StatusCategoryEnum SetStatus(StatusCategoryEnum category, StatusCodeEnum code)
		{
			_status.Category = category;
			_status.Code = code;
			return category;
		}
	}

	/// <summary>
	/// A recalled work order. Post closes the order in the store database; it writes no sale rows.
	/// </summary>
	public class Transaction
	{
		private Database _database;
		private int _orderId;
		private decimal _totalDue;

		public ArrayList Entries = new ArrayList();
		public ArrayList Tenders = new ArrayList();

		internal Transaction(Database database, int orderId, decimal totalDue)
		{
			_database = database;
			_orderId = orderId;
			_totalDue = totalDue;
		}

		public decimal get_TotalDue()
		{
			return _totalDue;
		}

		public StatusCategoryEnum Post(ref int referenceNumber, ref object options, ref bool printReceipt)
		{
			using (SqlConnection conn = new SqlConnection(_database.ConnectionString)) {
				conn.Open();
				SqlCommand cmd = new SqlCommand("UPDATE [Order] SET Closed = 1 WHERE ID = @ID", conn);
				cmd.Parameters.AddWithValue("@ID", _orderId);
				cmd.ExecuteNonQuery();
			}
			return StatusCategoryEnum.StatusSuccess;
		}
	}

	public class TransactionEntry
	{
		public double QuantityOnOrder;
		public double QuantityPurchased;

		public StatusCategoryEnum SetQuantityOnOrder(double quantity)
		{
			QuantityOnOrder = quantity;
			return StatusCategoryEnum.StatusSuccess;
		}

		public StatusCategoryEnum SetQuantityPurchased(double quantity)
		{
			QuantityPurchased = quantity;
			return StatusCategoryEnum.StatusSuccess;
		}
	}

	public class TenderDescriptor
	{
		public string Description;
	}

	public class Tender
	{
		public TenderDescriptor Descriptor = new TenderDescriptor();
		public decimal AmountIn;

		internal Tender(string description)
		{
			Descriptor.Description = description;
		}
	}
}
