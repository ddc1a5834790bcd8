using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;

namespace GARLAVEX.Platform.DB
{
	/// <summary>
	/// Abstract class for broader function support when loading
	/// data from databases.
	/// </summary>
	public abstract class LoadDataHandler
	{
		/// <summary>
		/// Returns the value of one field from the source the handler wraps.
		/// </summary>
		public abstract object LoadDataFieldCallback(DBField dbField);
	}

	/// <summary>
	/// Extension for loading data when a Field is exposed as a SqlReader
	/// </summary>
	public class LoadDataReaderHandler : LoadDataHandler
	{
		private System.Data.SqlClient.SqlDataReader _sqlReader = null;

		public LoadDataReaderHandler(System.Data.SqlClient.SqlDataReader sqlReader)
		{
			this._sqlReader = sqlReader;
		}

		// Callback operation for loading a DBField's data
		public override object LoadDataFieldCallback(DBField dbField)
		{
			object value = null;

			// Returns null when the field or the reader is missing, instead of throwing.
			if (dbField != null && this._sqlReader != null)
			{
				value = dbField.GetValue(this._sqlReader);
			}

			return value;
		}
	}


	/// <summary>
	/// Extension for loading data when a Field is exposed as a DataRow
	/// (Peer to ADO.NET DataSets)
	/// </summary>
	public class LoadDataRowHandler : LoadDataHandler
	{
		private DataRow _dataRow = null;

		public LoadDataRowHandler(DataRow dataRow)
		{
			this._dataRow = dataRow;
		}

		// Callback operation for loading a DBField's data						
		public override object LoadDataFieldCallback(DBField dbField)
		{
			object value = null;

			// Returns null when the field or the row is missing, instead of throwing.
			if (dbField != null && this._dataRow != null)
			{
				value = dbField.GetValue(this._dataRow);
			}

			return value;
		}
	}
}
