// SQL Server stand-in: the server. Listens for TDS on the loopback addresses and answers the SQL
// Server Browser's instance query on UDP 1434, so that ".\INSTANCE" reaches it; each client
// connection gets a Session, which takes a PostgreSQL connection from the pool for each request.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Npgsql;

namespace SqlServerStandIn;

public class Settings
{
    public string Instance { get; set; } = "TORBETO";
    public string SaPassword { get; set; }
    public string Postgres { get; set; }
    public string DataFolder { get; set; }
    public int Port { get; set; } = 1433;
}

public class Server
{
    public readonly Settings Settings;
    public readonly Catalog Catalog;
    readonly ConcurrentDictionary<Session, byte> sessions = new();
    int spid = 50;

    public Server(Settings settings)
    {
        Settings = settings;
        Catalog = new Catalog(this);
    }

    public string ServerName => Environment.MachineName.ToUpperInvariant() + "\\" + Settings.Instance;
    public string BackupFolder => Path.Combine(Path.GetDirectoryName(Settings.DataFolder.TrimEnd('/')) ?? "/", "Backup");
    public int NextSpid() => Interlocked.Increment(ref spid);

    public NpgsqlConnection OpenPg()
    {
        var c = new NpgsqlConnection(Settings.Postgres);
        c.Open();
        using var cmd = new NpgsqlCommand("SET search_path = pg_catalog, sys; SET DateStyle = 'ISO, MDY'; SET intervalstyle = 'postgres'", c);
        cmd.ExecuteNonQuery();
        return c;
    }

    /// <summary>This server under any of its names, or a linked server (which is this server too).</summary>
    public bool IsThisServer(string name)
    {
        int i = name.IndexOf('\\');
        string host = i < 0 ? name : name.Substring(0, i);
        string instance = i < 0 ? "" : name.Substring(i + 1);
        bool local = host is "." or "(local)" or "localhost" or "127.0.0.1" || host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        if (local && instance.Equals(Settings.Instance, StringComparison.OrdinalIgnoreCase)) return true;
        // A linked server listed in the catalog counts as this server, so queries aimed at it run
        // here, whereas SQL Server would pass them on to that other server.
        return Catalog.IsLinkedServer(null, name);
    }

    public bool InUse(string db, Session except) => sessions.Keys.Any(s => s != except && s.Database.Equals(db, StringComparison.OrdinalIgnoreCase));

    public void Run()
    {
        Directory.CreateDirectory(Settings.DataFolder);
        Directory.CreateDirectory(BackupFolder);
        Catalog.Initialize();
        var listeners = new List<TcpListener>();
        foreach (var address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
        {
            try
            {
                var l = new TcpListener(address, Settings.Port);
                l.Start();
                listeners.Add(l);
                var udp = new UdpClient(new IPEndPoint(address, 1434));
                new Thread(() => Browser(udp)) { IsBackground = true }.Start();
            }
            catch (SocketException) when (address.AddressFamily == AddressFamily.InterNetworkV6) { }
        }
        Console.WriteLine($"SQL Server stand-in {ServerName} listening on port {Settings.Port}");
        foreach (var l in listeners.Skip(1)) new Thread(() => Accept(l)) { IsBackground = true }.Start();
        Accept(listeners[0]);
    }

    void Accept(TcpListener listener)
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true; // a packet's header and body are two writes: neither waits for the client's acknowledgement
            new Thread(() => new Connection(this, client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>SQL Server Browser: answers the instance query (0x04 + name) and the list query (0x02, 0x03).</summary>
    void Browser(UdpClient udp)
    {
        while (true)
        {
            IPEndPoint remote = null;
            byte[] request;
            try { request = udp.Receive(ref remote); } catch (SocketException) { continue; }
            if (request.Length == 0) continue;
            if (request[0] == 0x04)
            {
                string instance = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
                if (!instance.Equals(Settings.Instance, StringComparison.OrdinalIgnoreCase)) continue;
            }
            else if (request[0] != 0x02 && request[0] != 0x03) continue;
            // The reply always carries this fixed version, whereas the SQL Server Browser reports
            // the version of the installed instance.
            string text = $"ServerName;{Environment.MachineName.ToUpperInvariant()};InstanceName;{Settings.Instance};IsClustered;No;Version;14.0.1000.169;tcp;{Settings.Port};;";
            byte[] body = Encoding.ASCII.GetBytes(text);
            byte[] response = new byte[3 + body.Length];
            response[0] = 0x05;
            response[1] = (byte)(body.Length & 0xFF);
            response[2] = (byte)(body.Length >> 8);
            body.CopyTo(response, 3);
            udp.Send(response, response.Length, remote);
        }
    }

    public void EndSessions(string db, Session except)
    {
        foreach (var s in sessions.Keys.Where(s => s != except && s.Database.Equals(db, StringComparison.OrdinalIgnoreCase)).ToList())
        {
            Remove(s);
            s.End?.Invoke();
        }
    }

    public void Add(Session s) => sessions[s] = 0;
    public void Remove(Session s) => sessions.TryRemove(s, out _);

    public static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
        var settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(path));
        foreach (var p in typeof(Settings).GetProperties())
        {
            string env = Environment.GetEnvironmentVariable("SQLSERVER_" + p.Name.ToUpperInvariant());
            if (env != null) p.SetValue(settings, p.PropertyType == typeof(int) ? int.Parse(env) : env);
        }
        new Server(settings).Run();
        return 0;
    }
}

/// <summary>One client connection: pre-login, login, then requests until the client leaves.</summary>
class Connection
{
    readonly Server server;
    readonly TcpClient client;
    TdsReader reader;
    TdsWriter writer;
    Session session;

