// SQL Server stand-in: definitions. Tables, views and inline table functions become PostgreSQL
// objects in the database's schema; procedures and types are kept as T-SQL in the catalog; each
// definition of a database is logged so that a backup can rebuild the database elsewhere.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public partial class Session
{
    /// <summary>
    /// Runs one parsed T-SQL definition: tables, views, inline table functions and indexes become
    /// PostgreSQL commands, procedures, triggers and types are stored as text in the catalog, and
    /// most definitions are appended to the database's log; unmatched statement kinds raise an
    /// unsupported error.
    /// </summary>
    void ExecuteDefinition(TSqlStatement statement)
    {
        var catalog = Server.Catalog;
        switch (statement)
        {
            case CreateTableStatement c: CreateTable(c); break;
            case DropTableStatement d:
                foreach (var o in d.Objects)
                {
                    var t = new Translator(this);
                    string name = t.TableName(o);
                    if (d.IsIfExists || Scalar($"SELECT to_regclass('{name.Replace("'", "''")}')::text", null) != null)
                        NonQuery($"DROP TABLE {(d.IsIfExists ? "IF EXISTS " : "")}{name} CASCADE");
                    else throw new TsqlException(3701, 11, $"Cannot drop the table '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
                    LogDefinition(statement, o);
                }
                break;
            case AlterTableAddTableElementStatement a: AlterTableAdd(a); break;
            case AlterTableDropTableElementStatement a:
            {
                var t = new Translator(this);
                string table = t.TableName(a.SchemaObjectName);
                foreach (var e in a.AlterTableDropTableElements)
                    NonQuery($"ALTER TABLE {table} DROP {(e.TableElementType == TableElementType.Column ? "COLUMN" : "CONSTRAINT")} IF EXISTS {Translator.Id(e.Name.Value)} CASCADE");
                LogDefinition(statement, a.SchemaObjectName);
                break;
            }
            // These are accepted and ignored: enabling or disabling constraints and table options
            // has no effect in this stub, unlike SQL Server.
            case AlterTableConstraintModificationStatement or AlterTableSetStatement: break;
            case CreateViewStatement v: CreateView(v.SchemaObjectName, v.Columns, v.SelectStatement, false, statement); break;
            case AlterViewStatement v: CreateView(v.SchemaObjectName, v.Columns, v.SelectStatement, true, statement); break;
            case CreateOrAlterViewStatement v: CreateView(v.SchemaObjectName, v.Columns, v.SelectStatement, true, statement); break;
            case CreateFunctionStatement f: CreateFunction(f.Name, f.Parameters, f.ReturnType, statement); break;
            case AlterFunctionStatement f: CreateFunction(f.Name, f.Parameters, f.ReturnType, statement); break;
            case CreateOrAlterFunctionStatement f: CreateFunction(f.Name, f.Parameters, f.ReturnType, statement); break;
            case ProcedureStatementBody p:
            {
                var name = p.ProcedureReference.Name;
                string db = name.DatabaseIdentifier?.Value ?? Database;
                if (p is CreateProcedureStatement && catalog.Procedure(this, db, name.BaseIdentifier.Value) != null)
                    throw new TsqlException(2714, 16, $"There is already an object named '{name.BaseIdentifier.Value}' in the database.");
                catalog.SaveModule(this, db, name.BaseIdentifier.Value, "P", Text(statement));
                LogDefinition(statement, name);
                break;
            }
            case CreateTriggerStatement tr:
                // No check for an existing trigger of this name is made here, while SQL Server
                // rejects a duplicate name.
                catalog.SaveModule(this, Database, tr.Name.BaseIdentifier.Value, "TR", Text(statement));
                LogDefinition(statement, tr.Name);
                break;
            case DropProcedureStatement or DropViewStatement or DropFunctionStatement or DropTriggerStatement:
                DropObjects((DropObjectsStatement)statement);
                break;
            case CreateTypeUddtStatement u:
                catalog.SaveType(this, Database, u.Name.BaseIdentifier.Value, TypeText(u.DataType));
                LogDefinition(statement, u.Name);
                break;
            case CreateIndexStatement i:
            {
                var t = new Translator(this);
                // Only column names are kept, so descending order, included columns and a filter
                // are dropped, unlike SQL Server.
                string cols = string.Join(", ", i.Columns.Select(c => Translator.Id(c.Column.MultiPartIdentifier.Identifiers.Last().Value)));
                NonQuery($"CREATE {(i.Unique ? "UNIQUE " : "")}INDEX {Translator.Id(i.Name.Value)} ON {t.TableName(i.OnName)} ({cols})");
                LogDefinition(statement, i.OnName);
                break;
            }
            case CreateDatabaseStatement c: catalog.CreateDatabase(this, c.DatabaseName.Value); break;
            case DropDatabaseStatement d:
                foreach (var db in d.Databases) catalog.DropDatabase(this, db.Value, d.IsIfExists);
                break;
            case AlterDatabaseSetStatement a:
                if (catalog.DatabaseName(this, a.DatabaseName.Value) == null)
                    throw new TsqlException(5011, 14, $"User does not have permission to alter database '{a.DatabaseName.Value}', the database does not exist, or the database is not in a state that allows access checks.");
                // SINGLE_USER or RESTRICTED_USER WITH ROLLBACK IMMEDIATE ends the other connections to it.
                if (a.Termination != null && a.Termination.ImmediateRollback)
                    Server.EndSessions(a.DatabaseName.Value, this);
                break;
            case AlterDatabaseStatement: break;
            case BackupDatabaseStatement b: Backups.Backup(this, b); break;
            case RestoreStatement r: Backups.Restore(this, r); break;
            case CreateLoginStatement l:
            {
                if (l.Source is not PasswordCreateLoginSource source) throw Translator.Unsupported(l);
                string defaultDb = source.Options.OfType<IdentifierPrincipalOption>().FirstOrDefault(o => o.OptionKind == PrincipalOptionKind.DefaultDatabase)?.Identifier.Value;
                catalog.CreateLogin(l.Name.Value, Convert.ToString(Evaluate((ScalarExpression)source.Password, "nvarchar")), defaultDb ?? "master");
                break;
            }
            case AlterLoginOptionsStatement a:
                foreach (var o in a.Options)
                    if (o is PasswordAlterPrincipalOption p) catalog.SetPassword(a.Name.Value, Convert.ToString(Evaluate((ScalarExpression)p.Password, "nvarchar")));
                break;
            // Disabling a login has no effect here; SQL Server would refuse a disabled login.
            case AlterLoginEnableDisableStatement: break;
            case DropLoginStatement d: catalog.DropLogin(d.Name.Value); break;
            case CreateUserStatement u:
            {
                string login = u.UserLoginOption?.Identifier?.Value ?? u.Name.Value;
                catalog.SetUser(this, Database, u.Name.Value, login);
                break;
            }
            case AlterUserStatement u:
            {
                string login = u.UserOptions.OfType<IdentifierPrincipalOption>().FirstOrDefault(o => o.OptionKind == PrincipalOptionKind.Login)?.Identifier.Value;
                if (login != null) catalog.SetUser(this, Database, u.Name.Value, login);
                break;
            }
            case DropUserStatement u: catalog.DropUser(this, Database, u.Name.Value); break;
            // Permissions, roles and schemas are ignored in this stub, so no access is checked or
            // denied and CREATE SCHEMA creates nothing.
            case GrantStatement or DenyStatement or RevokeStatement or AlterRoleStatement or CreateRoleStatement or CreateSchemaStatement:
                break;
            default:
                throw Translator.Unsupported(statement);
        }
    }

    static string Text(TSqlFragment f) =>
        string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => f.ScriptTokenStream[i].Text));

    /// <summary>Keeps the T-SQL of a definition of a database's own objects, in order.</summary>
    void LogDefinition(TSqlStatement statement, SchemaObjectName name)
    {
        if (name.BaseIdentifier.Value.StartsWith("#")) return;
        string db = name.DatabaseIdentifier?.Value ?? Database;
        Server.Catalog.LogDefinition(this, db, Text(statement));
    }

    void CreateTable(CreateTableStatement c)
    {
        var t = new Translator(this);
        string table = t.TableName(c.SchemaObjectName);
        bool temp = table.StartsWith("pg_temp.");
        TempTables |= temp;
        var items = new List<string>();
        var computed = new List<ColumnDefinition>();
        var columns = new List<(string name, string type, bool nullable, bool identity, bool computed)>();
        foreach (var col in c.Definition.ColumnDefinitions)
        {
            Server.Catalog.RememberName(col.ColumnIdentifier.Value, true);
            if (col.ComputedColumnExpression != null) { computed.Add(col); continue; }
            string type = t.Type(col.DataType);
            var sb = new System.Text.StringBuilder(Translator.Id(col.ColumnIdentifier.Value) + " " + type);
            if (col.IdentityOptions != null)
            {
                string seed = col.IdentityOptions.IdentitySeed == null ? "1" : t.Expr(col.IdentityOptions.IdentitySeed);
                string step = col.IdentityOptions.IdentityIncrement == null ? "1" : t.Expr(col.IdentityOptions.IdentityIncrement);
                // BY DEFAULT lets an INSERT give its own identity value at any time, while SQL
                // Server refuses one unless IDENTITY_INSERT is on.
                sb.Append($" GENERATED BY DEFAULT AS IDENTITY (START WITH {seed} INCREMENT BY {step})");
            }
            bool nullable = !(col.IdentityOptions != null);
            foreach (var constraint in col.Constraints)
                switch (constraint)
                {
                    case NullableConstraintDefinition n: nullable = n.Nullable; sb.Append(n.Nullable ? " NULL" : " NOT NULL"); break;
                    case UniqueConstraintDefinition u: sb.Append(Constraint(u.ConstraintIdentifier)).Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE"); if (u.IsPrimaryKey) nullable = false; break;
                    case ForeignKeyConstraintDefinition f: sb.Append(Constraint(f.ConstraintIdentifier)).Append(" REFERENCES ").Append(t.TableName(f.ReferenceTableName)).Append(ColumnList(f.ReferencedTableColumns)).Append(Actions(f)); break;
                    case CheckConstraintDefinition ch: sb.Append(Constraint(ch.ConstraintIdentifier)).Append(" CHECK (").Append(t.Bool(ch.CheckCondition)).Append(')'); break;
                }
            if (col.DefaultConstraint != null) sb.Append(" DEFAULT ").Append(Default(t, col.DefaultConstraint.Expression, type));
            if (!nullable && col.Constraints.OfType<NullableConstraintDefinition>().Any() == false && col.IdentityOptions != null) sb.Append(" NOT NULL");
            items.Add(sb.ToString());
            columns.Add((col.ColumnIdentifier.Value, TypeText(col.DataType), nullable, col.IdentityOptions != null, false));
        }
        foreach (var constraint in c.Definition.TableConstraints)
            items.Add(TableConstraint(t, constraint));
        NonQuery((temp ? "CREATE TEMP TABLE " + table.Substring(8) : "CREATE TABLE " + table) + " (" + string.Join(", ", items) + ")", t.Parameters);
        foreach (var col in computed)
        {
            string expr = new Translator(this).Expr(col.ComputedColumnExpression);
            var type = Scalar($"SELECT pg_typeof({expr})::text FROM (SELECT * FROM {table} LIMIT 0) AS x RIGHT JOIN (SELECT 1) AS one ON TRUE", null);
            string pgType = type as string ?? "text";
            if (pgType == "unknown") pgType = "text";
            // Computed columns are added after the table exists, so they come last in SELECT *
            // whatever their declared place, and they are stored even where SQL Server would
            // compute them on read.
            NonQuery($"ALTER TABLE {table} ADD COLUMN {Translator.Id(col.ColumnIdentifier.Value)} {pgType} GENERATED ALWAYS AS ({expr}) STORED");
            columns.Add((col.ColumnIdentifier.Value, pgType == "int2" ? "bit" : pgType == "integer" ? "int" : pgType.StartsWith("numeric") ? "numeric" : "nvarchar", true, false, true));
        }
        if (!temp)
        {
            Server.Catalog.SaveColumns(this, c.SchemaObjectName.DatabaseIdentifier?.Value ?? Database, c.SchemaObjectName.BaseIdentifier.Value, columns);
            LogDefinition(c, c.SchemaObjectName);
        }
    }

    static string Constraint(Identifier name) => name == null ? "" : " CONSTRAINT " + Translator.Id(name.Value);

    static string ColumnList(IList<Identifier> columns) => columns.Count == 0 ? "" : " (" + string.Join(", ", columns.Select(c => Translator.Id(c.Value))) + ")";

    static string Actions(ForeignKeyConstraintDefinition f)
    {
        // Only ON DELETE CASCADE or SET NULL and ON UPDATE CASCADE are carried over; other actions
        // SQL Server supports, such as SET DEFAULT, are dropped.
        string a = f.DeleteAction == DeleteUpdateAction.Cascade ? " ON DELETE CASCADE" : f.DeleteAction == DeleteUpdateAction.SetNull ? " ON DELETE SET NULL" : "";
        if (f.UpdateAction == DeleteUpdateAction.Cascade) a += " ON UPDATE CASCADE";
        return a;
    }

    string Default(Translator t, ScalarExpression e, string type)
    {
        string value = t.Expr(e);
        return type == "int2" ? $"({value})::int2" : value;
    }

    string TableConstraint(Translator t, ConstraintDefinition constraint)
    {
        switch (constraint)
        {
            case UniqueConstraintDefinition u:
                return Constraint(u.ConstraintIdentifier).TrimStart() + (u.IsPrimaryKey ? " PRIMARY KEY (" : " UNIQUE (") +
                       string.Join(", ", u.Columns.Select(c => Translator.Id(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")";
            case ForeignKeyConstraintDefinition f:
                return Constraint(f.ConstraintIdentifier).TrimStart() + " FOREIGN KEY" + ColumnList(f.Columns) + " REFERENCES " + t.TableName(f.ReferenceTableName) + ColumnList(f.ReferencedTableColumns) + Actions(f);
            case CheckConstraintDefinition ch:
                return Constraint(ch.ConstraintIdentifier).TrimStart() + " CHECK (" + t.Bool(ch.CheckCondition) + ")";
        }
        throw Translator.Unsupported(constraint);
    }

    void AlterTableAdd(AlterTableAddTableElementStatement a)
    {
        var t = new Translator(this);
        string table = t.TableName(a.SchemaObjectName);
        foreach (var constraint in a.Definition.TableConstraints)
        {
            if (constraint is DefaultConstraintDefinition d)
                NonQuery($"ALTER TABLE {table} ALTER COLUMN {Translator.Id(d.Column.Value)} SET DEFAULT {t.Expr(d.Expression)}", t.Parameters);
            else
                NonQuery($"ALTER TABLE {table} ADD {TableConstraint(t, constraint)}", t.Parameters);
        }
        foreach (var col in a.Definition.ColumnDefinitions)
        {
            string type = t.Type(col.DataType);
            string sql = $"ALTER TABLE {table} ADD COLUMN {Translator.Id(col.ColumnIdentifier.Value)} {type}";
            if (col.DefaultConstraint != null) sql += " DEFAULT " + Default(t, col.DefaultConstraint.Expression, type);
            if (col.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable)) sql += " NOT NULL";
            NonQuery(sql, t.Parameters);
            Server.Catalog.RememberName(col.ColumnIdentifier.Value, true);
            Server.Catalog.AddColumn(this, a.SchemaObjectName.DatabaseIdentifier?.Value ?? Database, a.SchemaObjectName.BaseIdentifier.Value, col.ColumnIdentifier.Value, TypeText(col.DataType));
        }
        LogDefinition(a, a.SchemaObjectName);
    }

    void CreateView(SchemaObjectName name, IList<Identifier> columns, SelectStatement select, bool replace, TSqlStatement statement)
    {
        var t = new Translator(this);
        string view = t.TableName(name);
        string body = t.Select(select);
        if (t.Parameters.Count > 0) throw new TsqlException(4513, 16, "A view cannot refer to variables.");
        if (replace) NonQuery($"DROP VIEW IF EXISTS {view} CASCADE");
        NonQuery($"CREATE VIEW {view}{ColumnList(columns)} AS {body}");
        foreach (var c in columns) Server.Catalog.RememberName(c.Value, true);
        Server.Catalog.SaveModule(this, name.DatabaseIdentifier?.Value ?? Database, name.BaseIdentifier.Value, "V", Text(statement));
        LogDefinition(statement, name);
    }

    /// <summary>An inline table function becomes a SQL function of PostgreSQL; its columns are
    /// those its query returns.</summary>
    void CreateFunction(SchemaObjectName name, IList<ProcedureParameter> parameters, FunctionReturnType returnType, TSqlStatement statement)
    {
        // Scalar and multi-statement functions are refused here, though SQL Server supports them.
        if (returnType is not SelectFunctionReturnType select) throw Translator.Unsupported(statement);
        var t = new Translator(this) { FixedVariables = new(StringComparer.OrdinalIgnoreCase) };
        var pgParameters = new List<string>();
        for (int i = 0; i < parameters.Count; i++)
        {
            t.FixedVariables[parameters[i].VariableName.Value] = $"${i + 1}";
            pgParameters.Add(t.Type(parameters[i].DataType));
        }
        string body = t.Select(select.SelectStatement);
        string function = new Translator(this).Schema(name.DatabaseIdentifier?.Value) + "." + Translator.Id(name.BaseIdentifier.Value);
        // the columns: run the body once as a prepared statement without rows
        string probe = body;
        for (int i = parameters.Count; i >= 1; i--) probe = probe.Replace($"${i}", $"(NULL::{pgParameters[i - 1]})");
        using var cmd = Command("SELECT * FROM (" + probe + ") AS q LIMIT 0", null);
        using var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SchemaOnly);
        var schema = reader.GetColumnSchema();
        string columns = string.Join(", ", schema.Select(c => Translator.Id(c.ColumnName) + " " + c.DataTypeName));
        reader.Close();
        NonQuery($"DROP FUNCTION IF EXISTS {function}({string.Join(", ", pgParameters)})");
        NonQuery($"CREATE FUNCTION {function}({string.Join(", ", pgParameters)}) RETURNS TABLE ({columns}) LANGUAGE sql STABLE AS $body$ {body} $body$");
        Server.Catalog.SaveModule(this, name.DatabaseIdentifier?.Value ?? Database, name.BaseIdentifier.Value, "IF", Text(statement));
        LogDefinition(statement, name);
    }

    void DropObjects(DropObjectsStatement d)
    {
        foreach (var o in d.Objects)
        {
            string db = o.DatabaseIdentifier?.Value ?? Database;
            var t = new Translator(this);
            string name = t.Schema(db) + "." + Translator.Id(o.BaseIdentifier.Value);
            bool exists = Server.Catalog.DropModule(this, db, o.BaseIdentifier.Value);
            if (d is DropViewStatement) NonQuery($"DROP VIEW IF EXISTS {name} CASCADE");
            if (d is DropFunctionStatement) NonQuery($"DROP FUNCTION IF EXISTS {name} CASCADE");
            if (!exists && !d.IsIfExists)
                throw new TsqlException(3701, 11, $"Cannot drop the object '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
            LogDefinition(d, o);
        }
    }
}
