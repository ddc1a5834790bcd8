// Stand-in for ADO's Recordset, for this project's build and runs.
using System.Data;
using System.Data.SqlClient;

namespace ADODB
{
	/// <summary>
	/// A read-only, disconnected recordset: Open reads every row of the query through
	/// System.Data.SqlClient, then the cursor walks them.
	/// </summary>
	public class Recordset
	{
		private DataTable _table;
		private int _position;

		public void Open(string source, string connectionString)
		{
			_table = new DataTable();
			using (SqlDataAdapter adapter = new SqlDataAdapter(source, connectionString))
				adapter.Fill(_table);
			_position = 0;
		}

		public bool EOF
		{
			get { return _position >= _table.Rows.Count; }
		}

		public Fields Fields
		{
			get { return new Fields(_table.Rows[_position]); }
		}

		public void MoveNext()
		{
			_position++;
		}

		public void Close()
		{
			_table = null;
		}
	}

	public class Fields
	{
		private DataRow _row;

		internal Fields(DataRow row)
		{
			_row = row;
		}

		public Field this[string name]
		{
			get { return new Field(_row[name]); }
		}
	}

	public class Field
	{
		private object _value;

		internal Field(object value)
		{
			_value = value;
		}

		public object Value
		{
			get { return _value; }
		}
	}
}