    public Connection(Server server, TcpClient client) { this.server = server; this.client = client; }

    public void Run()
    {
        try
        {
            using var stream = client.GetStream();
            reader = new TdsReader(stream);
            writer = new TdsWriter(stream);
            while (true)
            {
                var (type, data) = reader.ReadMessage();
                if (data == null) break;
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(data)) return; break;
                    case 0x01: Batch(TdsParse.Ucs2(data, TdsParse.SkipAllHeaders(data), (data.Length - TdsParse.SkipAllHeaders(data)) / 2)); break;
                    case 0x03: Rpc(data); break;
                    case 0x0E: TransactionManager(data); break;
                    case 0x06: writer.Done(0xFD, 0x20, 0); writer.Flush(0x04); break;
                }
                session?.Release();
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            if (session != null) { server.Remove(session); session.Dispose(); }
            client.Dispose();
        }
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator
        var options = new List<(byte token, byte[] data)>
        {
            (0, new byte[] { 14, 0, 0x03, 0xE8, 0, 0 }),
            (1, new byte[] { 2 }),
            (2, new byte[] { 0 }),
            (3, new byte[] { 0, 0, 0, 0 }),
            (4, new byte[] { 0 })
        };
        int offset = options.Count * 5 + 1;
        foreach (var (token, data) in options)
        {
            writer.Byte(token); writer.Byte((byte)(offset >> 8)); writer.Byte((byte)offset);
            writer.Byte((byte)(data.Length >> 8)); writer.Byte((byte)data.Length);
            offset += data.Length;
        }
        writer.Byte(0xFF);
        foreach (var (_, data) in options) writer.Bytes(data);
        writer.Flush(0x04);
    }

    bool Login(byte[] data)
    {
        var (user, password, database, _) = TdsParse.Login7(data);
        // An empty database in the login record falls back to master here, whereas SQL Server uses
        // the login's default database.
        if (string.IsNullOrEmpty(database)) database = "master";
        string login = server.Catalog.LoginName(user);
        if (login == null || !server.Catalog.CheckLogin(user, password))
        {
            writer.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.", server.ServerName, "", 1);
            writer.Done(0xFD, TdsWriter.DoneError, 0);
            writer.Flush(0x04);
            return false;
        }
        string db = server.Catalog.DatabaseName(null, database);
        if (db == null || !server.Catalog.HasAccess(login, db))
        {
            writer.Message(true, 4060, 1, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", server.ServerName, "", 1);
            writer.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.", server.ServerName, "", 1);
            writer.Done(0xFD, TdsWriter.DoneError, 0);
            writer.Flush(0x04);
            return false;
        }
        session = new Session(server, login, db) { End = () => client.Dispose() };
        server.Add(session);
        writer.EnvChange(1, db, "master");
        writer.Message(false, 5701, 2, 0, $"Changed database context to '{db}'.", server.ServerName, "", 1);
        writer.EnvChange(2, "us_english", "");
        writer.Byte(0xE3); writer.UShort(8); writer.Byte(7); writer.Byte(5); writer.Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); writer.Byte(0);
        writer.EnvChange(4, "4096", "4096");
        writer.LoginAck("Microsoft SQL Server");
        writer.Done(0xFD, 0, 0);
        writer.Flush(0x04);
        return true;
    }

