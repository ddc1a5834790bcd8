// SQL Server stand-in for this project (a plain stand-in over SQLite, not the real server):
// the T-SQL side - lexer, statement/control-flow parser, and the translation of T-SQL forms to SQLite.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

public enum K { Id, QId, Str, Num, Var, Op, Comma, Semi, Dot, Blob, Group, Raw }

/// <summary>A token, or a parenthesised group of nodes.</summary>
public sealed class Node
{
    public K Kind; public string Text; public int Pos, End; public List<Node> Kids;
    public Node(K k, string t, int pos = 0, int end = 0) { Kind = k; Text = t; Pos = pos; End = end; }
    public static Node Group(List<Node> kids) => new(K.Group, "()") { Kids = kids };
    public static Node Raw(string s) => new(K.Raw, s);
    public bool Is(string kw) => Kind == K.Id && string.Equals(Text, kw, StringComparison.OrdinalIgnoreCase);
    public bool Is(params string[] kws) => Kind == K.Id && kws.Any(k => string.Equals(Text, k, StringComparison.OrdinalIgnoreCase));
    public bool IsOp(string o) => Kind == K.Op && Text == o;
    public bool IsName => Kind is K.Id or K.QId;
    public string Upper => Text.ToUpperInvariant();
    public override string ToString() => Sql.Emit(new List<Node> { this });
}

public abstract class Stmt { }
public sealed class BlockStmt : Stmt { public List<Stmt> Body = new(); }
public sealed class IfStmt : Stmt { public List<Node> Cond; public Stmt Then, Else; public bool Loop; }
public sealed class SimpleStmt : Stmt { public List<Node> N; public string Src; }
public sealed class ProcStmt : Stmt { public string Name, Params, Body; }

public static class Sql
{
    static readonly string[] StatementStarts = { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "DECLARE", "SET", "IF",
        "ELSE", "BEGIN", "END", "EXEC", "EXECUTE", "PRINT", "RETURN", "BACKUP", "RESTORE", "COMMIT", "ROLLBACK", "TRUNCATE", "WHILE",
        "USE", "GO", "RAISERROR", "BREAK", "CONTINUE", "SAVE", "GRANT" };

