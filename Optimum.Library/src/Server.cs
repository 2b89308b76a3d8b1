/*
 * Wraps one SQL Server connection: it opens the connection, stores the connection details, and
 * runs SQL batches. Connect checks its inputs and rewrites the server and database names before
 * opening the connection. It then reads the actual server, database, login and folder names back
 * from the server. The query methods build on GetDataSet, each taking the first table, row or cell
 * of the one before it. Every SqlException is turned into a plain Exception with a resource
 * message in front. Restart stops and starts the Windows service of the instance, then connects
 * again with the stored details.
 */
using Torbeto.Repository.MsSql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using static Optimum.Library.ExtensionMethods;
using static Optimum.Library.Formatting;
using static Resx.Optimum.Library.Server;

namespace Optimum.Library {
  public class Server {

    public const string DbaDatabaseName = "dba";
    private const string DbaServerName = "127.0.0.1";
    private const string DbaUserName = "sa";

    /// <summary>
    /// One connection object is reused across Connect and Disconnect. Pooling is turned off in the
    /// connection string, so Close really ends the session.
    /// </summary>
    private SqlConnection connection;

    private string serverName;
    private string parsedServerName;
    private string internalServerName;
    private string databaseName;
    private string parsedDatabaseName;
    private string userName;
    private string userPassword;
    private string dataFolder;
    private string backupFolder;

    public string ServerName { get { return serverName; } }
    public string ParsedServerName { get { return parsedServerName; } }
    public string InternalServerName { get { return internalServerName; } }
    public string DatabaseName { get { return databaseName; } }
    public string ParsedDatabaseName { get { return parsedDatabaseName; } }
    public string UserName { get { return userName; } }
    public string UserPassword { get { return userPassword; } }
    public string DataFolder { get { return dataFolder; } }
    public string BackupFolder { get { return backupFolder; } }
    public bool Connected { get { return connection.State == ConnectionState.Open; } }

    public event EventHandler ConnectionChanged;

    public Server() {
      connection = new SqlConnection();
    }

