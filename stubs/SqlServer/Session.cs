// SQL Server stand-in: one client connection. Interprets T-SQL batches statement by statement
// (variables, control flow, TRY/CATCH, cursors, procedures, dynamic SQL, transactions) and hands
// each query to PostgreSQL through the Translator.
using System.Data;
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

public class TsqlException : Exception
{
    public int Number;
    public byte Severity, State = 1;
    public int Line;
    public string Procedure;
    public TsqlException(int number, byte severity, string message) : base(message) { Number = number; Severity = severity; }
}

public class Variable
{
    public object Value;
    public string Type;
}

public class Scope
{
    public readonly Scope Parent;
    readonly Dictionary<string, Variable> variables = new(StringComparer.OrdinalIgnoreCase);
    public Scope(Scope parent = null) { Parent = parent; }

    /// <summary>
    /// Redeclaring a name silently replaces the variable here, where SQL Server raises error 134
    /// for a name already declared in the batch.
    /// </summary>
    public void Declare(string name, string type, object value) => variables[name] = new Variable { Type = type, Value = value };

    public Variable Get(string name)
    {
        if (variables.TryGetValue(name, out var v)) return v;
        throw new TsqlException(137, 15, $"Must declare the scalar variable \"{name}\".");
    }

    public bool Has(string name) => variables.ContainsKey(name);
}

class Cursor
{
    public SelectStatement Query;
    public List<object[]> Rows;
    public int Position;
}

class BreakSignal : Exception { }
class ContinueSignal : Exception { }
class ReturnSignal : Exception { public object Value; }

public partial class Session : IDisposable
{
    public readonly Server Server;
    NpgsqlConnection pg;
    readonly string spid;
    /// <summary>A temp table was made: the PostgreSQL connection that holds it stays with the session.</summary>
    public bool TempTables;
    public string Login;
    public string Database;
    /// <summary>Closes the client's connection (ALTER DATABASE ... WITH ROLLBACK IMMEDIATE).</summary>
    public Action End;
    public Scope Scope = new();
    public TsqlException CurrentError;
    public object LastIdentity;
    public long RowCountValue;
    public int ErrorValue;
    int fetchStatus = -1;
    public bool InTransaction, TransactionDoomed;
    public int TranCount;
    readonly Dictionary<string, Cursor> cursors = new(StringComparer.OrdinalIgnoreCase);
    string pgDatabase;
    IResultSink sink;
    int depth;
    string procedure;

    public Session(Server server, string login, string database)
    {
        Server = server;
        Login = login;
        Database = database;
        spid = server.NextSpid().ToString();
    }

    /// <summary>The session's PostgreSQL connection, taken from the pool when a request needs one: a
    /// client may stay connected for as long as it likes, as on SQL Server, while PostgreSQL allows
    /// only so many connections.</summary>
    public NpgsqlConnection Pg
    {
        get
        {
            if (pg != null) return pg;
            pg = Server.OpenPg();
            using var cmd = new NpgsqlCommand("SELECT set_config('tsql.login', $1, false), set_config('tsql.spid', $2, false)", pg);
            cmd.Parameters.AddWithValue(Login);
            cmd.Parameters.AddWithValue(spid);
            cmd.ExecuteNonQuery();
            return pg;
        }
    }

    /// <summary>After a request: the PostgreSQL connection goes back to the pool unless a
    /// transaction or a temp table lives on it.</summary>
    public void Release()
    {
        if (pg == null || TranCount > 0) return;
        if (TempTables && (bool)Scalar("SELECT EXISTS (SELECT 1 FROM pg_class WHERE relnamespace = pg_my_temp_schema())", null)) return;
        TempTables = false;
        Dispose();
    }

    public void Dispose() { pg?.Dispose(); pg = null; pgDatabase = null; }

