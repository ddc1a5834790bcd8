// SQL Server stand-in for this project (a plain stand-in over SQLite, not the real server):
// the TDS side - packets, PRELOGIN/LOGIN7, requests (SQL batch, RPC, transaction manager) and the
// tokens sent back (COLMETADATA, ROW, DONE, ERROR, ENVCHANGE, RETURNVALUE, ...).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A SQL Server type as the client sees it in metadata and values.</summary>
public sealed class SqlType
{
    public string Name;      // lower-case SQL Server name: int, money, nvarchar, ...
    public int Size;         // chars (nvarchar) or bytes (varbinary); -1 = max; precision for decimal
    public int Scale;

    public SqlType(string name, int size = 0, int scale = 0) { Name = name; Size = size; Scale = scale; }

    public static readonly SqlType Int = new("int"), BigInt = new("bigint"), Bit = new("bit"), Money = new("money"),
        Float = new("float"), DateTime = new("datetime"), NVarChar = new("nvarchar", 4000), Guid = new("uniqueidentifier"),
        VarBinary = new("varbinary", -1), Identity = new("numeric", 38, 0);

    /// <summary>Parses a declaration such as "nvarchar(50)", "decimal(18, 2)", "[int]", "varchar(max)".</summary>
    public static SqlType Parse(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl)) return null;
        string s = decl.Replace("[", "").Replace("]", "").Trim().ToLowerInvariant();
        int p = s.IndexOf('(');
        string name = (p < 0 ? s : s[..p]).Trim();
        int size = 0, scale = 0;
        if (p >= 0)
        {
            var args = s[(p + 1)..].TrimEnd(')', ' ').Split(',');
            size = args[0].Trim() == "max" ? -1 : int.TryParse(args[0].Trim(), out var n) ? n : 0;
            if (args.Length > 1) int.TryParse(args[1].Trim(), out scale);
        }
        switch (name)
        {
            case "integer": name = "int"; break;
            case "rowversion": name = "timestamp"; break;
            case "numeric": case "dec": name = "decimal"; break;
            case "double precision": name = "float"; break;
            case "sysname": name = "nvarchar"; size = 128; break;
        }
        if (name == "decimal" && p < 0) { size = 18; scale = 0; }
        if ((name is "nvarchar" or "varchar" or "nchar" or "char" or "varbinary" or "binary") && p < 0) size = 1;
        if (name is "text" or "ntext" or "xml" or "image") size = -1;
        return new SqlType(name, size, scale);
    }

    public bool IsString => Name is "nvarchar" or "varchar" or "nchar" or "char" or "text" or "ntext" or "xml" or "sysname";
    public bool IsInteger => Name is "int" or "bigint" or "smallint" or "tinyint";
    public bool IsBinary => Name is "varbinary" or "binary" or "image" or "timestamp";
    public override string ToString() => Size != 0 && (IsString || IsBinary || Name == "decimal")
        ? $"{Name}({(Size < 0 ? "max" : Size.ToString())}{(Name == "decimal" ? "," + Scale : "")})" : Name;

    /// <summary>SQLite column affinity used to store values of this type.</summary>
    public string Affinity => IsInteger || Name == "bit" ? "INTEGER" : Name is "money" or "smallmoney" or "decimal" ? "NUMERIC"
        : Name is "float" or "real" ? "REAL" : IsBinary ? "BLOB" : "TEXT";

    /// <summary>Precedence used when two operand types meet in an expression.</summary>
    public int Rank => Name switch
    {
        "datetime" or "smalldatetime" => 10, "float" => 9, "real" => 8, "decimal" => 7, "money" or "smallmoney" => 6,
        "bigint" => 5, "int" => 4, "smallint" => 3, "tinyint" => 2, "bit" => 1, _ => 0
    };

    // ---- conversion of stored values to the CLR value sent for this type (throws when it cannot) ----
    public object Coerce(object v)
    {
        if (v == null || v is DBNull) return null;
        var ci = System.Globalization.CultureInfo.InvariantCulture;
        switch (Name)
        {
            case "int": return checked((int)ToLong(v));
            case "bigint": return ToLong(v);
            case "smallint": return checked((short)ToLong(v));
            case "tinyint": return checked((byte)ToLong(v));
            case "bit":
                if (v is string bs)
                {
                    if (bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                    if (bs == "0" || bs.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                    throw new FormatException("bad bit " + bs);
                }
                return Convert.ToDouble(v, ci) != 0;
            case "money": case "smallmoney": case "decimal":
                decimal d = v is string ds ? decimal.Parse(ds, System.Globalization.NumberStyles.Float, ci) : Convert.ToDecimal(v, ci);
                return Math.Round(d, Name == "decimal" ? Scale : 4);
            case "float": return v is string fs ? double.Parse(fs, ci) : Convert.ToDouble(v, ci);
            case "real": return (float)(v is string rs ? double.Parse(rs, ci) : Convert.ToDouble(v, ci));
            case "datetime": case "smalldatetime": case "date":
                if (v is string t) return Functions.ParseDate(t) ?? throw new FormatException("bad date " + t);
                return new System.DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, ci));
            case "uniqueidentifier":
                return v is byte[] gb ? new Guid(gb) : System.Guid.Parse(v.ToString());
            case "varbinary": case "binary": case "image": case "timestamp":
                return v is byte[] b ? b : throw new FormatException();
            default:
                return v switch
                {
                    string s => s,
                    double x => x.ToString("R", ci),
                    byte[] bb => Encoding.UTF8.GetString(bb),
                    _ => Convert.ToString(v, ci)
                };
        }
    }

    static long ToLong(object v) => v switch
    {
        long l => l, int i => i, bool b => b ? 1 : 0,
        double d => d == Math.Floor(d) ? checked((long)d) : (long)d,
        string s => long.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture),
        _ => Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture)
    };

    /// <summary>A value as bound to SQLite (long, double, string, byte[] or null).</summary>
    public static object ToSqlite(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        byte or short or int or long or sbyte or ushort or uint => Convert.ToInt64(v),
        decimal m => (double)m,
        float f => (double)f,
        System.DateTime dt => Functions.FormatDate(dt),
        Guid g => g.ToString().ToUpperInvariant(),
        _ => v
    };
}

