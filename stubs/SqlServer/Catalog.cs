// SQL Server stand-in: the server's catalog (databases, logins, users, modules, types, columns,
// linked servers), kept in PostgreSQL's schema "tsql", and the schema "sys" with the system views
// and the T-SQL functions that PostgreSQL lacks.
using System.Collections.Concurrent;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

public class Catalog
{
    readonly Server server;
    readonly ConcurrentDictionary<string, string> names = new();
    readonly ConcurrentDictionary<string, ProcedureStatementBody> parsed = new();
    public Catalog(Server server) { this.server = server; }

    /// <summary>Result columns get back the case their names were written in; a definition's
    /// spelling wins over a query's.</summary>
    public void RememberName(string name, bool definition = false)
    {
        if (string.IsNullOrEmpty(name)) return;
        // Spellings are kept by lower-cased name for the whole server, not per table or database.
        // Two columns or tables whose names differ only in case therefore come back with one
        // spelling, the last definition's, while SQL Server returns each name as its own object
        // declares it.
        if (definition) names[name.ToLowerInvariant()] = name;
        else names.TryAdd(name.ToLowerInvariant(), name);
    }

    public string NameCase(string pgName) => names.TryGetValue(pgName, out var n) ? n : pgName;

    static object Db(string v) => v.ToLowerInvariant();

    NpgsqlConnection Pg(Session s) => s?.Pg;

    object Scalar(Session s, string sql, params object[] args)
    {
        using var owned = s == null ? server.OpenPg() : null;
        using var cmd = new NpgsqlCommand(sql, owned ?? s.Pg);
        foreach (var a in args) cmd.Parameters.AddWithValue(a ?? DBNull.Value);
        var v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    int Execute(Session s, string sql, params object[] args)
    {
        using var owned = s == null ? server.OpenPg() : null;
        using var cmd = new NpgsqlCommand(sql, owned ?? s.Pg);
        foreach (var a in args) cmd.Parameters.AddWithValue(a ?? DBNull.Value);
        return cmd.ExecuteNonQuery();
    }

    // ------------------------------------------------------------------ databases
    public string DatabaseName(Session s, string name) =>
        name == null ? null : (string)Scalar(s, "SELECT name FROM tsql.databases WHERE lower(name) = $1", Db(name));

    public string DatabaseName(Session s, ScalarExpression e)
    {
        object v = s.Evaluate(e, null);
        // An integer is taken as a database_id from sys.databases, which numbers databases by
        // creation date. Dropping one shifts the ids of all later databases, while SQL Server
        // keeps a database's id for its lifetime.
        if (v is int id) return (string)Scalar(s, "SELECT name FROM sys.databases WHERE database_id = $1", id);
        return DatabaseName(s, Convert.ToString(v));
    }

    public bool DatabaseExists(Session s, string name) => DatabaseName(s, name) != null;

    public void CreateDatabase(Session s, string name)
    {
        if (DatabaseExists(s, name))
            throw new TsqlException(1801, 16, $"Database '{name}' already exists. Choose a different database name.");
        // A name that some PostgreSQL schema already has, tsql for one, is refused as an existing
        // database even though tsql.databases does not list it; SQL Server would create a database
        // named tsql.
        if (Scalar(s, "SELECT 1 FROM pg_namespace WHERE nspname = $1", Db(name)) != null)
            throw new TsqlException(1801, 16, $"Database '{name}' already exists. Choose a different database name.");
        Execute(s, $"CREATE SCHEMA {Translator.Id(name)}");
        Execute(s, "INSERT INTO tsql.databases (name) VALUES ($1)", name);
    }

