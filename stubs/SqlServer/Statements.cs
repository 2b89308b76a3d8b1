// SQL Server stand-in: data statements, procedures, dynamic SQL, USE and transactions.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

public partial class Session
{
    // ------------------------------------------------------------------ SELECT
    void Select(SelectStatement s)
    {
        if (s.Into != null)
        {
            var t = new Translator(this);
            string query = t.Select(new SelectStatement { QueryExpression = s.QueryExpression, WithCtesAndXmlNamespaces = s.WithCtesAndXmlNamespaces });
            string target = t.TableName(s.Into);
            TempTables |= target.StartsWith("pg_temp.");
            RowCountValue = NonQuery((target.StartsWith("pg_temp.") ? "CREATE TEMP TABLE " + target.Substring(8) : "CREATE TABLE " + target) + " AS " + query, t.Parameters);
            return;
        }
        if (s.QueryExpression is QuerySpecification spec && spec.SelectElements.Any(e => e is SelectSetVariable))
        {
            var t = new Translator(this);
            var (variables, sql) = t.AssigningSelect(s);
            var result = Read(sql, t.Parameters, null);
            RowCountValue = result.Rows.Count;
            if (result.Rows.Count > 0)
            {
                var last = result.Rows[^1];
                for (int i = 0; i < variables.Count; i++) SetVariable(variables[i], last[i]);
            }
            return;
        }
        var r = Query(t => t.Select(s));
        RowCountValue = r.Rows.Count;
        sink.Result(r);
    }

