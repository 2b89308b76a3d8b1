// SQL Server stand-in: translates T-SQL queries and expressions (parsed by ScriptDom) into
// PostgreSQL. Identifiers become lower-case quoted names, so they compare case-insensitively as on
// SQL Server; a database is a PostgreSQL schema; variables become typed parameters.
using System.Globalization;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

public class Translator
{
    readonly Session session;
    public readonly List<NpgsqlParameter> Parameters = new();
    readonly Dictionary<string, string> placeholders = new(StringComparer.OrdinalIgnoreCase);
    readonly Stack<HashSet<string>> cteNames = new();
    /// <summary>The CTEs translated so far, so a PIVOT over one can learn its columns.</summary>
    readonly Stack<List<string>> cteDefs = new();
    /// <summary>Inside a function body the function's own parameters stand for these variables.</summary>
    public Dictionary<string, string> FixedVariables;
    /// <summary>Output names of the top-level select list, as T-SQL spells them ("" where unnamed).</summary>
    public List<string> OutputNames;

    public Translator(Session session) { this.session = session; }

    public static string Id(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    static string Id(Identifier i) => Id(i.Value);

    // ------------------------------------------------------------------ names
    public string Schema(string database) => Id(database ?? session.Database);

    /// <summary>A table, view or temp table as PostgreSQL names it.</summary>
    public string TableName(SchemaObjectName name)
    {
        session.Server.Catalog.RememberName(name.BaseIdentifier.Value);
        string baseName = name.BaseIdentifier.Value;
        // A name starting with ## also goes to pg_temp, which PostgreSQL keeps per session,
        // whereas SQL Server shows a ## global temporary table to every session.
        if (baseName.StartsWith("#")) return "pg_temp." + Id(baseName);
        string schema = name.SchemaIdentifier?.Value;
        string db = name.DatabaseIdentifier?.Value;
        string server = name.ServerIdentifier?.Value;
        if (server != null && !session.Server.IsThisServer(server))
            throw new TsqlException(7202, 11, $"Could not find server '{server}' in sys.servers. Verify that the correct server name was specified.");
        if (server != null) session.Server.Catalog.CheckLinkedLogin(session, server);
        if (schema != null && schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
            return SystemView(db ?? session.Database, baseName);
        if (schema != null && schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
            return $"\"sys\".\"information_schema_{baseName.ToLowerInvariant()}\"({Literal((db ?? session.Database).ToLowerInvariant())})";
        if (db == null && schema == null && cteNames.Any(s => s.Contains(baseName))) return Id(baseName);
        if (db != null && !session.Server.Catalog.DatabaseExists(session, db))
            throw new TsqlException(208, 16, $"Invalid object name '{name.BaseIdentifier.Value}'.");
        // Only the database part picks the PostgreSQL schema and the T-SQL schema part is not
        // used, so dbo.t and sales.t in one database name the same table, where SQL Server keeps
        // them apart.
        return Schema(db) + "." + Id(baseName);
    }

    static readonly HashSet<string> serverViews = new(StringComparer.OrdinalIgnoreCase) { "databases", "server_principals", "servers", "sql_logins", "linked_logins" };

    string SystemView(string db, string view)
    {
        if (serverViews.Contains(view)) return "\"sys\"." + Id(view);
        return $"\"sys\".{Id(view)}({Literal(db.ToLowerInvariant())})";
    }

    public static string Literal(string s) => s == null ? "NULL" : "'" + s.Replace("'", "''") + "'";

    // ------------------------------------------------------------------ types
    /// <summary>The PostgreSQL type for a T-SQL type. Strings lose their length (text), so unions
    /// and recursive queries match as they do on SQL Server; bit is smallint.</summary>
    public string Type(DataTypeReference type)
    {
        var (name, args) = BaseType(type);
        return PgType(name, args);
    }

    public (string name, List<string> args) BaseType(DataTypeReference type)
    {
        string name = type.Name.BaseIdentifier.Value.ToLowerInvariant();
        var args = new List<string>();
        if (type is ParameterizedDataTypeReference p)
            foreach (var a in p.Parameters) args.Add(a.Value);
        if (type is UserDataTypeReference)
        {
            var user = session.Server.Catalog.UserType(session, name);
            if (user != null)
            {
                var parsed = Session.ParseDataType(user);
                return BaseType(parsed);
            }
        }
        return (name, args);
    }

    public static string PgType(string name, List<string> args)
    {
        switch (name)
        {
            case "bit": return "int2";
            case "tinyint": case "smallint": case "int": return "int4";
            case "bigint": return "int8";
            case "decimal": case "numeric":
                return args.Count == 0 ? "numeric(18,0)" : args.Count == 1 ? $"numeric({args[0]},0)" : $"numeric({args[0]},{args[1]})";
            case "money": case "smallmoney": return "numeric(19,4)";
            case "float": case "real": return "float8";
            case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": return "timestamp(3)";
            case "date": return "date";
            case "time": return "time";
            case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": return "bytea";
            default: return "text";
        }
    }

    // ------------------------------------------------------------------ parameters
    public string Parameter(object value, string tsqlType)
    {
        var p = new NpgsqlParameter { Value = value ?? DBNull.Value, NpgsqlDbType = DbType(tsqlType) };
        if (p.NpgsqlDbType == NpgsqlDbType.Smallint && value is bool b) p.Value = (short)(b ? 1 : 0);
        Parameters.Add(p);
        return $"${Parameters.Count}";
    }

    public static NpgsqlDbType DbType(string tsqlType)
    {
        string t = (tsqlType ?? "nvarchar").ToLowerInvariant();
        int i = t.IndexOf('('); if (i > 0) t = t.Substring(0, i);
        return PgType(t, new List<string>()) switch
        {
            "int2" => NpgsqlDbType.Smallint,
            "int4" => NpgsqlDbType.Integer,
            "int8" => NpgsqlDbType.Bigint,
            "float8" => NpgsqlDbType.Double,
            "timestamp(3)" => NpgsqlDbType.Timestamp,
            "date" => NpgsqlDbType.Date,
            "bytea" => NpgsqlDbType.Bytea,
            "text" => NpgsqlDbType.Text,
            _ => NpgsqlDbType.Numeric
        };
    }

    string Variable(string name)
    {
        if (FixedVariables != null && FixedVariables.TryGetValue(name, out var fixedName)) return fixedName;
        if (placeholders.TryGetValue(name, out var ph)) return ph;
        var v = session.Scope.Get(name);
        ph = Parameter(v.Value, v.Type);
        placeholders[name] = ph;
        return ph;
    }

    // ------------------------------------------------------------------ queries
    public string Select(SelectStatement s) => WithCtes(s.WithCtesAndXmlNamespaces, () => Query(s.QueryExpression, true));

    public string WithCtes(WithCtesAndXmlNamespaces with, Func<string> body)
    {
        if (with == null || with.CommonTableExpressions.Count == 0) return body();
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        cteNames.Push(names);
        var defs = new List<string>();
        cteDefs.Push(defs);
        try
        {
            var sb = new StringBuilder("WITH RECURSIVE ");
            bool first = true;
            foreach (var cte in with.CommonTableExpressions)
            {
                names.Add(cte.ExpressionName.Value);
                if (!first) sb.Append(", ");
                first = false;
                int start = sb.Length;
                sb.Append(Id(cte.ExpressionName));
                if (cte.Columns.Count > 0) sb.Append(" (").Append(string.Join(", ", cte.Columns.Select(Id))).Append(')');
                // A recursive CTE's anchor fixes its columns' types, and SQL Server types a bare NULL as int.
                QueryExpression anchor = cte.QueryExpression;
                while (anchor is BinaryQueryExpression b) anchor = b.FirstQueryExpression;
                bool recursive = Names(cte.QueryExpression, anchor.LastTokenIndex + 1, cte.QueryExpression.LastTokenIndex, cte.ExpressionName.Value);
                cteAnchor = recursive ? anchor as QuerySpecification : null;
                cteInProgress = cte.ExpressionName.Value;
                sb.Append(" AS (").Append(Query(cte.QueryExpression, false)).Append(')');
                defs.Add(sb.ToString(start, sb.Length - start));
            }
            cteInProgress = null;
            sb.Append(' ').Append(body());
            return sb.ToString();
        }
        finally { cteNames.Pop(); cteDefs.Pop(); }
    }

    public string Query(QueryExpression q, bool top)
    {
        switch (q)
        {
            case QuerySpecification spec: return Specification(spec, top);
            case QueryParenthesisExpression par:
                return "(" + Query(par.QueryExpression, top) + ")" + OrderBy(par.OrderByClause);
            case BinaryQueryExpression bin:
            {
                string op = bin.BinaryQueryExpressionType switch
                {
                    BinaryQueryExpressionType.Union => "UNION",
                    BinaryQueryExpressionType.Except => "EXCEPT",
                    _ => "INTERSECT"
                } + (bin.All ? " ALL" : "");
                if (bin.BinaryQueryExpressionType == BinaryQueryExpressionType.Union) MarkNumericLiterals(bin);
                string first = Branch(bin.FirstQueryExpression, top);
                string second = Branch(bin.SecondQueryExpression, false);
                return first + " " + op + " " + second + OrderBy(bin.OrderByClause);
            }
        }
        throw Unsupported(q);
    }

    /// <summary>String literals that SQL Server converts to the number type of their UNION column
    /// ('' gives 0), and conversions to text that it converts back to that number type; PostgreSQL
    /// will not join text with a number.</summary>
    readonly HashSet<StringLiteral> numericLiterals = new();
    readonly Dictionary<ScalarExpression, string> numericConversions = new();
    /// <summary>The CTE being translated: a branch that reads it cannot be run on its own.</summary>
    string cteInProgress;

    bool ReadsCteInProgress(QuerySpecification spec) => cteInProgress != null && Names(spec, spec.FirstTokenIndex, spec.LastTokenIndex, cteInProgress);

    /// <summary>Whether a token of the script from one index to another names this object.</summary>
    static bool Names(TSqlFragment f, int from, int to, string name) => f.ScriptTokenStream != null &&
        Enumerable.Range(from, Math.Max(0, to - from + 1)).Any(i => f.ScriptTokenStream[i].Text.Trim('[', ']').Equals(name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The query after the CTEs translated so far, so a part of a statement can be run on its own.</summary>
    string AfterDefinedCtes(string sql)
    {
        var defs = cteDefs.Reverse().SelectMany(d => d).ToList();
        return (defs.Count > 0 ? "WITH RECURSIVE " + string.Join(", ", defs) + " " : "") + sql;
    }

    void MarkNumericLiterals(BinaryQueryExpression bin)
    {
        var specs = new List<QuerySpecification>();
        void Flatten(QueryExpression q)
        {
            if (q is BinaryQueryExpression b && b.BinaryQueryExpressionType == BinaryQueryExpressionType.Union) { Flatten(b.FirstQueryExpression); Flatten(b.SecondQueryExpression); }
            else if (q is QuerySpecification spec) specs.Add(spec);
        }
        Flatten(bin);
        ScalarExpression At(QuerySpecification spec, int i) => i < spec.SelectElements.Count && spec.SelectElements[i] is SelectScalarExpression e ? e.Expression : null;
        int count = specs.Min(spec => spec.SelectElements.Count);
        for (int i = 0; i < count; i++)
        {
            var literals = specs.Select(spec => At(spec, i) as StringLiteral).Where(l => l != null).ToList();
            bool ToText(ScalarExpression e) => e is ConvertCall c && IsStringType(c.DataType) || e is CastCall k && IsStringType(k.DataType);
            var conversions = specs.Select(spec => At(spec, i)).Where(ToText).ToList();
            var typed = specs.FirstOrDefault(spec => At(spec, i) != null && !(At(spec, i) is StringLiteral) && !(At(spec, i) is NullLiteral) && !ToText(At(spec, i)) && !ReadsCteInProgress(spec));
            if (literals.Count + conversions.Count == 0 || typed == null) continue;
            var t = session.DescribeColumns(this, AfterDefinedCtes("SELECT * FROM (" + Specification(typed, false) + ") AS x"))[i].Type;
            if (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(decimal) || t == typeof(double))
            {
                literals.ForEach(l => numericLiterals.Add(l));
                conversions.ForEach(c => numericConversions[c] = t == typeof(int) ? "int4" : t == typeof(long) ? "int8" : t == typeof(short) ? "int2" : t == typeof(decimal) ? "numeric" : "float8");
            }
        }
    }

    string Branch(QueryExpression q, bool top)
    {
        string sql = Query(q, top);
        return q is QuerySpecification spec && (spec.OrderByClause != null || spec.TopRowFilter != null) ? "(" + sql + ")" : sql;
    }

    QuerySpecification cteAnchor;

    string Specification(QuerySpecification s, bool top)
    {
        var sb = new StringBuilder("SELECT ");
        if (s.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
        var names = new List<string>();
        var items = new List<string>();
        bool hasStar = false;
        foreach (var e in s.SelectElements)
        {
            switch (e)
            {
                case SelectScalarExpression sse:
                {
                    string expr = sse.Expression is NullLiteral && s == cteAnchor ? "NULL::int" : Expr(sse.Expression);
                    string name = sse.ColumnName?.Value ?? (sse.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers.Last().Value : "");
                    if (sse.ColumnName != null) session.Server.Catalog.RememberName(name);
                    names.Add(name);
                    items.Add(sse.ColumnName != null || name == "" ? expr + " AS " + (name == "" ? Id("?column?" + items.Count) : Id(name)) : expr);
                    break;
                }
                case SelectStarExpression star:
                    hasStar = true;
                    items.Add(star.Qualifier == null ? "*" : string.Join(".", star.Qualifier.Identifiers.Select(Id)) + ".*");
                    break;
                case SelectSetVariable:
                    throw new TsqlException(141, 15, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
            }
        }
        if (top) OutputNames = hasStar ? null : names;
        sb.Append(string.Join(", ", items));
        if (s.FromClause != null) sb.Append(" FROM ").Append(From(s.FromClause.TableReferences));
        if (s.WhereClause != null) sb.Append(" WHERE ").Append(Bool(s.WhereClause.SearchCondition));
        if (s.GroupByClause != null)
            sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification eg ? Expr(eg.Expression) : throw Unsupported(g))));
        if (s.HavingClause != null) sb.Append(" HAVING ").Append(Bool(s.HavingClause.SearchCondition));
        sb.Append(OrderBy(s.OrderByClause));
        // TOP's PERCENT and WITH TIES options are not read, so TOP (10) PERCENT returns at most 10
        // rows, where SQL Server returns ten percent of them.
        if (s.TopRowFilter != null) sb.Append(" LIMIT ").Append(Expr(s.TopRowFilter.Expression));
        if (s.OffsetClause != null) sb.Append(" OFFSET ").Append(Expr(s.OffsetClause.OffsetExpression)).Append(" LIMIT ").Append(Expr(s.OffsetClause.FetchExpression));
        return sb.ToString();
    }

    /// <summary>The select list of a query as variable assignments: (variable, expression) pairs.</summary>
    public (List<string> variables, string sql) AssigningSelect(SelectStatement st)
    {
        var spec = (QuerySpecification)st.QueryExpression;
        var vars = new List<string>();
        var items = new List<string>();
        foreach (SelectSetVariable e in spec.SelectElements.Cast<SelectSetVariable>())
        {
            vars.Add(e.Variable.Name);
            string expr = Expr(e.Expression);
            if (e.AssignmentKind != AssignmentKind.Equals)
                expr = $"({Variable(e.Variable.Name)} {AssignOperator(e.AssignmentKind)} {expr})";
            items.Add(expr);
        }
        var sb = new StringBuilder("SELECT ").Append(string.Join(", ", items));
        if (spec.FromClause != null) sb.Append(" FROM ").Append(From(spec.FromClause.TableReferences));
        if (spec.WhereClause != null) sb.Append(" WHERE ").Append(Bool(spec.WhereClause.SearchCondition));
        if (spec.GroupByClause != null)
            sb.Append(" GROUP BY ").Append(string.Join(", ", spec.GroupByClause.GroupingSpecifications.Select(g => Expr(((ExpressionGroupingSpecification)g).Expression))));
        if (spec.HavingClause != null) sb.Append(" HAVING ").Append(Bool(spec.HavingClause.SearchCondition));
        sb.Append(OrderBy(spec.OrderByClause));
        if (spec.TopRowFilter != null) sb.Append(" LIMIT ").Append(Expr(spec.TopRowFilter.Expression));
        return (vars, WithCtes(st.WithCtesAndXmlNamespaces, () => sb.ToString()));
    }

    public static string AssignOperator(AssignmentKind k) => k switch
    {
        AssignmentKind.AddEquals => "+", AssignmentKind.SubtractEquals => "-", AssignmentKind.MultiplyEquals => "*",
        AssignmentKind.DivideEquals => "/", AssignmentKind.ModEquals => "%", AssignmentKind.BitwiseAndEquals => "&",
        AssignmentKind.BitwiseOrEquals => "|", _ => "+"
    };

    string OrderBy(OrderByClause o)
    {
        if (o == null) return "";
        return " ORDER BY " + string.Join(", ", o.OrderByElements.Select(e =>
            Expr(e.Expression) + (e.SortOrder == SortOrder.Descending ? " DESC NULLS LAST" : " ASC NULLS FIRST")));
    }

    public string From(IList<TableReference> refs) => string.Join(", ", refs.Select(Table));

    string Alias(Identifier alias) => alias == null ? "" : " AS " + Id(alias);

    public string Table(TableReference t)
    {
        switch (t)
        {
            case NamedTableReference n:
                return TableName(n.SchemaObject) + Alias(n.Alias);
            case QualifiedJoin j:
            {
                string type = j.QualifiedJoinType switch
                {
                    QualifiedJoinType.LeftOuter => "LEFT JOIN",
                    QualifiedJoinType.RightOuter => "RIGHT JOIN",
                    QualifiedJoinType.FullOuter => "FULL JOIN",
                    _ => "JOIN"
                };
                return Table(j.FirstTableReference) + " " + type + " " + Table(j.SecondTableReference) + " ON " + Bool(j.SearchCondition);
            }
            case UnqualifiedJoin u:
                return u.UnqualifiedJoinType switch
                {
                    UnqualifiedJoinType.CrossJoin => Table(u.FirstTableReference) + " CROSS JOIN " + Table(u.SecondTableReference),
                    UnqualifiedJoinType.CrossApply => Table(u.FirstTableReference) + " CROSS JOIN LATERAL " + Table(u.SecondTableReference),
                    _ => Table(u.FirstTableReference) + " LEFT JOIN LATERAL " + Table(u.SecondTableReference) + " ON TRUE"
                };
            case JoinParenthesisTableReference jp:
                return "(" + Table(jp.Join) + ")";
            case QueryDerivedTable d:
            {
                string cols = d.Columns.Count > 0 ? " (" + string.Join(", ", d.Columns.Select(Id)) + ")" : "";
                return "(" + Query(d.QueryExpression, false) + ")" + (d.Alias == null ? " AS \"_derived\"" : Alias(d.Alias)) + cols;
            }
            case SchemaObjectFunctionTableReference f:
            {
                var name = f.SchemaObject;
                string schema = Schema(name.DatabaseIdentifier?.Value);
                return schema + "." + Id(name.BaseIdentifier) + "(" + string.Join(", ", f.Parameters.Select(Expr)) + ")" + Alias(f.Alias);
            }
            case PivotedTableReference p:
                return Pivot(p);
            case InlineDerivedTable v:
            {
                var rows = v.RowValues.Select(r => "(" + string.Join(", ", r.ColumnValues.Select(Expr)) + ")");
                return "(VALUES " + string.Join(", ", rows) + ")" + Alias(v.Alias) + (v.Columns.Count > 0 ? " (" + string.Join(", ", v.Columns.Select(Id)) + ")" : "");
            }
        }
        throw Unsupported(t);
    }

    /// <summary>PIVOT as a grouped query with one conditional aggregate for each listed value; the
    /// source's other columns are the grouping.</summary>
    string Pivot(PivotedTableReference p)
    {
        string source = Table(p.TableReference);
        var sourceColumns = session.DescribeColumns(this, AfterDefinedCtes("SELECT * FROM " + source)).Select(c => c.Name).ToList();
        string pivot = p.PivotColumn.MultiPartIdentifier.Identifiers.Last().Value;
        var values = p.ValueColumns.Select(v => v.MultiPartIdentifier.Identifiers.Last().Value).ToList();
        var groups = sourceColumns.Where(c => !c.Equals(pivot, StringComparison.OrdinalIgnoreCase) && !values.Any(v => v.Equals(c, StringComparison.OrdinalIgnoreCase))).ToList();
        string agg = p.AggregateFunctionIdentifier.Identifiers.Last().Value.ToLowerInvariant();
        string value = Id(values[0]);
        var items = groups.Select(Id).ToList();
        foreach (var c in p.InColumns)
            items.Add($"{agg}(CASE WHEN {Id(pivot)}::text = {Literal(c.Value)} THEN {value} END) AS {Id(c)}");
        string groupBy = groups.Count > 0 ? " GROUP BY " + string.Join(", ", groups.Select(Id)) : "";
        string inner = source.Substring(0, source.Length);
        return $"(SELECT {string.Join(", ", items)} FROM {inner}{groupBy}){Alias(p.Alias)}";
    }

    // ------------------------------------------------------------------ expressions
    public string Expr(ScalarExpression e)
    {
        if (e != null && numericConversions.TryGetValue(e, out string numberType))
        {
            numericConversions.Remove(e);
            return "CAST(" + Expr(e) + " AS " + numberType + ")";
        }
        switch (e)
        {
            case null: return "NULL";
            case IntegerLiteral i:
                // A literal above int range becomes int8 here, whereas SQL Server types such an
                // integer constant as numeric rather than bigint.
                return long.Parse(i.Value) > int.MaxValue ? i.Value + "::int8" : i.Value;
            case NumericLiteral n: return n.Value;
            case RealLiteral r: return r.Value + "::float8";
            case MoneyLiteral m: return m.Value.TrimStart('$');
            case StringLiteral s: return numericLiterals.Contains(s) ? (s.Value.Trim() == "" ? "0" : decimal.Parse(s.Value.Trim(), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)) : Literal(s.Value);
            case NullLiteral: return "NULL";
            case BinaryLiteral b: return "'\\x" + b.Value.Substring(2) + "'::bytea";
            case DefaultLiteral: return "DEFAULT";
            case VariableReference v: return Variable(v.Name);
            case GlobalVariableExpression g: return Global(g.Name);
            case ColumnReferenceExpression c:
                if (c.ColumnType == ColumnType.Wildcard) return "*";
                if (c.MultiPartIdentifier == null)
                    return c.ColumnType == ColumnType.IdentityCol ? Id("id") : throw Unsupported(c);
                return Column(c.MultiPartIdentifier);
            case ParenthesisExpression p: return "(" + Expr(p.Expression) + ")";
            case UnaryExpression u:
                return u.UnaryExpressionType switch
                {
                    UnaryExpressionType.Negative => "-" + Expr(u.Expression),
                    UnaryExpressionType.BitwiseNot => "~" + Expr(u.Expression),
                    _ => Expr(u.Expression)
                };
            case BinaryExpression b:
            {
                string l = Expr(b.FirstExpression), r = Expr(b.SecondExpression);
                string op = b.BinaryExpressionType switch
                {
                    BinaryExpressionType.Add => IsString(b.FirstExpression) || IsString(b.SecondExpression) ? "||" : "+",
                    BinaryExpressionType.Subtract => "-",
                    BinaryExpressionType.Multiply => "*",
                    BinaryExpressionType.Divide => "/",
                    BinaryExpressionType.Modulo => "%",
                    BinaryExpressionType.BitwiseAnd => "&",
                    BinaryExpressionType.BitwiseOr => "|",
                    BinaryExpressionType.BitwiseXor => "#",
                    _ => throw Unsupported(b)
                };
                if (op == "||") return "(" + Text(b.FirstExpression, l) + " || " + Text(b.SecondExpression, r) + ")";
                return "(" + l + " " + op + " " + r + ")";
            }
            case FunctionCall f: return Function(f);
            case LeftFunctionCall lf: return "left(" + string.Join(", ", lf.Parameters.Select(Expr)) + ")";
            case RightFunctionCall rf: return "right(" + string.Join(", ", rf.Parameters.Select(Expr)) + ")";
            case SearchedCaseExpression sc:
            {
                var sb = new StringBuilder("CASE");
                foreach (var w in sc.WhenClauses) sb.Append(" WHEN ").Append(Bool(w.WhenExpression)).Append(" THEN ").Append(Expr(w.ThenExpression));
                if (sc.ElseExpression != null) sb.Append(" ELSE ").Append(Expr(sc.ElseExpression));
                return sb.Append(" END").ToString();
            }
            case SimpleCaseExpression sc:
            {
                var sb = new StringBuilder("CASE ").Append(Expr(sc.InputExpression));
                foreach (var w in sc.WhenClauses) sb.Append(" WHEN ").Append(Expr(w.WhenExpression)).Append(" THEN ").Append(Expr(w.ThenExpression));
                if (sc.ElseExpression != null) sb.Append(" ELSE ").Append(Expr(sc.ElseExpression));
                return sb.Append(" END").ToString();
            }
            case CastCall c: return Cast(c.Parameter, c.DataType, null);
            case ConvertCall c: return Cast(c.Parameter, c.DataType, c.Style);
            // TRY_CAST and TRY_CONVERT go through the same Cast as CAST and CONVERT, and nothing
            // turns a failed conversion into NULL, which is what SQL Server's TRY_ forms return.
            case TryCastCall c: return Cast(c.Parameter, c.DataType, null);
            case TryConvertCall c: return Cast(c.Parameter, c.DataType, c.Style);
            case CoalesceExpression c: return "COALESCE(" + string.Join(", ", c.Expressions.Select(Expr)) + ")";
            case NullIfExpression n: return "NULLIF(" + Expr(n.FirstExpression) + ", " + Expr(n.SecondExpression) + ")";
            case IIfCall i: return "CASE WHEN " + Bool(i.Predicate) + " THEN " + Expr(i.ThenExpression) + " ELSE " + Expr(i.ElseExpression) + " END";
            case ScalarSubquery q: return "(" + Query(q.QueryExpression, false) + ")";
            case ParameterlessCall pc:
                // USER, SESSION_USER and CURRENT_USER also give the login name here, where SQL
                // Server returns the database user name for them and only SYSTEM_USER gives the
                // login.
                return pc.ParameterlessCallType switch
                {
                    ParameterlessCallType.CurrentTimestamp => "\"sys\".\"getdate\"()",
                    _ => "\"sys\".\"suser_sname\"()"
                };
        }
        throw Unsupported(e);
    }

    static bool IsString(ScalarExpression e) => e switch
    {
        StringLiteral => true,
        ParenthesisExpression p => IsString(p.Expression),
        BinaryExpression b when b.BinaryExpressionType == BinaryExpressionType.Add => IsString(b.FirstExpression) || IsString(b.SecondExpression),
        CastCall c => IsStringType(c.DataType),
        ConvertCall c => IsStringType(c.DataType),
        FunctionCall f when f.FunctionName.Value.Equals("isnull", StringComparison.OrdinalIgnoreCase) => f.Parameters.Any(IsString),
        FunctionCall f => stringFunctions.Contains(f.FunctionName.Value),
        LeftFunctionCall or RightFunctionCall => true,
        _ => false
    };

    static readonly HashSet<string> stringFunctions = new(StringComparer.OrdinalIgnoreCase)
    { "replicate", "replace", "substring", "ltrim", "rtrim", "upper", "lower", "suser_sname", "db_name", "error_message", "str", "space", "reverse", "stuff", "quotename", "concat", "trim" };

    static bool IsStringType(DataTypeReference t) => PgType(t.Name.BaseIdentifier.Value.ToLowerInvariant(), new()) == "text"
        && !t.Name.BaseIdentifier.Value.StartsWith("dt", StringComparison.OrdinalIgnoreCase);

    /// <summary>A side of a string concatenation as text: a parameter or column of another type
    /// joins as its text, as it would after SQL Server's conversion.</summary>
    static string Text(ScalarExpression e, string sql) => e is StringLiteral ? sql : sql + "::text";

    string Column(MultiPartIdentifier m)
    {
        var ids = m.Identifiers;
        session.Server.Catalog.RememberName(ids.Last().Value);
        if (ids.Count == 1) return Id(ids[0]);
        return Id(ids[ids.Count - 2]) + "." + Id(ids[ids.Count - 1]);
    }

    string Global(string name)
    {
        object value = session.GlobalVariable(name, out string type);
        return Parameter(value, type);
    }

    public string Cast(ScalarExpression value, DataTypeReference type, ScalarExpression style)
    {
        var (name, args) = BaseType(type);
        string pg = PgType(name, args);
        string v = Expr(value);
        if (style != null && pg == "text")
        {
            string st = Expr(style);
            return $"\"sys\".\"convert_text\"({v}, {st})";
        }
        // A string type without a length, as in CAST(x AS varchar), is not cut here, whereas SQL
        // Server's CAST and CONVERT give such a type a length of 30 characters.
        if (pg == "text" && args.Count == 1 && args[0] != "max" && int.TryParse(args[0], out int len))
            return $"left(({v})::text, {len})";
        if (pg == "int2") return $"\"sys\".\"to_bit\"({v})";
        return "CAST(" + v + " AS " + pg + ")";
    }

    string Function(FunctionCall f)
    {
        string name = f.FunctionName.Value.ToLowerInvariant();
        var p = f.Parameters;
        string A(int i) => Expr(p[i]);
        string All() => string.Join(", ", p.Select(Expr));
        if (f.CallTarget is MultiPartIdentifierCallTarget target)
        {
            var ids = target.MultiPartIdentifier.Identifiers;
            string db = ids.Count >= 2 ? ids[ids.Count - 2].Value : null;
            return Schema(db) + "." + Id(f.FunctionName) + "(" + All() + ")";
        }
        // Window functions are refused here, where SQL Server accepts ROW_NUMBER, SUM and other
        // functions with an OVER clause.
        if (f.OverClause != null) throw Unsupported(f);
        string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        switch (name)
        {
            case "count":
                return p.Count == 1 && p[0] is ColumnReferenceExpression c && c.ColumnType == ColumnType.Wildcard ? "count(*)::int4" : "count(" + distinct + A(0) + ")::int4";
            case "count_big": return "count(" + distinct + A(0) + ")";
            // sum and avg keep PostgreSQL's result types, so a sum of int gives int8 and an avg of
            // int gives numeric, while SQL Server returns int for both and truncates AVG of
            // integers.
            case "sum": return "sum(" + distinct + A(0) + ")";
            case "avg": return "avg(" + distinct + A(0) + ")";
            case "min": case "max": return name + "(" + A(0) + ")";
            case "isnull": return "COALESCE(" + All() + ")";
            case "len": return "char_length(rtrim((" + A(0) + ")::text))::int4";
            case "datalength": return "octet_length(" + A(0) + ")::int4";
            case "replicate": return "repeat(" + A(0) + ", (" + A(1) + ")::int4)";
            case "ltrim": case "rtrim": case "upper": case "lower": case "replace": case "abs": case "round": case "floor": case "ceiling": case "power": case "sqrt":
                return (name == "ceiling" ? "ceil" : name) + "(" + All() + ")";
            case "sign": return "sign(" + A(0) + ")";
            case "substring": return "substr(" + A(0) + ", " + A(1) + ", " + A(2) + ")";
            case "charindex": return $"\"sys\".\"charindex\"({All()})";
            case "patindex": return $"\"sys\".\"patindex\"({All()})";
            case "getdate": case "sysdatetime": case "current_timestamp": return "\"sys\".\"getdate\"()";
            case "year": return $"extract(year from {A(0)})::int4";
            case "month": return $"extract(month from {A(0)})::int4";
            case "day": return $"extract(day from {A(0)})::int4";
            case "datediff": return $"\"sys\".\"datediff\"({Literal(DatePart(p[0]))}, {A(1)}, {A(2)})";
            case "dateadd": return $"\"sys\".\"dateadd\"({Literal(DatePart(p[0]))}, ({A(1)})::int4, {A(2)})";
            case "datepart": return $"\"sys\".\"datepart\"({Literal(DatePart(p[0]))}, {A(1)})";
            // Only the first argument is read and the padding is trimmed off, whereas SQL Server's
            // STR honours its length and decimal arguments and right-justifies to the length, 10
            // by default.
            case "str": return $"ltrim(to_char({A(0)}, '9999999990'))";
            case "space": return $"repeat(' ', {A(0)})";
            case "newid": return "gen_random_uuid()::text";
            case "db_name": return p.Count == 0 ? "\"sys\".\"db_name\"()" : Parameter(session.Server.Catalog.DatabaseName(session, p[0]), "nvarchar");
            // USER_NAME() gives the login name here, like SUSER_SNAME, whereas SQL Server's
            // USER_NAME gives the database user name, such as dbo, and reads an optional user id
            // argument, which this ignores.
            case "suser_sname": case "suser_name": case "user_name": case "system_user": return "\"sys\".\"suser_sname\"()";
            case "serverproperty": return $"\"sys\".\"serverproperty\"({A(0)})";
            case "object_id": return $"\"sys\".\"object_id\"({A(0)})";
            // IDENT_CURRENT's table argument is ignored, so it returns this session's last
            // identity value like SCOPE_IDENTITY, where SQL Server returns the last identity
            // generated for the named table by any session and scope.
            case "scope_identity": case "ident_current": return Parameter(session.LastIdentity, "numeric(38,0)");
            case "error_message": return Parameter(session.CurrentError?.Message, "nvarchar");
            case "error_number": return Parameter(session.CurrentError?.Number, "int");
            case "error_severity": return Parameter((int?)session.CurrentError?.Severity, "int");
            case "error_state": return Parameter((int?)session.CurrentError?.State, "int");
            case "error_line": return Parameter(session.CurrentError?.Line, "int");
            case "error_procedure": return Parameter(session.CurrentError?.Procedure, "nvarchar");
            case "xact_state": return Parameter(session.InTransaction ? (session.TransactionDoomed ? -1 : 1) : 0, "int");
            // The optional second argument is ignored, so QUOTENAME always brackets with square
            // brackets, whereas SQL Server also accepts other quote characters, such as an
            // apostrophe or a double quote, and returns NULL for input longer than 128 characters.
            case "quotename": return $"'[' || replace({A(0)}, ']', ']]') || ']'";
            case "concat": return "concat(" + All() + ")";
            case "iif": break;
        }
        // a user-defined scalar function of the current database
        return Schema(null) + "." + Id(f.FunctionName) + "(" + All() + ")";
    }

    static string DatePart(ScalarExpression e) => e is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers.Last().Value.ToLowerInvariant() : ((Literal)e).Value.ToLowerInvariant();

    // ------------------------------------------------------------------ predicates
    public string Bool(BooleanExpression b)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
            {
                string op = c.ComparisonType switch
                {
                    BooleanComparisonType.Equals => "=",
                    BooleanComparisonType.GreaterThan => ">",
                    BooleanComparisonType.LessThan => "<",
                    BooleanComparisonType.GreaterThanOrEqualTo => ">=",
                    BooleanComparisonType.LessThanOrEqualTo => "<=",
                    BooleanComparisonType.NotLessThan => ">=",
                    BooleanComparisonType.NotGreaterThan => "<=",
                    _ => "<>"
                };
                return Compare(c.FirstExpression, c.SecondExpression, op);
            }
            case BooleanBinaryExpression bb:
                return "(" + Bool(bb.FirstExpression) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression) + ")";
            case BooleanNotExpression n: return "NOT (" + Bool(n.Expression) + ")";
            case BooleanParenthesisExpression p: return "(" + Bool(p.Expression) + ")";
            case BooleanIsNullExpression n: return "(" + Expr(n.Expression) + (n.IsNot ? " IS NOT NULL)" : " IS NULL)");
            case InPredicate i:
            {
                string left = Expr(i.Expression);
                string not = i.NotDefined ? " NOT" : "";
                if (i.Subquery != null) return "(" + left + not + " IN (" + Query(i.Subquery.QueryExpression, false) + "))";
                return "(" + left + not + " IN (" + string.Join(", ", i.Values.Select(Expr)) + "))";
            }
            case LikePredicate l:
            {
                string like = Expr(l.FirstExpression) + "::text" + (l.NotDefined ? " NOT LIKE " : " LIKE ") + LikePattern(l.SecondExpression);
                if (l.EscapeExpression != null) like += " ESCAPE " + Expr(l.EscapeExpression);
                return "(" + like + ")";
            }
            case ExistsPredicate e: return "EXISTS (" + Query(e.Subquery.QueryExpression, false) + ")";
            case BooleanTernaryExpression t:
                return "(" + Expr(t.FirstExpression) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ") + Expr(t.SecondExpression) + " AND " + Expr(t.ThirdExpression) + ")";
        }
        throw Unsupported(b);
    }