    // ------------------------------------------------------------------ batches
    public static TSqlFragment Parse(string sql)
    {
        var parser = new TSql160Parser(true);
        var fragment = parser.Parse(new StringReader(sql), out IList<ParseError> errors);
        if (errors.Count > 0)
        {
            var e = errors[0];
            throw new TsqlException(102, 15, $"Incorrect syntax near line {e.Line}: {e.Message}") { Line = e.Line };
        }
        return fragment;
    }

    public static DataTypeReference ParseDataType(string text)
    {
        var parser = new TSql160Parser(true);
        var s = (DeclareVariableStatement)((TSqlScript)parser.Parse(new StringReader("declare @x " + text), out _)).Batches[0].Statements[0];
        return s.Declarations[0].DataType;
    }

    /// <summary>Runs a batch from the client. An error outside TRY ends the batch and reaches the
    /// client as an error message.</summary>
    public void ExecuteBatch(string sql, IResultSink sink, List<RpcParameter> parameters = null)
    {
        this.sink = sink;
        var saved = Scope;
        Scope = new Scope();
        if (parameters != null)
            foreach (var p in parameters) Scope.Declare(p.Name, p.SqlType, p.Value);
        try
        {
            var script = (TSqlScript)Parse(sql);
            foreach (var batch in script.Batches)
                foreach (var statement in batch.Statements)
                    Execute(statement);
        }
        catch (ReturnSignal) { }
        catch (TsqlException e)
        {
            if (InTransaction && TranCount == 0) { }
            sink.Message(e.Number, e.Severity, e.State, e.Message, e.Procedure, e.Line);
        }
        finally { Scope = saved; }
    }

    void ExecuteList(IEnumerable<TSqlStatement> statements)
    {
        foreach (var s in statements) Execute(s);
    }

    // ------------------------------------------------------------------ statements
    void Execute(TSqlStatement statement)
    {
        try
        {
            ExecuteStatement(statement);
        }
        catch (TsqlException e)
        {
            if (e.Line == 0) e.Line = statement.StartLine;
            if (e.Procedure == null) e.Procedure = procedure;
            ErrorValue = e.Number;
            throw;
        }
        catch (PostgresException e)
        {
            var t = Errors.Map(e, statement);
            t.Line = statement.StartLine;
            t.Procedure = procedure;
            ErrorValue = t.Number;
            throw t;
        }
        catch (Exception e) when (e is not (BreakSignal or ContinueSignal or ReturnSignal or NpgsqlException))
        {
            ErrorValue = 50000;
            Console.Error.WriteLine(e);
            throw new TsqlException(50000, 16, "The SQL Server stand-in failed: " + e.Message) { Line = statement.StartLine, Procedure = procedure };
        }
    }