/// <summary>A result column as described in COLMETADATA.</summary>
public sealed record Col(string Name, SqlType Type, bool Nullable = true, bool Identity = false, string Table = "");

/// <summary>Builds the token stream of one response and sends it as TDS packets.</summary>
public sealed class TdsWriter
{
    readonly Stream _net;
    readonly MemoryStream _ms = new();
    public int PacketSize = 4096;
    public TdsWriter(Stream net) { _net = net; }

    public void U8(int v) => _ms.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(uint v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
    public void I32(int v) => U32((uint)v);
    public void I64(long v) { U32((uint)v); U32((uint)(v >> 32)); }
    public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
    public void BVarChar(string s) { s ??= ""; U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    public void Flush(byte type = 0x04)
    {
        var data = _ms.ToArray(); _ms.SetLength(0);
        int max = PacketSize - 8, off = 0; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            // The SPID bytes of every packet header are always 0 here, while SQL Server puts the
            // session's SPID in them.
            var hdr = new byte[] { type, (byte)(off + n >= data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 };
            _net.Write(hdr, 0, 8); _net.Write(data, off, n); off += n;
        } while (off < data.Length);
        _net.Flush();
    }

    // ---------------------------------------------------------------- tokens
    public void Done(int token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); I64(rows); }

    public void Message(bool error, int number, int state, int cls, string msg, string proc = "", int line = 1)
    {
        msg ??= ""; proc ??= ""; const string server = "SQLSTANDIN";
        U8(error ? 0xAA : 0xAB);
        U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + proc.Length * 2 + 4);
        I32(number); U8(state); U8(cls); UsVarChar(msg); BVarChar(server); BVarChar(proc); I32(line);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        U8(0xE3); U16(1 + 1 + (newValue?.Length ?? 0) * 2 + 1 + (oldValue?.Length ?? 0) * 2);
        U8(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
    {
        newValue ??= Array.Empty<byte>(); oldValue ??= Array.Empty<byte>();
        U8(0xE3); U16(1 + 1 + newValue.Length + 1 + oldValue.Length);
        U8(type); U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
    }

    public void LoginAck(uint tdsVersion)
    {
        const string prog = "Microsoft SQL Server";
        U8(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4); U8(1);
        U8((int)(tdsVersion >> 24)); U8((int)(tdsVersion >> 16)); U8((int)(tdsVersion >> 8)); U8((int)tdsVersion);
        BVarChar(prog); U8(11); U8(0); U8(0x08); U8(0x34); // 11.0.2100
    }

    public void ColMetadata(IList<Col> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            bool ts = c.Type.Name == "timestamp";
            U32(ts ? 80u : 0u);
            U16((c.Nullable ? 0x01 : 0) | (c.Identity ? 0x10 : 0) | (ts ? 0x20 : 0x08)); // nullable, identity, computed / updateable unknown
            TypeInfo(c.Type, !c.Nullable);
            if (IsLong(c.Type)) { U8(1); UsVarChar(c.Table ?? ""); }                         // table name of text/ntext/image columns
            BVarChar(c.Name);
        }
    }

    public void Row(IList<Col> cols, object[] values)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, values[i], !cols[i].Nullable);
    }

    public void ReturnStatus(int v) { U8(0x79); I32(v); }

    public void ReturnValue(int ordinal, string name, SqlType t, object v)
    {
        if (IsLong(t)) t = new SqlType(t.Name == "image" ? "varbinary" : "nvarchar", -1);
        U8(0xAC); U16(ordinal); BVarChar(name); U8(0x01); U32(0); U16(0x0009); TypeInfo(t); Value(t, t.Coerce(SqlType.ToSqlite(v)));
    }

    static bool IsLong(SqlType t) => t.Name is "ntext" or "text" or "image" or "xml";
    static bool IsMax(SqlType t) => t.Size < 0 || (t.IsString && t.Size > 4000) || (t.IsBinary && t.Size > 8000);

    /// <summary>Fixed-length token used for NOT NULL columns (the client then reads values without a length byte).</summary>
    static int FixedToken(SqlType t) => t.Name switch
    {
        "int" => 0x38, "bigint" => 0x7F, "smallint" => 0x34, "tinyint" => 0x30, "bit" => 0x32, "money" => 0x3C, "smallmoney" => 0x7A,
        "float" => 0x3E, "real" => 0x3B, "datetime" or "smalldatetime" or "date" => 0x3D, _ => 0
    };

    public void TypeInfo(SqlType t, bool notNull = false)
    {
        if (notNull && FixedToken(t) != 0) { U8(FixedToken(t)); return; }
        switch (t.Name)
        {
            case "int": U8(0x26); U8(4); break;
            case "bigint": U8(0x26); U8(8); break;
            case "smallint": U8(0x26); U8(2); break;
            case "tinyint": U8(0x26); U8(1); break;
            case "bit": U8(0x68); U8(1); break;
            case "money": U8(0x6E); U8(8); break;
            case "smallmoney": U8(0x6E); U8(4); break;
            // Decimal metadata always declares precision 38 with the type's scale, whatever Size
            // holds; SQL Server sends the column's declared precision.
            case "decimal": U8(0x6A); U8(17); U8(38); U8(t.Scale); break;
            case "float": U8(0x6D); U8(8); break;
            case "real": U8(0x6D); U8(4); break;
            // date and smalldatetime go out as 8-byte DATETIMN here. SQL Server sends
            // smalldatetime with length 4 and, from TDS 7.3 on, date as DATEN (0x28).
            case "datetime": case "smalldatetime": case "date": U8(0x6F); U8(8); break;
            case "uniqueidentifier": U8(0x24); U8(16); break;
            case "timestamp": U8(0xAD); U16(8); break;
            // text and xml also use the NTEXT token here, so clients read them as UTF-16 ntext.
            // SQL Server sends text as TEXT (0x23) with single-byte data and xml as its own XML
            // type (0xF1).
            case "ntext": case "text": case "xml": U8(0x63); U32(0x7FFFFFFE); Bytes(Collation); break;
            case "image": U8(0x22); U32(0x7FFFFFFF); break;
            // binary uses the BIGVARBINARY token here, where SQL Server sends BIGBINARY (0xAD).
            case "varbinary": case "binary": U8(0xA5); U16(IsMax(t) ? 0xFFFF : Math.Max(1, t.Size)); break;
            // varchar, char and nchar fall through to NVARCHAR (0xE7) with UTF-16 data here. SQL
            // Server describes them as BIGVARCHR, BIGCHAR and NCHAR.
            default: U8(0xE7); U16(IsMax(t) ? 0xFFFF : Math.Max(1, t.Size) * 2); Bytes(Collation); break;
        }
    }

    public void Value(SqlType t, object v, bool notNull = false)
    {
        if (notNull && FixedToken(t) != 0)
        {
            // same bytes as the nullable form, minus the leading length byte
            var saved = _ms.Position; Value(t, v ?? throw new InvalidOperationException("NULL in a NOT NULL column"));
            var buf = _ms.ToArray(); int len = buf[saved];
            _ms.SetLength(saved); _ms.Write(buf, (int)saved + 1, len); return;
        }
        switch (t.Name)
        {
            case "int": if (v == null) U8(0); else { U8(4); I32((int)v); } break;
            case "bigint": if (v == null) U8(0); else { U8(8); I64((long)v); } break;
            case "smallint": if (v == null) U8(0); else { U8(2); U16((short)v); } break;
            case "tinyint": if (v == null) U8(0); else { U8(1); U8((byte)v); } break;
            case "bit": if (v == null) U8(0); else { U8(1); U8((bool)v ? 1 : 0); } break;
            case "money":
                if (v == null) U8(0); else { long m = (long)decimal.Round((decimal)v * 10000m); U8(8); I32((int)(m >> 32)); U32((uint)m); }
                break;
            case "smallmoney": if (v == null) U8(0); else { U8(4); I32((int)((decimal)v * 10000m)); } break;
            case "decimal":
                if (v == null) { U8(0); break; }
                {
                    var d = decimal.Round((decimal)v, t.Scale);
                    var mag = System.Numerics.BigInteger.Abs(new System.Numerics.BigInteger(d * Pow10(t.Scale)));
                    var b = mag.ToByteArray(); var buf = new byte[16]; Array.Copy(b, buf, Math.Min(16, b.Length));
                    U8(17); U8(d < 0 ? 0 : 1); Bytes(buf);
                }
                break;
            case "float": if (v == null) U8(0); else { U8(8); I64(BitConverter.DoubleToInt64Bits((double)v)); } break;
            case "real": if (v == null) U8(0); else { U8(4); I32(BitConverter.SingleToInt32Bits((float)v)); } break;
            case "datetime": case "smalldatetime": case "date":
                if (v == null) { U8(0); break; }
                {
                    var dt = (System.DateTime)v; var bas = new System.DateTime(1900, 1, 1);
                    U8(8); I32((dt.Date - bas).Days); U32((uint)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                }
                break;
            case "uniqueidentifier": if (v == null) U8(0); else { U8(16); Bytes(((Guid)v).ToByteArray()); } break;
            case "timestamp": if (v == null) U16(0xFFFF); else { var b = (byte[])v; var b8 = new byte[8]; Array.Copy(b, b8, Math.Min(8, b.Length)); U16(8); Bytes(b8); } break;
            case "ntext": case "text": case "xml": case "image":
                if (v == null) { U8(0); break; }
                {
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    U8(16); Bytes(new byte[16]); Bytes(new byte[8]); I32(b.Length); Bytes(b);   // text pointer, timestamp, data
                }
                break;
            case "varbinary": case "binary": VarBytes(IsMax(t), (byte[])v); break;
            default: VarBytes(IsMax(t), v == null ? null : Encoding.Unicode.GetBytes((string)v)); break;
        }
    }

    static decimal Pow10(int n) { decimal r = 1; for (int i = 0; i < n; i++) r *= 10; return r; }

    void VarBytes(bool plp, byte[] b)
    {
        if (!plp) { if (b == null) U16(0xFFFF); else { U16(b.Length); Bytes(b); } return; }
        if (b == null) { I64(-1); return; }
        I64(b.Length);
        if (b.Length > 0) { U32((uint)b.Length); Bytes(b); }
        U32(0);
    }
}

