// SQL Server stand-in for this project (a plain stand-in over SQLite, not the real server):
// the executor - one SQLite file per database, a catalog of declared SQL Server column types
// (__columns), stored procedures (__procs), control flow, variables, transactions and DDL.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

/// <summary>
/// SQL Server's default instance listens on port 1433; the default here is 14330.
/// </summary>
public sealed class ServerConfig { public int Port = 14330; public string DataDir = "data", User = "sa", Password = ""; }

public sealed class SqlError : Exception
{
    public readonly int Number, Class;
    public SqlError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
}

public sealed class Var { public SqlType Type; public object Value; }
public sealed class Scope { public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase); public int? Return; }
public sealed record Arg(string Name, object Value, SqlType Type, bool Output);

public sealed class ColInfo
{
    public string Name, Default, DefaultName, TableName; public SqlType Type; public bool NotNull, Identity, Pk, Unique; public long Seed = 1;
}
public sealed class TableInfo
{
    public string Name; public List<ColInfo> Cols = new(); public List<(string Name, string Kind, List<string> Cols)> Cons = new();
    public ColInfo Col(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
}

enum Flow { Next, Return, Break, Continue }

public sealed class Session : IDisposable, INameInfo
{
    readonly ServerConfig _cfg; readonly TdsWriter _w; readonly string _loginDb;
    SqliteConnection _db;
    public string DbName { get; private set; }
    long _rowCount; object _identity; int _tranCount; long _tranId; bool _nocount, _fmtOnly; int _procDepth;
    readonly List<string> _savepoints = new();
    Dictionary<string, TableInfo> _catalog; long _catVersion = -1;
    Scope _scope = new();

    public Session(ServerConfig cfg, TdsWriter w, string db, string user) { _cfg = cfg; _w = w; _loginDb = db; Open(db); }
    public void Dispose() { try { if (_tranCount > 0) Exec("ROLLBACK"); } catch { } _db?.Dispose(); }

    // ------------------------------------------------------------------ database files
    string DbPath(string db, bool mustExist = false)
    {
        Directory.CreateDirectory(_cfg.DataDir);
        // Every character other than a letter, digit, '_', '-' or '.' becomes '_', so names such
        // as "a b" and "a_b" open the same file, while SQL Server keeps them as two databases.
        string safe = string.Concat(db.Select(c => char.IsLetterOrDigit(c) || c is '_' or '-' or '.' ? c : '_'));
        var existing = Directory.GetFiles(_cfg.DataDir, "*.sqlite").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(safe, StringComparison.OrdinalIgnoreCase));
        if (existing == null && mustExist) throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
        return existing ?? Path.Combine(_cfg.DataDir, safe + ".sqlite");
    }

    static SqliteConnection OpenFile(string path)
    {
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = @"PRAGMA journal_mode=WAL; PRAGMA busy_timeout=15000;
CREATE TABLE IF NOT EXISTS __columns (tbl TEXT COLLATE NOCASE, ord INTEGER, col TEXT COLLATE NOCASE, type TEXT, nonull INTEGER,
  dflt TEXT, dfltname TEXT COLLATE NOCASE, ident INTEGER, seed INTEGER, pk INTEGER, uq INTEGER);
CREATE TABLE IF NOT EXISTS __constraints (tbl TEXT COLLATE NOCASE, name TEXT COLLATE NOCASE, kind TEXT, cols TEXT);
CREATE TABLE IF NOT EXISTS __procs (name TEXT COLLATE NOCASE PRIMARY KEY, params TEXT, body TEXT);
CREATE TABLE IF NOT EXISTS __dbts (v INTEGER);
INSERT INTO __dbts SELECT 2000 WHERE NOT EXISTS (SELECT 1 FROM __dbts);";
        cmd.ExecuteNonQuery();
        return c;
    }

    void Open(string db)
    {
        var c = OpenFile(DbPath(db));
        Functions.Register(c);
        using (var cmd = c.CreateCommand())
        {
            const string tblId = "(SELECT m.rowid FROM main.sqlite_master m WHERE m.type = 'table' AND m.name = c.tbl)";
            // These views give only a few columns of SQL Server's compatibility views. sysobjects
            // lists just tables (U), views (V), procedures (P) and named defaults (D), with ids
            // built from SQLite rowids. syscolumns puts the declared type text in type and always
            // returns 0 for xtype and length, where SQL Server gives numeric type codes and byte
            // lengths.
            cmd.CommandText = $@"
CREATE TEMP VIEW sysobjects AS
  SELECT m.rowid AS id, m.name COLLATE NOCASE AS name, CASE m.type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype,
         CASE m.type WHEN 'table' THEN 'U' ELSE 'V' END AS type, 0 AS parent_obj, 1 AS uid, 0 AS status
    FROM main.sqlite_master m WHERE m.type IN ('table','view') AND m.name NOT LIKE 'sqlite%' AND m.name NOT LIKE '\_\_%' ESCAPE '\'
  UNION ALL SELECT 1000000 + p.rowid, p.name, 'P', 'P', 0, 1, 0 FROM main.__procs p
  UNION ALL SELECT 2000000 + c.rowid, c.dfltname, 'D', 'D', {tblId}, 1, 0 FROM main.__columns c WHERE c.dfltname IS NOT NULL;
CREATE TEMP VIEW sysconstraints AS
  SELECT 2000000 + c.rowid AS constid, {tblId} AS id, c.ord AS colid, 0 AS status FROM main.__columns c WHERE c.dfltname IS NOT NULL;
CREATE TEMP VIEW syscolumns AS
  SELECT {tblId} AS id, c.col COLLATE NOCASE AS name, c.ord AS colid, c.type AS type, 0 AS xtype, 0 AS length FROM main.__columns c;";
            cmd.ExecuteNonQuery();
        }
        _db?.Dispose(); _db = c; DbName = db; _catVersion = -1;
    }

    public void Reset()
    {
        try { if (_tranCount > 0) Exec("ROLLBACK"); } catch { }
        _tranCount = 0; _savepoints.Clear(); _nocount = _fmtOnly = false;
        if (!DbName.Equals(_loginDb, StringComparison.OrdinalIgnoreCase)) Open(_loginDb);
    }

    void Exec(string sql, params (string, object)[] ps)
    {
        using var cmd = _db.CreateCommand(); cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }
    object Scalar(string sql, params (string, object)[] ps)
    {
        using var cmd = _db.CreateCommand(); cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        var r = cmd.ExecuteScalar(); return r is DBNull ? null : r;
    }