    void ExecuteStatement(TSqlStatement statement)
    {
        switch (statement)
        {
            case SelectStatement s: Select(s); break;
            case InsertStatement s: Insert(s); break;
            case UpdateStatement s: Update(s); break;
            case DeleteStatement s: Delete(s); break;
            case DeclareVariableStatement d:
                foreach (var v in d.Declarations)
                {
                    string type = TypeText(v.DataType);
                    Scope.Declare(v.VariableName.Value, type, null);
                    if (v.Value != null) Assign(v.VariableName.Value, v.Value, AssignmentKind.Equals);
                }
                break;
            case SetVariableStatement s:
                if (s.CursorDefinition != null) throw Translator.Unsupported(s);
                Assign(s.Variable.Name, s.Expression, s.AssignmentKind);
                break;
            case IfStatement s:
                if (Condition(s.Predicate)) Execute(s.ThenStatement);
                else if (s.ElseStatement != null) Execute(s.ElseStatement);
                break;
            case WhileStatement s:
                while (Condition(s.Predicate))
                {
                    try { Execute(s.Statement); }
                    catch (BreakSignal) { break; }
                    catch (ContinueSignal) { }
                }
                break;
            case BreakStatement: throw new BreakSignal();
            case ContinueStatement: throw new ContinueSignal();
            case BeginEndBlockStatement b: ExecuteList(b.StatementList.Statements); break;
            case TryCatchStatement t: TryCatch(t); break;
            case RaiseErrorStatement r: RaiseError(r); break;
            case ThrowStatement t: Throw(t); break;
            case PrintStatement p:
                sink.Message(0, 0, 1, Convert.ToString(Evaluate(p.Expression, "nvarchar"), CultureInfo.InvariantCulture), procedure, p.StartLine);
                break;
            case ReturnStatement r:
                throw new ReturnSignal { Value = r.Expression == null ? 0 : Evaluate(r.Expression, "int") };
            case DeclareCursorStatement c:
                // OPEN runs the query once and keeps its rows, so every cursor acts as a static
                // snapshot whatever options it was declared with; a SQL Server cursor declared
                // without STATIC or INSENSITIVE can see later changes to its rows.
                cursors[c.Name.Value] = new Cursor { Query = c.CursorDefinition.Select };
                break;
            case OpenCursorStatement o:
            {
                var cursor = GetCursor(o.Cursor);
                var result = Query(t => t.Select(cursor.Query));
                cursor.Rows = result.Rows;
                cursor.Position = 0;
                break;
            }
            case FetchCursorStatement f: Fetch(f); break;
            // Closing a cursor that is not open passes without error here; SQL Server raises
            // 16917.
            case CloseCursorStatement c: GetCursor(c.Cursor).Rows = null; break;
            case DeallocateCursorStatement d: cursors.Remove(d.Cursor.Name.Value); break;
            case ExecuteStatement e: Exec(e); break;
            case UseStatement u: Use(u.DatabaseName.Value); break;
            case BeginTransactionStatement: BeginTransaction(); break;
            case CommitTransactionStatement: CommitTransaction(); break;
            case RollbackTransactionStatement: RollbackTransaction(); break;
            // These SET statements are accepted and have no effect here, so options such as
            // NOCOUNT, ROWCOUNT and IDENTITY_INSERT change nothing, unlike on SQL Server.
            case SetOnOffStatement or PredicateSetStatement or SetTransactionIsolationLevelStatement or SetIdentityInsertStatement
                or SetRowCountStatement or SetCommandStatement:
                break;
            default:
                ExecuteDefinition(statement);
                break;
        }
    }

    string TypeText(DataTypeReference t)
    {
        string name = t.Name.BaseIdentifier.Value;
        if (t is ParameterizedDataTypeReference p && p.Parameters.Count > 0) name += "(" + string.Join(",", p.Parameters.Select(x => x.Value)) + ")";
        if (t is UserDataTypeReference)
        {
            var user = Server.Catalog.UserType(this, t.Name.BaseIdentifier.Value);
            if (user != null) return user;
        }
        return name;
    }

    Cursor GetCursor(CursorId id)
    {
        string name = id.Name.Value is string s ? s : id.Name.Identifier.Value;
        if (id.Name.Identifier != null) name = id.Name.Identifier.Value;
        if (cursors.TryGetValue(name, out var c)) return c;
        throw new TsqlException(16916, 16, $"A cursor with the name '{name}' does not exist.");
    }

    void Fetch(FetchCursorStatement f)
    {
        var cursor = GetCursor(f.Cursor);
        if (cursor.Rows == null) throw new TsqlException(16917, 16, "Cursor is not open.");
        var kind = f.FetchType?.Orientation ?? FetchOrientation.Next;
        // ABSOLUTE and RELATIVE fetches fall through to NEXT and their offset is ignored, unlike
        // SQL Server, which moves to the given row.
        int position = kind switch
        {
            FetchOrientation.First => 0,
            FetchOrientation.Last => cursor.Rows.Count - 1,
            FetchOrientation.Prior => cursor.Position - 2,
            _ => cursor.Position
        };
        if (position < 0 || position >= cursor.Rows.Count)
        {
            fetchStatus = -1;
            cursor.Position = Math.Max(0, Math.Min(position, cursor.Rows.Count));
            return;
        }
        var row = cursor.Rows[position];
        cursor.Position = position + 1;
        fetchStatus = 0;
        // An INTO list shorter than the row is accepted here, where SQL Server raises 16924 for a
        // count that does not match the columns.
        for (int i = 0; i < f.IntoVariables.Count; i++)
            SetVariable(f.IntoVariables[i].Name, row[i]);
    }