    public void Connect(string serverName, string databaseName, string userName, string userPassword) {
      // Stays true until ConnectionChanged has been raised. After that, a SqlException does not
      // clear the new connection.
      var doEventHandler = true;
      try {
        // The previous state is cleared first, so a failed check below leaves the object
        // disconnected. Errors that are not a SqlException pass through without being wrapped.
        Disconnect();

        if (!serverName.HasValue()) {
          throw new Exception(xServerNameIsNotSpecified);
        }
        if (!databaseName.HasValue()) {
          throw new Exception(xDatabaseNameIsNotSpecified);
        }
        if (!userName.HasValue()) {
          throw new Exception(xUserNameIsNotSpecified);
        }
        if (!userPassword.HasValue()) {
          throw new Exception(xUserPasswordIsNotSpecified);
        }

        string parsedServerName;

        // A local named instance that matches the configured name is used as written. It gets no
        // "tcp:" prefix and its database name is not mapped.
        if (serverName.ToUpper() == @".\" + GlobalSettings.DbSeverInstance) {
          parsedServerName = serverName;
          connection.ConnectionString = GetConnectionString(parsedServerName, databaseName, userName, userPassword);
        } else {
          parsedServerName = ParseServerName(serverName);
          var parsedDatabaseName = ParseDatabaseName(parsedServerName, databaseName, userName);
          // For example, "myhost:1500" becomes "tcp:myhost,1500". The database name "dba" becomes
          // "master".
          connection.ConnectionString = GetConnectionString("tcp:" + parsedServerName, parsedDatabaseName, userName, userPassword);
        }
        connection.Open();
        var serverProperties = GetDataRow(@"
select serverproperty('servername') ServerName, 
db_name() DatabaseName,
suser_sname() UserName, 
(select replace(physical_name, '\master.mdf', '') from master.sys.database_files where file_id = 1) DataFolder,
(select replace(physical_name, 'Data\master.mdf', 'Backup') from master.sys.database_files where file_id = 1) BackupFolder
");
        // ServerName and DatabaseName keep the values the caller passed in. The internal names,
        // the login and the folders come from the server's reply.
        this.serverName = serverName;
        this.parsedServerName = parsedServerName;
        this.internalServerName = serverProperties["ServerName"].ToString();
        this.databaseName = databaseName;
        this.parsedDatabaseName = serverProperties["DatabaseName"].ToString();
        this.userName = serverProperties["UserName"].ToString();
        this.userPassword = userPassword;
        this.dataFolder = serverProperties["DataFolder"].ToString();
        this.backupFolder = serverProperties["BackupFolder"].ToString();
        if (ConnectionChanged != null) {
          doEventHandler = false;
          ConnectionChanged(null, new EventArgs());
        }
      } catch (SqlException x) {
        if (doEventHandler) {
          Disconnect();
        }
        RethrowSqlException(x);
      }
    }

    private static string GetConnectionString(string dataSource, string databaseName, string userName, string userPassword) {
      var connectionStringBuilder = new SqlConnectionStringBuilder();
      connectionStringBuilder.DataSource = dataSource;
      connectionStringBuilder.InitialCatalog = databaseName;
      connectionStringBuilder.UserID = userName;
      connectionStringBuilder.Password = userPassword;
      connectionStringBuilder.Pooling = false;
      connectionStringBuilder.ConnectTimeout = 10;
      return connectionStringBuilder.ConnectionString;
    }

    private static string ParseServerName(string serverName) {
      if (!serverName.HasValue()) {
        throw new Exception(xServerNameIsNotSpecified);
      }
      if (serverName.Contains(" ") || serverName.Contains(",")) {
        throw new Exception(xServerNameContainsInvalidCharacters);
      }
      var i = serverName.IndexOf(":");
      string serverAddress = null;
      string serverPort = null;
      if (i == -1) {
        serverAddress = serverName;
        serverPort = "1433";
      } else {
        serverAddress = serverName.Substring(0, i);
        serverPort = serverName.Substring(i + 1);
      }
      if (serverAddress.ToLower() == "(local)") {
        serverAddress = DbaServerName;
      }
      if (!serverAddress.HasValue() || !serverPort.HasValue()) {
        throw new Exception(xServerNameIsInvalid);
      }
      if (!int.TryParse(serverPort, out i)) {
        throw new Exception(xServerNamePortNoIsNotNumber);
      }
      return Arguments("{0},{1}", serverAddress, serverPort);
    }

    private static string ParseDatabaseName(string parsedServerName, string databaseName, string userName) {
      if (databaseName.ToLower() != DbaDatabaseName) {
        return databaseName;
      }
      if (!parsedServerName.StartsWith(DbaServerName)) {
        throw new Exception(xIncorrectDbaConnectionServerName);
      }
      if (userName.ToLower() != DbaUserName) {
        throw new Exception(xIncorrectDbaConnectionUserName);
      }
      return "master";
    }

    public void Disconnect() {
      this.serverName = null;
      this.parsedServerName = null;
      this.internalServerName = null;
      this.databaseName = null;
      this.parsedDatabaseName = null;
      this.userName = null;
      this.userPassword = null;
      this.dataFolder = null;
      this.backupFolder = null;
      connection.Close();
    }

    public void Restart() {
      var currentCursor = Cursor.Current;
      try {
        if (!Connected) {
          throw new Exception(xCanNotRestartDisconnectedServer);
        }
        if (databaseName.ToLower() != DbaDatabaseName) {
          throw new Exception(xCanNotRestartServerWithNonDbaConnection);
        }
        Cursor.Current = Cursors.WaitCursor;
        // The service name is taken from the text after the backslash of the server's own name.
        // For example, "HOST\INST" gives "MSSQL$INST". Without a backslash, IndexOf returns -1, so
        // the whole name is used.
        using (var sqlServerService = new ServiceController(Arguments("MSSQL${0}", InternalServerName.Substring(InternalServerName.IndexOf(@"\") + 1)))) {
          sqlServerService.Stop();
          // The status is polled once a second until the service stops, with no time limit. The
          // loop after Start waits the same way until the service runs.
          while (sqlServerService.Status != ServiceControllerStatus.Stopped) {
            Thread.Sleep(1000);
            sqlServerService.Refresh();
          }
          sqlServerService.Start();
          while (sqlServerService.Status != ServiceControllerStatus.Running) {
            Thread.Sleep(1000);
            sqlServerService.Refresh();
          }
          // After the service reports Running, the code waits a further ten seconds before
          // connecting again.
          Thread.Sleep(10000);
        }
        // The stored user name is the login reported by the server, not necessarily the text
        // passed to the earlier Connect.
        Connect(serverName, databaseName, userName, userPassword);
      } finally {
        Cursor.Current = currentCursor;
      }
    }

    /// <summary>
    /// Opens a second, independent connection with the stored details. The stored login name and
    /// password are used.
    /// </summary>
    public Server GetClone() {
      var server = new Server();
      server.Connect(ServerName, DatabaseName, UserName, UserPassword);
      return server;
    }

    /// <summary>
    /// The statements run one after another on the shared connection, each allowed up to 600
    /// seconds. The first failure stops the rest and is rethrown through RethrowSqlException.
    /// </summary>
    public void Execute(List<string> sqlBatch) {
      var currentCursor = Cursor.Current;
      try {
        Cursor.Current = Cursors.WaitCursor;
        var sqlCommand = new SqlCommand();
        sqlCommand.Connection = connection;
        sqlCommand.CommandTimeout = 600;
        foreach (var sql in sqlBatch) {
          sqlCommand.CommandText = sql;
          sqlCommand.ExecuteNonQuery();
        }
      } catch (SqlException x) {
        RethrowSqlException(x);
      } finally {
        Cursor.Current = currentCursor;
      }
    }

    public void Execute(string sql) {
      Execute(new List<string> { sql });
    }

    public DataSet GetDataSet(List<string> sqlBatch) {
      var currentCursor = Cursor.Current;
      var dataSet = new DataSet();
      try {
        Cursor.Current = Cursors.WaitCursor;
        var sqlCommand = new SqlCommand();
        sqlCommand.Connection = connection;
        sqlCommand.CommandTimeout = 600;
        // Every statement except the last is run for its side effects. Only the last statement's
        // results fill the DataSet. An empty list runs nothing and returns an empty DataSet.
        for (var i = 0; i < sqlBatch.Count; i++) {
          sqlCommand.CommandText = sqlBatch[i];
          if (i < sqlBatch.Count - 1) {
            sqlCommand.ExecuteNonQuery();
          } else {
            new SqlDataAdapter(sqlCommand).Fill(dataSet);
          }
        }
      } catch (SqlException x) {
        RethrowSqlException(x);
      } finally {
        Cursor.Current = currentCursor;
      }
      return dataSet;
    }

    public DataSet GetDataSet(string sql) {
      return GetDataSet(new List<string> { sql });
    }

    public DataTable GetDataTable(List<string> sqlBatch) {
      var dataSet = GetDataSet(sqlBatch);
      // Returns null when the last statement produced no result set.
      return dataSet.Tables.Count == 0 ? null : dataSet.Tables[0];
    }

    public DataTable GetDataTable(string sql) {
      return GetDataTable(new List<string> { sql });
    }

    public DataRow GetDataRow(List<string> sqlBatch) {
      var dataTable = GetDataTable(sqlBatch);
      // Returns null both when there is no table and when the table has no rows.
      return dataTable == null || dataTable.Rows.Count == 0 ? null : dataTable.Rows[0];
    }

    public DataRow GetDataRow(string sql) {
      return GetDataRow(new List<string> { sql });
    }

    public object GetDataCell(List<string> sqlBatch) {
      var dataRow = GetDataRow(sqlBatch);
      return dataRow == null ? null : dataRow[0];
    }

    public object GetDataCell(string sql) {
      return GetDataCell(new List<string> { sql });
    }
  
    /// <summary>
    /// Runs of underscores are collapsed first, so "a___b" becomes "a_b". The checks below are
    /// tested in order and the first match is thrown. Error numbers come first, then matches on
    /// English message text, and anything else is rethrown with its message only.
    /// </summary>
    private static void RethrowSqlException(SqlException x) {
      var message = x.Message;
      while (message.Contains("__")) {
        message = message.Replace("__", "_");
      }
      if (x.Number == -1 || x.Number == 2 || x.Number == 10060) {
        throw new Exception(x10060 + "\n\n" + message);
      }
      if (x.Number == 4060) {
        throw new Exception(x4060 + "\n\n" + message);
      }
      if (x.Number == 18456) {
        throw new Exception(x18456 + "\n\n" + message);
      }
      if (x.Number == 6102) {
        throw new Exception(x6102 + "\n\n" + message);
      }
      if (x.Number == 6104) {
        throw new Exception(x6104 + "\n\n" + message);
      }
      if (message.Contains(@"Violation of PRIMARY KEY constraint") || message.Contains(@"Violation of UNIQUE KEY constraint")) {
        throw new Exception(xPrimaryKeyMessage + "\n\n" + message);
      }
      if (message.Contains(@"The DELETE statement conflicted with the REFERENCE constraint") ||
          message.Contains(@"The DELETE statement conflicted with the SAME TABLE REFERENCE constraint")) {
        throw new Exception(xForeignKeyOnDeleteMessage + "\n\n" + message);
      }
      if (message.Contains(@"The INSERT statement conflicted with the FOREIGN KEY constraint") || message.Contains(@"The UPDATE statement conflicted with the FOREIGN KEY constraint")) {
        throw new Exception(xForeignKeyOnInsertMessage + "\n\n" + message);
      }
      if (message.Contains(@"The SELECT permission was denied on the object")) {
        throw new Exception(xSelectPermissionMessage + "\n\n" + message);
      }
      if (message.Contains(@"The INSERT permission was denied on the object")) {
        throw new Exception(xInsertPermissionMessage + "\n\n" + message);
      }
      if (message.Contains(@"The UPDATE permission was denied on the object")) {
        throw new Exception(xUpdatePermissionMessage + "\n\n" + message);
      }
      if (message.Contains(@"The DELETE permission was denied on the object")) {
        throw new Exception(xDeletePermissionMessage + "\n\n" + message);
      }
      if (message.Contains(@"The EXECUTE permission was denied on the object")) {
        throw new Exception(xExecutePermissionMessage + "\n\n" + message);
      }
      throw new Exception(message);
    }

    public static List<string> GetSqlBatch(StreamReader streamReader) {
      // Splits only on a lower-case "go" that sits alone on a line with CRLF endings. Blank pieces
      // are dropped, so "a\r\ngo\r\nb" gives two batches.
      return new List<string>(streamReader.ReadToEnd().Split(new string[] { "\r\ngo\r\n" }, StringSplitOptions.RemoveEmptyEntries));
    }

    public static List<string> GetSqlBatch(string scriptResourceName) {
      // The resource is looked up in the assembly of the method that called this one.
      using (var stream = Assembly.GetCallingAssembly().GetManifestResourceStream(scriptResourceName)) {
        using (var streamReader = new StreamReader(stream)) {
          return GetSqlBatch(streamReader);
        }
      }
    }

    public static List<string> GetSqlBatch(FileInfo scriptFileInfo) {
      using (StreamReader streamReader = scriptFileInfo.OpenText()) {
        return GetSqlBatch(streamReader);
      }
    }

  }

}