/// <summary>Reads request payloads.</summary>
public sealed class TdsReader
{
    readonly byte[] _b; public int Pos;
    public TdsReader(byte[] b, int pos = 0) { _b = b; Pos = pos; }
    public bool More => Pos < _b.Length;
    public int Peek => _b[Pos];
    public int U8() => _b[Pos++];
    public int U16() { int v = _b[Pos] | _b[Pos + 1] << 8; Pos += 2; return v; }
    public uint U32() { uint v = BitConverter.ToUInt32(_b, Pos); Pos += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(_b, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(_b, Pos, r, 0, n); Pos += n; return r; }
    public string Unicode(int chars) { var s = Encoding.Unicode.GetString(_b, Pos, chars * 2); Pos += chars * 2; return s; }
    public string BVarChar() => Unicode(U8());
    public void SkipAllHeaders() { int n = (int)U32(); Pos += n - 4; }

    /// <summary>Reads a TYPE_INFO and the value that follows it (RPC parameters).</summary>
    public (SqlType type, object value) TypedValue()
    {
        int tok = U8();
        switch (tok)
        {
            case 0x1F: return (SqlType.Int, null);
            case 0x30: return (new SqlType("tinyint"), (byte)U8());
            case 0x32: return (SqlType.Bit, U8() != 0);
            case 0x34: return (new SqlType("smallint"), (short)U16());
            case 0x38: return (SqlType.Int, (int)U32());
            case 0x7F: return (SqlType.BigInt, I64());
            case 0x3B: return (new SqlType("real"), BitConverter.Int32BitsToSingle((int)U32()));
            case 0x3E: return (SqlType.Float, BitConverter.Int64BitsToDouble(I64()));
            case 0x3C: return (SqlType.Money, Money(8));
            case 0x7A: return (new SqlType("smallmoney"), Money(4));
            case 0x3D: return (SqlType.DateTime, DateTime8());
            case 0x3A: return (SqlType.DateTime, DateTime4());
        }
        if (tok is 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24 or 0x6A or 0x6C)
        {
            int max = U8(); int prec = 0, scale = 0;
            if (tok is 0x6A or 0x6C) { prec = U8(); scale = U8(); }
            int len = U8();
            SqlType t = tok switch
            {
                0x26 => max switch { 1 => new SqlType("tinyint"), 2 => new SqlType("smallint"), 8 => SqlType.BigInt, _ => SqlType.Int },
                0x68 => SqlType.Bit, 0x6D => max == 4 ? new SqlType("real") : SqlType.Float,
                0x6E => max == 4 ? new SqlType("smallmoney") : SqlType.Money, 0x6F => SqlType.DateTime,
                0x24 => SqlType.Guid, _ => new SqlType("decimal", prec, scale)
            };
            if (len == 0) return (t, null);
            object v = tok switch
            {
                0x26 => len switch { 1 => (object)(byte)U8(), 2 => (short)U16(), 4 => (int)U32(), _ => I64() },
                0x68 => U8() != 0,
                0x6D => len == 4 ? BitConverter.Int32BitsToSingle((int)U32()) : BitConverter.Int64BitsToDouble(I64()),
                0x6E => Money(len), 0x6F => len == 4 ? DateTime4() : DateTime8(),
                0x24 => new Guid(Bytes(16)),
                _ => Decimal(len, scale)
            };
            return (t, v);
        }
        if (tok is 0x28) { int len = U8(); return (SqlType.DateTime, len == 0 ? null : new DateTime(1, 1, 1).AddDays(Int24())); }
        // date, time, datetime2 and datetimeoffset parameters all come back typed as datetime. For
        // datetimeoffset the two offset bytes are skipped, so the value stays the UTC time sent on
        // the wire. SQL Server keeps these as distinct types and keeps the offset.
        if (tok is 0x29 or 0x2A or 0x2B)
        {
            int scale = U8(); int len = U8(); if (len == 0) return (SqlType.DateTime, null);
            int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
            long ticks = 0; for (int i = 0; i < tlen; i++) ticks |= (long)U8() << (8 * i);
            for (int i = scale; i < 7; i++) ticks *= 10;
            var dt = new DateTime(1, 1, 1);
            if (tok != 0x29) dt = dt.AddDays(Int24());
            if (tok == 0x2B) Pos += 2;
            return (SqlType.DateTime, dt.AddTicks(ticks));
        }
        if (tok is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF)
        {
            int max = U16(); bool chars = tok is 0xA7 or 0xAF or 0xE7 or 0xEF; bool uni = tok is 0xE7 or 0xEF;
            if (chars) Pos += 5;
            var t = chars ? new SqlType("nvarchar", max == 0xFFFF ? -1 : uni ? max / 2 : max) : new SqlType("varbinary", max == 0xFFFF ? -1 : max);
            byte[] data;
            if (max == 0xFFFF) data = Plp();
            else { int len = U16(); data = len == 0xFFFF ? null : Bytes(len); }
            return (t, data == null ? null : chars ? (uni ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data)) : data);
        }
        if (tok is 0x22 or 0x23 or 0x63)
        {
            U32(); if (tok != 0x22) Pos += 5;
            int len = (int)U32();
            var t = tok == 0x22 ? new SqlType("image", -1) : new SqlType(tok == 0x63 ? "ntext" : "text", -1);
            if (len == -1) return (t, null);
            var data = Bytes(len);
            return (t, tok == 0x22 ? data : tok == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
        }
        // sql_variant, xml, UDT and table-valued parameters throw here, while SQL Server accepts
        // them.
        throw new NotSupportedException($"parameter type 0x{tok:X2} is not supported by the stand-in");
    }

    int Int24() { int v = U8() | U8() << 8 | U8() << 16; return v; }
    decimal Money(int len) => len == 4 ? (int)U32() / 10000m : ((long)(int)U32() << 32 | U32()) / 10000m;
    DateTime DateTime8() { int days = (int)U32(); uint t = U32(); return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(t * (TimeSpan.TicksPerSecond / 300.0))); }
    DateTime DateTime4() { int days = U16(); int mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
    decimal Decimal(int len, int scale)
    {
        int sign = U8(); var mag = new System.Numerics.BigInteger(Bytes(len - 1).Concat(new byte[] { 0 }).ToArray());
        var d = (decimal)mag; for (int i = 0; i < scale; i++) d /= 10;
        return sign == 0 ? -d : d;
    }
    byte[] Plp()
    {
        long total = I64(); if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = (int)U32()) != 0;) ms.Write(Bytes(n), 0, n);
        return ms.ToArray();
    }
}

