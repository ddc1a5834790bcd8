/*
 * Maps SQL Server column types onto .NET types for subclasses of DBField. Each class reports its
 * SQL type name, its SqlDbType code, its .NET type and its FieldTypes tag, and reads one column,
 * found by the field's Name, from either an open SqlDataReader or a DataRow. For value types, a
 * database NULL comes back as a per-type sentinel: false, 0, MinValue or an empty 10 KB buffer.
 * For date, guid and timestamp columns it comes back as null. Because of this, a stored 0 and a
 * NULL read back the same for the int-like types. DBKeyField and DBTextField inherit their reading
 * code and change only the type tag or the SQL type.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace GARLAVEX.Platform.DB
{
	public class DBBooleanField : DBField
	{
		public DBBooleanField(){}
		public DBBooleanField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Boolean; } }
		public override string DbType					{ get { return "bit"; } }
		public override System.Type DotNetType			{ get { return typeof(bool); } }
		public override int SqlType						{ get { return (int)SqlDbType.Bit; } }
		/// <summary>
		/// Holds a bool as the int 1 or 0 rather than as a bool, so setting true stores 1 and the
		/// getter returns that int. A null passes through unchanged. A non-null value that is not a
		/// bool throws InvalidCastException at the unboxing cast.
		/// </summary>
		public override object FieldStorage
		{
			get						{ return this._fieldStorage; }
			set
			{
				if (value != null)
				{
					this._fieldStorage = ((bool)value ? (object)1 : (object)0 );
				}
				else
				{
					this._fieldStorage = value;
				}
			}
		}
		/// <summary>
		/// Looks up the column ordinal by name on every call; GetOrdinal throws if the reader has
		/// no such column. A NULL column yields false, so NULL and a stored 0 bit both read as
		/// false.
		/// </summary>
		public override object GetValue(SqlDataReader dbRead)
		{ 
			bool result = false;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				result = dbRead.GetBoolean(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			bool result = false;
			if (!row.IsNull(this.Name))
			{
				// An unboxing cast, so the DataRow column must hold bool values; a column holding
				// another type, such as int, throws InvalidCastException.
				result = (bool)row[this.Name];
			}
			return (object)result;
		}
	}

	
	public class DBDateField : DBField
	{
		public DBDateField(){}
		public DBDateField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Date; } }
		public override string DbType					{ get { return "datetime"; } }
		public override System.Type DotNetType			{ get { return typeof(DateTime); } }
		public override int SqlType						{ get { return (int) SqlDbType.DateTime; } }

		/// <summary>
		/// Date fields report that their values need quotes; DBGuidField does the same, and
		/// DBTimeField reports false.
		/// </summary>
		public override bool QuotesNeeded() { return true; }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				return dbRead.GetDateTime(ordinal);
			}
			// Unlike the numeric fields, a NULL date returns null rather than a sentinel, so
			// callers must check for null before unboxing to DateTime.
			return null;
		}
		public override object GetValue(DataRow row)
		{
			if (!row.IsNull(this.Name))
			{
				return (DateTime)row[this.Name];
			}
			return null;
		}
	}

	
	public class DBDoubleField : DBField
	{
		/// <summary>
		/// Sentinel that both GetValue overloads return for a NULL column; a stored value of
		/// Double.MinValue reads back identically.
		/// </summary>
		public const double NullDouble	= Double.MinValue;
		public override FieldTypes FieldType			{ get { return FieldTypes.Double; } }
		public override string DbType					{ get { return "float"; } }
		public override System.Type DotNetType			{ get { return typeof(double); } }
		public override int SqlType						{ get { return (int) SqlDbType.Float; } }

		public DBDoubleField(){}
		public DBDoubleField( string name, DBConstraint constraint) : base(name,constraint){}

		public override object GetValue(SqlDataReader dbRead)
		{ 
			double result	= DBDoubleField.NullDouble;
			int ordinal		= dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				result = dbRead.GetDouble(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			double result	= DBDoubleField.NullDouble;
			if (!row.IsNull(this.Name))
			{
				result = (double)row[this.Name];
			}
			return result;
		}
	}

	
	public class DBFloatField : DBField
	{
		/// <summary>
		/// Sentinel for a NULL real column, float.MinValue; as with NullDouble, a stored MinValue
		/// cannot be told apart from NULL.
		/// </summary>
		public const float NullFloat	= float.MinValue;
		public override FieldTypes FieldType			{ get { return FieldTypes.Float; } }
		public override string DbType					{ get { return "real"; } }
		public override System.Type DotNetType			{ get { return typeof(float); } }
		public override int SqlType						{ get { return (int) SqlDbType.Real; } }

		public DBFloatField(){}
		public DBFloatField( string name, DBConstraint constraint) : base(name,constraint){}

		public override object GetValue(SqlDataReader dbRead)
		{ 
			float result = DBFloatField.NullFloat;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				result = dbRead.GetFloat(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			float result	= DBFloatField.NullFloat;
			if (!row.IsNull(this.Name))
			{
				result = (float)row[this.Name];
			}
			return result;
		}
	}

	
	public class DBGuidField : DBField
	{
		public DBGuidField(){}
		public DBGuidField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Guid; } }
		public override string DbType					{ get { return "uniqueidentifier"; } }
		public override System.Type DotNetType			{ get { return typeof(Guid); } }
		public override int SqlType						{ get { return (int) SqlDbType.UniqueIdentifier; } }

		public override bool QuotesNeeded() { return true; }

		/// <summary>
		/// Guid and timestamp fields are the two types in this file that report true here.
		/// </summary>
		public override bool IsConstant() { return true; }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// GetValue returns the provider's boxed value, which for a uniqueidentifier column
				// is a Guid; a NULL column returns null.
				return dbRead.GetValue(ordinal);
			}
			return null;
		}
		public override object GetValue(DataRow row)
		{
			if (!row.IsNull(this.Name))
			{
				return (object)row[this.Name];
			}
			return null;
		}
	}

	
	public class DBImageField : DBField
	{
		/// <summary>
		/// 10 * 1024 = 10240 bytes; used only as the length of the zero-filled array returned when
		/// the column is NULL.
		/// </summary>
		public const int BufferSize = 10*1024;

		public override FieldTypes FieldType			{ get { return FieldTypes.Image; } }
		public override string DbType					{ get { return "image"; } }
		public override System.Type DotNetType			{ get { return typeof(byte[]); } }
		public override int SqlType						{ get { return (int) SqlDbType.Image; } }

		public DBImageField(){}
		public DBImageField( string name, DBConstraint constraint) : base(name,constraint){}

		public override object GetValue(SqlDataReader dbRead)
		{ 
			// Allocated on every call, then replaced by the stored array when the column is not
			// NULL. A NULL image therefore reads as 10240 zero bytes, not as null or an empty
			// array.
			byte[] result = new byte[DBImageField.BufferSize];

			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// The stored value at its own length, as the DataRow path gives it.
				result = (byte[])dbRead.GetValue(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			// Same NULL rule as the reader overload: the caller gets a 10240-byte zeroed array. A
			// non-NULL cell is returned as the array the DataRow holds.
			byte[] result = new byte[DBImageField.BufferSize];
			if (!row.IsNull(this.Name))
			{
				result = (byte[])row[this.Name];
			}
			return result;
		}
	}

	
	public class DBIntField : DBField
	{
		/// <summary>
		/// Returned for a NULL int column, so NULL and a stored 0 read the same. DBKeyField
		/// inherits this behaviour.
		/// </summary>
		public const int NullInt = 0;

		public DBIntField(){}
		public DBIntField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Int; } }
		public override string DbType					{ get { return "int"; } }
		public override System.Type DotNetType			{ get { return typeof(int); } }
		public override int SqlType						{ get { return (int) SqlDbType.Int; } }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			// GetInt32 requires the column to be an int at the provider level; a bigint or
			// smallint column throws InvalidCastException rather than converting.
			int result = DBIntField.NullInt;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				result = dbRead.GetInt32(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			int result	= DBIntField.NullInt;
			if (!row.IsNull(this.Name))
			{
				result = (int)row[this.Name];
			}
			return result;
		}
	}

	
	/// <summary>
	/// Reads and writes exactly as an int column; only IsKey and the FieldTypes tag differ, which
	/// lets code separate key columns from ordinary int columns.
	/// </summary>
	public class DBKeyField : DBIntField
	{
		public override bool IsKey()			{ return true; }

		public override FieldTypes FieldType	{ get { return FieldTypes.Key; } }

		public DBKeyField( ) { }
		public DBKeyField( string name, DBConstraint constraint ) : base( name, constraint ) { }
	}

	
	public class DBLongField : DBField
	{
		/// <summary>
		/// Sentinel for a NULL bigint column; 0 is indistinguishable from a stored zero.
		/// </summary>
		public const long NullBigInt = 0;

		public DBLongField(){}
		public DBLongField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Long; } }
		public override string DbType					{ get { return "bigint"; } }
		public override System.Type DotNetType			{ get { return typeof(long); } }
		public override int SqlType						{ get { return (int) SqlDbType.BigInt; } }
		public override object GetValue(SqlDataReader dbRead)
		{ 
			long result = DBLongField.NullBigInt;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				result = dbRead.GetInt64(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			long result	= DBLongField.NullBigInt;
			if (!row.IsNull(this.Name))
			{
				// The DataRow column must hold long values; an int-typed column throws at this
				// unboxing cast.
				result = (long)row[this.Name];
			}
			return result;
		}
	}

	
	public class DBMoneyField : DBField
	{
		/// <summary>
		/// Both GetValue overloads build new decimal(0) for a NULL money column, which equals this
		/// constant.
		/// </summary>
		public const decimal NullMoney = 0;

		public override FieldTypes FieldType			{ get { return FieldTypes.Money; } }
		public override string DbType					{ get { return "money"; } }
		public override System.Type DotNetType			{ get { return typeof(decimal); } }
		public override int SqlType						{ get { return (int) SqlDbType.Money; } }

		public DBMoneyField(){}
		public DBMoneyField( string name, DBConstraint constraint) : base(name,constraint){}

		public override object GetValue(SqlDataReader dbRead)
		{ 
			decimal result = new decimal(0);
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// GetDecimal returns the money column's value as a decimal, so no further
				// conversion is needed before boxing.
				result = dbRead.GetDecimal(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			decimal	result = new decimal(0);
			if (!row.IsNull(this.Name))
			{
				result = (decimal)row[this.Name];
			}
			return result;
		}
	}

	
	public class DBSmallIntField : DBField
	{
		public const short NullSmallInt	=	0;

		public DBSmallIntField(){}
		public DBSmallIntField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Short; } }
		public override string DbType					{ get { return "smallint"; } }
		public override System.Type DotNetType			{ get { return typeof(short); } }
		public override int SqlType						{ get { return (int) SqlDbType.SmallInt; } }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			short result = DBSmallIntField.NullSmallInt;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// Reads through SqlInt16 and takes its Value. Value would throw
				// SqlNullValueException on a NULL, so the IsDBNull check above must stay ahead of
				// this line.
				result = dbRead.GetSqlInt16(ordinal).Value;
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			short result = DBSmallIntField.NullSmallInt;
			if (!row.IsNull(this.Name))
			{
				// The DataRow column must hold short values; an int column, even with a small
				// number such as 5, throws InvalidCastException here.
				result = (short)row[this.Name];
			}
			return result;
		}
	}

	
	/// <summary>
	/// Uses DBStringField's constructors and inherited reading. It changes only the tag and the SQL
	/// type, to ntext and SqlDbType.NText.
	/// </summary>
	public class DBTextField : DBStringField
	{
		public DBTextField(){}
		public DBTextField( string name, DBConstraint constraint) : base(name,constraint){}
		public DBTextField( string name, int len, DBConstraint constraint) : base(name,len,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Text; } }
		public override string DbType					{ get { return "ntext"; } }
		public override System.Type DotNetType			{ get { return typeof(System.String); } }
		public override int SqlType						{ get { return (int) SqlDbType.NText; } }
	}

	
	public class DBTimeField : DBField
	{
		public DBTimeField(){}
		public DBTimeField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Time; } }
		/// <summary>
		/// The SQL type is timestamp, which SQL Server stores as binary, so the .NET type is byte[]
		/// rather than a date or time.
		/// </summary>
		public override string DbType					{ get { return "timestamp"; } }
		public override System.Type DotNetType			{ get { return typeof(byte[]); } }
		public override int SqlType						{ get { return (int) SqlDbType.Timestamp; } }

		/// <summary>
		/// Timestamp values are binary, so this field reports that they are not quoted.
		/// </summary>
		public override bool QuotesNeeded() { return false; }

		public override bool IsConstant() { return true; }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// Returns the provider's boxed value, a byte array for a timestamp column, or null
				// when the column is NULL.
				return dbRead.GetValue(ordinal);
			}
			return null;
		}
		public override object GetValue(DataRow row)
		{
			if (!row.IsNull(this.Name))
			{
				return (object)row[this.Name];
			}
			return null;
		}
	}

	
	public class DBTinyIntField : DBField
	{
		/// <summary>
		/// Sentinel for a NULL tinyint column; a stored 0 reads the same.
		/// </summary>
		public const byte NullTinyInt = 0;

		public DBTinyIntField(){}
		public DBTinyIntField( string name, DBConstraint constraint) : base(name,constraint){}

		public override FieldTypes FieldType			{ get { return FieldTypes.Byte; } }
		public override string DbType					{ get { return "tinyint"; } }
		public override System.Type DotNetType			{ get { return typeof(byte); } }
		public override int SqlType						{ get { return (int) SqlDbType.TinyInt; } }

		public override object GetValue(SqlDataReader dbRead)
		{ 
			byte result = DBTinyIntField.NullTinyInt;
			int ordinal = dbRead.GetOrdinal(this.Name);
			if (!dbRead.IsDBNull(ordinal))
			{
				// GetByte expects a tinyint column; a column of another integer type throws rather
				// than narrowing.
				result = dbRead.GetByte(ordinal);
			}
			return result;
		}
		public override object GetValue(DataRow row)
		{
			byte result	= DBTinyIntField.NullTinyInt;
			if (!row.IsNull(this.Name))
			{
				// An unboxing cast, so the DataRow column must hold byte values; an int column
				// throws even when its value fits in a byte.
				result = (byte)row[this.Name];
			}
			return result;
		}
	}
}