    // ------------------------------------------------------------------ lexer
    public static List<Node> Lex(string s)
    {
        var r = new List<Node>(); int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            // A block comment with no closing mark runs silently to the end of the text here,
            // while SQL Server reports a missing end comment mark.
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                    else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < n);
                continue;
            }
            int st = i;
            // An N prefix is dropped here, so N'x' and 'x' give the same token. A quote with no
            // closing mark ends the string at the end of the text, where SQL Server raises its
            // unclosed quotation mark error instead.
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder(); i++;
                while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                r.Add(new Node(K.Str, sb.ToString(), st, i)); continue;
            }
            if (c == '[' || c == '"')
            {
                char close = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                r.Add(new Node(K.QId, sb.ToString(), st, i)); continue;
            }
            if (c == '@')
            {
                i++; if (i < n && s[i] == '@') i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '#' or '$' or '@')) i++;
                r.Add(new Node(K.Var, s[st..i], st, i)); continue;
            }
            if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
            {
                i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                r.Add(new Node(K.Blob, s[(st + 2)..i], st, i)); continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] is '+' or '-'))
                { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                r.Add(new Node(K.Num, s[st..i], st, i)); continue;
            }
            if (char.IsLetter(c) || c is '_' or '#')
            {
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '#' or '$' or '@')) i++;
                r.Add(new Node(K.Id, s[st..i], st, i)); continue;
            }
            i++;
            switch (c)
            {
                case ',': r.Add(new Node(K.Comma, ",", st, i)); break;
                case ';': r.Add(new Node(K.Semi, ";", st, i)); break;
                case '.': r.Add(new Node(K.Dot, ".", st, i)); break;
                default:
                    string two = i < n ? s.Substring(st, 2) : "";
                    if (two is "*=" or "=*" or "!=" or "<>" or "<=" or ">=" or "!<" or "!>" or "||")
                    {
                        // "=*" only when it is an outer-join operator, not "= *" in e.g. "COUNT(*)=..."
                        i++; r.Add(new Node(K.Op, two, st, i));
                    }
                    else r.Add(new Node(K.Op, c.ToString(), st, i));
                    break;
            }
        }
        return r;
    }

    /// <summary>Turns ( ... ) into Group nodes.</summary>
    public static List<Node> Nest(List<Node> toks)
    {
        var stack = new Stack<(List<Node> list, int pos)>(); var cur = new List<Node>();
        foreach (var t in toks)
        {
            if (t.IsOp("(")) { stack.Push((cur, t.Pos)); cur = new List<Node>(); }
            else if (t.IsOp(")"))
            {
                if (stack.Count == 0) throw new SqlError(102, "Incorrect syntax near ')'.");
                var (outer, pos) = stack.Pop(); outer.Add(new Node(K.Group, "()", pos, t.End) { Kids = cur }); cur = outer;
            }
            else cur.Add(t);
        }
        if (stack.Count > 0) throw new SqlError(102, "Incorrect syntax near '('.");
        return cur;
    }

    // ------------------------------------------------------------------ statements
    public static List<Stmt> ParseBatch(string src)
    {
        var nodes = Nest(Lex(src)); int i = 0; var list = new List<Stmt>();
        while (i < nodes.Count)
        {
            // GO is skipped here as a separator. SQL Server itself rejects GO sent inside a batch,
            // because GO is only a batch separator for client tools.
            if (nodes[i].Kind == K.Semi || nodes[i].Is("GO")) { i++; continue; }
            list.Add(ParseStmt(nodes, ref i, src));
        }
        return list;
    }

    static Stmt ParseStmt(List<Node> n, ref int i, string src)
    {
        while (i < n.Count && n[i].Kind == K.Semi) i++;
        if (i >= n.Count) return new BlockStmt();
        var t = n[i];
        if (t.Is("BEGIN") && !(i + 1 < n.Count && n[i + 1].Is("TRAN", "TRANSACTION", "DISTRIBUTED")))
        {
            i++; var b = new BlockStmt();
            while (true)
            {
                while (i < n.Count && n[i].Kind == K.Semi) i++;
                if (i >= n.Count) throw new SqlError(102, "Incorrect syntax: BEGIN without END.");
                if (n[i].Is("END")) { i++; break; }
                b.Body.Add(ParseStmt(n, ref i, src));
            }
            return b;
        }
        if (t.Is("IF") || t.Is("WHILE"))
        {
            i++; var s = new IfStmt { Loop = t.Is("WHILE"), Cond = Take(n, ref i, true) };
            s.Then = ParseStmt(n, ref i, src);
            int j = i; while (j < n.Count && n[j].Kind == K.Semi) j++;
            if (!s.Loop && j < n.Count && n[j].Is("ELSE")) { i = j + 1; s.Else = ParseStmt(n, ref i, src); }
            return s;
        }
        if ((t.Is("CREATE") || t.Is("ALTER")) && i + 1 < n.Count && n[i + 1].Is("PROC", "PROCEDURE"))
        {
            int j = i + 2; var name = new List<Node>();
            while (j < n.Count && (n[j].IsName || n[j].Kind == K.Dot) && !n[j].Is("AS")) name.Add(n[j++]);
            int ps = j; while (j < n.Count && !n[j].Is("AS")) j++;
            if (j >= n.Count) throw new SqlError(102, "Incorrect syntax near the end of CREATE PROCEDURE: AS expected.");
            var pars = n.GetRange(ps, j - ps);
            // WITH RECOMPILE or WITH ENCRYPTION is cut from the parameter text and has no effect,
            // unlike SQL Server, which applies the option.
            if (pars.Count > 0 && pars[^1].Is("RECOMPILE", "ENCRYPTION")) pars.RemoveRange(pars.Count - 2, 2);
            if (pars.Count == 1 && pars[0].Kind == K.Group) pars = pars[0].Kids;
            var p = new ProcStmt { Name = ObjName(name), Params = Emit(pars, false), Body = src[n[j].End..] };
            i = n.Count; return p;
        }
        if (t.Is("CREATE") && i + 1 < n.Count && n[i + 1].Is("VIEW", "TRIGGER", "FUNCTION"))
        {
            var s = new SimpleStmt { N = n.GetRange(i, n.Count - i), Src = src[t.Pos..] }; i = n.Count; return s;
        }
        int start = i; var nodes = Take(n, ref i, false);
        return new SimpleStmt { N = nodes, Src = src[n[start].Pos..nodes[^1].End] };
    }

    /// <summary>Takes the nodes of one statement (or IF condition) up to the next statement start.</summary>
    static List<Node> Take(List<Node> n, ref int i, bool condition)
    {
        var r = new List<Node>(); string kw = condition ? "" : n[i].Upper;
        bool sawSet = false, sawValues = false, alterAction = false; int caseDepth = 0;
        for (; i < n.Count; i++)
        {
            var t = n[i];
            if (t.Kind == K.Semi) { if (!condition) i++; break; }
            if (r.Count > 0 || condition)
            {
                if (t.Is("CASE")) caseDepth++;
                else if (t.Is("END") && caseDepth > 0) { caseDepth--; r.Add(t); continue; }
                else if (t.Is("ELSE") && caseDepth > 0) { r.Add(t); continue; }
                var prev = r.Count > 0 ? r[^1] : null;
                if (t.Kind == K.Id && StatementStarts.Contains(t.Upper) && !(prev != null && prev.Kind == K.Dot) && (r.Count > 0 || condition))
                {
                    string u = t.Upper; bool boundary = true;
                    if (u == "SELECT" && prev != null && prev.Is("UNION", "ALL", "EXCEPT", "INTERSECT")) boundary = false;
                    else if (u == "SELECT" && kw == "INSERT" && !sawValues) { sawValues = true; boundary = false; }
                    else if (u == "SET" && kw == "UPDATE" && !sawSet) { sawSet = true; boundary = false; }
                    else if ((u is "DROP" or "ALTER") && kw == "ALTER" && !alterAction) { alterAction = true; boundary = false; }
                    else if ((u is "DELETE" or "UPDATE") && prev != null && prev.Is("ON")) boundary = false;
                    if (boundary) break;
                }
                if (t.Is("VALUES")) sawValues = true;
                if (kw == "ALTER" && t.Is("ADD", "NOCHECK", "CHECK", "WITH") && r.Count >= 3) alterAction = true;
            }
            r.Add(t);
        }
        if (r.Count == 0) throw new SqlError(102, "Incorrect syntax near '" + (i < n.Count ? n[i].Text : "end of batch") + "'.");
        return r;
    }

    // ------------------------------------------------------------------ helpers
    public static List<List<Node>> Split(List<Node> n, K sep = K.Comma)
    {
        var r = new List<List<Node>> { new() };
        foreach (var t in n) if (t.Kind == sep) r.Add(new()); else r[^1].Add(t);
        if (r.Count == 1 && r[0].Count == 0) r.Clear();
        return r;
    }

    /// <summary>"[dbo].[T]", "dbo.T", "N'[dbo].[x]'" -> "T".</summary>
    public static string ObjName(string s)
    {
        if (s == null) return null;
        var parts = s.Split('.'); var last = parts[^1].Trim();
        if (last.Length == 0 && parts.Length > 1) last = parts[^2];
        return last.Trim().Trim('[', ']', '"').Trim();
    }
    public static string ObjName(List<Node> n) => n.Where(x => x.IsName).Select(x => x.Text).LastOrDefault();

    public static string Quote(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
    public static string Literal(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";

    /// <summary>Writes nodes back as SQL text (SQLite flavour when sqlite is true).</summary>
    public static string Emit(List<Node> n, bool sqlite = true)
    {
        var sb = new StringBuilder(); Node prev = null;
        foreach (var t in n)
        {
            if (prev != null && t.Kind != K.Dot && prev.Kind != K.Dot && t.Kind != K.Comma) sb.Append(' ');
            switch (t.Kind)
            {
                case K.QId: sb.Append(sqlite ? Quote(t.Text) : "[" + t.Text.Replace("]", "]]") + "]"); break;
                case K.Str: sb.Append(Literal(t.Text)); break;
                case K.Blob: sb.Append(sqlite ? "X'" + (t.Text.Length % 2 == 1 ? "0" : "") + t.Text + "'" : "0x" + t.Text); break;
                case K.Group: sb.Append('(').Append(Emit(t.Kids, sqlite)).Append(')'); break;
                default: sb.Append(t.Text); break;
            }
            prev = t;
        }
        return sb.ToString();
    }

    public static int MatchEnd(List<Node> n, int i)   // i at CASE -> index of its END
    {
        int d = 0;
        for (; i < n.Count; i++) { if (n[i].Is("CASE")) d++; else if (n[i].Is("END") && --d == 0) return i; }
        return n.Count - 1;
    }

    static readonly Regex DateLit = new(@"^(\d{4}-\d{1,2}-\d{1,2}([ T]\d{1,2}:\d{2}(:\d{2}(\.\d{1,7})?)?)?|\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2}(\.\d{1,7})?)?( ?[AaPp][Mm])?)?)$");
    public static bool LooksLikeDate(string s) => s.Length >= 8 && DateLit.IsMatch(s.Trim());
}

/// <summary>What the translator needs to know about names: column types and variable types.</summary>
public interface INameInfo
{
    SqlType ColumnType(string table, string column);   // table may be null: any referenced table
    bool IsTable(string name);
    SqlType VarType(string name);
    string DbName { get; }
}

/// <summary>Translates one T-SQL statement (as nodes) to SQLite text; also infers result column types.</summary>
public sealed class Translator
{
    readonly INameInfo _info;
    public readonly HashSet<string> Vars = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Aliases = new(StringComparer.OrdinalIgnoreCase);   // alias -> table
    readonly Dictionary<string, List<Item>> Derived = new(StringComparer.OrdinalIgnoreCase); // alias -> derived table's items
    public Translator(INameInfo info) { _info = info; }

    static readonly HashSet<string> NotAlias = new(StringComparer.OrdinalIgnoreCase) { "WHERE", "ON", "JOIN", "INNER", "LEFT", "RIGHT",
        "OUTER", "CROSS", "FULL", "GROUP", "ORDER", "UNION", "SET", "VALUES", "WITH", "AS", "HAVING", "SELECT", "FROM", "AND", "OR", "EXCEPT", "INTERSECT", "INTO" };

    public void CollectAliases(List<Node> n)
    {
        for (int i = 0; i < n.Count; i++)
        {
            var t = n[i];
            if (t.Kind == K.Group)
            {
                CollectAliases(t.Kids);
                int a = i + 1; if (a < n.Count && n[a].Is("AS")) a++;
                if (t.Kids.Count > 0 && t.Kids[0].Is("SELECT") && a < n.Count && n[a].IsName && !NotAlias.Contains(n[a].Text))
                    Derived[n[a].Text] = SelectItems(t.Kids);
                continue;
            }
            if (!t.IsName || (i > 0 && n[i - 1].Kind == K.Dot && !(i > 1 && (n[i - 2].Is("dbo") || n[i - 2].Kind == K.Dot))) || !_info.IsTable(t.Text)) continue;
            if (i + 1 < n.Count && n[i + 1].Kind == K.Dot) continue;
            Aliases[t.Text] = t.Text;
            int j = i + 1; if (j < n.Count && n[j].Is("AS")) j++;
            if (j < n.Count && n[j].IsName && !NotAlias.Contains(n[j].Text)) Aliases[n[j].Text] = t.Text;
        }
    }

    public string Translate(List<Node> n)
    {
        CollectAliases(n);
        return Sql.Emit(Rewrite(n));
    }

    // ------------------------------------------------------------------ rewriting
    public List<Node> Rewrite(List<Node> n)
    {
        n = StripSchema(n);
        n = SelectForms(n);
        var r = new List<Node>();
        for (int i = 0; i < n.Count; i++)
        {
            var t = n[i]; var next = i + 1 < n.Count ? n[i + 1] : null;
            if (t.Kind == K.Group) { r.Add(Node.Group(Rewrite(t.Kids))); continue; }
            if (t.Kind == K.Var)
            {
                // @@ERROR is always 0 here, where SQL Server gives the error number of the last
                // statement. @@SPID is always 51, @@NESTLEVEL is always 1 and @@FETCH_STATUS is
                // always -1, instead of the real session id, nesting depth and last fetch status.
                string v = t.Text.ToUpperInvariant() switch
                {
                    "@@ROWCOUNT" => "@__rowcount", "@@IDENTITY" => "@__identity", "@@TRANCOUNT" => "@__trancount",
                    "@@ERROR" => "0", "@@SPID" => "51", "@@FETCH_STATUS" => "-1", "@@NESTLEVEL" => "1",
                    "@@VERSION" => "'Microsoft SQL Server (SQLite stand-in)'", "@@SERVERNAME" => "'SQLSTANDIN'", _ => null
                };
                // Any other @@ name fails with error 137 as if it were an undeclared variable,
                // even one SQL Server does provide, such as @@LANGUAGE.
                if (v == null && t.Text.StartsWith("@@")) throw new SqlError(137, $"Must declare the scalar variable \"{t.Text}\".");
                v ??= t.Text.ToLowerInvariant();
                if (v.StartsWith("@")) { Vars.Add(v); r.Add(new Node(K.Var, v)); } else r.Add(Node.Raw(v));
                continue;
            }
            if (t.Kind == K.Str && Sql.LooksLikeDate(t.Text) && Functions.ParseDate(t.Text) is DateTime d) { r.Add(new Node(K.Str, Functions.FormatDate(d))); continue; }
            if (t.IsOp("!<")) { r.Add(new Node(K.Op, ">=")); continue; }
            if (t.IsOp("!>")) { r.Add(new Node(K.Op, "<=")); continue; }
            // Any *= or =* still left after OuterJoins becomes a plain inner equality here. SQL
            // Server at compatibility level 90 and above does not accept these operators at all.
            if (t.IsOp("*=") || t.IsOp("=*")) { r.Add(new Node(K.Op, "=")); continue; }
            if (t.Is("CURRENT_TIMESTAMP")) { r.Add(Node.Raw(Now)); continue; }
            // Every collation name other than BINARY or RTRIM becomes SQLite NOCASE. A
            // case-sensitive SQL Server collation, such as one ending in _CS_AS, therefore
            // compares without regard to case here.
            if (t.Is("COLLATE") && next != null) { r.Add(t); r.Add(Node.Raw(next.Is("BINARY", "RTRIM") ? next.Text : "NOCASE")); i++; continue; }
            // Table hints made only of these locking and isolation keywords are dropped and have
            // no effect, as is a bare (NOLOCK) on the next check. SQL Server applies these hints.
            if (t.Is("WITH") && next?.Kind == K.Group && next.Kids.All(k => k.Kind == K.Comma || k.Is("NOLOCK", "READUNCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READPAST", "XLOCK", "NOWAIT", "READCOMMITTED", "SERIALIZABLE")))
            { i++; continue; }
            if (t.Kind == K.Group && t.Kids.Count == 1 && t.Kids[0].Is("NOLOCK")) continue;
            if (t.Is("AS") && next != null && next.Kind == K.Id && !next.Is("SELECT", "WITH", "VALUES")) { r.Add(t); r.Add(new Node(K.QId, next.Text)); i++; continue; }
            if (t.Kind == K.Id && next?.Kind == K.Group && (i == 0 || n[i - 1].Kind != K.Dot))
            {
                var call = Function(t, next.Kids);
                if (call != null) { r.AddRange(call); i++; continue; }
            }
            r.Add(t);
        }
        Concatenation(r);
        return r;
    }

    const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

    List<Node> Function(Node name, List<Node> args)
    {
        List<Node> A(List<Node> x) => Rewrite(x);
        var parts = Sql.Split(args);
        switch (name.Upper)
        {
            // GETDATE and SYSDATETIME both give local time to milliseconds. SYSDATETIME therefore
            // lacks the seven-digit fraction and datetime2 type it has in SQL Server.
            case "GETDATE": case "GETUTCDATE": case "SYSDATETIME": return new() { Node.Raw(name.Is("GETUTCDATE") ? "strftime('%Y-%m-%d %H:%M:%f','now')" : Now) };
            case "ISNULL": return new() { Node.Raw("ifnull"), Node.Group(A(args)) };
            // LEN and DATALENGTH both become SQLite length, which counts the characters of a text
            // value, trailing spaces included. In SQL Server, LEN ignores trailing spaces and
            // DATALENGTH counts bytes, two per character for nvarchar.
            case "LEN": case "DATALENGTH": return new() { Node.Raw("length"), Node.Group(A(args)) };
            case "SUBSTRING": return new() { Node.Raw("substr"), Node.Group(A(args)) };
            case "LEFT": return new() { Node.Raw("__left"), Node.Group(A(args)) };
            case "RIGHT": return new() { Node.Raw("__right"), Node.Group(A(args)) };
            case "COUNT_BIG": return new() { Node.Raw("count"), Node.Group(A(args)) };
            case "SCOPE_IDENTITY": Vars.Add("@__identity"); return new() { new Node(K.Var, "@__identity") };
            // DB_NAME ignores any database id argument and always gives the current database name.
            // SQL Server returns the name of the database with that id.
            case "DB_NAME": return new() { new Node(K.Str, _info.DbName) };
            // These always give dbo whatever the login. In SQL Server, SUSER_SNAME and SUSER_NAME
            // give the login name, for example sa.
            case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "CURRENT_USER": return new() { new Node(K.Str, "dbo") };
            case "OBJECT_ID":
                // Only the first argument is used, so an object type filter such as OBJECT_ID('T',
                // 'U') is ignored, unlike SQL Server.
                return new() { Node.Group(new() { Node.Raw("SELECT id FROM sysobjects WHERE name = __objname"), Node.Group(A(parts[0])) }) };
            case "OBJECT_NAME":
                return new() { Node.Group(new() { Node.Raw("SELECT name FROM sysobjects WHERE id ="), Node.Group(A(args)) }) };
            case "IDENT_CURRENT":
                return new() { Node.Group(new() { Node.Raw("SELECT seq FROM sqlite_sequence WHERE name = __objname"), Node.Group(A(args)), Node.Raw("COLLATE NOCASE") }) };
            case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME":
                if (parts.Count > 0 && parts[0].Count == 1 && parts[0][0].Kind == K.Id)
                {
                    var na = new List<Node> { new Node(K.Str, parts[0][0].Text) };
                    foreach (var p in parts.Skip(1)) { na.Add(new Node(K.Comma, ",")); na.AddRange(A(p)); }
                    return new() { Node.Raw(name.Text.ToLowerInvariant()), Node.Group(na) };
                }
                return null;
            case "CAST":
                {
                    int k = args.FindLastIndex(x => x.Is("AS"));
                    if (k < 0) return null;
                    return CastTo(A(args.GetRange(0, k)), Sql.Emit(args.Skip(k + 1).ToList(), false));
                }
            case "CONVERT":
                if (parts.Count < 2) return null;
                return CastTo(A(parts[1]), Sql.Emit(parts[0], false));
        }
        return null;
    }

    static List<Node> CastTo(List<Node> expr, string typeText)
    {
        var t = SqlType.Parse(typeText) ?? SqlType.NVarChar;
        if (t.Name is "datetime" or "smalldatetime" or "date") return new() { Node.Raw("__dt"), Node.Group(expr) };
        if (t.Name == "uniqueidentifier") return new() { Node.Raw("upper"), Node.Group(expr) };
        if (t.Name == "bit") return new() { Node.Group(new() { Node.Raw("CASE WHEN"), Node.Group(expr), Node.Raw("IS NULL THEN NULL WHEN"), Node.Group(expr), Node.Raw("<> 0 THEN 1 ELSE 0 END") }) };
        // decimal, money and smallmoney are held as floating REAL and then rounded: decimal to its
        // declared scale, the money types to 4 places. Results can show binary rounding that SQL
        // Server's exact types do not, and the declared precision is never checked.
        string aff = t.Name is "money" or "smallmoney" or "decimal" ? "REAL" : t.Affinity;
        var inner = new List<Node>(expr) { Node.Raw("AS " + aff) };
        var r = new List<Node> { Node.Raw("CAST"), Node.Group(inner) };
        if (t.Name == "decimal" || t.Name.EndsWith("money")) r = new() { Node.Raw("round"), Node.Group(new List<Node>(r) { new Node(K.Comma, ","), Node.Raw(t.Name == "decimal" ? t.Scale.ToString() : "4") }) };
        return r;
    }

    static List<Node> StripSchema(List<Node> n)
    {
        var r = new List<Node>();
        for (int i = 0; i < n.Count; i++)
        {
            // db.dbo.x / db..x / dbo.x -> x
            if (n[i].IsName && i + 2 < n.Count && n[i + 1].Kind == K.Dot && n[i + 2].Kind == K.Dot) { i += 2; continue; }
            if (n[i].IsName && i + 3 < n.Count && n[i + 1].Kind == K.Dot && n[i + 2].Is("dbo") && n[i + 3].Kind == K.Dot) { i += 3; continue; }
            if ((n[i].Is("dbo") || (n[i].Kind == K.QId && n[i].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && i + 1 < n.Count && n[i + 1].Kind == K.Dot) { i++; continue; }
            r.Add(n[i]);
        }
        return r;
    }

    // ------------------------------------------------------------------ SELECT-level forms
    List<Node> SelectForms(List<Node> n)
    {
        int first = n.FindIndex(x => x.Is("SELECT"));
        if (first < 0) return n;
        var r = n.GetRange(0, first);
        int i = first;
        while (i < n.Count)
        {
            int end = i + 1;
            while (end < n.Count && !n[end].Is("UNION", "EXCEPT", "INTERSECT")) end++;
            var seg = n.GetRange(i, end - i);
            r.AddRange(seg[0].Is("SELECT") ? OneSelect(seg) : seg);
            if (end < n.Count) { r.Add(n[end]); end++; if (end < n.Count && n[end].Is("ALL")) r.Add(n[end++]); }
            i = end;
        }
        return r;
    }

    static readonly string[] Clauses = { "FROM", "WHERE", "GROUP", "HAVING", "ORDER" };

    List<Node> OneSelect(List<Node> s)
    {
        int p = 1; var head = new List<Node> { s[0] }; List<Node> limit = null;
        while (p < s.Count && (s[p].Is("DISTINCT", "ALL") || s[p].Is("TOP")))
        {
            if (s[p].Is("TOP"))
            {
                // TOP n PERCENT becomes LIMIT n rows, and WITH TIES is dropped. SQL Server instead
                // returns that percentage of the rows and, under WITH TIES, adds the rows tied on
                // the ORDER BY value.
                limit = new List<Node> { s[p + 1] }; p += 2;
                if (p < s.Count && s[p].Is("PERCENT")) p++;
                if (p + 1 < s.Count && s[p].Is("WITH") && s[p + 1].Is("TIES")) p += 2;
            }
            else head.Add(s[p++]);
        }
        int Find(string kw, int from) { for (int k = from; k < s.Count; k++) if (s[k].Is(kw)) return k; return -1; }
        int fromIdx = Find("FROM", p); int listEnd = fromIdx >= 0 ? fromIdx : s.Count;
        foreach (var c in Clauses) { int k = Find(c, p); if (k >= 0 && k < listEnd) listEnd = k; }
        // select list: "name = expr" alias form
        var items = Sql.Split(s.GetRange(p, listEnd - p));
        var list = new List<Node>();
        foreach (var it in items)
        {
            if (list.Count > 0) list.Add(new Node(K.Comma, ","));
            if (it.Count > 2 && it[0].IsName && it[1].IsOp("=")) { list.AddRange(it.Skip(2)); list.Add(new Node(K.Id, "AS")); list.Add(new Node(K.QId, it[0].Text)); }
            else if (it.Count > 2 && it[0].Kind == K.Str && it[1].IsOp("=")) { list.AddRange(it.Skip(2)); list.Add(new Node(K.Id, "AS")); list.Add(new Node(K.QId, it[0].Text)); }
            else list.AddRange(it);
        }
        var rest = s.GetRange(listEnd, s.Count - listEnd);
        rest = OuterJoins(rest);
        var r = new List<Node>(head); r.AddRange(list); r.AddRange(rest);
        if (limit != null) { r.Add(new Node(K.Id, "LIMIT")); r.Add(limit[0]); }
        return r;
    }

    /// <summary>FROM a x, b y WHERE x.k *= y.k AND ... -> FROM a x LEFT OUTER JOIN b y ON x.k = y.k WHERE ...</summary>
    List<Node> OuterJoins(List<Node> s)
    {
        bool Has(List<Node> x) => x.Any(t => t.IsOp("*=") || t.IsOp("=*"));
        int w = s.FindIndex(t => t.Is("WHERE")); int f = s.FindIndex(t => t.Is("FROM"));
        if (w < 0 || f < 0 || f > w) return s;
        int we = w + 1; while (we < s.Count && !s[we].Is("GROUP", "HAVING", "ORDER")) we++;
        var conj = new List<List<Node>> { new() }; bool between = false;
        for (int k = w + 1; k < we; k++)
        {
            if (s[k].Is("BETWEEN")) between = true;
            if (s[k].Is("AND") && !between) { conj.Add(new()); continue; }
            if (s[k].Is("AND")) between = false;
            conj[^1].Add(s[k]);
        }
        static List<Node> Unwrap(List<Node> c) { while (c.Count == 1 && c[0].Kind == K.Group) c = c[0].Kids; return c; }
        if (!conj.Any(c => Has(Unwrap(c)))) return s;
        static string Qual(List<Node> c) { for (int k = 0; k + 1 < c.Count; k++) if (c[k].IsName && c[k + 1].Kind == K.Dot) return c[k].Text; return null; }
        static HashSet<string> Quals(List<Node> c)
        {
            var h = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int k = 0; k + 1 < c.Count; k++) if (c[k].IsName && c[k + 1].Kind == K.Dot) h.Add(c[k].Text);
            return h;
        }
        var fromItems = Sql.Split(s.GetRange(f + 1, w - f - 1));
        string AliasOf(List<Node> it) => it.Last(x => x.IsName).Text;
        var joins = new Dictionary<string, List<List<Node>>>(StringComparer.OrdinalIgnoreCase); var keep = new List<List<Node>>();
        foreach (var c0 in conj)
        {
            var c = Unwrap(c0); int op = c.FindIndex(t => t.IsOp("*=") || t.IsOp("=*"));
            if (op < 0) { keep.Add(c0); continue; }
            var lhs = c.GetRange(0, op); var rhs = c.GetRange(op + 1, c.Count - op - 1);
            string inner = c[op].Text == "*=" ? Qual(rhs) : Qual(lhs);
            if (inner == null) { keep.Add(c0); continue; }
            var cond = new List<Node>(lhs) { new Node(K.Op, "=") }; cond.AddRange(rhs);
            if (!joins.TryGetValue(inner, out var l)) joins[inner] = l = new();
            l.Add(cond);
        }
        // conditions that only touch an optional table belong to its join (old outer-join semantics)
        foreach (var c0 in keep.ToList())
        {
            var q = Quals(Unwrap(c0));
            if (q.Count == 1 && joins.TryGetValue(q.First(), out var l)) { l.Add(Unwrap(c0)); keep.Remove(c0); }
        }
        var r = s.GetRange(0, f + 1); bool firstItem = true;
        foreach (var it in fromItems.Where(it => !joins.ContainsKey(AliasOf(it))))
        { if (!firstItem) r.Add(new Node(K.Comma, ",")); r.AddRange(it); firstItem = false; }
        foreach (var it in fromItems.Where(it => joins.ContainsKey(AliasOf(it))))
        {
            r.Add(new Node(K.Id, "LEFT")); r.Add(new Node(K.Id, "OUTER")); r.Add(new Node(K.Id, "JOIN")); r.AddRange(it); r.Add(new Node(K.Id, "ON"));
            var conds = joins[AliasOf(it)];
            for (int k = 0; k < conds.Count; k++) { if (k > 0) r.Add(new Node(K.Id, "AND")); r.Add(Node.Group(conds[k])); }
        }
        if (keep.Count > 0)
        {
            r.Add(s[w]);
            for (int k = 0; k < keep.Count; k++) { if (k > 0) r.Add(new Node(K.Id, "AND")); r.AddRange(keep[k]); }
        }
        r.AddRange(s.GetRange(we, s.Count - we));
        return r;
    }

    // ------------------------------------------------------------------ '+' on strings -> '||'
    void Concatenation(List<Node> n)
    {
        var ops = new List<(int op, int ls, int re)>();
        for (int k = 0; k < n.Count; k++) if (n[k].IsOp("+") && k > 0 && k + 1 < n.Count && !IsOperatorOrKeyword(n[k - 1])) ops.Add((k, LeftStart(n, k - 1), RightEnd(n, k + 1)));
        int c = 0;
        while (c < ops.Count)
        {
            int e = c; while (e + 1 < ops.Count && ops[e].re + 1 == ops[e + 1].op) e++;
            bool str = false;
            for (int k = c; k <= e && !str; k++)
                str = IsString(n.GetRange(ops[k].ls, ops[k].op - ops[k].ls)) || IsString(n.GetRange(ops[k].op + 1, ops[k].re - ops[k].op));
            // A + becomes || whenever any operand in its chain is a known string. So 1 + '2'
            // concatenates to '12' here, while SQL Server converts '2' to int and returns 3.
            if (str) for (int k = c; k <= e; k++) n[ops[k].op] = new Node(K.Op, "||");
            c = e + 1;
        }
    }

    static bool IsOperatorOrKeyword(Node t) => t.Kind is K.Op or K.Comma || (t.Kind == K.Id && t.Is("SELECT", "WHERE", "AND", "OR", "NOT", "THEN", "ELSE", "WHEN", "SET", "RETURN", "ON", "BY"));

    static int LeftStart(List<Node> n, int j)
    {
        if (n[j].Is("END")) { int d = 0; for (int k = j; k >= 0; k--) { if (n[k].Is("END")) d++; else if (n[k].Is("CASE") && --d == 0) return k; } }
        if (n[j].Kind == K.Group && j > 0 && (n[j - 1].Kind is K.Id or K.Raw) && !IsOperatorOrKeyword(n[j - 1])) j--;
        while (j >= 2 && n[j - 1].Kind == K.Dot && n[j - 2].IsName) j -= 2;
        return j;
    }

    static int RightEnd(List<Node> n, int j)
    {
        if (n[j].Is("CASE")) return Sql.MatchEnd(n, j);
        if (n[j].IsOp("-") && j + 1 < n.Count) j++;
        while (j + 2 < n.Count && n[j].IsName && n[j + 1].Kind == K.Dot) j += 2;
        if (j + 1 < n.Count && (n[j].Kind is K.Id or K.Raw) && n[j + 1].Kind == K.Group) j++;
        return j;
    }

    static readonly HashSet<string> StringFuncs = new(StringComparer.OrdinalIgnoreCase) { "substr", "ltrim", "rtrim", "trim", "upper", "lower", "__left", "__right",
        "replace", "str", "char", "nchar", "space", "replicate", "newid", "datename", "quotename", "reverse" };

    bool IsString(List<Node> e)
    {
        if (e.Count == 0) return false;
        if (e.Count == 1)
        {
            var t = e[0];
            return t.Kind switch
            {
                K.Str => true,
                K.Var => _info.VarType(t.Text)?.IsString == true,
                K.Id or K.QId => Col(null, t.Text)?.IsString == true,
                K.Group => t.Kids.Any(k => k.IsOp("||")) || IsString(t.Kids),
                _ => false
            };
        }
        if (e.Count == 3 && e[1].Kind == K.Dot) return Col(e[0].Text, e[2].Text)?.IsString == true;
        if (e.Count == 2 && e[1].Kind == K.Group)
        {
            var f = e[0].Text;
            if (StringFuncs.Contains(f)) return true;
            if (f.Equals("CAST", StringComparison.OrdinalIgnoreCase)) return e[1].Kids.Count > 0 && e[1].Kids[^1].Text.EndsWith("TEXT");
            if (f is "ifnull" or "coalesce" or "nullif" or "max" or "min") { var a = Sql.Split(e[1].Kids); return a.Count > 0 && IsString(a[0]); }
        }
        return false;
    }

    SqlType Col(string q, string col)
    {
        SqlType FromDerived(List<Item> items) => items.FirstOrDefault(x => x.Name.Equals(col, StringComparison.OrdinalIgnoreCase))?.Type;
        if (q != null && Aliases.TryGetValue(q, out var tbl)) return _info.ColumnType(tbl, col);
        if (q != null && Derived.TryGetValue(q, out var d)) return FromDerived(d);
        foreach (var tb in Aliases.Values.Distinct(StringComparer.OrdinalIgnoreCase)) { var t = _info.ColumnType(tb, col); if (t != null) return t; }
        foreach (var d2 in Derived.Values) { var t = FromDerived(d2); if (t != null) return t; }
        return Aliases.Count == 0 ? _info.ColumnType(null, col) : null;
    }

    // ------------------------------------------------------------------ result typing
    public sealed record Item(SqlType Type, string Name, bool Star, bool ColumnRef);

    /// <summary>Items of the first SELECT list in the statement (original T-SQL nodes).</summary>
    public List<Item> SelectItems(List<Node> stmt)
    {
        CollectAliases(stmt);
        var s = StripSchema(stmt);
        int p = s.FindIndex(x => x.Is("SELECT")); if (p < 0) return new();
        p++;
        while (p < s.Count && (s[p].Is("DISTINCT", "ALL") || s[p].Is("TOP")))
        { if (s[p].Is("TOP")) { p += 2; if (p < s.Count && s[p].Is("PERCENT")) p++; } else p++; }
        int end = p; while (end < s.Count && !s[end].Is("FROM", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "INTO")) end++;
        var r = new List<Item>();
        foreach (var it0 in Sql.Split(s.GetRange(p, end - p)))
        {
            var it = it0; string alias = null;
            if (it.Count > 2 && (it[0].IsName || it[0].Kind == K.Str || it[0].Kind == K.Var) && it[1].IsOp("=")) { alias = it[0].Text; it = it.Skip(2).ToList(); }
            else if (it.Count >= 3 && it[^2].Is("AS")) { alias = it[^1].Text; it = it.Take(it.Count - 2).ToList(); }
            else if (it.Count >= 2 && (it[^1].IsName || it[^1].Kind == K.Str) && it[^2].Kind != K.Dot && !(it[^2].Kind is K.Op) && !it[^1].Is("END"))
            { alias = it[^1].Text; it = it.Take(it.Count - 1).ToList(); }
            bool star = it.Count > 0 && it[^1].IsOp("*");
            bool colRef = (it.Count == 1 && it[0].IsName) || (it.Count == 3 && it[1].Kind == K.Dot);
            r.Add(new Item(star ? null : Hint(it), alias ?? (colRef ? it[^1].Text : ""), star, colRef));
        }
        return r;
    }

    public SqlType Hint(List<Node> e)
    {
        if (e.Count == 0) return null;
        if (e.Count == 1)
        {
            var t = e[0];
            switch (t.Kind)
            {
                case K.Group:
                    if (t.Kids.Count > 0 && t.Kids[0].Is("SELECT")) { var it = SelectItems(t.Kids); return it.Count > 0 ? it[0].Type : null; }
                    return Hint(t.Kids);
                case K.Num:
                    if (t.Text.Contains('e') || t.Text.Contains('E')) return SqlType.Float;
                    // A decimal literal gets precision 38 and a scale equal to its count of digits
                    // after the point. For 1.50 that is 4 - 1 - 1 = 2, giving decimal(38,2), where
                    // SQL Server types it decimal(3,2).
                    if (t.Text.Contains('.')) return new SqlType("decimal", 38, t.Text.Length - t.Text.IndexOf('.') - 1);
                    // An integer literal above int range is typed bigint here. SQL Server types
                    // such a constant as decimal.
                    return long.TryParse(t.Text, out var l) && l <= int.MaxValue ? SqlType.Int : SqlType.BigInt;
                // Every string literal is typed nvarchar, with or without the N prefix, while SQL
                // Server types a plain 'x' literal as varchar.
                case K.Str: return new SqlType("nvarchar", Math.Max(1, t.Text.Length));
                case K.Var:
                    return t.Text.ToUpperInvariant() switch
                    {
                        "@@ROWCOUNT" or "@@ERROR" or "@@TRANCOUNT" or "@@SPID" or "@@FETCH_STATUS" => SqlType.Int,
                        "@@IDENTITY" => SqlType.Identity, "@@VERSION" or "@@SERVERNAME" => SqlType.NVarChar,
                        _ => _info.VarType(t.Text)
                    };
                case K.Id: if (t.Is("NULL")) return SqlType.Int; return Col(null, t.Text);
                case K.QId: return Col(null, t.Text);
                case K.Blob: return SqlType.VarBinary;
            }
            return null;
        }
        if (e.Count == 3 && e[0].IsName && e[1].Kind == K.Dot && e[2].IsName) return Col(e[0].Text, e[2].Text);
        if (e.Count == 2 && e[0].Kind == K.Id && e[1].Kind == K.Group) return FuncHint(e[0].Upper, e[1].Kids);
        if (e[0].Is("CASE") && Sql.MatchEnd(e, 0) == e.Count - 1)
        {
            int d = 0;
            for (int k = 0; k < e.Count; k++)
            {
                if (e[k].Is("CASE")) d++; else if (e[k].Is("END")) d--;
                if (d == 1 && e[k].Is("THEN"))
                {
                    int j = k + 1, dd = 0; var v = new List<Node>();
                    for (; j < e.Count; j++) { if (e[j].Is("CASE")) dd++; if (e[j].Is("END")) { if (dd == 0) break; dd--; } if (dd == 0 && e[j].Is("WHEN", "ELSE")) break; v.Add(e[j]); }
                    var h = Hint(v); if (h != null && !(v.Count == 1 && v[0].Is("NULL"))) return h;
                }
            }
            return null;
        }
        // binary expression: split on top-level arithmetic operators
        var operands = new List<List<Node>> { new() }; bool plus = false; int cd = 0;
        foreach (var t in e)
        {
            if (t.Is("CASE")) cd++; else if (t.Is("END")) cd--;
            if (cd == 0 && t.Kind == K.Op && t.Text is "+" or "-" or "*" or "/" or "%")
            { if (operands[^1].Count > 0) operands.Add(new()); if (t.Text == "+") plus = true; continue; }
            operands[^1].Add(t);
        }
        if (operands.Count == 1 && operands[0].Count == e.Count) return null;
        var types = operands.Where(o => o.Count > 0).Select(Hint).ToList();
        if (plus && types.Any(x => x?.IsString == true)) return SqlType.NVarChar;
        if (types.Any(x => x == null)) return types.All(x => x == null) ? null : types.Where(x => x != null).OrderByDescending(x => x.Rank).First();
        return types.OrderByDescending(x => x.Rank).First();
    }

    SqlType FuncHint(string f, List<Node> args)
    {
        var a = Sql.Split(args);
        SqlType A0() => a.Count > 0 ? Hint(a[0].Where(x => !x.Is("DISTINCT", "ALL")).ToList()) : null;
        switch (f)
        {
            case "COUNT": return SqlType.Int;
            case "COUNT_BIG": return SqlType.BigInt;
            case "SUM": case "AVG":
                {
                    var t = A0(); if (t == null) return null;
                    if (t.Name is "tinyint" or "smallint" or "int" or "bit") return SqlType.Int;
                    if (t.Name is "money" or "smallmoney") return SqlType.Money;
                    if (t.Name == "decimal") return new SqlType("decimal", 38, t.Scale);
                    if (t.Name is "real" or "float") return SqlType.Float;
                    return t;
                }
            case "MIN": case "MAX": case "ABS": case "ROUND": case "FLOOR": case "CEILING": case "NULLIF": return A0();
            case "ISNULL": case "COALESCE":
                { var t = A0(); if (t == null && a.Count > 1) t = Hint(a[1]); return t; }
            case "CAST":
                { int k = args.FindLastIndex(x => x.Is("AS")); return k < 0 ? null : SqlType.Parse(Sql.Emit(args.Skip(k + 1).ToList(), false)); }
            case "CONVERT": return a.Count > 0 ? SqlType.Parse(Sql.Emit(a[0], false)) : null;
            // DATEADD is always typed datetime here, while SQL Server returns the type of its date
            // argument, such as date or datetime2.
            case "GETDATE": case "GETUTCDATE": case "DATEADD": case "SYSDATETIME": return SqlType.DateTime;
            case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "LEN": case "CHARINDEX": case "DATALENGTH":
            case "OBJECT_ID": case "PATINDEX": case "SIGN": return SqlType.Int;
            case "SCOPE_IDENTITY": case "IDENT_CURRENT": return SqlType.Identity;
            case "NEWID": return SqlType.Guid;
            case "SUBSTRING": case "LTRIM": case "RTRIM": case "UPPER": case "LOWER": case "LEFT": case "RIGHT": case "REPLACE": case "STR":
            case "DB_NAME": case "OBJECT_NAME": case "USER_NAME": case "SUSER_SNAME": case "DATENAME": case "SPACE": case "REPLICATE": case "CHAR": case "NCHAR":
                return SqlType.NVarChar;
        }
        return null;
    }
}