    // ------------------------------------------------------------------ catalog
    Dictionary<string, TableInfo> Catalog
    {
        get
        {
            long v = (long)Scalar("PRAGMA schema_version");
            if (_catalog != null && v == _catVersion) return _catalog;
            var cat = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl, col, type, nonull, dflt, dfltname, ident, seed, pk, uq FROM __columns ORDER BY tbl, ord";
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    if (!cat.TryGetValue(r.GetString(0), out var t)) cat[r.GetString(0)] = t = new TableInfo { Name = r.GetString(0) };
                    t.Cols.Add(new ColInfo
                    {
                        TableName = t.Name, Name = r.GetString(1), Type = SqlType.Parse(r.GetString(2)), NotNull = r.GetInt64(3) != 0, Default = r.IsDBNull(4) ? null : r.GetString(4),
                        DefaultName = r.IsDBNull(5) ? null : r.GetString(5), Identity = r.GetInt64(6) != 0, Seed = r.IsDBNull(7) ? 1 : r.GetInt64(7), Pk = r.GetInt64(8) != 0, Unique = r.GetInt64(9) != 0
                    });
                }
            }
            using (var cmd = _db.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl, name, kind, cols FROM __constraints";
                using var r = cmd.ExecuteReader();
                while (r.Read())
                    if (cat.TryGetValue(r.GetString(0), out var t))
                        t.Cons.Add((r.IsDBNull(1) ? null : r.GetString(1), r.GetString(2), r.GetString(3).Split(',').ToList()));
            }
            _catVersion = v; return _catalog = cat;
        }
    }

    TableInfo Table(string name) => Catalog.TryGetValue(Sql.ObjName(name), out var t) ? t : null;
    bool Exists(string name, string type = null) =>
        (long)Scalar("SELECT count(*) FROM sqlite_master WHERE name = @n COLLATE NOCASE" + (type != null ? " AND type = @t" : ""), ("@n", name), ("@t", type)) > 0;

    public SqlType ColumnType(string table, string column)
    {
        if (table != null) return Table(table)?.Col(column)?.Type;
        foreach (var t in Catalog.Values) { var c = t.Col(column); if (c != null) return c.Type; }
        return null;
    }
    public bool IsTable(string name) => Catalog.ContainsKey(Sql.ObjName(name));
    public SqlType VarType(string name) => _scope.Vars.TryGetValue(name, out var v) ? v.Type : null;

    void SaveCatalog(TableInfo t)
    {
        Exec("DELETE FROM __columns WHERE tbl = @t", ("@t", t.Name));
        Exec("DELETE FROM __constraints WHERE tbl = @t", ("@t", t.Name));
        int ord = 1;
        foreach (var c in t.Cols)
            Exec("INSERT INTO __columns VALUES (@t, @o, @c, @ty, @nn, @d, @dn, @id, @s, @pk, @uq)", ("@t", t.Name), ("@o", ord++), ("@c", c.Name), ("@ty", c.Type.ToString()),
                ("@nn", c.NotNull ? 1 : 0), ("@d", c.Default), ("@dn", c.DefaultName), ("@id", c.Identity ? 1 : 0), ("@s", c.Seed), ("@pk", c.Pk ? 1 : 0), ("@uq", c.Unique ? 1 : 0));
        foreach (var k in t.Cons) Exec("INSERT INTO __constraints VALUES (@t, @n, @k, @c)", ("@t", t.Name), ("@n", k.Name), ("@k", k.Kind), ("@c", string.Join(",", k.Cols)));
        // A timestamp (rowversion) column takes the database's next stamp (__dbts, like @@DBTS) on
        // every INSERT and UPDATE of its row, stored as 8 big-endian bytes so blobs compare in order.
        Exec($"DROP TRIGGER IF EXISTS {Sql.Quote("__ts_insert_" + t.Name)}; DROP TRIGGER IF EXISTS {Sql.Quote("__ts_update_" + t.Name)}");
        var ts = t.Cols.FirstOrDefault(c => c.Type.Name == "timestamp");
        if (ts != null)
            foreach (var ev in new[] { "INSERT", "UPDATE" })
                Exec($"CREATE TRIGGER {Sql.Quote("__ts_" + ev.ToLowerInvariant() + "_" + t.Name)} AFTER {ev} ON {Sql.Quote(t.Name)}" +
                    (ev == "UPDATE" ? $" WHEN NEW.{Sql.Quote(ts.Name)} IS OLD.{Sql.Quote(ts.Name)}" : "") +
                    $" BEGIN UPDATE __dbts SET v = v + 1; UPDATE {Sql.Quote(t.Name)} SET {Sql.Quote(ts.Name)} = __rowversion((SELECT v FROM __dbts)) WHERE rowid = NEW.rowid; END");
        _catalog = null;
    }

    string Ddl(TableInfo t, string physical)
    {
        var parts = new List<string>(); var ident = t.Cols.FirstOrDefault(c => c.Identity);
        var pkCols = t.Cols.Where(c => c.Pk).Select(c => c.Name).ToList();
        foreach (var c in t.Cols)
        {
            string d = Sql.Quote(c.Name) + " ";
            // An identity column becomes SQLite's INTEGER PRIMARY KEY whatever its declared type,
            // so it holds 64-bit values and is unique. SQL Server keeps the declared type and does
            // not make identity values unique by itself.
            if (c.Identity) d += "INTEGER PRIMARY KEY AUTOINCREMENT";
            else
            {
                d += c.Type.Affinity;
                if (c.Pk && ident == null && pkCols.Count == 1) d += " PRIMARY KEY";
                if (c.NotNull) d += " NOT NULL";
                if (c.Default != null) d += " DEFAULT (" + new Translator(this).Translate(Sql.Nest(Sql.Lex(c.Default))) + ")";
                else if (c.Type.Name == "timestamp") d += " DEFAULT (zeroblob(8))";
                // NOCASE folds only ASCII letters, so 'É' and 'é' compare unequal here, while a
                // case-insensitive SQL Server collation treats them as equal.
                if (c.Type.Affinity == "TEXT") d += " COLLATE NOCASE";
                if (c.Unique || (c.Pk && ident != null)) d += " UNIQUE";
            }
            parts.Add(d);
        }
        if (pkCols.Count > 1) parts.Add((ident != null ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", pkCols.Select(Sql.Quote)) + ")");
        foreach (var k in t.Cons)
        {
            if (k.Kind == "PRIMARY KEY" && ident != null && k.Cols.Count == 1 && k.Cols[0].Equals(ident.Name, StringComparison.OrdinalIgnoreCase)) continue;
            bool pk = k.Kind == "PRIMARY KEY" && ident == null && pkCols.Count == 0;
            parts.Add((pk ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", k.Cols.Select(Sql.Quote)) + ")");
        }
        return $"CREATE TABLE {Sql.Quote(physical)} ({string.Join(", ", parts)})";
    }

    /// <summary>Re-creates a table from its catalog entry (SQLite cannot alter columns in place), keeping the data.</summary>
    void Rebuild(TableInfo t)
    {
        var old = new List<string>();
        using (var cmd = _db.CreateCommand())
        {
            cmd.CommandText = $"PRAGMA table_info({Sql.Quote(t.Name)})";
            using var r = cmd.ExecuteReader(); while (r.Read()) old.Add(r.GetString(1));
        }
        var indexes = new List<string>();
        using (var cmd = _db.CreateCommand())
        {
            cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'index' AND tbl_name = @t COLLATE NOCASE AND sql IS NOT NULL";
            cmd.Parameters.AddWithValue("@t", t.Name);
            using var r = cmd.ExecuteReader(); while (r.Read()) indexes.Add(r.GetString(0));
        }
        var seq = Scalar("SELECT seq FROM sqlite_sequence WHERE name = @t COLLATE NOCASE", ("@t", t.Name));
        var into = new List<string>(); var from = new List<string>();
        foreach (var c in t.Cols)
        {
            var src = old.FirstOrDefault(o => o.Equals(c.Name, StringComparison.OrdinalIgnoreCase));
            if (src != null) { into.Add(Sql.Quote(c.Name)); from.Add(Sql.Quote(src)); }
            else if (!c.NotNull && !c.Identity) { into.Add(Sql.Quote(c.Name)); from.Add("NULL"); }
        }
        string tmp = "__rebuild_" + t.Name;
        Exec("SAVEPOINT rebuild; PRAGMA legacy_alter_table = ON");
        try
        {
            Exec(Ddl(t, tmp));
            if (into.Count > 0) Exec($"INSERT INTO {Sql.Quote(tmp)} ({string.Join(", ", into)}) SELECT {string.Join(", ", from)} FROM {Sql.Quote(t.Name)}");
            Exec($"DROP TABLE {Sql.Quote(t.Name)}");
            Exec($"ALTER TABLE {Sql.Quote(tmp)} RENAME TO {Sql.Quote(t.Name)}");
            foreach (var ix in indexes) try { Exec(ix); } catch (SqliteException) { }
            if (seq != null) Exec("UPDATE sqlite_sequence SET seq = @s WHERE name = @t", ("@s", seq), ("@t", t.Name));
            SaveCatalog(t);
            Exec("RELEASE rebuild; PRAGMA legacy_alter_table = OFF");
        }
        catch (SqliteException e) when (e.Message.Contains("NOT NULL"))
        {
            Exec("ROLLBACK TO rebuild; RELEASE rebuild; PRAGMA legacy_alter_table = OFF"); _catalog = null;
            throw new SqlError(4901, $"ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified. Table '{t.Name}' is not empty.");
        }
        catch { Exec("ROLLBACK TO rebuild; RELEASE rebuild; PRAGMA legacy_alter_table = OFF"); _catalog = null; throw; }
    }

    // ------------------------------------------------------------------ requests
    int DoneToken => _procDepth > 0 ? 0xFF : 0xFD;
    void Done(int curCmd, long rows, bool count = true) => _w.Done(DoneToken, 0x01 | (count && !_nocount ? 0x10 : 0), curCmd, rows);

    public void RunBatch(string text)
    {
        _scope = new Scope();
        // Any failing statement ends the rest of the batch here. SQL Server carries on with the
        // next statement after many statement-level errors, such as a constraint violation.
        try { Run(Sql.ParseBatch(text), _scope); _w.Done(0xFD, 0, 0, 0); }
        catch (Exception e) { SendError(e); _w.Done(0xFD, 0x02, 0, 0); }
    }

    public void RunRpc(TdsReader r)
    {
        r.SkipAllHeaders();
        while (r.More)
        {
            int len = r.U16();
            string name = len == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "sp_unknown") : r.Unicode(len);
            r.U16();
            var args = new List<Arg>();
            while (r.More && r.Peek is not (0x80 or 0xFF or 0xFE))
            {
                string pn = r.BVarChar(); int status = r.U8(); var (t, v) = r.TypedValue();
                args.Add(new Arg(pn.Length > 0 ? pn : null, v, t, (status & 1) != 0));
            }
            _procDepth++;
            try
            {
                var (status, sc) = CallProc(name, args);
                _w.ReturnStatus(status);
                for (int k = 0; k < args.Count; k++)
                    if (args[k].Output && args[k].Name != null && sc.Vars.TryGetValue(args[k].Name, out var v))
                        _w.ReturnValue(k, args[k].Name, args[k].Type.Name is "nvarchar" && (v.Type?.IsString ?? false) ? args[k].Type : v.Type ?? args[k].Type, v.Value);
                _w.Done(0xFE, 0, 0xE0, 0);
            }
            catch (Exception e) { SendError(e); _w.Done(0xFE, 0x02, 0xE0, 0); }
            finally { _procDepth--; }
            if (r.More) r.U8();
        }
    }

    void SendError(Exception e)
    {
        var se = Map(e);
        if (se.Number != 18456 && se.Class < 11) { _w.Message(false, se.Number, 1, se.Class, se.Message); return; }
        _w.Message(true, se.Number, 1, se.Class, se.Message);
        if (e is not SqlError && e is not SqliteException) Console.Error.WriteLine("error: " + e);
    }

    static SqlError Map(Exception e)
    {
        if (e is SqlError s) return s;
        if (e is SqliteException q)
        {
            var m = System.Text.RegularExpressions.Regex.Match(q.Message, "'(.*)'\\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
            string msg = m.Success ? m.Groups[1].Value : q.Message;
            string Tail(string p) => msg[(msg.IndexOf(p) + p.Length)..].Trim();
            if (msg.Contains("no such table:")) return new SqlError(208, $"Invalid object name '{Sql.ObjName(Tail("no such table:"))}'.");
            if (msg.Contains("no such column:")) return new SqlError(207, $"Invalid column name '{Sql.ObjName(Tail("no such column:"))}'.");
            if (msg.Contains("no such function:")) return new SqlError(195, $"'{Tail("no such function:")}' is not a recognized built-in function name.");
            // A duplicate in a unique index also maps to 2627. SQL Server reports 2601 for unique
            // indexes and keeps 2627 for PRIMARY KEY and UNIQUE constraints.
            if (msg.Contains("UNIQUE constraint failed")) return new SqlError(2627, $"Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key ({Tail("failed:")}).", 14);
            if (msg.Contains("NOT NULL constraint failed"))
            {
                var tc = Tail("failed:").Split('.');
                return new SqlError(515, $"Cannot insert the value NULL into column '{tc[^1]}', table '{tc[0]}'; column does not allow nulls. INSERT fails.");
            }
            if (msg.Contains("already exists")) return new SqlError(2714, $"There is already an object named '{Sql.ObjName(msg.Split(' ').ElementAtOrDefault(1) ?? "")}' in the database.");
            if (msg.Contains("syntax error") || msg.Contains("incomplete input")) return new SqlError(102, "Incorrect syntax: " + msg);
            // Any other SQLite error reaches the client as number 50000 with SQLite's own wording.
            return new SqlError(50000, msg);
        }
        if (e is FormatException or InvalidCastException or OverflowException) return new SqlError(245, "Conversion failed: " + e.Message);
        if (e is NotSupportedException) return new SqlError(40000, e.Message);
        return new SqlError(50000, e.Message);
    }

    // ------------------------------------------------------------------ statements
    Flow Run(List<Stmt> list, Scope sc)
    {
        foreach (var s in list) { var f = Exec(s, sc); if (f != Flow.Next) return f; }
        return Flow.Next;
    }

    Flow Exec(Stmt s, Scope sc)
    {
        var saved = _scope; _scope = sc;
        try
        {
            switch (s)
            {
                case BlockStmt b: return Run(b.Body, sc);
                case IfStmt i when i.Loop:
                    for (int guard = 0; Condition(i.Cond, sc); guard++)
                    {
                        // SQL Server puts no cap on WHILE. Here, a loop whose condition is still
                        // true after 1,000,001 passes fails with error 50000.
                        if (guard > 1_000_000) throw new SqlError(50000, "WHILE loop runs too long in the stand-in.");
                        var f = Exec(i.Then, sc);
                        if (f == Flow.Break) break;
                        if (f == Flow.Return) return f;
                    }
                    return Flow.Next;
                case IfStmt i: return Condition(i.Cond, sc) ? Exec(i.Then, sc) : i.Else != null ? Exec(i.Else, sc) : Flow.Next;
                case ProcStmt p: CreateProc(p); return Flow.Next;
                case SimpleStmt x: return Simple(x.N, sc);
            }
            return Flow.Next;
        }
        finally { _scope = saved; }
    }

    Translator Tr() => new(this);

    SqliteCommand Command(string sql, Translator tr, Scope sc)
    {
        var cmd = _db.CreateCommand(); cmd.CommandText = sql;
        foreach (var v in tr.Vars)
        {
            object val = v switch
            {
                "@__rowcount" => _rowCount, "@__identity" => _identity, "@__trancount" => (long)_tranCount,
                _ => sc.Vars.TryGetValue(v, out var x) ? SqlType.ToSqlite(x.Value) : throw new SqlError(137, $"Must declare the scalar variable \"{v}\".")
            };
            cmd.Parameters.AddWithValue(v, val ?? DBNull.Value);
        }
        return cmd;
    }

    (List<string> names, List<ColInfo> types, List<object[]> rows) Query(List<Node> n, Scope sc, Translator tr = null)
    {
        tr ??= Tr();
        string sql = tr.Translate(n);
        if (_fmtOnly) sql = $"SELECT * FROM ({sql}) LIMIT 0";
        using var cmd = Command(sql, tr, sc);
        using var r = cmd.ExecuteReader();
        var names = new List<string>(); var types = new List<ColInfo>();
        var schema = r.FieldCount > 0 ? r.GetSchemaTable() : null;
        for (int i = 0; i < r.FieldCount; i++)
        {
            names.Add(r.GetName(i));
            var row = schema?.Rows[i];
            string bt = row?["BaseTableName"] as string, bc = row?["BaseColumnName"] as string;
            types.Add(bt != null && bc != null ? Table(bt)?.Col(bc) : null);
        }
        var rows = new List<object[]>();
        while (r.Read())
        {
            var vals = new object[r.FieldCount];
            for (int i = 0; i < vals.Length; i++) vals[i] = r.IsDBNull(i) ? null : r.GetValue(i);
            rows.Add(vals);
        }
        return (names, types, rows);
    }

    object Eval(List<Node> expr, Scope sc, SqlType as_ = null)
    {
        var n = new List<Node> { new Node(K.Id, "SELECT") }; n.AddRange(expr);
        var tr = Tr();
        var (_, types, rows) = Query(n, sc, tr);
        object v = rows.Count > 0 ? rows[0][0] : null;
        if (as_ != null) return Convert(as_, v);
        var t = types[0]?.Type ?? tr.Hint(expr);
        try { return t != null ? t.Coerce(v) : v; } catch { return v; }
    }

    static object Convert(SqlType t, object v)
    {
        try { return t.Coerce(SqlType.ToSqlite(v)); }
        catch (Exception) { throw new SqlError(245, $"Conversion failed when converting the value '{v}' to data type {t.Name}."); }
    }

    bool Condition(List<Node> cond, Scope sc)
    {
        var n = new List<Node> { new Node(K.Id, "SELECT"), Node.Raw("CASE WHEN") }; n.AddRange(cond); n.Add(Node.Raw("THEN 1 ELSE 0 END"));
        var (_, _, rows) = Query(n, sc);
        return rows.Count > 0 && System.Convert.ToInt64(rows[0][0]) == 1;
    }

    Flow Simple(List<Node> n, Scope sc)
    {
        string kw = n[0].Upper; Node N1 = n.Count > 1 ? n[1] : null;
        switch (kw)
        {
            case "SELECT": case "WITH": Select(n, sc); break;
            case "INSERT": case "UPDATE": case "DELETE": Dml(n, sc); break;
            case "CREATE": Create(n); break;
            case "DROP": Drop(n); break;
            case "ALTER": AlterTable(n); break;
            case "DECLARE": Declare(n, sc); break;
            case "SET": Set(n, sc); break;
            case "EXEC": case "EXECUTE": ExecStmt(n, sc); break;
            case "RETURN": sc.Return = n.Count > 1 ? System.Convert.ToInt32(Eval(n.Skip(1).ToList(), sc, SqlType.Int)) : 0; return Flow.Return;
            case "BREAK": return Flow.Break;
            case "CONTINUE": return Flow.Continue;
            case "PRINT": _w.Message(false, 0, 1, 0, System.Convert.ToString(Eval(n.Skip(1).ToList(), sc), CultureInfo.InvariantCulture)); break;
            case "RAISERROR":
                {
                    // Only the message and the severity are read. State and substitution arguments
                    // are ignored, so %s or %d placeholders reach the client unfilled, where SQL
                    // Server formats them.
                    var a = Sql.Split(N1?.Kind == K.Group ? N1.Kids : n.Skip(1).ToList());
                    string msg = System.Convert.ToString(Eval(a[0], sc)); int sev = a.Count > 1 ? System.Convert.ToInt32(Eval(a[1], sc, SqlType.Int)) : 16;
                    // A severity above 10 throws, which ends the batch or RPC. In SQL Server,
                    // RAISERROR of severity 11 to 18 outside TRY...CATCH sends the error and the
                    // batch goes on.
                    if (sev > 10) throw new SqlError(50000, msg, sev);
                    _w.Message(false, 50000, 1, sev, msg); break;
                }
            // The transaction name is dropped, so no name or mark is kept.
            case "BEGIN": BeginTran(""); break;
            case "COMMIT": CommitTran(); break;
            case "ROLLBACK": RollbackTran(n.Count > 2 && n[1].Is("TRAN", "TRANSACTION") ? n[2].Text : ""); break;
            case "SAVE": SaveTran(n[^1].Text); break;
            case "BACKUP": Backup(n); break;
            case "USE": if (_tranCount > 0) throw new SqlError(226, "USE statement not allowed within multi-statement transaction."); var old = DbName; DbPath(n[1].Text, true); Open(n[1].Text); _w.EnvChange(1, DbName, old); break;
            case "TRUNCATE":
                {
                    // Deleting the sqlite_sequence row makes the next identity value 1 rather than
                    // the declared seed. A column declared IDENTITY(100, 1) restarts at 100 after
                    // TRUNCATE in SQL Server but at 1 here.
                    var t = Sql.ObjName(n.Skip(2).ToList());
                    Exec($"DELETE FROM {Sql.Quote(t)}"); try { Exec("DELETE FROM sqlite_sequence WHERE name = @t COLLATE NOCASE", ("@t", t)); } catch (SqliteException) { }
                    break;
                }
            // GRANT succeeds without recording any permission, unlike SQL Server, which stores it.
            case "GRANT": break;
            default: throw new SqlError(102, $"Incorrect syntax near '{n[0].Text}'.");
        }
        return Flow.Next;
    }

    void Select(List<Node> n, Scope sc)
    {
        var tr = Tr();
        int p = 1;
        while (p < n.Count && (n[p].Is("DISTINCT", "ALL") || n[p].Is("TOP"))) p += n[p].Is("TOP") ? 2 : 1;
        if (n[0].Is("SELECT") && p + 1 < n.Count && n[p].Kind == K.Var && n[p + 1].IsOp("="))
        {
            // SELECT @a = expr, @b = expr FROM ...: assign from the last row, no result set
            var targets = new List<string>(); var q = n.Take(p).ToList(); int i = p;
            while (i < n.Count)
            {
                if (n[i].Kind == K.Var && i + 1 < n.Count && n[i + 1].IsOp("=") && (i == p || n[i - 1].Kind == K.Comma)) { targets.Add(n[i].Text); i += 2; continue; }
                if (n[i].Is("FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION")) { q.AddRange(n.Skip(i)); break; }
                q.Add(n[i++]);
            }
            var (_, _, rows) = Query(q, sc, tr);
            if (rows.Count > 0)
                for (int k = 0; k < targets.Count; k++)
                {
                    if (!sc.Vars.TryGetValue(targets[k], out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{targets[k]}\".");
                    v.Value = Convert(v.Type, rows[^1][k]);
                }
            _rowCount = rows.Count;
            return;
        }
        var items = tr.SelectItems(n);
        var (names, types, data) = Query(n, sc, tr);
        bool positional = items.Count == names.Count && !items.Any(x => x.Star);
        var cols = new List<Col>();
        for (int i = 0; i < names.Count; i++)
        {
            var it = positional ? items[i] : items.FirstOrDefault(x => x.Name.Length > 0 && !x.ColumnRef && x.Name.Equals(names[i], StringComparison.OrdinalIgnoreCase));
            var ci = types[i];
            string name = positional && !it.ColumnRef ? it.Name : names[i];
            var t = Column(ci?.Type ?? it?.Type, data, i);
            bool nullable = ci == null || !ci.NotNull || data.Any(r => r[i] == null);
            cols.Add(ci != null ? new Col(name, t, nullable, ci.Identity, ci.TableName ?? "") : new Col(name, t));
        }
        _w.ColMetadata(cols);
        foreach (var row in data) _w.Row(cols, row);
        _rowCount = data.Count;
        Done(0xC1, data.Count);
    }

    /// <summary>Settles a result column's type and converts its values in place.</summary>
    static SqlType Column(SqlType t, List<object[]> rows, int i)
    {
        if (t != null)
        {
            try
            {
                var conv = rows.Select(r => t.Coerce(r[i])).ToList();
                if (t.IsString && t.Size > 0 && conv.Any(v => v is string s && s.Length > t.Size)) t = new SqlType(t.Name, conv.Max(v => (v as string)?.Length ?? 0) > 4000 ? -1 : 4000);
                for (int k = 0; k < rows.Count; k++) rows[k][i] = conv[k];
                return t;
            }
            catch (Exception) { }
        }
        var vals = rows.Select(r => r[i]).Where(v => v != null).ToList();
        // A column whose type cannot be traced to a table or an expression takes its type from the
        // returned values, so one query can report int for one result and bigint or nvarchar for
        // another. SQL Server derives column types from the query alone.
        if (vals.Count == 0) t = SqlType.Int;
        else if (vals.All(v => v is long)) t = vals.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? SqlType.Int : SqlType.BigInt;
        else if (vals.All(v => v is long or double)) t = SqlType.Float;
        else if (vals.All(v => v is byte[])) t = SqlType.VarBinary;
        else t = new SqlType("nvarchar", vals.Max(v => v.ToString().Length) > 4000 ? -1 : 4000);
        for (int k = 0; k < rows.Count; k++) rows[k][i] = t.Coerce(rows[k][i]);
        return t;
    }

    void Dml(List<Node> n, Scope sc)
    {
        string kw = n[0].Upper; n = new List<Node>(n);
        if (kw == "INSERT" && !n[1].Is("INTO")) n.Insert(1, new Node(K.Id, "INTO"));
        if (kw == "DELETE" && !n[1].Is("FROM")) n.Insert(1, new Node(K.Id, "FROM"));
        int ti = kw == "UPDATE" ? 1 : 2, te = ti;
        while (te + 1 < n.Count && n[te + 1].Kind == K.Dot) te += 2;
        string table = Sql.ObjName(n.GetRange(ti, te - ti + 1));
        if (_fmtOnly) { Done(kw == "INSERT" ? 0xC3 : kw == "DELETE" ? 0xC4 : 0xC5, 0, false); return; }
        var tr = Tr();
        using var cmd = Command(tr.Translate(n), tr, sc);
        int rows = cmd.ExecuteNonQuery();
        _rowCount = rows;
        if (kw == "INSERT" && Table(table)?.Cols.Any(c => c.Identity) == true) _identity = Scalar("SELECT last_insert_rowid()");
        Done(kw == "INSERT" ? 0xC3 : kw == "DELETE" ? 0xC4 : 0xC5, rows);
    }

    // ------------------------------------------------------------------ DDL
    static (ColInfo col, string consName) ParseColumn(List<Node> d)
    {
        var c = new ColInfo { Name = d[0].Text }; int j = 2;
        string typeText = d[1].Text;
        if (d.Count > 2 && d[2].Kind == K.Group) { typeText += Sql.Emit(new List<Node> { d[2] }, false); j = 3; }
        c.Type = SqlType.Parse(typeText);
        string pendingName = null;
        while (j < d.Count)
        {
            var t = d[j];
            // Only the seed is read from IDENTITY(seed, increment): the increment is ignored, and
            // values always step by 1.
            if (t.Is("IDENTITY")) { c.Identity = true; c.NotNull = true; j++; if (j < d.Count && d[j].Kind == K.Group) { var a = Sql.Split(d[j].Kids); if (a.Count > 0) c.Seed = long.Parse(a[0][0].Text); j++; } }
            else if (t.Is("NOT") && j + 1 < d.Count && d[j + 1].Is("NULL")) { c.NotNull = true; j += 2; }
            else if (t.Is("NULL")) { j++; }
            else if (t.Is("CONSTRAINT")) { pendingName = d[j + 1].Text; j += 2; }
            else if (t.Is("DEFAULT"))
            {
                j++; int k = j;
                if (d[k].IsOp("-") || d[k].IsOp("+")) k++;
                if (d[k].Kind == K.Id && k + 1 < d.Count && d[k + 1].Kind == K.Group) k++;
                c.Default = Sql.Emit(d.GetRange(j, k - j + 1), false); c.DefaultName = pendingName; pendingName = null; j = k + 1;
            }
            else if (t.Is("PRIMARY")) { c.Pk = true; j += 2; }
            else if (t.Is("UNIQUE")) { c.Unique = true; j++; }
            else if (t.Is("AS")) throw new SqlError(40000, "Computed columns are not supported by the stand-in.");
            else j++;   // CLUSTERED, ROWGUIDCOL, COLLATE x, REFERENCES ..., CHECK (...), FOREIGN KEY: not enforced
        }
        return (c, pendingName);
    }

    static bool TableConstraint(List<Node> d, TableInfo t)
    {
        if (!d[0].Is("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX")) return false;
        string name = d[0].Is("CONSTRAINT") ? d[1].Text : null; int j = name != null ? 2 : 0;
        if (d[j].Is("PRIMARY") || d[j].Is("UNIQUE"))
        {
            var g = d.Skip(j).First(x => x.Kind == K.Group);
            t.Cons.Add((name, d[j].Is("PRIMARY") ? "PRIMARY KEY" : "UNIQUE", Sql.Split(g.Kids).Select(x => x[0].Text).ToList()));
        }
        // FOREIGN KEY, CHECK and inline INDEX clauses also end here as handled. They are neither
        // stored nor enforced, while SQL Server enforces foreign keys and checks.
        return true;
    }

    void Create(List<Node> n)
    {
        int i = 1; bool unique = false;
        while (n[i].Is("UNIQUE", "CLUSTERED", "NONCLUSTERED")) { unique |= n[i].Is("UNIQUE"); i++; }
        if (n[i].Is("TABLE"))
        {
            int g = n.FindIndex(i, x => x.Kind == K.Group);
            string name = Sql.ObjName(n.GetRange(i + 1, g - i - 1));
            if (name.StartsWith("#")) throw new SqlError(40000, "Temporary tables are not supported by the stand-in.");
            if (Exists(name)) throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
            var t = new TableInfo { Name = name };
            foreach (var d in Sql.Split(n[g].Kids))
                if (!TableConstraint(d, t))
                {
                    var (c, _) = ParseColumn(d);
                    if (t.Col(c.Name) != null) throw new SqlError(2705, $"Column names in each table must be unique. Column name '{c.Name}' in table '{name}' is specified more than once.");
                    t.Cols.Add(c);
                }
            Exec(Ddl(t, name));
            var id = t.Cols.FirstOrDefault(c => c.Identity);
            if (id != null && id.Seed != 1) Exec("INSERT INTO sqlite_sequence (name, seq) VALUES (@t, @s)", ("@t", name), ("@s", id.Seed - 1));
            SaveCatalog(t);
        }
        else if (n[i].Is("INDEX"))
        {
            string ix = n[i + 1].Text; int on = n.FindIndex(i, x => x.Is("ON"));
            int g = n.FindIndex(on, x => x.Kind == K.Group);
            string tbl = Sql.ObjName(n.GetRange(on + 1, g - on - 1));
            var cols = Sql.Split(n[g].Kids).Select(x => Sql.Quote(x[0].Text) + (x.Count > 1 && x[1].Is("DESC") ? " DESC" : ""));
            // SQLite index names must be unique across the whole database, whereas SQL Server
            // needs them unique only per table. CLUSTERED and NONCLUSTERED have no effect.
            Exec($"CREATE {(unique ? "UNIQUE " : "")}INDEX {Sql.Quote(ix)} ON {Sql.Quote(tbl)} ({string.Join(", ", cols)})");
        }
        else if (n[i].Is("VIEW"))
        {
            int a = n.FindIndex(i, x => x.Is("AS"));
            string name = Sql.ObjName(n.GetRange(i + 1, a - i - 1));
            Exec($"CREATE VIEW {Sql.Quote(name)} AS {Tr().Translate(n.Skip(a + 1).ToList())}");
        }
        else if (n[i].Is("DATABASE"))
        {
            string db = n[i + 1].Text;
            if (File.Exists(DbPath(db))) throw new SqlError(1801, $"Database '{db}' already exists. Choose a different database name.");
            OpenFile(DbPath(db)).Dispose();
        }
        else throw new SqlError(40000, $"CREATE {n[i].Text} is not supported by the stand-in.");
    }

    void Drop(List<Node> n)
    {
        string what = n[1].Upper;
        var names = Sql.Split(n.Skip(2).ToList()).Select(x => x.Where(t => t.IsName).ToList()).ToList();
        foreach (var parts in names)
        {
            string name = parts.Last().Text;
            switch (what)
            {
                case "TABLE":
                    if (!Exists(name, "table")) throw new SqlError(3701, $"Cannot drop the table '{name}', because it does not exist or you do not have permission.");
                    Exec($"DROP TABLE {Sql.Quote(name)}"); Exec("DELETE FROM __columns WHERE tbl = @t", ("@t", name)); Exec("DELETE FROM __constraints WHERE tbl = @t", ("@t", name)); _catalog = null;
                    break;
                case "VIEW":
                    if (!Exists(name, "view")) throw new SqlError(3701, $"Cannot drop the view '{name}', because it does not exist or you do not have permission.");
                    Exec($"DROP VIEW {Sql.Quote(name)}"); break;
                case "INDEX":
                    if (n.Any(t => t.Is("ON"))) name = n[2].Text;
                    Exec($"DROP INDEX {Sql.Quote(name)}"); break;
                case "PROC": case "PROCEDURE":
                    if ((long)Scalar("SELECT count(*) FROM __procs WHERE name = @n", ("@n", name)) == 0)
                        throw new SqlError(3701, $"Cannot drop the procedure '{name}', because it does not exist or you do not have permission.");
                    Exec("DELETE FROM __procs WHERE name = @n", ("@n", name)); break;
                case "DATABASE":
                    {
                        var path = DbPath(name, true);
                        if (name.Equals(DbName, StringComparison.OrdinalIgnoreCase)) throw new SqlError(3702, $"Cannot drop database \"{name}\" because it is currently in use.");
                        SqliteConnection.ClearAllPools(); foreach (var f in new[] { path, path + "-wal", path + "-shm" }) File.Delete(f);
                        break;
                    }
                default: throw new SqlError(40000, $"DROP {n[1].Text} is not supported by the stand-in.");
            }
            // DROP INDEX stops after the first name, so later names in a comma list are left in
            // place. SQL Server drops each one.
            if (what == "INDEX") break;
        }
    }

    void AlterTable(List<Node> n)
    {
        // ALTER PROCEDURE and ALTER VIEW are refused, so changing a procedure takes DROP and then
        // CREATE.
        if (!n[1].Is("TABLE")) throw new SqlError(40000, $"ALTER {n[1].Text} is not supported by the stand-in.");
        int i = 2; var nameParts = new List<Node>();
        while (i < n.Count && (n[i].IsName || n[i].Kind == K.Dot) && !n[i].Is("ADD", "DROP", "ALTER", "WITH", "NOCHECK", "CHECK")) nameParts.Add(n[i++]);
        string name = Sql.ObjName(nameParts);
        var t = Table(name) ?? throw new SqlError(4902, $"Cannot find the object \"{name}\" because it does not exist or you do not have permissions.");
        if (n[i].Is("WITH")) i += 2;                                             // WITH CHECK / NOCHECK
        if (n[i].Is("NOCHECK", "CHECK") && n[i + 1].Is("CONSTRAINT")) return;   // constraints are not enforced
        var rest = n.Skip(i + 1).ToList();
        if (n[i].Is("ADD"))
        {
            foreach (var d in Sql.Split(rest))
            {
                if (d[0].Is("CONSTRAINT") && d.Count > 2 && d[2].Is("DEFAULT"))
                {
                    int f = d.FindIndex(x => x.Is("FOR"));
                    var c = t.Col(d[f + 1].Text) ?? throw new SqlError(1752, $"Column '{d[f + 1].Text}' in table '{name}' is invalid for creating a default constraint.");
                    if (c.Default != null) throw new SqlError(1781, $"Column already has a DEFAULT bound to it.");
                    c.Default = Sql.Emit(d.GetRange(3, f - 3), false); c.DefaultName = d[1].Text;
                }
                else if (!TableConstraint(d, t))
                {
                    var (c, _) = ParseColumn(d[0].Is("COLUMN") ? d.Skip(1).ToList() : d);
                    if (t.Col(c.Name) != null) throw new SqlError(2705, $"Column names in each table must be unique. Column name '{c.Name}' in table '{name}' is specified more than once.");
                    t.Cols.Add(c);
                }
            }
        }
        else if (n[i].Is("DROP"))
        {
            if (rest.Count > 0 && rest[0].Is("CONSTRAINT"))
            {
                foreach (var d in Sql.Split(rest.Skip(1).ToList()))
                {
                    string cn = d[0].Text; var c = t.Cols.FirstOrDefault(x => cn.Equals(x.DefaultName, StringComparison.OrdinalIgnoreCase));
                    if (c != null) { c.Default = null; c.DefaultName = null; continue; }
                    if (t.Cons.RemoveAll(k => cn.Equals(k.Name, StringComparison.OrdinalIgnoreCase)) == 0) throw new SqlError(3728, $"'{cn}' is not a constraint.");
                }
            }
            else
            {
                foreach (var d in Sql.Split(rest.Skip(rest.Count > 0 && rest[0].Is("COLUMN") ? 1 : 0).ToList()))
                {
                    var c = t.Col(d[0].Text) ?? throw new SqlError(4924, $"ALTER TABLE DROP COLUMN failed because column '{d[0].Text}' does not exist in table '{name}'.");
                    if (c.DefaultName != null) throw new SqlError(5074, $"The object '{c.DefaultName}' is dependent on column '{c.Name}'.");
                    t.Cols.Remove(c); t.Cons.RemoveAll(k => k.Cols.Contains(c.Name, StringComparer.OrdinalIgnoreCase));
                }
                if (t.Cols.Count == 0) throw new SqlError(4923, "ALTER TABLE DROP COLUMN failed because it would leave the table without columns.");
            }
        }
        else if (n[i].Is("ALTER") && rest.Count > 1 && rest[0].Is("COLUMN"))
        {
            var (nc, _) = ParseColumn(rest.Skip(1).ToList());
            var c = t.Col(nc.Name) ?? throw new SqlError(4924, $"ALTER TABLE ALTER COLUMN failed because column '{nc.Name}' does not exist in table '{name}'.");
            c.Type = nc.Type; c.NotNull = nc.NotNull || c.Identity;
        }
        else throw new SqlError(102, $"Incorrect syntax near '{n[i].Text}'.");
        Rebuild(t);
    }

    void Backup(List<Node> n)
    {
        if (!n[1].Is("DATABASE")) throw new SqlError(40000, "Only BACKUP DATABASE is supported by the stand-in.");
        string db = n[2].Text;
        int d = n.FindIndex(x => x.Is("DISK"));
        var pathNode = d >= 0 ? n.Skip(d).FirstOrDefault(x => x.Kind == K.Str) : null;
        if (pathNode == null) throw new SqlError(102, "Incorrect syntax: BACKUP DATABASE needs TO DISK = 'file'.");
        if (_tranCount > 0) throw new SqlError(3021, "Cannot perform a backup or restore operation within a transaction.");
        // The DISK path is a Windows server's path: "\" separates its folders here too.
        string path = pathNode.Text.Replace('\\', Path.DirectorySeparatorChar);
        var dir = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!Directory.Exists(dir)) throw new SqlError(3201, $"Cannot open backup device '{path}'. Operating system error 3(The system cannot find the path specified.).");
        if (File.Exists(path)) File.Delete(path);
        // VACUUM INTO writes a SQLite database file, not a SQL Server backup set. RESTORE falls to
        // the syntax error in Simple.
        if (db.Equals(DbName, StringComparison.OrdinalIgnoreCase)) Exec("VACUUM INTO @p", ("@p", path));
        else
        {
            using var c = OpenFile(DbPath(db, true));
            using var cmd = c.CreateCommand(); cmd.CommandText = "VACUUM INTO @p"; cmd.Parameters.AddWithValue("@p", path); cmd.ExecuteNonQuery();
        }
        _w.Message(false, 3014, 1, 0, $"BACKUP DATABASE successfully processed (database '{db}' copied to '{path}').");
    }

    // ------------------------------------------------------------------ variables
    void Declare(List<Node> n, Scope sc)
    {
        foreach (var d in Sql.Split(n.Skip(1).ToList()))
        {
            int j = 1; if (d[j].Is("AS")) j++;
            if (d[j].Is("TABLE", "CURSOR")) throw new SqlError(40000, "Table variables and cursors are not supported by the stand-in.");
            int eq = d.FindIndex(x => x.IsOp("="));
            var type = SqlType.Parse(Sql.Emit(d.GetRange(j, (eq < 0 ? d.Count : eq) - j), false));
            if (type.Name == "timestamp") type = new SqlType("varbinary", 8);
            sc.Vars[d[0].Text] = new Var { Type = type, Value = eq < 0 ? null : Eval(d.Skip(eq + 1).ToList(), sc, type) };
        }
    }

    void Set(List<Node> n, Scope sc)
    {
        if (n.Count > 2 && n[1].Kind == K.Var)
        {
            if (!sc.Vars.TryGetValue(n[1].Text, out var v)) throw new SqlError(137, $"Must declare the scalar variable \"{n[1].Text}\".");
            var expr = n.Skip(3).ToList();
            if (!n[2].IsOp("=")) { expr.Insert(0, new Node(K.Op, n[2].Text)); expr.Insert(0, n[1]); }   // SET @x += 1 style
            v.Value = Eval(expr, sc, v.Type); _rowCount = 1;
            return;
        }
        string opt = n.Count > 1 ? n[1].Upper : "";
        bool on = n[^1].Is("ON");
        // NOCOUNT set inside a procedure stays set after the procedure returns. SQL Server
        // restores SET options changed in a procedure when it ends.
        if (opt == "NOCOUNT") _nocount = on;
        else if (opt == "FMTONLY") _fmtOnly = on;
        // other SET options (ANSI_NULLS, QUOTED_IDENTIFIER, TRANSACTION ISOLATION LEVEL, NO_BROWSETABLE, ...) are accepted and ignored
    }

    void ExecStmt(List<Node> n, Scope sc)
    {
        if (n.Count >= 2 && n[1].Kind == K.Group)
        {
            var text = System.Convert.ToString(Eval(n[1].Kids, sc), CultureInfo.InvariantCulture);
            RunNested(text);
            return;
        }
        int j = 1; string retVar = null;
        if (n[j].Kind == K.Var && j + 1 < n.Count && n[j + 1].IsOp("=")) { retVar = n[j].Text; j += 2; }
        var nameParts = new List<Node>();
        while (j < n.Count && (n[j].IsName || n[j].Kind == K.Dot) && !(nameParts.Count > 0 && nameParts[^1].IsName && n[j].IsName)) nameParts.Add(n[j++]);
        string name = Sql.ObjName(nameParts);
        var args = new List<Arg>(); var outVars = new Dictionary<int, string>();
        foreach (var a0 in Sql.Split(n.Skip(j).ToList()))
        {
            var a = a0; string pn = null; bool output = false;
            if (a.Count > 2 && a[0].Kind == K.Var && a[1].IsOp("=")) { pn = a[0].Text; a = a.Skip(2).ToList(); }
            if (a.Count > 1 && a[^1].Is("OUTPUT", "OUT")) { output = true; a = a.Take(a.Count - 1).ToList(); }
            if (a.Count == 1 && a[0].Is("DEFAULT")) continue;
            var t = a.Count == 1 && a[0].Kind == K.Var ? VarType(a[0].Text) : null;
            if (output && a.Count == 1 && a[0].Kind == K.Var) outVars[args.Count] = a[0].Text;
            args.Add(new Arg(pn, Eval(a, sc), t ?? SqlType.NVarChar, output));
        }
        _procDepth++;
        try
        {
            var (status, psc) = CallProc(name, args);
            foreach (var (k, vn) in outVars)
            {
                var target = sc.Vars[vn];
                var src = args[k].Name != null ? args[k].Name : null;
                if (src != null && psc.Vars.TryGetValue(src, out var pv)) target.Value = Convert(target.Type, pv.Value);
                else if (src == null && psc.Vars.Count > k) target.Value = Convert(target.Type, psc.Vars.Values.ElementAt(k).Value);
            }
            if (retVar != null) sc.Vars[retVar].Value = status;
        }
        finally { _procDepth--; }
    }

    void RunNested(string text) => Run(Sql.ParseBatch(text), new Scope());

    // ------------------------------------------------------------------ procedures
    void CreateProc(ProcStmt p)
    {
        if ((long)Scalar("SELECT count(*) FROM __procs WHERE name = @n", ("@n", p.Name)) > 0)
            throw new SqlError(2714, $"There is already an object named '{p.Name}' in the database.");
        Exec("INSERT INTO __procs (name, params, body) VALUES (@n, @p, @b)", ("@n", p.Name), ("@p", p.Params), ("@b", p.Body));
    }

    static List<(string name, SqlType type, List<Node> dflt, bool output)> ParseParams(string text)
    {
        var r = new List<(string, SqlType, List<Node>, bool)>();
        foreach (var d in Sql.Split(Sql.Nest(Sql.Lex(text ?? ""))))
        {
            if (d.Count == 0) continue;
            int eq = d.FindIndex(x => x.IsOp("=")); bool output = d.Any(x => x.Is("OUTPUT", "OUT"));
            int typeEnd = eq >= 0 ? eq : d.FindIndex(x => x.Is("OUTPUT", "OUT", "READONLY", "VARYING")); if (typeEnd < 0) typeEnd = d.Count;
            int ts = d.Count > 1 && d[1].Is("AS") ? 2 : 1;
            var dflt = eq >= 0 ? d.Skip(eq + 1).TakeWhile(x => !x.Is("OUTPUT", "OUT", "READONLY")).ToList() : null;
            r.Add((d[0].Text, SqlType.Parse(Sql.Emit(d.GetRange(ts, typeEnd - ts), false)), dflt, output));
        }
        return r;
    }

    readonly Dictionary<string, List<Stmt>> _parsed = new();

    (int status, Scope scope) CallProc(string name, List<Arg> args)
    {
        var sc = new Scope();
        name = Sql.ObjName(name);
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            if (args.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
            string stmt = args[0].Value as string;
            string decl = args.Count > 1 && (args[1].Name == null || args[1].Name.Equals("@params", StringComparison.OrdinalIgnoreCase)) ? args[1].Value as string : null;
            var pars = ParseParams(decl); var vals = args.Skip(decl != null ? 2 : 1).ToList();
            for (int k = 0; k < pars.Count; k++)
            {
                var a = vals.FirstOrDefault(x => x.Name != null && x.Name.Equals(pars[k].name, StringComparison.OrdinalIgnoreCase)) ?? (k < vals.Count && vals[k].Name == null ? vals[k] : null);
                sc.Vars[pars[k].name] = new Var { Type = pars[k].type, Value = a == null ? null : Convert(pars[k].type, a.Value) };
            }
            Run(Sql.ParseBatch(stmt ?? ""), sc);
            return (0, sc);
        }
        string ps, body;
        using (var cmd = _db.CreateCommand())
        {
            cmd.CommandText = "SELECT params, body FROM __procs WHERE name = @n"; cmd.Parameters.AddWithValue("@n", name);
            using var r = cmd.ExecuteReader();
            if (!r.Read()) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            ps = r.IsDBNull(0) ? "" : r.GetString(0); body = r.GetString(1);
        }
        var decls = ParseParams(ps);
        foreach (var a in args.Where(a => a.Name != null))
            if (!decls.Any(d => d.name.Equals(a.Name, StringComparison.OrdinalIgnoreCase))) throw new SqlError(8145, $"{a.Name} is not a parameter for procedure {name}.");
        // Positional arguments beyond the declared parameters are ignored. SQL Server rejects such
        // a call with error 8144.
        for (int k = 0; k < decls.Count; k++)
        {
            var d = decls[k];
            var a = args.FirstOrDefault(x => x.Name != null && x.Name.Equals(d.name, StringComparison.OrdinalIgnoreCase)) ?? (k < args.Count && args[k].Name == null ? args[k] : null);
            object v;
            if (a != null) v = Convert(d.type, a.Value);
            else if (d.dflt != null) v = Eval(d.dflt, sc, d.type);
            else throw new SqlError(201, $"Procedure or function '{name}' expects parameter '{d.name}', which was not supplied.");
            sc.Vars[d.name] = new Var { Type = d.type, Value = v };
        }
        if (!_parsed.TryGetValue(body, out var stmts)) _parsed[body] = stmts = Sql.ParseBatch(body);
        Run(stmts, sc);
        return (sc.Return ?? 0, sc);
    }

    // ------------------------------------------------------------------ transactions
    byte[] Descriptor() => BitConverter.GetBytes(_tranId);

    public void BeginTran(string name)
    {
        // BEGIN IMMEDIATE takes SQLite's write lock on the whole file until COMMIT or ROLLBACK, so
        // other sessions cannot write meanwhile and wait up to the 15-second busy_timeout. SQL
        // Server locks only the rows or pages it touches.
        if (_tranCount == 0) { Exec("BEGIN IMMEDIATE"); _tranId++; _savepoints.Clear(); _w.EnvChangeBytes(8, Descriptor(), null); }
        _tranCount++;
    }

    public void CommitTran()
    {
        if (_tranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--_tranCount == 0) { Exec("COMMIT"); _w.EnvChangeBytes(9, null, Descriptor()); }
    }

    public void RollbackTran(string name)
    {
        // A name that is not a savepoint rolls back the whole transaction, whatever the name. SQL
        // Server accepts only the outermost transaction's name there and reports error 6401
        // otherwise.
        if (!string.IsNullOrEmpty(name) && _savepoints.Contains(name, StringComparer.OrdinalIgnoreCase)) { Exec($"ROLLBACK TO {Sql.Quote(name)}"); return; }
        if (_tranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        Exec("ROLLBACK"); _tranCount = 0; _savepoints.Clear(); _catalog = null;
        _w.EnvChangeBytes(10, null, Descriptor());
    }

    public void SaveTran(string name)
    {
        if (_tranCount == 0) throw new SqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
        Exec($"SAVEPOINT {Sql.Quote(name)}"); _savepoints.Add(name);
    }
}

/// <summary>T-SQL functions that SQLite lacks, registered on every connection, and date helpers.</summary>
public static class Functions
{
    /// <summary>
    /// Values keep whole milliseconds, while SQL Server's datetime rounds to .000, .003 or .007 of
    /// a second.
    /// </summary>
    public static string FormatDate(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    static readonly string[] Formats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd",
        "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss", "M/d/yyyy h:mm tt", "M/d/yyyy H:mm", "M/d/yyyy", "M/d/yyyy h:mm:ss.FFF tt", "M/d/yyyy H:mm:ss.FFF" };

    public static DateTime? ParseDate(string s)
    {
        s = s?.Trim(); if (string.IsNullOrEmpty(s)) return null;
        // Slash forms are read month first only. SET DATEFORMAT and SET LANGUAGE have no effect
        // here.
        if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
        if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
        return null;
    }

    static DateTime? D(object o) => o switch { null => null, string s => ParseDate(s), double x => new DateTime(1900, 1, 1).AddDays(x), long l => new DateTime(1900, 1, 1).AddDays(l), _ => null };

    /// <summary>
    /// Fractional counts are kept for week, day, hour, minute, second and millisecond, so
    /// dateadd(hour, 1.5, d) adds 90 minutes. SQL Server truncates the number to an integer first.
    /// </summary>
    static DateTime Add(string part, double n, DateTime d) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => d.AddYears((int)n), "quarter" or "qq" or "q" => d.AddMonths(3 * (int)n), "month" or "mm" or "m" => d.AddMonths((int)n),
        "week" or "wk" or "ww" => d.AddDays(7 * n), "hour" or "hh" => d.AddHours(n), "minute" or "mi" or "n" => d.AddMinutes(n),
        "second" or "ss" or "s" => d.AddSeconds(n), "millisecond" or "ms" => d.AddMilliseconds(n), _ => d.AddDays(n)
    };

    /// <summary>
    /// Week, minute and second count elapsed whole units rather than boundaries crossed. From
    /// 10:00:59 to 10:01:00 gives 0 minutes here and 1 in SQL Server.
    /// </summary>
    static long Diff(string part, DateTime a, DateTime b) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => b.Year - a.Year, "quarter" or "qq" or "q" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
        "month" or "mm" or "m" => (b.Year - a.Year) * 12 + b.Month - a.Month, "week" or "wk" or "ww" => (long)Math.Floor((b.Date - a.Date).TotalDays / 7),
        "hour" or "hh" => (long)(new DateTime(b.Year, b.Month, b.Day, b.Hour, 0, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, 0, 0)).TotalHours,
        "minute" or "mi" or "n" => (long)Math.Floor((b - a).TotalMinutes), "second" or "ss" or "s" => (long)Math.Floor((b - a).TotalSeconds),
        "millisecond" or "ms" => (long)(b - a).TotalMilliseconds, _ => (long)(b.Date - a.Date).TotalDays
    };

    /// <summary>
    /// week is not a case here, so datepart(week, d) falls to the default and returns the day of
    /// the month. weekday always counts Sunday as 1, ignoring SET DATEFIRST.
    /// </summary>
    static long Part(string part, DateTime d) => part.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => d.Year, "quarter" or "qq" or "q" => (d.Month - 1) / 3 + 1, "month" or "mm" or "m" => d.Month,
        "dayofyear" or "dy" or "y" => d.DayOfYear, "weekday" or "dw" => (int)d.DayOfWeek + 1, "hour" or "hh" => d.Hour,
        "minute" or "mi" or "n" => d.Minute, "second" or "ss" or "s" => d.Second, "millisecond" or "ms" => d.Millisecond, _ => d.Day
    };

    public static void Register(SqliteConnection c)
    {
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        c.CreateFunction("__rowversion", (long v) => { var b = BitConverter.GetBytes(v); if (BitConverter.IsLittleEndian) Array.Reverse(b); return b; }, true);
        c.CreateFunction("__objname", (string s) => Sql.ObjName(s), true);
        c.CreateFunction("charindex", (string a, string b) => a == null || b == null ? (long?)null : b.IndexOf(a, StringComparison.OrdinalIgnoreCase) + 1, true);
        c.CreateFunction("charindex", (string a, string b, long s) => a == null || b == null ? (long?)null : b.IndexOf(a, (int)Math.Clamp(s - 1, 0, b.Length), StringComparison.OrdinalIgnoreCase) + 1, true);
        // A negative length gives an empty string here; SQL Server's LEFT and RIGHT raise an
        // error.
        c.CreateFunction("__left", (string s, long n) => s?[..(int)Math.Clamp(n, 0, s.Length)], true);
        c.CreateFunction("__right", (string s, long n) => s?[(s.Length - (int)Math.Clamp(n, 0, s.Length))..], true);
        // A negative count gives an empty string, where SQL Server's REPLICATE and SPACE return
        // NULL.
        c.CreateFunction("replicate", (string s, long n) => s == null ? null : string.Concat(Enumerable.Repeat(s, (int)Math.Max(0, n))), true);
        c.CreateFunction("space", (long n) => new string(' ', (int)Math.Max(0, n)), true);
        c.CreateFunction("__dt", (object o) => D(o) is DateTime d ? FormatDate(d) : null, true);
        c.CreateFunction("dateadd", (string p, double n, object d) => D(d) is DateTime x ? FormatDate(Add(p, n, x)) : null, true);
        c.CreateFunction("datediff", (string p, object a, object b) => D(a) is DateTime x && D(b) is DateTime y ? Diff(p, x, y) : (long?)null, true);
        c.CreateFunction("datepart", (string p, object d) => D(d) is DateTime x ? Part(p, x) : (long?)null, true);
        c.CreateFunction("year", (object d) => D(d)?.Year, true);
        c.CreateFunction("month", (object d) => D(d)?.Month, true);
        c.CreateFunction("day", (object d) => D(d)?.Day, true);
    }
}