    /// <summary>
    /// The pattern goes to PostgreSQL LIKE, which treats square brackets as plain characters and
    /// compares case-sensitively, whereas SQL Server's LIKE reads [a-z] and [^a] as character sets
    /// and, under its default case-insensitive collations, ignores case.
    /// </summary>
    string LikePattern(ScalarExpression e) => "(" + Expr(e) + ")::text";

    /// <summary>A comparison; a string literal against a number or a date takes that type, as
    /// SQL Server's implicit conversion does.</summary>
    string Compare(ScalarExpression a, ScalarExpression b, string op)
    {
        // Strings compare by PostgreSQL rules, so 'abc' = 'abc ' is false and case counts, whereas
        // SQL Server ignores trailing spaces in = and, under its default case-insensitive
        // collations, ignores case.
        return "(" + Expr(a) + " " + op + " " + Expr(b) + ")";
    }

    public static Exception Unsupported(TSqlFragment f)
    {
        string text = f == null ? "" : string.Concat(Enumerable.Range(f.FirstTokenIndex, Math.Max(0, f.LastTokenIndex - f.FirstTokenIndex + 1)).Select(i => f.ScriptTokenStream?[i].Text));
        return new TsqlException(102, 15, $"The SQL Server stand-in does not support {f?.GetType().Name}: {text}");
    }
}