/// <summary>One client connection: reads messages and answers them.</summary>
public sealed class TdsConnection
{
    readonly TcpClient _client; readonly NetworkStream _net; readonly TdsWriter _w; readonly ServerConfig _cfg;
    Session _session;

    public TdsConnection(TcpClient c, ServerConfig cfg) { _client = c; _net = c.GetStream(); _w = new TdsWriter(_net); _cfg = cfg; }

    bool ReadExact(byte[] b, int n)
    {
        for (int off = 0; off < n;) { int r = _net.Read(b, off, n - off); if (r <= 0) return false; off += r; }
        return true;
    }

    (int type, int status, byte[] payload)? ReadMessage()
    {
        var ms = new MemoryStream(); var hdr = new byte[8]; int type = 0, status = 0, first = -1;
        while (true)
        {
            if (!ReadExact(hdr, 8)) return null;
            type = hdr[0]; if (first < 0) first = hdr[1];
            int len = hdr[2] << 8 | hdr[3];
            var body = new byte[len - 8]; if (!ReadExact(body, body.Length)) return null;
            ms.Write(body, 0, body.Length);
            if ((hdr[1] & 1) != 0) break;
        }
        status = first;
        return (type, status, ms.ToArray());
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var m = ReadMessage(); if (m == null) break;
                var (type, status, p) = m.Value;
                if ((status & 0x18) != 0) _session?.Reset();
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(p)) return; break;
                    case 0x01:
                        {
                            var r = new TdsReader(p); r.SkipAllHeaders();
                            _session.RunBatch(Encoding.Unicode.GetString(p, r.Pos, p.Length - r.Pos));
                            _w.Flush(); break;
                        }
                    case 0x03: _session.RunRpc(new TdsReader(p)); _w.Flush(); break;
                    case 0x0E: TransactionManager(new TdsReader(p)); _w.Flush(); break;
                    case 0x06: _w.Done(0xFD, 0x20, 0, 0); _w.Flush(); break;
                    default: _w.Message(true, 4002, 1, 16, $"The stand-in does not handle TDS message type 0x{type:X2}."); _w.Done(0xFD, 2, 0, 0); _w.Flush(); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("connection error: " + e); }
        finally { _session?.Dispose(); _client.Close(); }
    }

    /// <summary>
    /// The client's PRELOGIN payload is never read. ENCRYPTION is always answered as not supported
    /// (2), so no TLS handshake follows. SQL Server reads the client's options and can negotiate
    /// TLS.
    /// </summary>
    void PreLogin()
    {
        // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, terminator
        var opts = new (int id, byte[] data)[] {
            (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
        int off = opts.Length * 5 + 1;
        foreach (var (id, d) in opts) { _w.U8(id); _w.U8(off >> 8); _w.U8(off); _w.U8(d.Length >> 8); _w.U8(d.Length); off += d.Length; }
        _w.U8(0xFF);
        foreach (var (_, d) in opts) _w.Bytes(d);
        _w.Flush();
    }

    bool Login(byte[] p)
    {
        var r = new TdsReader(p);
        r.Pos = 4; uint tdsVersion = r.U32(); int packetSize = (int)r.U32();
        string Field(int at) { int ib = p[at] | p[at + 1] << 8, cch = p[at + 2] | p[at + 3] << 8; return Encoding.Unicode.GetString(p, ib, cch * 2); }
        string user = Field(40), db = Field(68);
        int pib = p[44] | p[45] << 8, pcch = p[46] | p[47] << 8;
        var pw = new byte[pcch * 2];
        for (int i = 0; i < pw.Length; i++) { int b = p[pib + i] ^ 0xA5; pw[i] = (byte)((b << 4 | b >> 4) & 0xFF); }
        string password = Encoding.Unicode.GetString(pw);
        bool integrated = (p[25] & 0x80) != 0;
        // Integrated (Windows) logins are always refused here. Only the single configured user
        // name, compared case-insensitively, with its exact password is accepted. SQL Server
        // supports Windows authentication and any of its logins.
        if (integrated || !string.Equals(user, _cfg.User, StringComparison.OrdinalIgnoreCase) || password != _cfg.Password)
        {
            _w.Message(true, 18456, 1, 14, $"Login failed for user '{(integrated ? "" : user)}'.");
            _w.Done(0xFD, 2, 0, 0); _w.Flush(); return false;
        }
        if (string.IsNullOrEmpty(db)) db = "master";
        if (packetSize >= 512 && packetSize <= 32767) _w.PacketSize = packetSize;
        try { _session = new Session(_cfg, _w, db, user); }
        catch (Exception e)
        {
            _w.Message(true, 4060, 1, 11, $"Cannot open database \"{db}\" requested by the login. {e.Message}");
            _w.Done(0xFD, 2, 0, 0); _w.Flush(); return false;
        }
        _w.EnvChange(1, db, "master");
        _w.Message(false, 5701, 2, 0, $"Changed database context to '{db}'.");
        _w.EnvChangeBytes(7, TdsWriter.Collation, null);
        _w.EnvChange(2, "us_english", "");
        _w.EnvChange(4, _w.PacketSize.ToString(), _w.PacketSize.ToString());
        // The TDS version is capped at 7.4, and LOGINACK always reports version 11.0.2100, where
        // SQL Server reports its own build.
        uint ver = tdsVersion >= 0x74000004u ? 0x74000004u : tdsVersion >= 0x730B0003u ? 0x730B0003u : 0x72090002u;
        _w.LoginAck(ver);
        _w.Done(0xFD, 0, 0, 0); _w.Flush();
        return true;
    }

    void TransactionManager(TdsReader r)
    {
        r.SkipAllHeaders();
        int req = r.U16();
        try
        {
            switch (req)
            {
                // The isolation-level byte of the begin request is read and discarded, while SQL
                // Server applies it to the new transaction.
                case 5: r.U8(); _session.BeginTran(r.More ? r.BVarChar() : ""); break;   // begin
                case 7: _session.CommitTran(); break;                                       // commit
                case 8: _session.RollbackTran(r.More ? r.BVarChar() : ""); break;         // rollback (or to savepoint)
                case 9: _session.SaveTran(r.BVarChar()); break;                             // save
                // Other transaction manager requests, such as getting the DTC address, propagating
                // or promoting a transaction, give error 4002 here instead of being carried out as
                // SQL Server does.
                default: throw new SqlError(4002, $"transaction manager request {req} is not supported");
            }
            _w.Done(0xFD, 0, 0, 0);
        }
        catch (SqlError e) { _w.Message(true, e.Number, 1, 16, e.Message); _w.Done(0xFD, 2, 0, 0); }
    }
}
