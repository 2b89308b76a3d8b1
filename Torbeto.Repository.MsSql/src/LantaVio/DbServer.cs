/*
 * Wraps one SqlConnection per instance and runs SQL text on it, with DbServer.Main keeping one
 * instance per web session. Connect() takes the database, user and password from the session and
 * the instance from GlobalSettings, builds an unpooled connection string, and passes it to
 * Connect(string). That overload opens the connection and reads the server's data and backup
 * folders. The Execute and GetData methods share the open connection with a 600-second timeout,
 * and the GetData family narrows GetDataSet down to a first table, row or cell. Each caught
 * SqlException goes through RethrowSqlException, which throws a plain Exception with a resource
 * message where one matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Reflection;

namespace LantaVio
{
    public class DbServer
    {
        /// <summary>
        /// Session key under which Main caches the instance. Disconnect removes it, so the next
        /// Main call builds and connects a new instance.
        /// </summary>
        private const string sessionKey = "Server.Main";

        /// <summary>
        /// Created once in the constructor and reused; Connect closes it and reopens it with a new
        /// string rather than replacing the object.
        /// </summary>
        private SqlConnection connection;

        private string connectionString;
        private string serverName;
        private string databaseName;
        private string userName;
        private string userPassword;
        private string serviceName;
        private string instanceName;
        private string dataDirectoryPath;
        private string backupDirectoryPath;

        /// <summary>
        /// Raised with a null sender after Connect(string) succeeds, once the directory paths have
        /// been read.
        /// </summary>
        public event EventHandler ConnectionChanged;

        public DbServer()
        {
            connection = new SqlConnection();
        }

        #region Connect & Disconnect
        public void Connect(string connectionString)
        {
            try
            {
                // Closing first lets ConnectionString be reassigned, which SqlConnection allows
                // only while the connection is closed.
                if (connection.State != ConnectionState.Closed) connection.Close();

                connection.ConnectionString = connectionString;
                connection.Open();

                // Четене на името или към папката в която се складират мастер и данни файловете, и файловете тип BAK
                string sql = @"
						select replace(physical_name, '\master.mdf', '')
						from master.sys.database_files
						where file_id = 1

						select replace(physical_name, 'Data\master.mdf', 'Backup')
						from master.sys.database_files
						where file_id = 1
					";
                // Both selects run as one batch, so GetDataSet returns two tables. The data folder
                // is the master file path with its file name removed, and the backup folder
                // replaces the Data\master.mdf tail with Backup. For example,
                // D:\Sql\Data\master.mdf gives D:\Sql\Data and D:\Sql\Backup.
                DataSet ds = GetDataSet(sql);
                dataDirectoryPath = ds.Tables[0].Rows[0][0].ToString();
                backupDirectoryPath = ds.Tables[1].Rows[0][0].ToString();

                if (ConnectionChanged != null)
                    ConnectionChanged(null, new EventArgs());
            }
            catch (SqlException x)
            {
                // When the open or the folder query fails, this call stores no new paths and
                // ConnectionChanged is not raised.
                RethrowSqlException(x);
            }
        }

        /// <summary>
        /// Needs HttpContext.Current with a session holding DBName, UserId and Password; if any key
        /// is missing, its ToString call throws.
        /// </summary>
        public void Connect()
        {
            var session = System.Web.HttpContext.Current.Session;

            serverName = @".\" + Torbeto.Repository.MsSql.GlobalSettings.DbSeverInstance;
            databaseName = session["DBName"].ToString();
            userName = session["UserId"].ToString();
            userPassword = session["Password"].ToString();
            // With pooling off, each open makes a fresh login and Close ends it on the server.
            // Opening waits at most 10 seconds.
            connectionString = new SqlConnectionStringBuilder { DataSource = serverName, InitialCatalog = databaseName, UserID = userName,
                                Password = userPassword, Pooling = false, ConnectTimeout = 10 }.ConnectionString;

            instanceName = null;
            serviceName = null;
            dataDirectoryPath = null;
            backupDirectoryPath = null;
            // serverName always starts with .\ here, so the instance name is the text after it,
            // and the service name is built from the MSSQL${0} pattern with that name.
            if (serverName.StartsWith(@".\"))
            {
                instanceName = serverName.Substring(2);
                serviceName = Torbeto.Domain.DomainHelpers.Args("MSSQL${0}", instanceName);
            }

            Connect(connectionString);
        }

        /// <summary>
        /// Clears all cached details, closes the connection and drops the session entry, so a later
        /// Main call reconnects from the session credentials. ConnectionChanged is not raised here.
        /// </summary>
        public void Disconnect()
        {
            connectionString = null;
            serverName = null;
            databaseName = null;
            userName = null;
            userPassword = null;
            instanceName = null;
            serviceName = null;
            dataDirectoryPath = null;
            backupDirectoryPath = null;

            connection.Close();

            System.Web.HttpContext.Current.Session.Remove(sessionKey);
        }
        #endregion

        #region Public properties
        public string InstanceName
        {
            get { return instanceName; }
        }

        public string ServerName
        {
            get { return serverName;  }
        }

        public string DatabaseName
        {
            get { return databaseName; }
        }
        public string UserName
        {
            get { return userName; }
        }

        public string UserPassword
        {
            get { return userPassword; }
        }

        public string DataDirectoryPath
        {
            get { return dataDirectoryPath; }
        }

        public string BackupDirectoryPath
        {
            get { return backupDirectoryPath; }
        }

        public bool Connected
        {
            get { return (connection.State == ConnectionState.Open) ? true : false; }
        }	
        #endregion

        #region GetClone
        /// <summary>
        /// Copies no settings from this instance. It reconnects from the current session and gets
        /// its own SqlConnection, which can run work alongside Main's connection.
        /// </summary>
        public DbServer GetClone()
        {
            DbServer result = new DbServer();
            result.Connect();

            return result;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Reads an embedded script from the entry assembly, or from this assembly when there is no
        /// entry assembly. It splits the script on a lowercase go that stands alone between CRLF
        /// line ends. An uppercase GO, a go with spaces, or a script with LF-only line ends stays
        /// in one batch, and empty pieces are dropped.
        /// </summary>
        public static List<string> GetSqlBatch(string resourceName)
        {
            string wholeSql;
            using (Stream stream = (Assembly.GetEntryAssembly() ?? typeof(DbServer).Assembly).GetManifestResourceStream(resourceName))
            using (StreamReader sr = new StreamReader(stream))
            {
                wholeSql = sr.ReadToEnd();
            }

            string[] separator = { "\r\ngo\r\n" };
            return new List<string>(wholeSql.Split(separator, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Splits a script file on disk into batches the same way as the resource overload.
        /// </summary>
        public static List<string> GetSqlBatch(FileInfo scriptFile)
        {
            string wholeSql;
            using (StreamReader sr = scriptFile.OpenText())
            {
                wholeSql = sr.ReadToEnd();
            }

            string[] separator = { "\r\ngo\r\n" };
            return new List<string>(wholeSql.Split(separator, StringSplitOptions.RemoveEmptyEntries));
        }
        #endregion

        #region Execute
        /// <summary>
        /// Runs the batches in order on one command that has no transaction. A failure stops the
        /// loop, and the batches already run stay applied.
        /// </summary>
        public void Execute(List<string> sqlBatch)
        {
            try 
            {
                SqlCommand command = new SqlCommand();
                command.Connection = connection;
                command.CommandTimeout = 600;

                foreach (string sql in sqlBatch)
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            catch (SqlException x)
            {
                RethrowSqlException(x);
            }
        }

        public void Execute(string sql)
        {
            Execute(new List<string> { sql });
        }

        /// <summary>
        /// Reuses the caller's command and its parameters, but overwrites its Connection and
        /// timeout.
        /// </summary>
        public void Execute(SqlCommand sqlCommand)
        {
            try
            {
                sqlCommand.Connection = connection;
                sqlCommand.CommandTimeout = 600;

                sqlCommand.ExecuteNonQuery();
            }
            catch (SqlException x)
            {
                RethrowSqlException(x);
            }
        }
        #endregion

        #region GetData & GetDataSet
        /// <summary>
        /// Every batch except the last runs with ExecuteNonQuery, and only the last is read back,
        /// so setup statements can come before a query. Each result set of the last batch becomes
        /// its own table; for example, Find's two selects give Tables[0] and Tables[1]. An empty
        /// list returns an empty DataSet.
        /// </summary>
        public DataSet GetDataSet(List<string> sqlBatch)
        {
            DataSet result = new DataSet();
            try
            {
                SqlCommand command = new SqlCommand();
                command.Connection = connection;
                command.CommandTimeout = 600;

                for (int i = 0; i < sqlBatch.Count; i++)
                {
                    command.CommandText = sqlBatch[i];
                    if (i < sqlBatch.Count - 1) command.ExecuteNonQuery();
                    else
                    {
                        SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                        dataAdapter.Fill(result);
                    }
                }
            }
            catch (SqlException x)
            {
                RethrowSqlException(x);
            }

            return result;
        }

        public DataSet GetDataSet(string sql)
        {
            return GetDataSet(new List<string> { sql });
        }

        /// <summary>
        /// Null when the last batch returned no result set, such as an update alone.
        /// </summary>
        public DataTable GetDataTable(List<string> sqlBatch)
        {
            DataSet dataSet = GetDataSet(sqlBatch);
            if (dataSet.Tables.Count > 0) return dataSet.Tables[0];
            return null;
        }
        public DataTable GetDataTable(string sql)
        {
            return GetDataTable(new List<string> { sql });
        }
        public DataTable GetDataTable(SqlCommand command)
        {
            DataSet dataSet = new DataSet();
            try
            {
                command.Connection = connection;
                command.CommandTimeout = 600;
                // The command runs once, inside Fill.
                SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                dataAdapter.Fill(dataSet);
            }
            catch (SqlException x)
            {
                RethrowSqlException(x);
            }

            return dataSet.Tables[0];
        }

        /// <summary>
        /// Null both when there is no result set and when the result set is empty; FindByFullCode
        /// relies on this to detect a missing account.
        /// </summary>
        public DataRow GetDataRow(List<string> sqlBatch)
        {
            DataTable dataTable = GetDataTable(sqlBatch);
            return (dataTable != null && dataTable.Rows.Count > 0) ? dataTable.Rows[0] : null;
        }

        public DataRow GetDataRow(string sql)
        {
            return GetDataRow(new List<string> { sql });
        }

        /// <summary>
        /// Returns the first column of the first row. A NULL cell comes back as DBNull.Value, not
        /// null.
        /// </summary>
        public object GetDataCell(List<string> sqlBatch)
        {
            DataRow dataRow = GetDataRow(sqlBatch);
            if (dataRow != null) return dataRow[0];
            return null;
        }

        public object GetDataCell(string sql)
        {
            return GetDataCell(new List<string> { sql });
        }

        /// <summary>
        /// Always throws. Some error numbers and message phrases map to resource text, with the
        /// server message added after a blank line; anything else is thrown with the bare message.
        /// Repeated underscores collapse to one before matching, so a___b becomes a_b.
        /// </summary>
        private void RethrowSqlException(SqlException x)
        {
            string message = x.Message;
            while (message.Contains("__")) message = message.Replace("__", "_");

            // These three numbers share one resource message. Checks run in order and the first
            // match wins, so a message matched by both a number and a phrase gets the number's
            // text.
            if (x.Number == -1 || x.Number == 2 || x.Number == 10060)
                throw new Exception(Resx.LantaVio.DbServer.x10060 + "\n\n" + message);

            if (x.Number == 4060) throw new Exception(Resx.LantaVio.DbServer.x4060 + "\n\n" + message);

            if (x.Number == 18456) throw new Exception(Resx.LantaVio.DbServer.x18456 + "\n\n" + message);

            if (x.Number == 6102) throw new Exception(Resx.LantaVio.DbServer.x6102 + "\n\n" + message);

            if (x.Number == 6104) throw new Exception(Resx.LantaVio.DbServer.x6104 + "\n\n" + message);

            // The phrase checks look for English server text; a message worded differently falls
            // through to the bare-message throw.
            if (message.Contains("Violation of PRIMARY KEY constraint") ||
               message.Contains("Violation of UNIQUE KEY constraint"))
                throw new Exception(Resx.LantaVio.DbServer.xPrimaryKeyMessage + "\n\n" + message);

            if (message.Contains("The DELETE statement conflicted with the REFERENCE constraint") ||
                message.Contains("The DELETE statement conflicted with the SAME TABLE REFERENCE constraint"))
                throw new Exception(Resx.LantaVio.DbServer.xForeignKeyOnDeleteMessage + "\n\n" + message);

            if (message.Contains("The INSERT statement conflicted with the FOREIGN KEY constraint") ||
                message.Contains("The UPDATE statement conflicted with the FOREIGN KEY constraint"))
                throw new Exception(Resx.LantaVio.DbServer.xForeignKeyOnInsertMessage + "\n\n" + message);

            if (message.Contains("The SELECT permission was denied on the object"))
                throw new Exception(Resx.LantaVio.DbServer.xSelectPermissionMessage + "\n\n" + message);

            if (message.Contains("The INSERT permission was denied on the object"))
                throw new Exception(Resx.LantaVio.DbServer.xInsertPermissionMessage + "\n\n" + message);

            if (message.Contains("The UPDATE permission was denied on the object"))
                throw new Exception(Resx.LantaVio.DbServer.xUpdatePermissionMessage + "\n\n" + message);

            if (message.Contains("The DELETE permission was denied on the object"))
                throw new Exception(Resx.LantaVio.DbServer.xDeletePermissionMessage + "\n\n" + message);

            if (message.Contains("The EXECUTE permission was denied on the object"))
                throw new Exception(Resx.LantaVio.DbServer.xExecutePermissionMessage + "\n\n" + message);

            // Only in this case is the server's own message left out of the thrown text.
            if (message.Contains("Arithmetic overflow error"))
                throw new Exception(Resx.LantaVio.DbServer.xArithmeticOverflowError);

            throw new Exception(message);
        }
        #endregion

        /// <summary>
        /// Creates and connects one DbServer per session on first use, then returns the cached one.
        /// If Connect throws, nothing is stored, so the next access tries again.
        /// </summary>
        public static DbServer Main
        {
            get
            {
                if (System.Web.HttpContext.Current.Session[sessionKey] == null)
                {
                    DbServer result = new DbServer();
                    result.Connect();
                    System.Web.HttpContext.Current.Session[sessionKey] = result;
                }
                
                return System.Web.HttpContext.Current.Session[sessionKey] as DbServer;
            }
        }
    }
}
