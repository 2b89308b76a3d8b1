// SQL Server stand-in: BACKUP DATABASE and RESTORE DATABASE, to and from a file of the stand-in's
// own format (JSON): the database's definitions as T-SQL, in the order they were made, its users,
// and the rows of each table in PostgreSQL's COPY text form. A restore replays the definitions in
// the new database, so it may take another name.
using System.Text.Json;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

public static class Backups
{
    const string Format = "sql-server-stand-in-backup";

    class BackupFile
    {
        public string Format { get; set; }
        public string Database { get; set; }
        public DateTime Date { get; set; }
        public List<string> Definitions { get; set; } = new();
        public List<string[]> Users { get; set; } = new();
        public List<TableData> Tables { get; set; } = new();
    }

    class TableData
    {
        public string Name { get; set; }
        public List<string> Columns { get; set; }
        public string Rows { get; set; }
    }

    static string PathOf(Session s, ScalarExpression e) => Convert.ToString(s.Evaluate(e, "nvarchar")).Replace('\\', '/');

    public static void Backup(Session s, BackupDatabaseStatement b)
    {
        string db = s.Server.Catalog.DatabaseName(s, Name(s, b.DatabaseName));
        if (db == null) throw new TsqlException(911, 16, $"Database '{Name(s, b.DatabaseName)}' does not exist. Make sure that the name is entered correctly.");
        // Only the first device is used, while SQL Server stripes a backup across every device
        // named in the statement.
        string path = PathOf(s, b.Devices[0].PhysicalDevice);
        if (!Directory.Exists(Path.GetDirectoryName(path)))
            throw new TsqlException(3201, 16, $"Cannot open backup device '{path}'. Operating system error 3(The system cannot find the path specified.).");
        var file = new BackupFile { Format = Format, Database = db, Date = DateTime.Now };
        using (var cmd = new NpgsqlCommand("SELECT definition FROM tsql.ddl WHERE db = $1 ORDER BY seq", s.Pg))
        {
            cmd.Parameters.AddWithValue(db.ToLowerInvariant());
            using var r = cmd.ExecuteReader();
            while (r.Read()) file.Definitions.Add(r.GetString(0));
        }
        using (var cmd = new NpgsqlCommand("SELECT name, login FROM tsql.users WHERE db = $1", s.Pg))
        {
            cmd.Parameters.AddWithValue(db.ToLowerInvariant());
            using var r = cmd.ExecuteReader();
            while (r.Read()) file.Users.Add(new[] { r.GetString(0), r.GetString(1) });
        }
        var tables = new List<(string name, List<string> columns)>();
        using (var cmd = new NpgsqlCommand(@"SELECT c.relname::text, array_agg(a.attname::text ORDER BY a.attnum)
            FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped AND a.attgenerated = ''
            WHERE n.nspname = $1 AND c.relkind = 'r' GROUP BY c.relname ORDER BY c.relname", s.Pg))
        {
            cmd.Parameters.AddWithValue(db.ToLowerInvariant());
            using var r = cmd.ExecuteReader();
            while (r.Read()) tables.Add((r.GetString(0), ((string[])r.GetValue(1)).ToList()));
        }
        foreach (var (name, columns) in tables)
        {
            string list = string.Join(", ", columns.Select(Translator.Id));
            using var reader = s.Pg.BeginTextExport($"COPY (SELECT {list} FROM {Translator.Id(db)}.{Translator.Id(name)}) TO STDOUT");
            file.Tables.Add(new TableData { Name = name, Columns = columns, Rows = reader.ReadToEnd() });
        }
        // The file is overwritten each time, while SQL Server by default appends a new backup set
        // to existing media.
        File.WriteAllText(path, JsonSerializer.Serialize(file));
    }

    static string Name(Session s, IdentifierOrValueExpression e) =>
        e.Identifier != null ? e.Identifier.Value : Convert.ToString(s.Evaluate(e.ValueExpression, "nvarchar"));

    public static void Restore(Session s, RestoreStatement r)
    {
        string name = Name(s, r.DatabaseName);
        string path = PathOf(s, r.Devices[0].PhysicalDevice);
        if (!File.Exists(path))
            throw new TsqlException(3201, 16, $"Cannot open backup device '{path}'. Operating system error 2(The system cannot find the file specified.).");
        BackupFile file;
        try { file = JsonSerializer.Deserialize<BackupFile>(File.ReadAllText(path)); }
        catch (JsonException) { file = null; }
        // Any file that Backup did not write, including a .bak made by SQL Server, fails this
        // check with the malformed-media error; SQL Server restores its own media.
        if (file?.Format != Format)
            throw new TsqlException(3241, 16, $"The media family on device '{path}' is incorrectly formed. SQL Server cannot process this media family.");
        // REPLACE is the only option read. MOVE and NORECOVERY, among others, change nothing here,
        // and the restored database is left usable; SQL Server leaves a NORECOVERY restore in the
        // restoring state.
        bool replace = r.Options.Any(o => o.OptionKind == RestoreOptionKind.Replace);
        string existing = s.Server.Catalog.DatabaseName(s, name);
        if (existing != null)
        {
            if (!replace && !existing.Equals(file.Database, StringComparison.OrdinalIgnoreCase))
                throw new TsqlException(3154, 16, $"The backup set holds a backup of a database other than the existing '{existing}' database.");
            s.Server.Catalog.DropDatabase(s, existing, false);
        }
        s.Server.Catalog.CreateDatabase(s, name);
        string saved = s.Database;
        s.Database = s.Server.Catalog.DatabaseName(s, name);
        try
        {
            foreach (var definition in file.Definitions) s.RunNested(definition, null);
            foreach (var u in file.Users) s.Server.Catalog.SetUser(s, name, u[0], u[1]);
            s.NonQuery("SET session_replication_role = replica");
            try
            {
                foreach (var t in file.Tables)
                {
                    if (t.Rows.Length == 0) continue;
                    using var writer = s.Pg.BeginTextImport($"COPY {Translator.Id(name)}.{Translator.Id(t.Name)} ({string.Join(", ", t.Columns.Select(Translator.Id))}) FROM STDIN");
                    writer.Write(t.Rows);
                }
            }
            finally { s.NonQuery("SET session_replication_role = DEFAULT"); }
            s.NonQuery($@"DO $$ DECLARE x record; BEGIN
                FOR x IN SELECT c.relname, a.attname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace JOIN pg_attribute a ON a.attrelid = c.oid
                         WHERE n.nspname = {Translator.Literal(name.ToLowerInvariant())} AND a.attidentity <> '' LOOP
                  EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, %L), GREATEST((SELECT max(%I) FROM %I.%I), 1))',
                                 {Translator.Literal(Translator.Id(name) + ".")} || quote_ident(x.relname), x.attname, x.attname, {Translator.Literal(name.ToLowerInvariant())}, x.relname);
                END LOOP; END $$");
        }
        finally { s.Database = saved; }
        s.Server.Catalog.ForgetIdentities();
    }
}