    void TryCatch(TryCatchStatement t)
    {
        try
        {
            ExecuteList(t.TryStatements.Statements);
        }
        catch (TsqlException e) when (e.Severity < 20)
        {
            var saved = CurrentError;
            CurrentError = e;
            if (InTransaction) TransactionDoomed = false;
            try { ExecuteList(t.CatchStatements.Statements); }
            finally { CurrentError = saved; }
        }
    }

    void RaiseError(RaiseErrorStatement r)
    {
        object first = Evaluate(r.FirstParameter, null);
        byte severity = Convert.ToByte(Evaluate(r.SecondParameter, "int"));
        byte state = Convert.ToByte(Evaluate(r.ThirdParameter, "int"));
        var args = r.OptionalParameters.Select(p => Evaluate(p, null)).ToArray();
        int number = 50000;
        string message;
        // A numeric message id gives the text Error n, where SQL Server looks the number up in
        // sys.messages.
        if (first is int n) { number = n; message = $"Error {n}"; }
        else message = FormatMessage(Convert.ToString(first, CultureInfo.InvariantCulture), args);
        if (severity < 11) { sink.Message(0, severity, state, message, procedure, r.StartLine); return; }
        throw new TsqlException(number, severity, message) { State = state };
    }

    /// <summary>RAISERROR's printf-style substitution: %s, %d, %i, %u with optional width.</summary>
    static string FormatMessage(string format, object[] args)
    {
        var sb = new StringBuilder();
        int a = 0;
        for (int i = 0; i < format.Length; i++)
        {
            if (format[i] == '%' && i + 1 < format.Length)
            {
                if (format[i + 1] == '%') { sb.Append('%'); i++; continue; }
                int j = i + 1;
                while (j < format.Length && "-+ #0123456789.*".IndexOf(format[j]) >= 0) j++;
                // Width, precision and flags are skipped, and x, X and o print the argument as
                // Convert.ToString gives it, whereas SQL Server pads to the width and prints
                // hexadecimal or octal.
                if (j < format.Length && "sdiuxXo".IndexOf(format[j]) >= 0)
                {
                    sb.Append(a < args.Length ? Convert.ToString(args[a++], CultureInfo.InvariantCulture) : "(null)");
                    i = j;
                    continue;
                }
            }
            sb.Append(format[i]);
        }
        return sb.ToString();
    }