    class Sink : IResultSink
    {
        readonly TdsWriter w;
        readonly Server server;
        readonly byte done;
        public bool Error;
        public Sink(TdsWriter w, Server server, byte done) { this.w = w; this.server = server; this.done = done; }

        public void Result(ResultSet r)
        {
            w.ColMetadata(r.Columns);
            foreach (var row in r.Rows) w.Row(r.Columns, row);
            w.Done(done, TdsWriter.DoneMore | TdsWriter.DoneCount, r.Rows.Count);
        }

        public void RowCount(long count) => w.Done(done, TdsWriter.DoneMore | TdsWriter.DoneCount, count);

        public void Message(int number, byte severity, byte state, string text, string procedure, int line)
        {
            bool error = severity > 10;
            if (error) Error = true;
            w.Message(error, number, state, severity, text, server.ServerName, procedure ?? "", line);
            if (error) w.Done(done, TdsWriter.DoneError | TdsWriter.DoneMore, 0);
        }

        public void DatabaseChanged(string oldName, string newName)
        {
            w.EnvChange(1, newName, oldName);
            w.Message(false, 5701, 2, 0, $"Changed database context to '{newName}'.", server.ServerName, "", 1);
        }
    }

    void Batch(string sql)
    {
        var sink = new Sink(writer, server, 0xFD);
        session.ExecuteBatch(sql, sink);
        writer.Done(0xFD, sink.Error ? TdsWriter.DoneError : 0, 0);
        writer.Flush(0x04);
    }

    void Rpc(byte[] data)
    {
        var sink = new Sink(writer, server, 0xFF);
        try
        {
            var (proc, parameters) = TdsParse.Rpc(data);
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = (string)parameters[0].Value;
                var declared = parameters.Count > 1 ? SystemProcedures.Declarations((string)parameters[1].Value) : new();
                var values = new List<RpcParameter>();
                for (int i = 2; i < parameters.Count; i++)
                {
                    var p = parameters[i];
                    var d = declared.FirstOrDefault(x => x.name.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
                    values.Add(new RpcParameter { Name = p.Name, Value = p.Value, SqlType = d.type ?? p.SqlType });
                }
                session.ExecuteBatch(sql, sink, values);
            }
            else
            {
                var names = parameters.Select((p, i) => new RpcParameter { Name = "@__rpc" + i, Value = p.Value, SqlType = p.SqlType }).ToList();
                string call = "EXECUTE " + proc + " " + string.Join(", ", parameters.Select((p, i) => (string.IsNullOrEmpty(p.Name) ? "" : p.Name + " = ") + "@__rpc" + i));
                session.ExecuteBatch(call, sink, names);
            }
        }
        catch (TsqlException e) { sink.Message(e.Number, e.Severity, e.State, e.Message, null, 1); }
        writer.ReturnStatus(0);
        writer.Done(0xFE, sink.Error ? TdsWriter.DoneError : 0, 0);
        writer.Flush(0x04);
    }

    long transactionId;

    void TransactionManager(byte[] data)
    {
        int p = TdsParse.SkipAllHeaders(data);
        int request = BitConverter.ToUInt16(data, p);
        try
        {
            // Only requests 5, 7 and 8 act on the session; any other transaction-manager request
            // changes nothing and still gets a success DONE, whereas SQL Server carries out each
            // request type the protocol defines.
            switch (request)
            {
                case 5:
                    session.BeginTransaction();
                    writer.TransactionEnvChange(8, ++transactionId);
                    break;
                case 7:
                    while (session.TranCount > 0) session.CommitTransaction();
                    writer.TransactionEnvChange(9, transactionId);
                    break;
                case 8:
                    if (session.TranCount > 0) session.RollbackTransaction();
                    writer.TransactionEnvChange(10, transactionId);
                    break;
            }
            writer.Done(0xFD, 0, 0);
        }
        catch (TsqlException e)
        {
            writer.Message(true, e.Number, e.State, e.Severity, e.Message, server.ServerName, "", 1);
            writer.Done(0xFD, TdsWriter.DoneError, 0);
        }
        writer.Flush(0x04);
    }
}