    public void DropDatabase(Session s, string name, bool ifExists)
    {
        string canonical = DatabaseName(s, name);
        if (canonical == null)
        {
            if (ifExists) return;
            throw new TsqlException(3701, 11, $"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
        }
        if (canonical.Equals("master", StringComparison.OrdinalIgnoreCase))
            throw new TsqlException(3708, 16, "Cannot drop the database 'master' because it is a system database.");
        if (server.InUse(canonical, s))
            throw new TsqlException(3702, 16, $"Cannot drop database \"{canonical}\" because it is currently in use.");
        Execute(s, $"DROP SCHEMA IF EXISTS {Translator.Id(canonical)} CASCADE");
        foreach (var table in new[] { "databases" }) Execute(s, $"DELETE FROM tsql.{table} WHERE lower(name) = $1", Db(canonical));
        foreach (var table in new[] { "users", "modules", "types", "columns", "ddl" }) Execute(s, $"DELETE FROM tsql.{table} WHERE db = $1", Db(canonical));
        parsed.Clear();
    }

    // ------------------------------------------------------------------ modules, types, columns
    public string Procedure(Session s, string db, string name) =>
        (string)Scalar(s, "SELECT definition FROM tsql.modules WHERE db = $1 AND lower(name) = $2 AND type = 'P'", Db(db), name.ToLowerInvariant());

    public ProcedureStatementBody ParsedProcedure(string db, string name, string text)
    {
        string key = db.ToLowerInvariant() + "." + name.ToLowerInvariant() + "." + text.GetHashCode();
        return parsed.GetOrAdd(key, _ =>
        {
            var script = (TSqlScript)Session.Parse(text);
            return (ProcedureStatementBody)script.Batches[0].Statements[0];
        });
    }

    public void SaveModule(Session s, string db, string name, string type, string definition)
    {
        Execute(s, "DELETE FROM tsql.modules WHERE db = $1 AND lower(name) = $2", Db(db), name.ToLowerInvariant());
        Execute(s, "INSERT INTO tsql.modules (db, name, type, definition) VALUES ($1, $2, $3, $4)", Db(db), name, type, definition);
    }

    public bool DropModule(Session s, string db, string name) =>
        Execute(s, "DELETE FROM tsql.modules WHERE db = $1 AND lower(name) = $2", Db(db), name.ToLowerInvariant()) > 0;

    public void SaveType(Session s, string db, string name, string baseType)
    {
        if (Scalar(s, "SELECT 1 FROM tsql.types WHERE db = $1 AND lower(name) = $2", Db(db), name.ToLowerInvariant()) != null)
            throw new TsqlException(219, 16, $"The type '{name}' already exists, or you do not have permission to create it.");
        Execute(s, "INSERT INTO tsql.types (db, name, base) VALUES ($1, $2, $3)", Db(db), name, baseType);
    }

    public string UserType(Session s, string name)
    {
        // sysname maps to plain nvarchar(128) here, with no NOT NULL; in SQL Server, sysname is
        // nvarchar(128) NOT NULL.
        if (name.Equals("sysname", StringComparison.OrdinalIgnoreCase)) return "nvarchar(128)";
        return (string)Scalar(s, "SELECT base FROM tsql.types WHERE db = $1 AND lower(name) = $2", Db(s.Database), name.ToLowerInvariant());
    }

    /// <summary>
    /// sys.columns reports user_type_id and max_length as 0 for every column, while SQL Server
    /// gives each column its own values.
    /// </summary>
    public void SaveColumns(Session s, string db, string table, List<(string name, string type, bool nullable, bool identity, bool computed)> columns)
    {
        Execute(s, "DELETE FROM tsql.columns WHERE db = $1 AND lower(tab) = $2", Db(db), table.ToLowerInvariant());
        int ordinal = 1;
        foreach (var c in columns)
            Execute(s, "INSERT INTO tsql.columns (db, tab, ordinal, name, type, nullable, is_identity, is_computed) VALUES ($1, $2, $3, $4, $5, $6, $7, $8)",
                Db(db), table, ordinal++, c.name, c.type, c.nullable, c.identity, c.computed);
    }

    public void AddColumn(Session s, string db, string table, string column, string type) =>
        Execute(s, "INSERT INTO tsql.columns (db, tab, ordinal, name, type, nullable, is_identity, is_computed) SELECT $1, $2, coalesce(max(ordinal), 0) + 1, $3, $4, true, false, false FROM tsql.columns WHERE db = $1 AND lower(tab) = lower($2)",
            Db(db), table, column, type);

    public void LogDefinition(Session s, string db, string definition) =>
        Execute(s, "INSERT INTO tsql.ddl (db, definition) VALUES ($1, $2)", Db(db), definition);

    readonly ConcurrentDictionary<string, string> identities = new();

    /// <summary>The identity column of a table, or null.</summary>
    public string IdentityColumn(Session s, string pgTable)
    {
        if (pgTable.StartsWith("pg_temp.")) return (string)Scalar(s, "SELECT attname::text FROM pg_attribute WHERE attrelid = to_regclass($1) AND attidentity <> '' LIMIT 1", pgTable);
        return identities.GetOrAdd(pgTable, t => (string)Scalar(s, "SELECT attname::text FROM pg_attribute WHERE attrelid = to_regclass($1) AND attidentity <> '' LIMIT 1", t) ?? "")
            is { Length: > 0 } id ? id : null;
    }

    public void ForgetIdentities() => identities.Clear();

    // ------------------------------------------------------------------ logins and users
    public bool CheckLogin(string login, string password) =>
        (string)Scalar(null, "SELECT password FROM tsql.logins WHERE lower(name) = lower($1)", login) is string p && p == password;

    public string LoginName(string login) => (string)Scalar(null, "SELECT name FROM tsql.logins WHERE lower(name) = lower($1)", login);

    public void CreateLogin(string name, string password, string defaultDb)
    {
        if (LoginName(name) != null)
            throw new TsqlException(15025, 16, $"The server principal '{name}' already exists.");
        Execute(null, "INSERT INTO tsql.logins (name, password, default_db) VALUES ($1, $2, $3)", name, password, defaultDb);
    }

    public void SetPassword(string login, string password)
    {
        if (Execute(null, "UPDATE tsql.logins SET password = $2 WHERE lower(name) = lower($1)", login, password) == 0)
            throw new TsqlException(15151, 16, $"Cannot alter the login '{login}', because it does not exist or you do not have permission.");
    }

    /// <summary>
    /// sys.server_principals numbers logins by creation date from 257. Dropping one shifts the
    /// principal_id of later logins, and sa never gets the id 1 it has in SQL Server.
    /// </summary>
    public void DropLogin(string login)
    {
        if (Execute(null, "DELETE FROM tsql.logins WHERE lower(name) = lower($1)", login) == 0)
            throw new TsqlException(15151, 16, $"Cannot drop the login '{login}', because it does not exist or you do not have permission.");
    }

    public void SetUser(Session s, string db, string user, string login)
    {
        Execute(s, "DELETE FROM tsql.users WHERE db = $1 AND lower(name) = lower($2)", Db(db), user);
        // The delete and insert replace any user of the same name, and nothing stops two users of
        // one database from mapping to the same login, which SQL Server refuses.
        Execute(s, "INSERT INTO tsql.users (db, name, login) VALUES ($1, $2, $3)", Db(db), user, login);
    }

    public void DropUser(Session s, string db, string user)
    {
        if (Execute(s, "DELETE FROM tsql.users WHERE db = $1 AND lower(name) = lower($2)", Db(db), user) == 0)
            throw new TsqlException(15151, 16, $"Cannot drop the user '{user}', because it does not exist or you do not have permission.");
    }

    /// <summary>A login may open a database where a user is mapped to it; sa opens every one.</summary>
    public bool HasAccess(string login, string db) =>
        login.Equals("sa", StringComparison.OrdinalIgnoreCase) || db.Equals("master", StringComparison.OrdinalIgnoreCase) ||
        Scalar(null, "SELECT 1 FROM tsql.users WHERE db = $1 AND lower(login) = lower($2)", Db(db), login) != null;

    // ------------------------------------------------------------------ linked servers
    public bool IsLinkedServer(Session s, string name) =>
        Scalar(s, "SELECT 1 FROM tsql.servers WHERE lower(name) = lower($1)", name) != null;

    public void AddLinkedServer(Session s, string name)
    {
        if (IsLinkedServer(s, name)) throw new TsqlException(15028, 16, $"The server '{name}' already exists.");
        // Product and provider are fixed, and the data source is the linked server's own name; SQL
        // Server stores what the caller gives.
        Execute(s, "INSERT INTO tsql.servers (name, product, provider, data_source) VALUES ($1, 'SQL Server', 'SQLNCLI', $1)", name);
    }

    public void AddLinkedLogin(Session s, string serverName, string local, string user, string password)
    {
        if (!IsLinkedServer(s, serverName)) throw new TsqlException(15015, 16, $"The server '{serverName}' does not exist. Use sp_helpserver to show available servers.");
        Execute(s, "INSERT INTO tsql.linked_logins (server, local_login, remote_user, remote_password) VALUES ($1, $2, $3, $4)", serverName, local, user, password);
    }

    /// <summary>A linked server is reached with the login mapped to the caller's, which must sign in.</summary>
    public void CheckLinkedLogin(Session s, string serverName)
    {
        // No other server is contacted: the mapped remote login is checked against this server's
        // own logins, and when no mapping row matches, the call succeeds.
        if (!IsLinkedServer(s, serverName)) return;
        using var cmd = new NpgsqlCommand(@"SELECT remote_user, remote_password FROM tsql.linked_logins WHERE lower(server) = lower($1)
            AND (local_login IS NULL OR lower(local_login) = lower($2)) ORDER BY local_login NULLS LAST LIMIT 1", s.Pg);
        cmd.Parameters.AddWithValue(serverName);
        cmd.Parameters.AddWithValue(s.Login);
        using var r = cmd.ExecuteReader();
        if (!r.Read()) return;
        // A mapping without a remote user reuses the caller's login, and one without a password
        // tries an empty password.
        string user = r.IsDBNull(0) ? s.Login : r.GetString(0), password = r.IsDBNull(1) ? "" : r.GetString(1);
        r.Close();
        if (!CheckLogin(user, password)) throw new TsqlException(18456, 14, $"Login failed for user '{user}'.");
    }

    public void DropLinkedServer(Session s, string name)
    {
        if (Execute(s, "DELETE FROM tsql.servers WHERE lower(name) = lower($1)", name) == 0)
            throw new TsqlException(15015, 16, $"The server '{name}' does not exist. Use sp_helpserver to show available servers.");
        Execute(s, "DELETE FROM tsql.linked_logins WHERE lower(server) = lower($1)", name);
    }

    // ------------------------------------------------------------------ setup
    public void Initialize()
    {
        using var pg = server.OpenPg();
        string sql = Setup.Replace("@SERVERNAME@", server.ServerName.Replace("'", "''"))
                          .Replace("@INSTANCE@", server.Settings.Instance.Replace("'", "''"))
                          .Replace("@MACHINE@", Environment.MachineName.Replace("'", "''"))
                          .Replace("@DATAFOLDER@", server.Settings.DataFolder.Replace("'", "''"));
        using (var cmd = new NpgsqlCommand(sql, pg)) cmd.ExecuteNonQuery();
        using (var cmd = new NpgsqlCommand("INSERT INTO tsql.logins (name, password) VALUES ('sa', $1) ON CONFLICT DO NOTHING", pg))
        {
            cmd.Parameters.AddWithValue(server.Settings.SaPassword);
            cmd.ExecuteNonQuery();
        }
        using (var cmd = new NpgsqlCommand("SELECT name FROM tsql.columns UNION SELECT tab FROM tsql.columns UNION SELECT name FROM tsql.modules", pg))
        using (var reader = cmd.ExecuteReader())
            while (reader.Read()) RememberName(reader.GetString(0), true);
    }

    /// <summary>
    /// For a date part that the CASE lists do not name, quarter among them, datediff and dateadd
    /// count milliseconds and datepart returns 0; SQL Server handles quarter and raises an error
    /// for an unknown part. sys.objects gives tables and views a null create_date, and
    /// sys.databases reports every database as ONLINE with compatibility level 110.
    /// </summary>
    const string Setup = """
CREATE SCHEMA IF NOT EXISTS tsql;
CREATE TABLE IF NOT EXISTS tsql.databases (name text NOT NULL, create_date timestamp(3) NOT NULL DEFAULT localtimestamp(3));
CREATE UNIQUE INDEX IF NOT EXISTS databases_name ON tsql.databases (lower(name));
CREATE TABLE IF NOT EXISTS tsql.logins (name text NOT NULL, password text NOT NULL, default_db text NOT NULL DEFAULT 'master', create_date timestamp(3) NOT NULL DEFAULT localtimestamp(3));
CREATE UNIQUE INDEX IF NOT EXISTS logins_name ON tsql.logins (lower(name));
CREATE TABLE IF NOT EXISTS tsql.users (db text NOT NULL, name text NOT NULL, login text NOT NULL);
CREATE TABLE IF NOT EXISTS tsql.modules (db text NOT NULL, name text NOT NULL, type text NOT NULL, definition text NOT NULL, create_date timestamp(3) NOT NULL DEFAULT localtimestamp(3));
CREATE TABLE IF NOT EXISTS tsql.types (db text NOT NULL, name text NOT NULL, base text NOT NULL);
CREATE TABLE IF NOT EXISTS tsql.columns (db text NOT NULL, tab text NOT NULL, ordinal int NOT NULL, name text NOT NULL, type text NOT NULL, nullable bool, is_identity bool, is_computed bool);
CREATE TABLE IF NOT EXISTS tsql.ddl (seq bigserial PRIMARY KEY, db text NOT NULL, definition text NOT NULL);
CREATE TABLE IF NOT EXISTS tsql.servers (name text NOT NULL, product text, provider text, data_source text);
CREATE TABLE IF NOT EXISTS tsql.linked_logins (server text NOT NULL, local_login text, remote_user text, remote_password text);
INSERT INTO tsql.databases (name) SELECT 'master' WHERE NOT EXISTS (SELECT 1 FROM tsql.databases WHERE lower(name) = 'master');
CREATE SCHEMA IF NOT EXISTS master;
CREATE SCHEMA IF NOT EXISTS sys;

-- getdate() steps by 1/300 s like datetime, so a value read back over TDS compares equal to the stored one.
CREATE OR REPLACE FUNCTION sys.getdate() RETURNS timestamp(3) LANGUAGE sql STABLE AS $$ SELECT (to_timestamp(round(extract(epoch FROM localtimestamp) * 300) / 300) AT TIME ZONE 'UTC')::timestamp(3) $$;
CREATE OR REPLACE FUNCTION sys.suser_sname() RETURNS text LANGUAGE sql STABLE AS $$ SELECT current_setting('tsql.login', true) $$;
CREATE OR REPLACE FUNCTION sys.db_name() RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT current_setting('tsql.db', true) $$;
CREATE OR REPLACE FUNCTION sys.serverproperty(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE lower(p) WHEN 'servername' THEN '@SERVERNAME@' WHEN 'instancename' THEN '@INSTANCE@' WHEN 'machinename' THEN '@MACHINE@'
    WHEN 'engineedition' THEN '3' WHEN 'productversion' THEN '14.0.1000.169' WHEN 'edition' THEN 'Developer Edition (64-bit)'
    WHEN 'productlevel' THEN 'RTM' WHEN 'collation' THEN 'SQL_Latin1_General_CP1_CI_AS' ELSE NULL END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v text) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN v IS NULL THEN NULL WHEN lower(trim(v)) IN ('true', '1') THEN 1::int2 WHEN lower(trim(v)) IN ('false', '0') THEN 0::int2
    ELSE CASE WHEN v::numeric <> 0 THEN 1::int2 ELSE 0::int2 END END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v numeric) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v IS NULL THEN NULL WHEN v <> 0 THEN 1::int2 ELSE 0::int2 END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v double precision) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v IS NULL THEN NULL WHEN v <> 0 THEN 1::int2 ELSE 0::int2 END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v boolean) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v THEN 1::int2 WHEN NOT v THEN 0::int2 END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v integer) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v IS NULL THEN NULL WHEN v <> 0 THEN 1::int2 ELSE 0::int2 END $$;
CREATE OR REPLACE FUNCTION sys.to_bit(v smallint) RETURNS int2 LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN v IS NULL THEN NULL WHEN v <> 0 THEN 1::int2 ELSE 0::int2 END $$;
CREATE OR REPLACE FUNCTION sys.convert_text(v timestamp, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE style WHEN 120 THEN to_char(v, 'YYYY-MM-DD HH24:MI:SS') WHEN 20 THEN to_char(v, 'YYYY-MM-DD HH24:MI:SS')
    WHEN 121 THEN to_char(v, 'YYYY-MM-DD HH24:MI:SS.MS') WHEN 21 THEN to_char(v, 'YYYY-MM-DD HH24:MI:SS.MS')
    WHEN 104 THEN to_char(v, 'DD.MM.YYYY') WHEN 103 THEN to_char(v, 'DD/MM/YYYY') WHEN 101 THEN to_char(v, 'MM/DD/YYYY')
    WHEN 102 THEN to_char(v, 'YYYY.MM.DD') WHEN 112 THEN to_char(v, 'YYYYMMDD') WHEN 108 THEN to_char(v, 'HH24:MI:SS')
    WHEN 23 THEN to_char(v, 'YYYY-MM-DD') ELSE to_char(v, 'Mon DD YYYY HH12:MIAM') END $$;
CREATE OR REPLACE FUNCTION sys.convert_text(v date, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT sys.convert_text(v::timestamp, style) $$;
CREATE OR REPLACE FUNCTION sys.convert_text(v numeric, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT v::text $$;
CREATE OR REPLACE FUNCTION sys.convert_text(v text, style int) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT v $$;
CREATE OR REPLACE FUNCTION sys.charindex(find text, s text, start int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN position(lower(find) IN lower(substr(s, start))) = 0 THEN 0 ELSE position(lower(find) IN lower(substr(s, start))) + start - 1 END $$;
CREATE OR REPLACE FUNCTION sys.like_regex(p text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT replace(replace(regexp_replace(p, '([.^$*+?(){}|\\])', '\\\1', 'g'), '%', '.*'), '_', '.') $$;
CREATE OR REPLACE FUNCTION sys.patindex(p text, s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN s IS NULL OR p IS NULL THEN NULL
    WHEN left(p, 1) = '%' AND right(p, 1) = '%' AND length(p) > 1 THEN regexp_instr(s, sys.like_regex(substr(p, 2, length(p) - 2)), 1, 1, 0, 'i')
    WHEN s ~* ('^' || sys.like_regex(p) || '$') THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION sys.datediff(part text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE
    WHEN part IN ('year', 'yy', 'yyyy') THEN (extract(year FROM b) - extract(year FROM a))::int
    WHEN part IN ('month', 'mm', 'm') THEN ((extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a))::int
    WHEN part IN ('day', 'dd', 'd', 'dy', 'y', 'dayofyear') THEN (b::date - a::date)
    WHEN part IN ('week', 'wk', 'ww') THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
    WHEN part IN ('hour', 'hh') THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
    WHEN part IN ('minute', 'mi', 'n') THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
    WHEN part IN ('second', 'ss', 's') THEN floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a)))::int
    ELSE floor(extract(epoch FROM b - a) * 1000)::int END $$;
CREATE OR REPLACE FUNCTION sys.dateadd(part text, n int, a timestamp) RETURNS timestamp(3) LANGUAGE sql IMMUTABLE AS $$
  SELECT a + CASE
    WHEN part IN ('year', 'yy', 'yyyy') THEN make_interval(years => n)
    WHEN part IN ('month', 'mm', 'm') THEN make_interval(months => n)
    WHEN part IN ('day', 'dd', 'd', 'dy', 'y') THEN make_interval(days => n)
    WHEN part IN ('week', 'wk', 'ww') THEN make_interval(weeks => n)
    WHEN part IN ('hour', 'hh') THEN make_interval(hours => n)
    WHEN part IN ('minute', 'mi', 'n') THEN make_interval(mins => n)
    WHEN part IN ('second', 'ss', 's') THEN make_interval(secs => n)
    ELSE make_interval(secs => n / 1000.0) END $$;
CREATE OR REPLACE FUNCTION sys.datepart(part text, a timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE
    WHEN part IN ('year', 'yy', 'yyyy') THEN extract(year FROM a) WHEN part IN ('month', 'mm', 'm') THEN extract(month FROM a)
    WHEN part IN ('day', 'dd', 'd') THEN extract(day FROM a) WHEN part IN ('dayofyear', 'dy', 'y') THEN extract(doy FROM a)
    WHEN part IN ('weekday', 'dw') THEN extract(dow FROM a) + 1 WHEN part IN ('hour', 'hh') THEN extract(hour FROM a)
    WHEN part IN ('minute', 'mi', 'n') THEN extract(minute FROM a) WHEN part IN ('second', 'ss', 's') THEN floor(extract(second FROM a))
    ELSE 0 END::int $$;
CREATE OR REPLACE FUNCTION sys.text_add(a text, b text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT a || b $$;
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator o JOIN pg_namespace n ON n.oid = o.oprnamespace WHERE n.nspname = 'sys' AND o.oprname = '+') THEN
    CREATE OPERATOR sys.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = sys.text_add);
  END IF;
END $$;

CREATE OR REPLACE VIEW sys.databases AS
  SELECT d.name, (row_number() OVER (ORDER BY d.create_date, d.name))::int AS database_id, d.create_date,
         0 AS state, 'ONLINE' AS state_desc, 'MULTI_USER' AS user_access_desc, 110 AS compatibility_level
  FROM tsql.databases d;
CREATE OR REPLACE VIEW sys.server_principals AS
  SELECT l.name, (row_number() OVER (ORDER BY l.create_date, l.name) + 256)::int AS principal_id, lower(l.name) AS sid,
         'S' AS type, 'SQL_LOGIN' AS type_desc, l.default_db AS default_database_name, l.create_date, 0::int2 AS is_disabled
  FROM tsql.logins l;
CREATE OR REPLACE VIEW sys.sql_logins AS SELECT * FROM sys.server_principals;
CREATE OR REPLACE VIEW sys.servers AS
  SELECT 0 AS server_id, '@SERVERNAME@'::text AS name, 'SQL Server'::text AS product, 'SQLNCLI'::text AS provider, '@SERVERNAME@'::text AS data_source, 0::int2 AS is_linked
  UNION ALL
  SELECT (row_number() OVER (ORDER BY s.name))::int, s.name, s.product, s.provider, s.data_source, 1::int2 FROM tsql.servers s;
CREATE OR REPLACE FUNCTION sys.database_files(db text) RETURNS TABLE (file_id int, type int2, name text, physical_name text)
  LANGUAGE sql STABLE AS $$
  SELECT 1, 0::int2, 'Data'::text, '@DATAFOLDER@\' || CASE WHEN db = 'master' THEN 'master' ELSE db END || '.mdf'
  UNION ALL SELECT 2, 1::int2, 'Log'::text, '@DATAFOLDER@\' || CASE WHEN db = 'master' THEN 'mastlog' ELSE db END || '.ldf' $$;
CREATE OR REPLACE FUNCTION sys.database_principals(db text) RETURNS TABLE (name text, principal_id int, type text, type_desc text, sid text, default_schema_name text)
  LANGUAGE sql STABLE AS $$
  SELECT 'public'::text, 0, 'R'::text, 'DATABASE_ROLE'::text, NULL::text, NULL::text
  UNION ALL SELECT 'dbo', 1, 'S', 'SQL_USER', 'sa', 'dbo'
  UNION ALL SELECT 'guest', 2, 'S', 'SQL_USER', NULL, 'guest'
  UNION ALL SELECT 'INFORMATION_SCHEMA', 3, 'S', 'SQL_USER', NULL, NULL
  UNION ALL SELECT 'sys', 4, 'S', 'SQL_USER', NULL, NULL
  UNION ALL SELECT u.name, (row_number() OVER (ORDER BY u.name) + 4)::int, 'S', 'SQL_USER', lower(u.login), 'dbo' FROM tsql.users u WHERE u.db = lower($1) $$;
CREATE OR REPLACE FUNCTION sys.objects(db text) RETURNS TABLE (name text, object_id int, type text, type_desc text, create_date timestamp(3))
  LANGUAGE sql STABLE AS $$
  SELECT coalesce(c.tab, t.relname::text), t.oid::int, CASE t.relkind WHEN 'v' THEN 'V' ELSE 'U' END,
         CASE t.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END, NULL::timestamp(3)
  FROM pg_class t JOIN pg_namespace n ON n.oid = t.relnamespace
  LEFT JOIN (SELECT DISTINCT tab FROM tsql.columns WHERE tsql.columns.db = lower($1)) c ON lower(c.tab) = t.relname
  WHERE n.nspname = lower($1) AND t.relkind IN ('r', 'v')
  UNION ALL SELECT m.name, (abs(hashtext(m.db || '.' || lower(m.name))) % 1000000000)::int, m.type,
         CASE m.type WHEN 'P' THEN 'SQL_STORED_PROCEDURE' WHEN 'IF' THEN 'SQL_INLINE_TABLE_VALUED_FUNCTION' WHEN 'TR' THEN 'SQL_TRIGGER' ELSE 'VIEW' END, m.create_date
  FROM tsql.modules m WHERE m.db = lower($1) AND m.type <> 'V' $$;
CREATE OR REPLACE FUNCTION sys.columns(db text) RETURNS TABLE (object_id int, name text, column_id int, system_type_id int, user_type_id int, max_length int, is_nullable int2, is_identity int2, is_computed int2)
  LANGUAGE sql STABLE AS $$
  SELECT t.oid::int, coalesce(c.name, a.attname::text), a.attnum::int,
    CASE
      WHEN lower(c.type) IN ('int', 'dtid', 'dtrole') OR (c.type IS NULL AND a.atttypid = 'int4'::regtype) THEN 56
      WHEN lower(c.type) = 'bit' OR a.atttypid = 'int2'::regtype THEN 104
      WHEN a.atttypid = 'numeric'::regtype THEN 108
      WHEN a.atttypid IN ('timestamp'::regtype, 'date'::regtype) THEN 61
      WHEN a.atttypid = 'int8'::regtype THEN 127
      WHEN a.atttypid = 'float8'::regtype THEN 62
      WHEN a.atttypid = 'bytea'::regtype THEN 165
      WHEN lower(c.type) LIKE 'varchar%' OR lower(c.type) LIKE 'char%' THEN 167
      ELSE 231 END,
    0, 0, CASE WHEN a.attnotnull THEN 0 ELSE 1 END::int2, CASE WHEN a.attidentity <> '' THEN 1 ELSE 0 END::int2, CASE WHEN a.attgenerated <> '' THEN 1 ELSE 0 END::int2
  FROM pg_class t JOIN pg_namespace n ON n.oid = t.relnamespace JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum > 0 AND NOT a.attisdropped
  LEFT JOIN tsql.columns c ON c.db = lower($1) AND lower(c.tab) = t.relname AND lower(c.name) = a.attname
  WHERE n.nspname = lower($1) AND t.relkind IN ('r', 'v') $$;
CREATE OR REPLACE FUNCTION sys.tables(db text) RETURNS TABLE (name text, object_id int)
  LANGUAGE sql STABLE AS $$ SELECT o.name, o.object_id FROM sys.objects(db) o WHERE o.type = 'U' $$;
CREATE OR REPLACE FUNCTION sys.procedures(db text) RETURNS TABLE (name text, object_id int)
  LANGUAGE sql STABLE AS $$ SELECT o.name, o.object_id FROM sys.objects(db) o WHERE o.type = 'P' $$;
CREATE OR REPLACE FUNCTION sys.information_schema_tables(db text) RETURNS TABLE ("table_catalog" text, "table_schema" text, "table_name" text, "table_type" text)
  LANGUAGE sql STABLE AS $$ SELECT db, 'dbo'::text, o.name, CASE o.type WHEN 'V' THEN 'VIEW' ELSE 'BASE TABLE' END FROM sys.objects(db) o WHERE o.type IN ('U', 'V') $$;
CREATE OR REPLACE FUNCTION sys.object_id(name text) RETURNS int LANGUAGE sql STABLE AS $$
  SELECT o.object_id FROM sys.objects(current_setting('tsql.db', true)) o WHERE lower(o.name) = lower(regexp_replace(name, '^.*[.\]]\[?|\]$', '', 'g')) LIMIT 1 $$;
""";
}