    // ------------------------------------------------------------------ INSERT / UPDATE / DELETE
    void Insert(InsertStatement s)
    {
        var spec = s.InsertSpecification;
        var t = new Translator(this);
        var target = (NamedTableReference)spec.Target;
        string table = t.TableName(target.SchemaObject);
        var columns = spec.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToList();
        string identity = Server.Catalog.IdentityColumn(this, table);
        string source;
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues: source = "DEFAULT VALUES"; break;
            case ValuesInsertSource v:
                source = "VALUES " + string.Join(", ", v.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select(t.Expr)) + ")"));
                break;
            case SelectInsertSource sel:
                source = t.WithCtes(s.WithCtesAndXmlNamespaces, () => t.Query(sel.Select, false));
                break;
            default: throw Translator.Unsupported(spec.InsertSource);
        }
        string sql = "INSERT INTO " + table + (columns.Count > 0 ? " (" + string.Join(", ", columns.Select(Translator.Id)) + ")" : "") + " " + source;
        // Explicit identity values are accepted here with no IDENTITY_INSERT setting, whereas SQL
        // Server rejects an insert that names an identity column unless IDENTITY_INSERT is ON for
        // that table.
        bool explicitIdentity = identity != null && columns.Any(c => c.Equals(identity, StringComparison.OrdinalIgnoreCase));
        if (identity != null && !explicitIdentity)
        {
            var r = Read(sql + " RETURNING " + Translator.Id(identity), t.Parameters, null);
            RowCountValue = r.Rows.Count;
            if (r.Rows.Count > 0) LastIdentity = Convert.ToDecimal(r.Rows[^1][0]);
        }
        else
        {
            RowCountValue = NonQuery(sql, t.Parameters);
            if (explicitIdentity)
                NonQuery($"SELECT setval(pg_get_serial_sequence('{table.Replace("'", "''")}', '{identity.ToLowerInvariant()}'), GREATEST((SELECT max({Translator.Id(identity)}) FROM {table}), 1))");
        }
        sink.RowCount(RowCountValue);
    }

    /// <summary>The table a DML statement changes and how the FROM clause names it.</summary>
    (string table, string reference) DmlTarget(Translator t, TableReference target, FromClause from)
    {
        var named = (NamedTableReference)target;
        string name = named.SchemaObject.BaseIdentifier.Value;
        if (from != null && named.SchemaObject.SchemaIdentifier == null && named.SchemaObject.DatabaseIdentifier == null)
        {
            foreach (var n in NamedTables(from.TableReferences))
            {
                if (n.Alias != null && n.Alias.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return (t.TableName(n.SchemaObject), Translator.Id(n.Alias.Value));
                if (n.Alias == null && n.SchemaObject.BaseIdentifier.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return (t.TableName(n.SchemaObject), Translator.Id(name));
            }
        }
        return (t.TableName(named.SchemaObject), null);
    }

    static IEnumerable<NamedTableReference> NamedTables(IEnumerable<TableReference> refs)
    {
        foreach (var r in refs)
            switch (r)
            {
                case NamedTableReference n: yield return n; break;
                case JoinTableReference j:
                    foreach (var x in NamedTables(new[] { j.FirstTableReference, j.SecondTableReference })) yield return x;
                    break;
                case JoinParenthesisTableReference p:
                    foreach (var x in NamedTables(new[] { p.Join })) yield return x;
                    break;
            }
    }

    void Update(UpdateStatement s)
    {
        var spec = s.UpdateSpecification;
        var t = new Translator(this);
        // A WITH before the statement: its CTEs are named while the statement is translated.
        string sql = t.WithCtes(s.WithCtesAndXmlNamespaces, () =>
        {
            var (table, reference) = DmlTarget(t, spec.Target, spec.FromClause);
            var sets = new List<string>();
            foreach (var c in spec.SetClauses)
            {
                if (c is not AssignmentSetClause a || a.Column == null) throw Translator.Unsupported(c);
                string column = Translator.Id(a.Column.MultiPartIdentifier.Identifiers.Last().Value);
                string value = t.Expr(a.NewValue);
                if (a.AssignmentKind != AssignmentKind.Equals) value = $"{(reference ?? table)}.{column} {Translator.AssignOperator(a.AssignmentKind)} {value}";
                sets.Add(column + " = " + value);
            }
            string sql;
            if (reference != null)
            {
                sql = $"UPDATE {table} AS \"__target\" SET {string.Join(", ", sets)} FROM {t.From(spec.FromClause.TableReferences)} WHERE \"__target\".ctid = {reference}.ctid";
                if (spec.WhereClause != null) sql += " AND (" + t.Bool(spec.WhereClause.SearchCondition) + ")";
            }
            else
            {
                sql = $"UPDATE {table} SET {string.Join(", ", sets)}";
                if (spec.FromClause != null) sql += " FROM " + t.From(spec.FromClause.TableReferences);
                if (spec.WhereClause != null) sql += " WHERE " + t.Bool(spec.WhereClause.SearchCondition);
            }
            return sql;
        });
        RowCountValue = NonQuery(sql, t.Parameters);
        sink.RowCount(RowCountValue);
    }

    void Delete(DeleteStatement s)
    {
        var spec = s.DeleteSpecification;
        var t = new Translator(this);
        string sql = t.WithCtes(s.WithCtesAndXmlNamespaces, () =>
        {
            var (table, reference) = DmlTarget(t, spec.Target, spec.FromClause);
            string sql;
            if (reference != null)
            {
                sql = $"DELETE FROM {table} AS \"__target\" USING {t.From(spec.FromClause.TableReferences)} WHERE \"__target\".ctid = {reference}.ctid";
                if (spec.WhereClause != null) sql += " AND (" + t.Bool(spec.WhereClause.SearchCondition) + ")";
            }
            else
            {
                sql = "DELETE FROM " + table;
                if (spec.FromClause != null) sql += " USING " + t.From(spec.FromClause.TableReferences);
                if (spec.WhereClause != null) sql += " WHERE " + t.Bool(spec.WhereClause.SearchCondition);
            }
            return sql;
        });
        RowCountValue = NonQuery(sql, t.Parameters);
        sink.RowCount(RowCountValue);
    }

    // ------------------------------------------------------------------ EXECUTE
    void Exec(ExecuteStatement e)
    {
        var spec = e.ExecuteSpecification;
        switch (spec.ExecutableEntity)
        {
            case ExecutableStringList list:
            {
                string sql = string.Concat(list.Strings.Select(x => Convert.ToString(Evaluate(x, "nvarchar(max)"), CultureInfo.InvariantCulture)));
                RunNested(sql, null);
                break;
            }
            case ExecutableProcedureReference proc:
            {
                var name = proc.ProcedureReference.ProcedureReference.Name;
                var args = proc.Parameters.ToList();
                object result = CallProcedure(name, args);
                if (spec.Variable != null) SetVariable(spec.Variable.Name, result);
                break;
            }
            default: throw Translator.Unsupported(spec.ExecutableEntity);
        }
    }

    /// <summary>Dynamic SQL: a batch of its own, with its own variables, on this connection.</summary>
    public void RunNested(string sql, List<RpcParameter> parameters)
    {
        var saved = Scope;
        Scope = new Scope();
        if (parameters != null) foreach (var p in parameters) Scope.Declare(p.Name, p.SqlType, p.Value);
        try
        {
            var script = (TSqlScript)Parse(sql);
            foreach (var batch in script.Batches)
                foreach (var statement in batch.Statements)
                    Execute(statement);
        }
        catch (ReturnSignal) { }
        finally { Scope = saved; }
    }

    object ArgumentValue(ExecuteParameter p, string type)
    {
        if (p.ParameterValue is IdentifierLiteral id) return CoerceText(id.Value, type);
        // DEFAULT as an argument gives null in this stub, whereas SQL Server passes the
        // parameter's declared default value.
        if (p.ParameterValue is DefaultLiteral) return null;
        return type == null ? Evaluate(p.ParameterValue, null) : Evaluate(p.ParameterValue, type);
    }

    static object CoerceText(string text, string type)
    {
        if (type != null && PgTypeOf(type) == "int2") return (short)(text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1" ? 1 : 0);
        return Coerce(text, type ?? "nvarchar");
    }

    object CallProcedure(SchemaObjectName name, List<ExecuteParameter> args)
    {
        string proc = name.BaseIdentifier.Value;
        string db = name.DatabaseIdentifier?.Value;
        if (name.ServerIdentifier != null && !Server.IsThisServer(name.ServerIdentifier.Value))
            throw new TsqlException(7202, 11, $"Could not find server '{name.ServerIdentifier.Value}' in sys.servers.");
        if (SystemProcedures.TryRun(this, proc, args, out object systemResult)) return systemResult;
        string dbName = db ?? Database;
        string text = Server.Catalog.Procedure(this, dbName, proc);
        if (text == null)
            throw new TsqlException(2812, 16, $"Could not find stored procedure '{proc}'.");
        var body = Server.Catalog.ParsedProcedure(dbName, proc, text);
        if (depth >= 32) throw new TsqlException(217, 16, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");

        var scope = new Scope();
        var outputs = new List<(string caller, string callee)>();
        for (int i = 0; i < body.Parameters.Count; i++)
        {
            var parameter = body.Parameters[i];
            string pname = parameter.VariableName.Value;
            string callerDb = Database;
            Database = Server.Catalog.DatabaseName(this, dbName) ?? Database;
            string type = TypeText(parameter.DataType);
            Database = callerDb;
            ExecuteParameter arg = args.FirstOrDefault(a => a.Variable != null && a.Variable.Name.Equals(pname, StringComparison.OrdinalIgnoreCase))
                ?? (i < args.Count && args[i].Variable == null ? args[i] : null);
            object value;
            if (arg != null) value = ArgumentValue(arg, type);
            else if (parameter.Value != null) value = Evaluate(parameter.Value, type);
            else throw new TsqlException(201, 16, $"Procedure or function '{proc}' expects parameter '{pname}', which was not supplied.");
            scope.Declare(pname, type, value);
            // Only the caller's OUTPUT mark is checked here, not the procedure's own declaration,
            // whereas SQL Server raises an error when OUTPUT is passed for a parameter that was
            // not declared OUTPUT.
            if (arg != null && arg.IsOutput && arg.ParameterValue is VariableReference vr) outputs.Add((vr.Name, pname));
        }
        if (args.Count(a => a.Variable == null) > body.Parameters.Count)
            throw new TsqlException(8144, 16, $"Procedure or function {proc} has too many arguments specified.");

        var savedScope = Scope;
        string savedDb = Database, savedProc = procedure;
        Scope = scope;
        Database = Server.Catalog.DatabaseName(this, dbName);
        procedure = proc;
        depth++;
        object result = 0;
        try
        {
            ExecuteList(body.StatementList?.Statements ?? new List<TSqlStatement>());
        }
        catch (ReturnSignal r) { result = r.Value; }
        finally
        {
            depth--;
            Scope = savedScope;
            Database = savedDb;
            procedure = savedProc;
        }
        foreach (var (caller, callee) in outputs) SetVariable(caller, scope.Get(callee).Value);
        return result;
    }

    // ------------------------------------------------------------------ USE and transactions
    public void Use(string name)
    {
        string canonical = Server.Catalog.DatabaseName(this, name);
        if (canonical == null)
            throw new TsqlException(911, 16, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        string old = Database;
        Database = canonical;
        sink?.DatabaseChanged(old, canonical);
    }

    public void BeginTransaction()
    {
        if (TranCount == 0) { NonQuery("BEGIN"); InTransaction = true; TransactionDoomed = false; }
        TranCount++;
    }

    public void CommitTransaction()
    {
        if (TranCount == 0) throw new TsqlException(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        if (--TranCount == 0) { NonQuery("COMMIT"); InTransaction = false; }
    }

    public void RollbackTransaction()
    {
        if (TranCount == 0) throw new TsqlException(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        NonQuery("ROLLBACK");
        TranCount = 0;
        InTransaction = false;
    }
}