    void Throw(ThrowStatement t)
    {
        if (t.ErrorNumber == null)
        {
            if (CurrentError == null) throw new TsqlException(10704, 16, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
            throw CurrentError;
        }
        // The number is not range-checked here; SQL Server rejects a THROW number below 50000 with
        // error 35100.
        throw new TsqlException(Convert.ToInt32(Evaluate(t.ErrorNumber, "int")), 16, Convert.ToString(Evaluate(t.Message, "nvarchar")))
        { State = Convert.ToByte(Evaluate(t.State, "int")) };
    }

    // ------------------------------------------------------------------ values
    public object GlobalVariable(string name, out string type)
    {
        type = "int";
        switch (name.ToUpperInvariant())
        {
            case "@@FETCH_STATUS": return fetchStatus;
            case "@@ROWCOUNT": return (int)RowCountValue;
            case "@@ERROR": return ErrorValue;
            case "@@TRANCOUNT": return TranCount;
            case "@@IDENTITY": type = "numeric(38,0)"; return LastIdentity;
            // Always 51, not the number this session passed to PostgreSQL as tsql.spid; SQL Server
            // gives each session its own id.
            case "@@SPID": return 51;
            case "@@SERVERNAME": type = "nvarchar"; return Server.ServerName;
            case "@@VERSION": type = "nvarchar"; return "Microsoft SQL Server 2017 (stand-in over PostgreSQL)";
            // Fixed at 7 because SET statements have no effect here; on SQL Server it follows the
            // session's SET DATEFIRST.
            case "@@DATEFIRST": return 7;
        }
        throw new TsqlException(137, 15, $"Must declare the scalar variable \"{name}\".");
    }

    /// <summary>Evaluates an expression through PostgreSQL, converted to a T-SQL type when given.</summary>
    public object Evaluate(ScalarExpression e, string tsqlType)
    {
        if (e is StringLiteral s && tsqlType == null) return s.Value;
        if (e is IntegerLiteral i && tsqlType == null) return int.Parse(i.Value);
        var t = new Translator(this);
        string sql = t.Expr(e);
        if (tsqlType != null) sql = $"CAST({sql} AS {PgTypeOf(tsqlType)})";
        return Scalar("SELECT " + sql, t.Parameters);
    }

    static string PgTypeOf(string tsqlType)
    {
        string t = tsqlType.ToLowerInvariant();
        var args = new List<string>();
        int i = t.IndexOf('(');
        if (i > 0) { args = t.Substring(i + 1).TrimEnd(')').Split(',').Select(x => x.Trim()).ToList(); t = t.Substring(0, i); }
        return Translator.PgType(t.Trim(), args);
    }

    bool Condition(BooleanExpression b)
    {
        var t = new Translator(this);
        string sql = "SELECT CASE WHEN " + t.Bool(b) + " THEN 1 ELSE 0 END";
        return Convert.ToInt32(Scalar(sql, t.Parameters)) == 1;
    }

    void Assign(string name, ScalarExpression e, AssignmentKind kind)
    {
        var v = Scope.Get(name);
        var t = new Translator(this);
        string expr = t.Expr(e);
        if (kind != AssignmentKind.Equals)
        {
            string op = Translator.AssignOperator(kind);
            string current = t.Parameter(v.Value, v.Type);
            expr = IsStringType(v.Type) && op == "+" ? $"({current} || ({expr})::text)" : $"({current} {op} {expr})";
        }
        v.Value = Scalar($"SELECT CAST({expr} AS {PgTypeOf(v.Type)})", t.Parameters);
    }

    static bool IsStringType(string t) => PgTypeOf(t) == "text";

    public void SetVariable(string name, object value)
    {
        var v = Scope.Get(name);
        if (value is DBNull) value = null;
        v.Value = Coerce(value, v.Type);
    }

    static object Coerce(object value, string type)
    {
        if (value == null) return null;
        switch (PgTypeOf(type))
        {
            case "int2": return Convert.ToInt16(value is bool b ? (b ? 1 : 0) : value);
            case "int4": return Convert.ToInt32(value);
            case "int8": return Convert.ToInt64(value);
            case "float8": return Convert.ToDouble(value);
            // A date becomes, for example, Jan 5 2021 3:04PM; SQL Server's default style pads the
            // day and hour to two places with a space, as Jan  5 2021  3:04PM.
            case "text": return value is DateTime d ? d.ToString("MMM d yyyy h:mmtt", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            case "timestamp(3)": case "date": return Convert.ToDateTime(value);
            case "bytea": return value;
            default: return Convert.ToDecimal(value);
        }
    }

    // ------------------------------------------------------------------ PostgreSQL
    void SyncDatabase()
    {
        if (pgDatabase == Database) return;
        using var cmd = new NpgsqlCommand("SELECT set_config('tsql.db', $1, false)", Pg);
        cmd.Parameters.AddWithValue(Database);
        cmd.ExecuteNonQuery();
        pgDatabase = Database;
    }

    public NpgsqlCommand Command(string sql, List<NpgsqlParameter> parameters)
    {
        SyncDatabase();
        var cmd = new NpgsqlCommand(sql, Pg) { CommandTimeout = 600 };
        if (parameters != null) foreach (var p in parameters) cmd.Parameters.Add(p);
        return cmd;
    }

    public object Scalar(string sql, List<NpgsqlParameter> parameters)
    {
        using var cmd = Command(sql, parameters);
        object v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    public int NonQuery(string sql, List<NpgsqlParameter> parameters = null)
    {
        using var cmd = Command(sql, parameters);
        return cmd.ExecuteNonQuery();
    }

    /// <summary>The names and types of a query's columns, without running it.</summary>
    public List<(string Name, Type Type)> DescribeColumns(Translator t, string sql)
    {
        using var cmd = Command(sql + " LIMIT 0", t.Parameters.Select(p => p.Clone()).ToList());
        using var reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
        return Enumerable.Range(0, reader.FieldCount).Select(i => (reader.GetName(i), reader.GetFieldType(i))).ToList();
    }

    /// <summary>Runs a query and reads its whole result, typed for TDS.</summary>
    public ResultSet Read(string sql, List<NpgsqlParameter> parameters, List<string> names)
    {
        using var cmd = Command(sql, parameters);
        using var reader = cmd.ExecuteReader();
        var result = new ResultSet();
        var schema = reader.GetColumnSchema();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            string name = names != null && i < names.Count ? names[i] : Server.Catalog.NameCase(reader.GetName(i));
            if (name.StartsWith("?column?")) name = "";
            var column = new ResultColumn { Name = name };
            var clr = reader.GetFieldType(i);
            if (clr == typeof(short) || clr == typeof(bool)) column.Type = TdsType.Bit;
            else if (clr == typeof(int)) column.Type = TdsType.Int;
            else if (clr == typeof(long)) column.Type = TdsType.BigInt;
            else if (clr == typeof(decimal))
            {
                column.Type = TdsType.Decimal;
                column.Precision = (byte)(schema[i].NumericPrecision ?? 38);
                column.Scale = (byte)(schema[i].NumericScale ?? 255);
            }
            else if (clr == typeof(double) || clr == typeof(float)) column.Type = TdsType.Float;
            else if (clr == typeof(DateTime) || clr == typeof(DateTimeOffset) || clr == typeof(DateOnly)) column.Type = TdsType.DateTime;
            else if (clr == typeof(byte[])) column.Type = TdsType.VarBinary;
            else column.Type = TdsType.NVarChar;
            result.Columns.Add(column);
        }
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++)
            {
                object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                // Time values, and GUIDs just below, become strings, so those columns reach the
                // client as nvarchar rather than as SQL Server's time and uniqueidentifier types.
                if (v is TimeSpan ts) v = ts.ToString();
                // Date values become DateTime and, like datetimeoffset, are typed datetime above,
                // where SQL Server sends date and datetimeoffset as their own types.
                if (v is DateOnly date) v = date.ToDateTime(TimeOnly.MinValue);
                if (v is Guid g) v = g.ToString();
                row[i] = v;
            }
            result.Rows.Add(row);
        }
        FixTypes(result);
        return result;
    }

    /// <summary>Counts come back as bigint where SQL Server gives int; an unconstrained numeric
    /// takes the largest scale of its values.</summary>
    static void FixTypes(ResultSet r)
    {
        for (int i = 0; i < r.Columns.Count; i++)
        {
            var c = r.Columns[i];
            // Any bigint column whose values all fit in int is sent as int, including a real
            // bigint column or COUNT_BIG, which SQL Server always types bigint.
            if (c.Type == TdsType.BigInt && r.Rows.All(x => x[i] == null || (long)x[i] is >= int.MinValue and <= int.MaxValue))
                c.Type = TdsType.Int;
            if (c.Type == TdsType.Decimal && c.Scale == 255)
            {
                int scale = 0;
                foreach (var row in r.Rows)
                    if (row[i] is decimal d) scale = Math.Max(scale, (int)((decimal.GetBits(d)[3] >> 16) & 0xFF));
                c.Scale = (byte)Math.Min(scale, 18);
                c.Precision = 38;
            }
        }
    }

    public ResultSet Query(Func<Translator, string> build)
    {
        var t = new Translator(this);
        string sql = build(t);
        return Read(sql, t.Parameters, t.OutputNames);
    }

}
